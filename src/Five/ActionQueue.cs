using System;
using System.Collections.Generic;

namespace Five
{
    /// <summary>
    /// Steps run one after another: the step at the head is started once, and removed when its
    /// completed check returns true (checked from the next Update on), which starts the next.
    /// </summary>
    public class ActionQueue
    {
        public class Action
        {
            public System.Action start;
            public Func<bool> completed;

            internal bool started;
        }

        private readonly Queue<Action> queue = new Queue<Action>();

        public void Enqueue(Action action)
        {
            queue.Enqueue(action);
        }

        public void Update()
        {
            if (queue.Count == 0) { return; }

            Action head = queue.Peek();
            if (head.started == false)
            {
                Begin(head);
                return;
            }

            if (head.completed())
            {
                queue.Dequeue();
                if (queue.Count > 0)
                {
                    Begin(queue.Peek());
                }
            }
        }

        private static void Begin(Action action)
        {
            action.started = true;
            if (action.start != null) { action.start(); }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Also a YieldInstruction here, so a stand-in may hand one out where Unity's API says YieldInstruction.
    public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Unity's AsyncOperation also has progress, priority, allowSceneActivation and a completed
    /// event, but this one has only isDone, which stays false until Finish is called.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Finish()
        {
            isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private bool done;
        private object waitingOn;
        private int yieldFrame;
        private double resumeTime;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Runs the routine at once up to its first yield, as StartCoroutine does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void RunAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (!c.owner.gameObjectValue.IsLive() || c.owner.destroyed)
                {
                    c.Stop();
                }
                else if (c.Ready())
                {
                    c.Advance();
                }
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (c.owner == owner)
                {
                    c.Stop();
                }
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        private bool Ready()
        {
            if (Time.frameCount <= yieldFrame)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.timeValue + 1e-5 >= resumeTime;
            }
            if (waitingOn is Coroutine other)
            {
                return other.done;
            }
            if (waitingOn is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return true;
        }

        // Steps the innermost routine; a nested enumerator (or custom instruction) runs inside it,
        // and when it ends the outer routine goes on in the same frame.
        private void Advance()
        {
            while (!done)
            {
                if (stack.Count == 0)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = yielded;
                yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                {
                    resumeTime = Time.timeValue + wait.seconds;
                }
                return;
            }
        }
    }
}

using System.Collections.Generic;

namespace Follower
{
    /// <summary>
    /// One state of a bot's FSMSystem: a map from transitions to the states they lead to, and the
    /// state's behaviour (Act) and decision (Reason). Each bot builds its own state objects.
    /// </summary>
    public abstract class FSMState
    {
        protected Dictionary<Transition, StateID> map = new Dictionary<Transition, StateID>();
        protected StateID stateID;
        // Set on entering, so DropPathOnce drops the path of the previous state once.
        protected bool entered = true;

        public StateID ID => stateID;

        public void AddTransition(Transition trans, StateID id)
        {
            map[trans] = id;
        }

        /// <summary>
        /// The state a transition leads to, or NullStateID when this state has none for it.
        /// </summary>
        public StateID GetOutputState(Transition trans)
        {
            StateID id;
            return map.TryGetValue(trans, out id) ? id : StateID.NullStateID;
        }

        public virtual void DoBeforeEntering()
        {
            entered = true;
        }

        public virtual void DoBeforeLeaving()
        {
        }

        /// <summary>
        /// Drops the previous state's path the first time Act runs after entering.
        /// </summary>
        protected void DropPathOnce(NPC npc)
        {
            if (entered)
            {
                entered = false;
                npc.EnablePathCalculation();
            }
        }

        public abstract void Act(NPC npc);

        public abstract void Reason(NPC npc);
    }
}

using System.Collections.Generic;

#pragma warning disable IDE1006, RCS1110, RCS1135

namespace Follower
{
    /// <summary>
    /// A state machine whose current state only changes through PerformTransition. States are
    /// unique by ID.
    /// </summary>
    public class FSMSystem
    {
        private List<FSMState> states;

        // The only way one can change the state of the FSM is by performing a transition
        // Don't change the CurrentState directly
        private StateID previousStateID;
        private FSMState previousState;

        private StateID currentStateID;
        private FSMState currentState;

        public StateID PreviousStateID { get { return previousStateID; } }
        public FSMState PreviousState { get { return previousState; } }

        public StateID CurrentStateID { get { return currentStateID; } }
        public FSMState CurrentState { get { return currentState; } }

        public FSMSystem()
        {
            states = new List<FSMState>();
        }

        /// <summary>
        /// This method places new states inside the FSM,
        /// unless a state with the same ID is already inside the List.
        /// First state added is also the initial state.
        /// </summary>
        public void AddState(FSMState s)
        {
            // First State inserted is also the Initial state,
            //   the state the machine is in when the simulation begins
            if (states.Count == 0)
            {
                states.Add(s);
                currentState = s;
                currentStateID = s.ID;
                return;
            }

            // Add the state to the List if it's not inside it
            foreach (FSMState state in states)
            {
                // A duplicate ID is ignored silently, and the first-added state is kept.
                if (state.ID == s.ID)
                {
                    return;
                }
            }
            states.Add(s);
        }

        /// <summary>
        /// This method deletes a state from the FSM List if it exists.
        /// </summary>
        public void DeleteState(StateID id)
        {
            // Check for NullState before deleting
            if (id == StateID.NullStateID)
            {
                return;
            }

            // Search the List and delete the state if it's inside it
            foreach (FSMState state in states)
            {
                if (state.ID == id)
                {
                    // Breaking right after Remove avoids modifying the list while the foreach
                    // enumerates it.
                    states.Remove(state);
                    break;
                }
            }
        }

        /// <summary>
        /// This method tries to change the state the FSM is in based on
        /// the current state and the transition passed. If current state
        /// doesn't have a target state for the transition passed,
        /// nothing changes.
        /// </summary>
        public void PerformTransition(Transition trans)
        {
            // Check for NullTransition before changing the current state
            if (trans == Transition.NullTransition)
            {
                return;
            }

            // Check if the currentState has the transition passed as argument
            StateID id = currentState.GetOutputState(trans);
            if (id == StateID.NullStateID)
            {
                return;
            }

            // Update the currentStateID and currentState, only when the target state was added.
            // The outgoing state's DoBeforeLeaving runs before the swap, then the new state's
            // DoBeforeEntering runs, in that order.
            foreach (FSMState state in states)
            {
                if (state.ID == id)
                {
                    currentStateID = id;
                    // Do the post processing of the state before setting the new one
                    currentState.DoBeforeLeaving();

                    currentState = state;

                    // Reset the state to its desired condition before it can reason or act
                    currentState.DoBeforeEntering();
                    break;
                }
            }

        }

    }
}

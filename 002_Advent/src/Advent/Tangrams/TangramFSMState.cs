using System;
using System.Collections.Generic;

namespace Advent.Tangrams {
    /// <summary>
    /// Representation of a state for the FSM.
    /// </summary>
    [Serializable]
    public abstract class TangramFSMState {
        public List<TangramFSMTransition> transitions = new List<TangramFSMTransition>();
        public TangramFSM stateMachine;
        private object message;

        public TangramFSMState(TangramFSM stateMachine) {
            this.stateMachine = stateMachine;
        }

        /// <summary>
        /// Used in Awake().
        /// </summary>
        public virtual void Awake() { }

        /// <summary>
        /// Used to perform an action everytime this state becomes active.
        /// </summary>
        public virtual void Enter() { }

        /// <summary>
        /// Used to execute important actions everytime this state is about to be replaced.
        /// </summary>
        public virtual void Exit() { }

        /// <summary>
        /// Used to perform a certain action when this state is active.
        /// </summary>
        public virtual void Update() { }

        public abstract string GetID { get; }

        /// <summary>
        /// Used to store optional message passed when switching state
        /// </summary>
        public object Message {
            // Reading clears the message, so it can be read only once per state change.
            get {
                var data = message;
                message = null;
                return data;
            }

            set => message = value;
        }

        public void UpdateState() {
            Update();
            EvaluateTransitions();
        }

        public virtual void EvaluateTransitions() {
            if (transitions == null) {
                return;
            }

            // Keeps checking after a change, so when several transitions pass the last one wins,
            // and each change runs Exit and Enter.
            foreach (var transition in transitions) {
                if (transition.AreConditionsSatisfied()) {
                    stateMachine.ChangeState(transition.nextState);
                }
            }
        }
    }
}

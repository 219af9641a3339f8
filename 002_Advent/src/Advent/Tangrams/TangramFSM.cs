/*
 * Runs a finite-state machine made of TangramFSMState objects held in states. SetInitialState only
 * stores the state; Start must then be called to run its Enter. Each Update runs the current
 * state's UpdateState, which runs its Update and then checks its transitions, any of which can
 * call ChangeState. Changing state exits the old state, stores the optional message on the new one
 * and then enters it.
 */
using System;
using System.Collections.Generic;

namespace Advent.Tangrams {
    /// <summary>
    /// Classes for creating traditional FSMs
    /// </summary>
    public class TangramFSM {
        /// <summary>
        /// All states in this FSM
        /// </summary>
        public List<TangramFSMState> states = new List<TangramFSMState>();
        private TangramFSMState currentState;

        public TangramFSMState CurrentState => currentState;

        public virtual void Start() {
            if (currentState != null) {
                currentState.Enter();
            }
        }

        public void SetInitialState(TangramFSMState state) {
            currentState = state;
        }

        public virtual void Update() {
            if (currentState != null) {
                currentState.UpdateState();
            }
        }

        /// <summary>
        /// Takes the first state with a matching ID; an unknown ID changes nothing.
        /// </summary>
        public void ChangeStateByID(string id, object data = null) {
            foreach (var state in states) {
                if (state.GetID == id) {
                    ChangeState(state, data);
                    break;
                }
            }
        }

        public void ChangeState(TangramFSMState newState, object data = null) {
            if (newState == null)
                throw new ArgumentNullException("No new state provided");
            
            // Re-entering the current state does nothing, and any data passed is then not
            // delivered.
            if (currentState == newState) {
                return;
            }

            if (currentState != null) {
                currentState.Exit();
            }

            currentState = newState;
            // The message is stored before Enter so the new state can read it there; reading
            // Message returns it once and then clears it.
            currentState.Message = data;
            currentState.Enter();
        }
    }
}

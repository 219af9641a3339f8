using System;

namespace Advent.Tangrams {
    /// <summary>
    /// Representation of a transition used in FSM
    /// </summary>
    [Serializable]
    public abstract class TangramFSMTransition {
        public TangramFSMState nextState;

        /// <summary>
        /// Never passes unless a subclass overrides it.
        /// </summary>
        public virtual bool AreConditionsSatisfied() {
            return false;
        }
    }
}

namespace SolitaireEngine
{
    /// <summary>
    /// What a player may pick up from a stack. Filled from the game file's "move:" words by
    /// Utility.ReflectObject (a word sets the bool field of the same lowercase name).
    /// </summary>
    public class MoveRule
    {
        /// <summary>
        /// Nothing can be picked up (talons, foundations that only collect).
        /// </summary>
        public bool noMove;
        /// <summary>
        /// Only the top card can be picked up, and a drag moves only that card.
        /// </summary>
        public bool singleCardOnly;
        /// <summary>
        /// A run moves if it descends by one in a single suit.
        /// </summary>
        public bool sameSuitRun;
        /// <summary>
        /// A run moves if it descends by one in alternating colours.
        /// </summary>
        public bool alternatingRun;
    }
}

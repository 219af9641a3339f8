namespace SolitaireEngine
{
    /// <summary>
    /// What a stack accepts. Filled from the game file's "build:" words by Utility.ReflectObject (a
    /// word sets the bool field of the same lowercase name). The first card put down is compared with
    /// the stack's top card.
    /// </summary>
    public class BuildRule
    {
        /// <summary>
        /// Accepts nothing from the player.
        /// </summary>
        public bool noBuild;
        /// <summary>
        /// The card must be one rank below the top card.
        /// </summary>
        public bool descending;
        /// <summary>
        /// The card must be one rank above the top card.
        /// </summary>
        public bool ascending;
        /// <summary>
        /// The card must be one rank above or below the top card (Ace and King are not neighbours).
        /// </summary>
        public bool plusMinus;
        public bool alternateColors;
        public bool sameSuit;
        /// <summary>
        /// An empty stack takes only a King (or a run headed by one).
        /// </summary>
        public bool kingOnEmpty;
        /// <summary>
        /// An empty stack takes only an Ace.
        /// </summary>
        public bool aceOnEmpty;
        /// <summary>
        /// Cards are put down one at a time.
        /// </summary>
        public bool oneCard;
    }
}

namespace SolitaireEngine
{
    /// <summary>
    /// A pile of the game with its place on the board grid (x, y), its layout settings and its
    /// rules. The subclass (Talon, Waste, Foundation, Tableau) names its role; the name is written
    /// into saved boards.
    /// </summary>
    public class SolStack : Stack
    {
        /// <summary>
        /// Index of the stack in game.stacks.
        /// </summary>
        public int id;
        /// <summary>
        /// The placeholder sprite is not drawn.
        /// </summary>
        public bool hidden;
        public bool noPlaceholder;
        /// <summary>
        /// How many top cards fan out; -1 or 0 means no limit.
        /// </summary>
        public int showCards = -1;
        public MoveRule moveRule = new MoveRule();
        public BuildRule buildRule = new BuildRule();

        /// <summary>
        /// Cards dealt face down, then face up, at the start of a game; a stack that takes the rest
        /// gets every card left after the others are dealt.
        /// </summary>
        internal int dealClosed;
        internal int dealOpen;
        internal bool dealRest;

        public SolStack() : base()
        {
        }
    }
}

namespace SolitaireEngine
{
    /// <summary>
    /// The face-down stock. A tap deals dealCount cards face up onto the waste, or one card onto
    /// every tableau when the game has no waste.
    /// </summary>
    public class Talon : SolStack
    {
        public int dealCount = 1;
        /// <summary>
        /// Turning the waste over into an empty talon is allowed.
        /// </summary>
        public bool redeal;
        /// <summary>
        /// A tutorial can lock dealing for a while.
        /// </summary>
        public bool talonDealEnabled = true;
    }
}

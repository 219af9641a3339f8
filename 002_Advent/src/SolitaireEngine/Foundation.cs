namespace SolitaireEngine
{
    /// <summary>
    /// Collects the cards; the game is won when every card is on a foundation.
    /// </summary>
    public class Foundation : SolStack
    {
    }
}

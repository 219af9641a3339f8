namespace SolitaireEngine
{
    /// <summary>
    /// Card suit. Unknown (0) marks the default card that Stack returns past the end of a pile;
    /// Stock marks pseudo-cards of the stock that are not animated.
    /// </summary>
    public enum Suit
    {
        Unknown = 0,
        Clubs,
        Diamonds,
        Spades,
        Hearts,
        Stock
    }
}

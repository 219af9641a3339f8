namespace SolitaireEngine
{
    /// <summary>
    /// Special suit values that callers compare with a card's suit.
    /// </summary>
    public static class SuitType
    {
        public const Suit Stock = Suit.Stock;
    }
}

namespace SolitaireEngine
{
    /// <summary>
    /// Card rank; Ace..King are numbered 1..13 in a row, so ranks can be compared and stepped as ints.
    /// </summary>
    public enum Rank
    {
        Unknown = 0,
        Ace = 1,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King
    }
}

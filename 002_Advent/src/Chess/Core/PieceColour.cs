namespace Chess.Core
{
    /// <summary>Same order as the board's piece list index (White 0, Black 1).</summary>
    public enum PieceColour
    {
        White,
        Black
    }
}

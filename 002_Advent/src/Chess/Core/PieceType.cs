namespace Chess.Core
{
    /// <summary>Same numbers as the Piece type constants.</summary>
    public enum PieceType
    {
        None = 0,
        Pawn = 1,
        Knight = 2,
        Bishop = 3,
        Rook = 4,
        Queen = 5,
        King = 6
    }
}

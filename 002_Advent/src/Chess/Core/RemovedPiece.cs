using System;

namespace Chess.Core
{
    /// <summary>
    /// One captured piece. ply is the board's plyCount after the capturing move.
    /// </summary>
    [Serializable]
    public struct RemovedPiece
    {
        public int ply;
        public PieceType pieceType;
        public PieceColour pieceColour;
        public int piece;

        public RemovedPiece (int ply, int piece)
        {
            this.ply = ply;
            this.piece = piece;
            pieceType = (PieceType) Piece.PieceType (piece);
            pieceColour = Piece.IsWhite (piece) ? PieceColour.White : PieceColour.Black;
        }
    }
}

namespace Chess.Core
{
    /// <summary>
    /// What a move can't be undone without: the captured piece type, the en passant file, the castling
    /// rights, the fifty-move counter and the position key.
    /// </summary>
    public readonly struct GameState
    {
        public const int ClearWhiteKingsideMask = 0b1110;
        public const int ClearWhiteQueensideMask = 0b1101;
        public const int ClearBlackKingsideMask = 0b1011;
        public const int ClearBlackQueensideMask = 0b0111;

        public readonly int capturedPieceType;
        /// <summary>File (0-7) of a pawn that just moved two squares, or -1.</summary>
        public readonly int enPassantFile;
        /// <summary>Bits: 1 white kingside, 2 white queenside, 4 black kingside, 8 black queenside.</summary>
        public readonly int castlingRights;
        public readonly int fiftyMoveCounter;
        public readonly ulong zobristKey;

        public GameState (int capturedPieceType, int enPassantFile, int castlingRights, int fiftyMoveCounter, ulong zobristKey)
        {
            this.capturedPieceType = capturedPieceType;
            this.enPassantFile = enPassantFile;
            this.castlingRights = castlingRights;
            this.fiftyMoveCounter = fiftyMoveCounter;
            this.zobristKey = zobristKey;
        }

        public bool HasKingsideCastleRight (bool white) => (castlingRights & (white ? 1 : 4)) != 0;

        public bool HasQueensideCastleRight (bool white) => (castlingRights & (white ? 2 : 8)) != 0;
    }
}

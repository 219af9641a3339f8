namespace Chess.Core
{
    /// <summary>
    /// Random keys whose XOR identifies a position (pieces, side to move, castling, en passant), for
    /// repetition detection.
    /// </summary>
    public static class Zobrist
    {
        // [piece][square]; piece codes go up to Black | King = 14.
        public static readonly ulong[,] piecesArray = new ulong[15, 64];
        public static readonly ulong[] castlingRights = new ulong[16];
        // Index 0 is "no en passant file", files are 1 to 8.
        public static readonly ulong[] enPassantFile = new ulong[9];
        public static readonly ulong sideToMove;

        static Zobrist ()
        {
            // A fixed seed gives the same keys on every run.
            System.Random rng = new System.Random (29426028);
            for (int piece = 0; piece < 15; piece++) {
                for (int square = 0; square < 64; square++) {
                    piecesArray[piece, square] = RandomKey (rng);
                }
            }
            for (int i = 0; i < castlingRights.Length; i++) {
                castlingRights[i] = RandomKey (rng);
            }
            for (int i = 1; i < enPassantFile.Length; i++) {
                enPassantFile[i] = RandomKey (rng);
            }
            sideToMove = RandomKey (rng);
        }

        static ulong RandomKey (System.Random rng)
        {
            byte[] buffer = new byte[8];
            rng.NextBytes (buffer);
            return System.BitConverter.ToUInt64 (buffer, 0);
        }

        public static ulong CalculateZobristKey (Board board)
        {
            ulong key = 0;
            for (int square = 0; square < 64; square++) {
                if (board.Square[square] != Piece.None) {
                    key ^= piecesArray[board.Square[square], square];
                }
            }
            key ^= enPassantFile[board.CurrentGameState.enPassantFile + 1];
            if (!board.IsWhiteToMove) {
                key ^= sideToMove;
            }
            key ^= castlingRights[board.CurrentGameState.castlingRights];
            return key;
        }
    }
}

/*
 * Scores a board by summing, for each colour, fixed piece values plus square bonuses over its
 * piece lists and a king placement term, then returning white minus black, negated when black is
 * to move. It reads only the piece lists, king squares and side to move.
 */
namespace Chess.Core
{
    /// <summary>
    /// Material plus a small positional bonus, in centipawns, from the side to move's point of view.
    /// </summary>
    public static class Evaluation
    {
        public const int PawnValue = 100;
        public const int KnightValue = 300;
        public const int BishopValue = 320;
        public const int RookValue = 500;
        public const int QueenValue = 900;

        public static int PieceValue (int pieceType)
        {
            switch (pieceType) {
                case Piece.Pawn: return PawnValue;
                case Piece.Knight: return KnightValue;
                case Piece.Bishop: return BishopValue;
                case Piece.Rook: return RookValue;
                case Piece.Queen: return QueenValue;
                // Kings and empty codes score 0; the king is scored separately through its
                // centrality.
                default: return 0;
            }
        }

        public static int Evaluate (Board board)
        {
            int white = EvaluateSide (board, Board.WhiteIndex);
            int black = EvaluateSide (board, Board.BlackIndex);
            return (white - black) * (board.IsWhiteToMove ? 1 : -1);
        }

        static int EvaluateSide (Board board, int colourIndex)
        {
            int score = 0;
            // The endgame test is that neither colour has a queen left.
            bool endgame = board.queens[0].Count + board.queens[1].Count == 0;
            for (int type = Piece.Pawn; type <= Piece.Queen; type++) {
                PieceList list = board.GetPieceList (type, colourIndex);
                for (int i = 0; i < list.Count; i++) {
                    score += PieceValue (type) + PositionBonus (type, list[i], colourIndex);
                }
            }
            // The king hides in the middlegame and comes to the centre once the queens are off.
            int kingCentre = Centrality (board.KingSquare[colourIndex]);
            score += endgame ? kingCentre * 4 : -kingCentre * 4;
            return score;
        }

        static int PositionBonus (int pieceType, int square, int colourIndex)
        {
            int rank = BoardHelper.RankIndex (square);
            // Counts ranks advanced from that colour's pawn start rank: on rank index 4 a white
            // pawn scores 3 and a black one 2.
            int advance = colourIndex == Board.WhiteIndex ? rank - 1 : 6 - rank;
            switch (pieceType) {
                case Piece.Pawn: return advance * 8 + Centrality (square);
                case Piece.Knight: return Centrality (square) * 5 - 10;
                case Piece.Bishop: return Centrality (square) * 3;
                // Advance 5 is that side's seventh rank, worth 15 to a rook.
                case Piece.Rook: return advance == 5 ? 15 : 0;
                case Piece.Queen: return Centrality (square);
                default: return 0;
            }
        }

        /// <summary>0 on the rim, 6 in the four centre squares.</summary>
        static int Centrality (int square)
        {
            int file = BoardHelper.FileIndex (square);
            int rank = BoardHelper.RankIndex (square);
            // Distance to the nearer file edge plus distance to the nearer rank edge: e4 (file 4,
            // rank 3) gives 3 + 3 = 6, and a1 gives 0.
            return System.Math.Min (file, 7 - file) + System.Math.Min (rank, 7 - rank);
        }
    }
}

/*
 * Turns a board into a Result and interprets Results for callers. GetGameState tries its checks in
 * a fixed order and returns the first that matches: no position, no legal moves (mate or
 * stalemate), the fifty-move counter, threefold repetition by Zobrist key, then material.
 * DrawByArbiter and the two timeouts are never produced here; they come from callers, and
 * TryGetWinner, IsDraw and GetResultDescription only read the Result they are given.
 */
using Chess.Core;

namespace Chess.Game
{
    /// <summary>
    /// The state of a game after the last move: still playing, a mate, or one of the draws.
    /// </summary>
    public static class GameResult
    {
        public enum Result
        {
            None,
            Playing,
            WhiteIsMated,
            BlackIsMated,
            Stalemate,
            Repetition,
            FiftyMoveRule,
            InsufficientMaterial,
            DrawByArbiter,
            WhiteTimeout,
            BlackTimeout
        }

        /// <summary>None before a position is loaded. Mate and stalemate are checked before the draws by rule.</summary>
        public static Result GetGameState (Board board)
        {
            if (board.Square == null) {
                return Result.None;
            }
            // A full move list is built only to test whether it is empty. With no moves, the side
            // to move has lost if it is in check, so white to move gives WhiteIsMated; otherwise
            // it is stalemate. Because this runs first, a mate still wins even when the fifty-move
            // or repetition threshold is also reached.
            if (new MoveGenerator ().GenerateMoves (board).Count == 0) {
                if (board.IsInCheck ()) {
                    return board.IsWhiteToMove ? Result.WhiteIsMated : Result.BlackIsMated;
                }
                return Result.Stalemate;
            }
            if (board.FiftyMoveCounter >= 100) {
                return Result.FiftyMoveRule;
            }
            int repetitions = 0;
            // Counts the history keys equal to the current key, and three matches are needed.
            // Positions are compared only by Zobrist key.
            foreach (ulong key in board.RepetitionPositionHistory) {
                if (key == board.ZobristKey) {
                    repetitions++;
                }
            }
            if (repetitions >= 3) {
                return Result.Repetition;
            }
            if (IsInsufficientMaterial (board)) {
                return Result.InsufficientMaterial;
            }
            return Result.Playing;
        }

        /// <summary>
        /// Neither side can mate: no pawns, rooks or queens, and at most one minor piece on the board, or
        /// one bishop each on squares of the same colour.
        /// </summary>
        static bool IsInsufficientMaterial (Board board)
        {
            for (int i = 0; i < 2; i++) {
                if (board.pawns[i].Count > 0 || board.rooks[i].Count > 0 || board.queens[i].Count > 0) {
                    return false;
                }
            }
            // With no pawns, rooks or queens left, king and knight against king gives minors 1 and
            // a draw. Two knights give minors 2 with no bishops, so they fall through to false.
            int minors = board.knights[0].Count + board.knights[1].Count + board.bishops[0].Count + board.bishops[1].Count;
            if (minors <= 1) {
                return true;
            }
            // Two bishops on one side fail this test. With one bishop each, light square against
            // light square is a draw, and light against dark is not.
            if (minors == 2 && board.bishops[0].Count == 1 && board.bishops[1].Count == 1) {
                int white = board.bishops[0][0], black = board.bishops[1][0];
                return BoardHelper.LightSquare (BoardHelper.FileIndex (white), BoardHelper.RankIndex (white))
                    == BoardHelper.LightSquare (BoardHelper.FileIndex (black), BoardHelper.RankIndex (black));
            }
            return false;
        }

        /// <summary>
        /// The mated or timed-out side loses to the other colour. For every other result, winner is
        /// still set to White to fill the out parameter, so it means nothing unless the method
        /// returns true.
        /// </summary>
        public static bool TryGetWinner (Result result, out PieceColour winner)
        {
            switch (result) {
                case Result.WhiteIsMated:
                case Result.WhiteTimeout:
                    winner = PieceColour.Black;
                    return true;
                case Result.BlackIsMated:
                case Result.BlackTimeout:
                    winner = PieceColour.White;
                    return true;
                default:
                    winner = PieceColour.White;
                    return false;
            }
        }

        /// <summary>
        /// None, Playing, both mates and both timeouts return false.
        /// </summary>
        public static bool IsDraw (Result result)
        {
            return result == Result.Stalemate || result == Result.Repetition || result == Result.FiftyMoveRule
                || result == Result.InsufficientMaterial || result == Result.DrawByArbiter;
        }

        public static string GetResultDescription (Result result)
        {
            switch (result) {
                case Result.Playing: return "The game is in progress.";
                case Result.WhiteIsMated: return "Black wins by checkmate.";
                case Result.BlackIsMated: return "White wins by checkmate.";
                case Result.Stalemate: return "Draw by stalemate.";
                case Result.Repetition: return "Draw by threefold repetition.";
                case Result.FiftyMoveRule: return "Draw by the 50 move rule.";
                case Result.InsufficientMaterial: return "Draw by insufficient material.";
                case Result.DrawByArbiter: return "Draw declared by the arbiter.";
                case Result.WhiteTimeout: return "Black wins on time.";
                case Result.BlackTimeout: return "White wins on time.";
                // None and any value outside the enum give an empty string.
                default: return string.Empty;
            }
        }
    }
}

/*
 * Captures a finished game's result with its winner and draw flags, all derived once from the
 * result through GameResult.
 */
using Chess.Core;
using Chess.Game;

namespace Chess.Game {
    public readonly struct GameOverInfo {
        public readonly GameResult.Result result;
        public readonly bool hasWinner;
        public readonly PieceColour winner;
        public readonly bool isDraw;

        public GameOverInfo(GameResult.Result result) {
            this.result = result;
            hasWinner = GameResult.TryGetWinner(result, out PieceColour winner);
            // winner is meaningful only when hasWinner is true.
            this.winner = winner;
            isDraw = GameResult.IsDraw(result);
        }

    }
}

/*
 * Keeps lifetime win, loss and draw counts in PlayerPrefs for human-versus-AI games, counted from
 * the human's side. RecordGameOver filters the game, classifies the result through GameResult and
 * bumps one counter. CurrentStats reads all three counters again on every access and gives zero
 * for any missing key.
 */
using UnityEngine;

namespace Chess.Game {
    public class ChessStatsManager : MonoBehaviour
    {
        /// <summary>
        /// An immutable snapshot: its values don't change when later games are recorded.
        /// </summary>
        public readonly struct Stats
        {
            public readonly int wins;
            public readonly int losses;
            public readonly int draws;

            public Stats (int wins, int losses, int draws)
            {
                this.wins = wins;
                this.losses = losses;
                this.draws = draws;
            }
        }

        const string WinsKey = "Chess.Stats.Wins";
        const string LossesKey = "Chess.Stats.Losses";
        const string DrawsKey = "Chess.Stats.Draws";
        
        static ChessStatsManager instance;
        public static ChessStatsManager Instance => instance;

        public Stats CurrentStats => new Stats (
            PlayerPrefs.GetInt (WinsKey, 0),
            PlayerPrefs.GetInt (LossesKey, 0),
            PlayerPrefs.GetInt (DrawsKey, 0)
        );

        void Awake ()
        {
            // The most recently awakened instance becomes Instance, and nothing clears it on
            // destroy.
            instance = this;
        }

        public bool ShouldRecordStats(GameManager.PlayerType whitePlayerType, GameManager.PlayerType blackPlayerType)
        {
            // Only mixed games count. Human-versus-human and AI-versus-AI both return false.
            return (whitePlayerType == GameManager.PlayerType.Human && blackPlayerType == GameManager.PlayerType.AI)
                || (whitePlayerType == GameManager.PlayerType.AI && blackPlayerType == GameManager.PlayerType.Human);
        }

        public void RecordGameOver (GameResult.Result result, GameManager.PlayerType whitePlayerType, GameManager.PlayerType blackPlayerType)
        {
            // None and Playing are not finished results, so nothing is counted.
            if (!ShouldRecordStats (whitePlayerType, blackPlayerType) || result == GameResult.Result.None || result == GameResult.Result.Playing) {
                return;
            }
            if (GameResult.IsDraw (result)) {
                Increment (DrawsKey);
                return;
            }
            if (!GameResult.TryGetWinner (result, out Core.PieceColour winner)) {
                // A result that is not a draw and has no winner according to GameResult is dropped
                // without counting.
                return;
            }
            // True when the human played the winning colour. For example, with white AI, black
            // human and black winning, the test is false == false, which is true, so it counts as
            // a win.
            bool humanWon = (whitePlayerType == GameManager.PlayerType.Human) == (winner == Core.PieceColour.White);
            Increment (humanWon ? WinsKey : LossesKey);
        }

        void Increment (string key)
        {
            PlayerPrefs.SetInt (key, PlayerPrefs.GetInt (key, 0) + 1);
            // Save writes each increment to storage at once.
            PlayerPrefs.Save ();
        }
    }
}

/*
 * Serializable snapshot of an unfinished game: start FEN, moves as integers, player setup, AI
 * difficulty and board orientation.
 */
using System;
using Chess.Game;

namespace Chess.Save {
    [Serializable]
    public class ChessGameSaveData
    {
        public string startFen;
        public int[] moveValues;
        public GameManager.PlayerType whitePlayerType;
        public GameManager.PlayerType blackPlayerType;
        public AISettings.AIDifficulty aiDifficulty;
        public bool whiteIsBottom;
    }
}

using System;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// The assets of one puzzle: its name (also its best-time key) and its board prefab.
    /// </summary>
    [Serializable]
    public class GameTypeAssetsDTO
    {
        public string GameName;
        public BoardManager BoardPrefab;
    }
}

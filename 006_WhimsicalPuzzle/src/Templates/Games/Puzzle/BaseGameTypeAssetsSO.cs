using System.Collections.Generic;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// The list of puzzles a game offers, and the button the select popup builds for each.
    /// </summary>
    public abstract class BaseGameTypeAssetsSO : ScriptableObject
    {
        public GameTypeSelectBtn GameTypeSelectBtnPrefab;

        public abstract List<GameTypeAssetsDTO> GameTypeAssetsDTOs { get; }
    }
}

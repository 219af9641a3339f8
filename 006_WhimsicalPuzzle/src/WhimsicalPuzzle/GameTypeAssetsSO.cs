/*
 * ScriptableObject that lists this puzzle's game types, each with an image and an index, and
 * exposes them to the template as base-typed DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WhimsicalPuzzle
{
    [CreateAssetMenu(fileName = "WhimsicalPuzzle_GameTypeAssetsSO", menuName = "ScriptableObjects/Games/WhimsicalPuzzle/Game Types Assets")]
    public class GameTypeAssetsSO : Templates.Games.Puzzle.BaseGameTypeAssetsSO
    {
        public List<GameTypeAssetsDTO> GameTypesAssets;

        /// <summary>
        /// Each read builds a new list over the same entries, so changing that list leaves
        /// GameTypesAssets unchanged.
        /// </summary>
        public override List<Templates.Games.Puzzle.GameTypeAssetsDTO> GameTypeAssetsDTOs { get => GameTypesAssets.ToList<Templates.Games.Puzzle.GameTypeAssetsDTO>(); }
    }

    [System.Serializable]
    public class GameTypeAssetsDTO : Templates.Games.Puzzle.GameTypeAssetsDTO
    {
        public Sprite GameImg;
        public int GameIndex;
    }
}

using Advent.Core;
using System;

namespace Templates.Games.Puzzle
{
    [Serializable]
    public class GameSelectStateDTO : BaseStateDTO
    {
        public BaseGameTypeAssetsSO GameTypeAssetsSO;

        /// <summary>
        /// NonSerialized keeps the runtime manager and the callback out of the saved state; only
        /// the asset reference is stored.
        /// </summary>
        [NonSerialized]
        public EventManager EventManager;

        [NonSerialized]
        public Action<GameTypeAssetsDTO> OnGameTypeSelected;
    }
}

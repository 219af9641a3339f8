/*
 * Popup that builds one selection button per game type in its ScriptableObject, forwards the
 * chosen type to the DTO callback, then destroys the buttons and hides.
 */
using System;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class GameTypeSelectPopup : BasePopup<GameTypeSelectPopupDTO>
    {
        [SerializeField]
        private Transform _gameTypesContainer;

        public override void Initialize(GameTypeSelectPopupDTO dto)
        {
            base.Initialize(dto);
            GenerateGameTypes();
        }

        /// <summary>
        /// Buttons subscribe before Initialize so no click is missed; each Initialize of the popup
        /// adds a full new set under the container.
        /// </summary>
        protected virtual void GenerateGameTypes()
        {
            foreach (GameTypeAssetsDTO gameTypeAsset in _dto.GameTypeAssetsSO.GameTypeAssetsDTOs)
            {
                var gameTypeBtn = GameObject.Instantiate(_dto.GameTypeAssetsSO.GameTypeSelectBtnPrefab, _gameTypesContainer);
                gameTypeBtn.OnGameTypeSelected += OnGameTypeSelected;
                gameTypeBtn.Initialize(gameTypeAsset);
            }
        }

        public virtual void OnGameTypeSelected(GameTypeAssetsDTO gameType)
        {
            // The callback may already hide the popup, so inactive buttons are found too and a
            // reopened popup builds a fresh set in GenerateGameTypes.
            _dto?.OnGameTypeSelected?.Invoke(gameType);

            // This collects every Button under the container, including ones that were not
            // generated here.
            var btns = _gameTypesContainer.GetComponentsInChildren<UnityEngine.UI.Button>(true);
            foreach (var btn in btns)
            {
                GameObject.Destroy(btn.gameObject);
            }

            Hide();
        }

        /// <summary>
        /// Acts as if the first game type was clicked; the list must not be empty, since index 0 is
        /// read.
        /// </summary>
        public void SelectFirstGame()
        {
            OnGameTypeSelected(_dto.GameTypeAssetsSO.GameTypeAssetsDTOs[0]);
        }
    }

    public class GameTypeSelectPopupDTO : BasePopupDTO
    {
        public BaseGameTypeAssetsSO GameTypeAssetsSO;
        public Action<GameTypeAssetsDTO> OnGameTypeSelected;
    }
}

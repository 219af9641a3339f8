/*
 * A button for one game type that shows the game's name and raises OnGameTypeSelected with that
 * game's DTO when clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Templates.Games.Puzzle
{
    public class GameTypeSelectBtn : MonoBehaviour
    {
        public event Action<GameTypeAssetsDTO> OnGameTypeSelected;

        private GameTypeAssetsDTO _dto;

        [SerializeField]
        protected Button _button;

        [SerializeField]
        protected TextMeshProUGUI _text;

        public virtual void Initialize(GameTypeAssetsDTO dto)
        {
            _dto = dto;
            // Each call adds another click listener, so initializing the same button twice raises
            // the event twice per click.
            _button.onClick.AddListener(OnClickCallback);

            if (_text != null) _text.text = dto.GameName;
        }

        protected virtual void OnClickCallback()
        {
            OnGameTypeSelected?.Invoke(_dto);
        }
    }
}

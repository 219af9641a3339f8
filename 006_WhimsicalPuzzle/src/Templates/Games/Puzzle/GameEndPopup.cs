/*
 * Shows the end-of-round popup with the round and best times and routes its three buttons to
 * callbacks in its DTO. Each button handler runs its callback and then hides the popup. A null DTO
 * or a null callback only hides it.
 */
using System;
using Templates.Popups;
using TMPro;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class GameEndPopup : BaseGameWonPopup<GameEndPopupDTO>
    {
        [SerializeField]
        private TextMeshProUGUI _timeTxt;
        private CanvasGroup canvas;

        public override void Show()
        {
            base.Show();

            // The times arrive already formatted; UIManager fills them from TimersView as "mm:ss"
            // strings.
            if (_timeTxt != null) _timeTxt.text = $"Time: {_dto.CurrentTime} | Best Time: {_dto.BestTime}";
        }

        public virtual void OnDonePlayingClicked()
        {
            // Only the done-playing path clears the chosen game type before its callback runs.
            GameStateMachine.DiscardSelectedGameType();
            _dto?.OnDonePlayingClicked?.Invoke();
            Hide();
        }

        public virtual void OnPlayAgainClicked()
        {
            _dto?.OnPlayAgainClicked?.Invoke();
            Hide();
        }

        public virtual void OnSelectPuzzleClicked()
        {
            _dto?.OnSelectPuzzleClicked?.Invoke();
            Hide();
        }
    }

    public class GameEndPopupDTO : BasePopupDTO
    {
        public Action OnDonePlayingClicked;
        public Action OnPlayAgainClicked;
        public Action OnSelectPuzzleClicked;

        public string BestTime;
        public string CurrentTime;
    }
}

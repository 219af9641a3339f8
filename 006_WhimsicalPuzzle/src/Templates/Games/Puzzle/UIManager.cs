/*
 * Routes puzzle events from EventManager.instance to the screen: the game-select popup, the
 * end-of-round popup, the options panel and the in-game controls. Initialize hooks four events and
 * starts in the menu layout. PlayStateStarted records the chosen game, hides the select popup,
 * shows the play controls and restarts TimersView for that game's name under _gamePrefKey. The
 * public ShowHint and ShowOptions methods dispatch events rather than acting directly, so
 * BoardManager handles the hint flash and this class's own listener toggles the options panel.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Templates.Games.Puzzle
{
    public class UIManager : BaseUIManager
    {
        [SerializeField]
        private ConfirmModal _resetModal;

        [SerializeField]
        protected GameTypeSelectPopup _gameSelectPopup;

        [Space(10)]
        [SerializeField]
        private GameEndPopup _gameEndPopup;

        [Space(10)]
        [SerializeField]
        protected GameObject _resetButton;

        [SerializeField]
        protected GameObject _hintButton;

        [SerializeField]
        protected GameObject _backButtonMenu;

        [SerializeField]
        protected GameObject _backButtonGame;

        [SerializeField]
        protected GameObject _gameUI;


        [SerializeField]
        protected GameObject _gameOptionsPopup;

        [Space(10)]
        [SerializeField]
        private TimersView _timersView;

        [Space(10)]
        [SerializeField]
        private string _gamePrefKey;

        protected GameTypeAssetsDTO _gameTypeSelected;

        public override void Initialize()
        {
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.ShowGameSelectPopup, OnShowGameSelectPopup);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateStarted, OnPlayStateStarted);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.ShowGameOptionsPopup, OnShowGameOptionsPopup);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.ShowGameFinishedPopup, OnShowGameFinishedPopup);

            // Starts with the play controls hidden and the menu back button shown.
            SetUIActive(false);
        }

        public virtual void ShowHint()
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.FlashHintImage, null);
        }

        public virtual void ShowOptions()
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowGameOptionsPopup, null);
        }

        /// <summary>
        /// The payload must be a GameEndPopupDTO. Times are read when the popup shows, so the best
        /// time includes this round only if PlayStateEnded reached TimersView first.
        /// </summary>
        protected virtual void OnShowGameFinishedPopup(object e)
        {
            var dto = (GameEndPopupDTO)e;
            dto.BestTime = _timersView.BestTime;
            dto.CurrentTime = _timersView.CurrentTime;

            _gameEndPopup.Initialize(dto);
            _gameEndPopup.Show();
        }

        protected virtual void OnShowGameOptionsPopup(object e)
        {
            // Each dispatch flips the panel, judged by activeInHierarchy, so a panel under an
            // inactive parent reads as hidden and is set active.
            _gameOptionsPopup.SetActive(!_gameOptionsPopup.activeInHierarchy);
        }

        /// <summary>
        /// The payload must be a GameTypeAssetsDTO; its GameName selects which stored best time
        /// TimersView loads.
        /// </summary>
        protected virtual void OnPlayStateStarted(object e)
        {
            var dto = (GameTypeAssetsDTO)e;
            _gameTypeSelected = dto;

            if (_gameSelectPopup)
            {
                _gameSelectPopup.Hide();
            }

            SetUIActive(true);
            _timersView.Initialize(_gamePrefKey, dto.GameName);
        }

        /// <summary>
        /// The two back buttons swap: the game one shows during play, the menu one otherwise.
        /// </summary>
        protected virtual void SetUIActive(bool active)
        {
            _resetButton.SetActive(active);
            _hintButton.SetActive(active);
            _gameUI.gameObject.SetActive(active);
            _backButtonGame.SetActive(active);
            _backButtonMenu.SetActive(!active);
        }

        protected virtual void OnShowGameSelectPopup(object e)
        {
            var dto = (GameTypeSelectPopupDTO)e;

            _gameSelectPopup.Initialize(dto);
            _gameSelectPopup.Show();
        }

        /// <summary>
        /// Confirming reloads the active scene by name, which restarts the whole game; cancelling
        /// does nothing.
        /// </summary>
        public virtual void ShowResetConfirmModal()
        {
            _resetModal.SetupModal(() =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }, () =>
            {

            });
            _resetModal.showModal();
        }

        /// <summary>
        /// Removes the four listeners added in Initialize.
        /// </summary>
        public override void Dispose()
        {
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.ShowGameSelectPopup, OnShowGameSelectPopup);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PlayStateStarted, OnPlayStateStarted);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.ShowGameFinishedPopup, OnShowGameFinishedPopup);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.ShowGameOptionsPopup, OnShowGameOptionsPopup);
        }
    }
}

using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// Runs a puzzle game: the select state until a puzzle is chosen, then its play state, then
    /// the end popup. The chosen puzzle is static, so it survives a reload of the scene (reset,
    /// options) until it is discarded.
    /// </summary>
    public class GameStateMachine : MonoBehaviour
    {
        [SerializeField]
        protected GameSelectStateDTO _gameSelectStateDTO;

        [SerializeField]
        protected PlayableStateDTO _gamePlayableStateDTO;

        protected static GameTypeAssetsDTO _gameTypeSelected;

        public IGameState CurrentActiveState { get; private set; }

        protected virtual void Start()
        {
            if (_gameTypeSelected != null)
            {
                StartGamePlayState(_gameTypeSelected);
            }
            else
            {
                StartGameSelectState();
            }
        }

        protected void ChangeState(IGameState state)
        {
            CurrentActiveState?.Exit();
            CurrentActiveState = state;
            CurrentActiveState.Enter();
        }

        protected void StartGameSelectState()
        {
            _gameSelectStateDTO.EventManager = EventManager.instance;
            _gameSelectStateDTO.OnGameTypeSelected = StartGamePlayState;
            ChangeState(new GameSelectState(_gameSelectStateDTO));
        }

        protected virtual void StartGamePlayState(GameTypeAssetsDTO gameType)
        {
            _gameTypeSelected = gameType;

            _gamePlayableStateDTO.GameTypeSelected = gameType;
            _gamePlayableStateDTO.EventManager = EventManager.instance;
            _gamePlayableStateDTO.OnGameEnded = OnGameEndedCallback;
            ChangeState(new PlayableState(_gamePlayableStateDTO));
        }

        /// <summary>
        /// Opens the end popup: done goes back to the last hub, play again starts the same puzzle
        /// anew, select puzzle goes back to the select state.
        /// </summary>
        protected virtual void OnGameEndedCallback()
        {
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowGameFinishedPopup, new GameEndPopupDTO
            {
                OnDonePlayingClicked = () => SceneNavigator.GoToLastHub(),
                OnPlayAgainClicked = () => StartGamePlayState(_gameTypeSelected),
                OnSelectPuzzleClicked = StartGameSelectState
            });
        }

        public static void DiscardSelectedGameType()
        {
            _gameTypeSelected = null;
        }
    }
}

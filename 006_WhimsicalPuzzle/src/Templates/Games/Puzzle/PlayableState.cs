/*
 * Game state that runs one round: Enter builds the board from the selected game's prefab, creates
 * the logic manager over it and announces PlayStateStarted with the selected game type. When the
 * logic manager ends the game, PlayStateEnded goes out with no payload and the DTO's OnGameEnded
 * runs. Exit disposes both managers, so it needs Enter to have run first.
 */
using Advent.Core;
using System;
using Templates.Games;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class PlayableState : BaseGameState<PlayableStateDTO>
    {
        protected LogicManager _logicManager;
        protected BoardManager _boardManager;

        public PlayableState(PlayableStateDTO dto) : base(dto)
        {

        }

        public override void Enter()
        {
            if (IsCurrentStatus(StateStatus.Running))
            {
                return;
            }

            // The board comes first because the logic manager's DTO takes the created board.
            InitializeBoardManager();
            InitializeLogicManager();

            _dto.OnboardingManager.enabled = true;

            // UIManager reads this payload as a GameTypeAssetsDTO.
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlayStateStarted, _dto.GameTypeSelected);

            base.Enter();
        }

        protected virtual void InitializeBoardManager()
        {
            BoardManagerDTO boardDTO = new BoardManagerDTO
            {
                GameTypeSelected = _dto.GameTypeSelected,
                EventManager = _dto.EventManager
            };

            _boardManager = GameObject.Instantiate(_dto.GameTypeSelected.BoardPrefab, _dto.BoardContainer);
            _boardManager.Initialize(boardDTO);
        }

        protected virtual void InitializeLogicManager()
        {
            LogicManagerDTO dto = new LogicManagerDTO
            {
                BoardManager = _boardManager,
                GameTypeSelected = _dto.GameTypeSelected
            };

            _logicManager = new LogicManager(dto);
            _logicManager.OnGameEnded += OnGameEndedCallback;
            _logicManager.Initialize();
        }

        /// <summary>
        /// Snaps the board back to its start layout and ends the round at once, without the logic
        /// manager.
        /// </summary>
        public void DevEndGame()
        {
            _boardManager.ResetBoardToStartPosition();
            OnGameEndedCallback();
        }

        /// <summary>
        /// Event listeners such as TimersView and BoardManager react before the state's own
        /// callback runs.
        /// </summary>
        protected virtual void OnGameEndedCallback()
        {
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlayStateEnded, null);
            _dto.OnGameEnded?.Invoke();
        }

        public override void Exit()
        {
            _boardManager.Dispose();
            _logicManager.Dispose();
            base.Exit();
        }
    }

    [Serializable]
    public class PlayableStateDTO : BaseStateDTO
    {
        public Transform BoardContainer;
        /// <summary>
        /// Fields marked NonSerialized are set in code at runtime; the others come from the
        /// inspector.
        /// </summary>
        [NonSerialized]
        public GameTypeAssetsDTO GameTypeSelected;

        [NonSerialized]
        public EventManager EventManager;

        [NonSerialized]
        public Action OnGameEnded;

        public OnboardingManager OnboardingManager;
    }
}

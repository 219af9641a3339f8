/*
 * Specializes the puzzle state machine so play begins at once with the game type at GameIndex.
 * Start does not call the base Start, so nothing is selected before play. StartGamePlayState
 * builds a PlayableStateDTO wired to the shared EventManager and to the board container and
 * onboarding manager of the existing playable DTO. It keeps that DTO in PlayState and switches to
 * the new PlayableState. On game end it also dispatches "VictoryAnimationTriggered", and
 * GameSelect removes the board and returns to game selection.
 */
using Advent.Core;
using Templates.Games.Puzzle;
using UnityEngine;

namespace WhimsicalPuzzle
{
    public class GameStateMachine : Templates.Games.Puzzle.GameStateMachine
    {
        public PlayableStateDTO PlayState;
        public int GameIndex;
        protected override void Start() //Overriding the Start to get the desired gameplay
        {
            // An index past the end of GameTypeAssetsDTOs throws here, before any state is
            // entered.
            _gameTypeSelected = _gameSelectStateDTO.GameTypeAssetsSO.GameTypeAssetsDTOs[GameIndex]; //Hardcoding it for the game selected by default
            StartGamePlayState(_gameTypeSelected);
        }

        /// <summary>
        /// The cast throws if the active state is not a PlayableState.
        /// </summary>
        public void DevEndGame()
        {
            ((PlayableState)CurrentActiveState).DevEndGame();
        }

        protected override void OnGameEndedCallback()
        {
            base.OnGameEndedCallback();
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);
        }

        protected override void StartGamePlayState(Templates.Games.Puzzle.GameTypeAssetsDTO gameType)
        {
            _gameTypeSelected = gameType;

            PlayableStateDTO playableStateDTO = new PlayableStateDTO();
            playableStateDTO.GameTypeSelected = gameType;
            playableStateDTO.EventManager = EventManager.instance;
            playableStateDTO.OnGameEnded += OnGameEndedCallback;
            playableStateDTO.BoardContainer = _gamePlayableStateDTO.BoardContainer;
            playableStateDTO.OnboardingManager = _gamePlayableStateDTO.OnboardingManager;
            // PlayState is set before ChangeState, and OptionsPopup reads its EventManager and
            // GameTypeSelected when dispatching the hint event.
            PlayState = playableStateDTO;
            ChangeState(new PlayableState(playableStateDTO));
        }
        
        public void GameSelect()
        {
            // Only the first child of the board container is destroyed, and Unity defers Destroy
            // until the end of the frame.
            Destroy(_gamePlayableStateDTO.BoardContainer.GetChild(0).gameObject);
            DiscardSelectedGameType();
            StartGameSelectState();
        }
    }
}

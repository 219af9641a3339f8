/*
 * A play state that swaps in the WhimsicalPuzzle LogicManager. It builds the manager's DTO from
 * the board manager and the chosen game type, subscribes to its game end, and then initializes it.
 */
using System;
using Advent.Core;
using Templates.Games;
using Templates.Games.Puzzle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

namespace WhimsicalPuzzle
{
    public class PlayableState : Templates.Games.Puzzle.PlayableState
    {
        public PlayableState(PlayableStateDTO dto) : base(dto) {}
        protected override void InitializeLogicManager()
        {
            LogicManagerDTO logicManagerDTO = new LogicManagerDTO();
            logicManagerDTO.BoardManager = _boardManager;
            // Only these two DTO fields are filled, and the rest keep their defaults.
            logicManagerDTO.GameTypeSelected = _dto.GameTypeSelected;
            
            _logicManager = new LogicManager(logicManagerDTO);
            _logicManager.OnGameEnded += OnGameEndedCallback;
            _logicManager.Initialize();
        }

    }
}

using Advent.Core;
using System;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// The rules of a puzzle: a piece released near one of its slots is placed there, and the game
    /// ends when the end condition holds for the board.
    /// </summary>
    public class LogicManager : IManager
    {
        public event Action OnGameEnded;

        protected LogicManagerDTO _dto;

        protected IEndGameCondition _endGameCondition = new AllPuzzlePiecesPlacedCondition();

        public LogicManager(LogicManagerDTO dto)
        {
            _dto = dto;
        }

        public virtual void Initialize()
        {
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragEnded, OnPuzzlePieceDragEndedEvent);
        }

        public virtual void Dispose()
        {
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragEnded, OnPuzzlePieceDragEndedEvent);
        }

        /// <summary>
        /// The event manager outlives scenes: a logic manager whose board went with a reloaded
        /// scene stops listening instead of playing the new board's drops.
        /// </summary>
        private void OnPuzzlePieceDragEndedEvent(object e)
        {
            if (_dto.BoardManager == null)
            {
                Dispose();
                return;
            }

            OnPuzzlePieceDragEnded((PuzzlePieceController)e);
        }

        protected virtual void OnPuzzlePieceDragEnded(PuzzlePieceController puzzlePiece)
        {
            if (!CanPlacePuzzleToSlot(puzzlePiece, out BoardSlotController boardSlot))
            {
                return;
            }

            puzzlePiece.SetOnFinalPosition(boardSlot);
            boardSlot.AssignPuzzlePiece(puzzlePiece);

            if (_endGameCondition.IsTrue(_dto.BoardManager))
            {
                GameEnded();
            }
        }

        /// <summary>
        /// True when the nearest of the piece's slots is within the board's snap distance.
        /// </summary>
        protected bool CanPlacePuzzleToSlot(PuzzlePieceController puzzlePiece, out BoardSlotController boardSlot)
        {
            boardSlot = _dto.BoardManager.GetClosestBoardSlot(puzzlePiece, out float distance);
            return boardSlot != null && distance <= _dto.BoardManager.SnapDistance;
        }

        /// <summary>
        /// The game is over: later drops are no longer played.
        /// </summary>
        protected void GameEnded()
        {
            Dispose();
            OnGameEnded?.Invoke();
        }
    }
}

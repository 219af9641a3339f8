/*
 * Handles a dropped puzzle piece. If the piece can be placed and the target is a slot on another
 * piece, it joins the two pieces and shifts every linked piece so the group keeps the base piece's
 * offset from its board slot. Otherwise it settles the piece on a board slot. Each path dispatches
 * its own sound event, and then the end condition is checked to finish the game.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using Templates.Games.Puzzle;
using UnityEngine;
using static Templates.Games.Puzzle.TemplatePuzzleEvents;

namespace WhimsicalPuzzle
{
    public class LogicManager : Templates.Games.Puzzle.LogicManager
    {
        
        public WhimsySFX sfx;
        public LogicManager(LogicManagerDTO dto) : base(dto)
        {}
        
        protected override void OnPuzzlePieceDragEnded(Templates.Games.Puzzle.PuzzlePieceController puzzlePiece)
        {
            // When placement is refused, nothing else runs: no sound and no end-of-game check.
            if (!CanPlacePuzzleToSlot(puzzlePiece, out var nearbyBoardSlot))
            {
                return;
            }

            if(nearbyBoardSlot is PuzzleSlotController slot) //means puzzle is snapable
            {
                // The slot's parent must carry a PuzzlePieceController, or basePuzzlePiece is null
                // and the calls below throw.
                PuzzlePieceController basePuzzlePiece = slot.transform.parent.GetComponent<PuzzlePieceController>();
                PuzzlePieceController currentDraggingPuzzle = (PuzzlePieceController)puzzlePiece;
                currentDraggingPuzzle.SetOnPuzzleSlot(slot, basePuzzlePiece);
                EventManager.instance.DispatchEvent("WHIMSY_SNAP_SFX", null);
                // The set gathers the linked pieces of both sides once each, even where the two
                // groups overlap.
                HashSet<PuzzlePieceController> bunch = new HashSet<PuzzlePieceController>();
                currentDraggingPuzzle.GetLinks(ref bunch);
                basePuzzlePiece.GetLinks(ref bunch);
                // For example, a base piece at (5,2) whose first slot is at (3,2) gives (2,0), so
                // each linked piece moves to its own first slot plus (2,0). BoardSlotPairs must
                // not be empty.
                Vector3 differenceFromSlot = basePuzzlePiece.transform.position - basePuzzlePiece.BoardSlotPairs[0].transform.position;
                foreach (PuzzlePieceController pieceController in bunch)
                {
                    pieceController.transform.position = pieceController.BoardSlotPairs[0].transform.position + differenceFromSlot;
                }
            }
            else
            {
                puzzlePiece.SetOnFinalPosition(nearbyBoardSlot);
                nearbyBoardSlot.AssignPuzzlePiece(puzzlePiece);
                EventManager.instance.DispatchEvent("WHIMSY_DROP_SFX", null);
            }
            // Without a DTO, end condition or board manager, the drop still counts, but no win is
            // checked.
            if(_dto == null || _endGameCondition == null || _dto.BoardManager == null)
                return;
            if (_endGameCondition.IsTrue(_dto.BoardManager)) //Checks if you've completed the puzzle
            {
                // The game is ended before the win sound is requested.
                GameEnded();
                EventManager.instance.DispatchEvent("WHIMSY_WIN_SFX", null);
            }
        }
    }

}

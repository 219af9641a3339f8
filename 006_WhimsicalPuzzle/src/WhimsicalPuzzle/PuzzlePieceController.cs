/*
 * Puzzle piece that can join other pieces and move with them as a group. Attaching to a puzzle
 * slot links the piece and a neighbour in both directions. It also removes the slot from the
 * piece's candidates and marks the piece fully connected once no puzzle slot remains. Drag start
 * and stop spread through _links, and a stop also climbs AttachedPuzzleParent. In each walk, the
 * _isDragging checks stop pieces that are already done from being visited again.
 */
using System.Collections.Generic;
using Templates.Games.Puzzle;
using UnityEngine;

namespace WhimsicalPuzzle
{
    public class PuzzlePieceController : Templates.Games.Puzzle.PuzzlePieceController
    {
        /// <summary>
        /// Links are added in pairs by SetOnPuzzleSlot, so they form an undirected graph.
        /// </summary>
        public HashSet<PuzzlePieceController> _links = new HashSet<PuzzlePieceController>();

        public PuzzleSlotController AttachedPuzzleSlot;
        public PuzzlePieceController AttachedPuzzleParent;
        public bool ConnectedToAllPieces;

        public void SetOnPuzzleSlot(PuzzleSlotController puzzleSlot, PuzzlePieceController linkedPiece)
        {
            AttachedPuzzleSlot = puzzleSlot;

            // Removed so GetClosestBoardSlot won't offer this slot to the piece again.
            BoardSlotPairs.Remove(puzzleSlot);

            UpdatePuzzlePiecePosition(puzzleSlot.transform.position);
            SetPieceLink(linkedPiece);
            linkedPiece.SetPieceLink(this);

            ConnectedToAllPieces = true;
            foreach (BoardSlotController item in BoardSlotPairs)
            {
                if (item as PuzzleSlotController)
                {
                    ConnectedToAllPieces = false;
                }
            }
        }

        /// <summary>
        /// Depth-first walk that collects the whole linked group; the Contains check stops it
        /// looping on mutual links. With A–B–C, A's walk yields B, A and C, since B links back to
        /// A.
        /// </summary>
        public void GetLinks(ref HashSet<PuzzlePieceController> links)
        {
            foreach (var link in _links)
            {
                if (!links.Contains(link))
                {
                    links.Add(link);
                    link.GetLinks(ref links);
                }
            }
        }

        /// <summary>
        /// Moves by the mouse's offset since the drag began: start (100,100), press at (50,50) and
        /// mouse at (70,40) give (120,90).
        /// </summary>
        protected override void Update()
        {
            if (_isDragging)
            {
                UpdatePuzzlePiecePosition((_initialPosition - _dragStartedPos + (Vector2)Input.mousePosition));
            }
        }

        public override void SetOnFinalPosition(BoardSlotController pair)
        {
            base.SetOnFinalPosition(pair);

            HelperChildren.DestroyAllChildren(transform);
        }

        /// <summary>
        /// Self and repeat links are ignored. The linked piece takes this one as its parent, so a
        /// mutual link makes each piece the other's parent.
        /// </summary>
        public void SetPieceLink(PuzzlePieceController linkedPiece)
        {
            if (_links.Contains(linkedPiece) || linkedPiece == this)
            {
                return;
            }

            _links.Add(linkedPiece);
            linkedPiece.AttachedPuzzleParent = this;

            StoppedDragging();
        }

        public override void StartedDragging()
        {
            base.StartedDragging();

            // Starts dragging all links.
            try
            {

                foreach (var link in _links)
                {
                    link.StartLinkDragging();
                }
            }
            catch
            {
            }
        }

        protected override void StoppedDragging()
        {
            base.StoppedDragging();

            // Stops dragging all links.

            try
            {
                foreach (var link in _links)
                {
                    link.StopLinkDragging();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns early when already dragging, which ends the walk around mutual links; an
        /// exception from a link ends its loop silently.
        /// </summary>
        public void StartLinkDragging()
        {
            if (_isDragging)
            {
                return;
            }

            StartedDragging();

            try
            {
                foreach (var link in _links)
                {
                    link.StartLinkDragging();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors StartLinkDragging, returning early when not dragging, so climbing to a parent
        /// that has already stopped ends there.
        /// </summary>
        public void StopLinkDragging()
        {
            if (!_isDragging)
            {
                return;
            }

            StoppedDragging();

            try
            {
                foreach (var link in _links)
                {
                    link.StopLinkDragging();
                }
            }
            catch
            {

            }

            // If this piece is linked to a parent piece, stop dragging the parent as well.
            if (AttachedPuzzleParent != null)
            {
                AttachedPuzzleParent.StopLinkDragging();
            }
        }
    }
}

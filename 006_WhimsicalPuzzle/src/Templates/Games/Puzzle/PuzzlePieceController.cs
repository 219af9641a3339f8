using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// A piece the player drags with the pointer. Pressing it starts a drag (event
    /// PuzzlePieceDragStarted), it follows the pointer, and releasing it ends the drag (event
    /// PuzzlePieceDragEnded with the piece as payload, where the logic manager places it). A piece
    /// on its final position no longer moves.
    /// </summary>
    public class PuzzlePieceController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The slots this piece fits: first its own board slot, then the slots it can join on
        /// neighbouring pieces.
        /// </summary>
        public List<BoardSlotController> BoardSlotPairs = new List<BoardSlotController>();

        public bool IsOnFinalPosition;

        protected bool _isDragging;

        /// <summary>
        /// The piece's position and the pointer's position when the drag began.
        /// </summary>
        protected Vector2 _initialPosition;
        protected Vector2 _dragStartedPos;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (IsOnFinalPosition || _isDragging)
            {
                return;
            }

            StartedDragging();
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragStarted, this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_isDragging)
            {
                return;
            }

            StoppedDragging();
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragEnded, this);
        }

        protected virtual void Update()
        {
            if (_isDragging)
            {
                UpdatePuzzlePiecePosition(_initialPosition - _dragStartedPos + (Vector2)Input.mousePosition);
            }
        }

        public virtual void StartedDragging()
        {
            _isDragging = true;
            _initialPosition = transform.position;
            _dragStartedPos = Input.mousePosition;
            // The dragged piece is drawn above the others.
            transform.SetAsLastSibling();
        }

        protected virtual void StoppedDragging()
        {
            _isDragging = false;
        }

        /// <summary>
        /// Locks the piece on the slot it belongs to.
        /// </summary>
        public virtual void SetOnFinalPosition(BoardSlotController pair)
        {
            _isDragging = false;
            IsOnFinalPosition = true;
            UpdatePuzzlePiecePosition(pair.transform.position);
        }

        protected void UpdatePuzzlePiecePosition(Vector3 position)
        {
            transform.position = position;
        }
    }
}

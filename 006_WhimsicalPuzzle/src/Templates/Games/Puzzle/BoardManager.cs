using System.Collections.Generic;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// One puzzle's board, instantiated from the puzzle's prefab: it finds its slots and pieces,
    /// scatters the pieces, shows or hides the guide image and says when every piece is placed.
    /// </summary>
    public class BoardManager : MonoBehaviour, IManager<BoardManagerDTO>
    {
        [SerializeField]
        protected Transform _puzzlePiecesContainer;

        [SerializeField]
        protected Transform _boardSlotsContainer;

        [SerializeField]
        protected GameObject _hintImage;

        /// <summary>
        /// A dropped piece is placed only on a slot at most this far from it.
        /// </summary>
        [SerializeField]
        protected float _snapDistance = 50f;

        protected BoardManagerDTO _dto;

        protected List<BoardSlotController> _boardSlots = new List<BoardSlotController>();

        protected List<PuzzlePieceController> _puzzlePieces = new List<PuzzlePieceController>();

        /// <summary>
        /// Where each piece stood in the prefab before it was scattered.
        /// </summary>
        private Dictionary<PuzzlePieceController, Vector3> _startPositions = new Dictionary<PuzzlePieceController, Vector3>();

        public float SnapDistance
        {
            get
            {
                return _snapDistance;
            }
        }

        public virtual void Initialize(BoardManagerDTO dto)
        {
            _dto = dto;
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);

            SetupBoardSlots();
            SetupPuzzlePieces();
            UpdateHintImageVisibility(false);
        }

        protected void SetupBoardSlots()
        {
            _boardSlots = new List<BoardSlotController>(_boardSlotsContainer.GetComponentsInChildren<BoardSlotController>(includeInactive: true));

            foreach (BoardSlotController boardSlot in _boardSlots)
            {
                boardSlot.AssignPuzzlePiece(null);
            }
        }

        /// <summary>
        /// Keeps each piece's prefab position, then moves it to a random place.
        /// </summary>
        protected void SetupPuzzlePieces()
        {
            _puzzlePieces = new List<PuzzlePieceController>(_puzzlePiecesContainer.GetComponentsInChildren<PuzzlePieceController>(includeInactive: true));
            _startPositions.Clear();

            foreach (PuzzlePieceController puzzlePiece in _puzzlePieces)
            {
                _startPositions[puzzlePiece] = puzzlePiece.transform.localPosition;
                puzzlePiece.IsOnFinalPosition = false;
                puzzlePiece.transform.localPosition = GetRandomPosition();
            }
        }

        /// <summary>
        /// A random point inside the pieces container, in its local space.
        /// </summary>
        protected virtual Vector3 GetRandomPosition()
        {
            Rect area = ((RectTransform)_puzzlePiecesContainer).rect;
            return new Vector3(Random.Range(area.xMin, area.xMax), Random.Range(area.yMin, area.yMax), 0);
        }

        /// <summary>
        /// Puts every piece back where the prefab had it.
        /// </summary>
        public void ResetBoardToStartPosition()
        {
            foreach (PuzzlePieceController puzzlePiece in _puzzlePieces)
            {
                if (puzzlePiece != null && _startPositions.TryGetValue(puzzlePiece, out Vector3 startPosition))
                {
                    puzzlePiece.transform.localPosition = startPosition;
                }
            }
        }

        public virtual bool AreAllPuzzlePiecesPlaced()
        {
            foreach (PuzzlePieceController puzzlePiece in _puzzlePieces)
            {
                if (!puzzlePiece.IsOnFinalPosition)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The nearest of the piece's own slots, with its distance (infinity when it has none).
        /// </summary>
        public virtual BoardSlotController GetClosestBoardSlot(PuzzlePieceController puzzlePiece, out float minDistance)
        {
            BoardSlotController closestBoardSlot = null;
            minDistance = float.PositiveInfinity;

            foreach (BoardSlotController boardSlot in puzzlePiece.BoardSlotPairs)
            {
                if (boardSlot == null)
                {
                    continue;
                }

                float distance = Vector3.Distance(puzzlePiece.transform.position, boardSlot.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestBoardSlot = boardSlot;
                }
            }

            return closestBoardSlot;
        }

        protected virtual void UpdateHintImageVisibility(bool isVisible)
        {
            _hintImage.SetActive(isVisible);
        }

        protected virtual void OnShowHintImage(object e)
        {
            UpdateHintImageVisibility(!_hintImage.activeSelf);
        }

        /// <summary>
        /// Stops listening and removes the board from the scene.
        /// </summary>
        public virtual void Dispose()
        {
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
            Destroy(gameObject);
        }
    }
}

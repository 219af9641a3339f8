/*
 * In Awake it builds one square object per index with a child piece renderer. Outside calls then
 * repaint them: UpdatePosition sets sprites, and the selection, last-move and option setters store
 * state and recolour through ResetSquareColours. Squares sit at file and rank minus 3.5 around
 * this transform, mirrored on both axes when black is at the bottom. TryGetSquareUnderPosition
 * inverts that mapping to turn a click into a square index. Colours set by HighlightSquare last
 * only until the next ResetSquareColours.
 */
using System.Collections.Generic;
using Chess.Core;
using Chess.Game;
using UnityEngine;

namespace Chess.UI
{
    /// <summary>
    /// Draws the board: 64 coloured squares one world unit wide around this transform, the piece
    /// sprites, the selected piece with its targets and the last move. A click on a square goes to
    /// GameManager.OnSquareClicked.
    /// </summary>
    public class BoardUI : MonoBehaviour
    {
        [SerializeField] PieceTheme pieceTheme;
        [SerializeField] Sprite squareSprite;
        /// <summary>
        /// Read only by Awake and by the two coordinate mappings. Setting it directly after Awake
        /// leaves the squares where they are until SetPerspective runs.
        /// </summary>
        public bool whiteIsBottom = true;

        [Header ("Options")]
        [SerializeField] bool showLegalMoves = true;
        [SerializeField] bool showLastMove = true;

        [Header ("Colours")]
        [SerializeField] Color lightColour = new Color (0.93f, 0.85f, 0.72f);
        [SerializeField] Color darkColour = new Color (0.72f, 0.53f, 0.39f);
        [SerializeField] Color selectedColour = new Color (0.96f, 0.8f, 0.35f);
        [SerializeField] Color legalMoveColour = new Color (0.55f, 0.75f, 0.45f);
        [SerializeField] Color lastMoveColour = new Color (0.85f, 0.75f, 0.45f);

        SpriteRenderer[] squareRenderers;
        SpriteRenderer[] pieceRenderers;
        /// <summary>
        /// -1 means no selection; ResetSquareColours highlights only indices of 0 or more.
        /// </summary>
        int selectedSquare = -1;
        readonly List<int> selectedTargets = new List<int> ();
        Move lastMove;

        public bool ShowLegalMoves => showLegalMoves;
        public bool ShowLastMove => showLastMove;

        /// <summary>
        /// Every other method indexes these arrays, so Awake must run first. Each piece object sits
        /// at its square's local origin, so it moves with the square, and its sorting order 1 keeps
        /// it above the square sprite.
        /// </summary>
        void Awake ()
        {
            squareRenderers = new SpriteRenderer[64];
            pieceRenderers = new SpriteRenderer[64];
            for (int square = 0; square < 64; square++) {
                GameObject squareObject = new GameObject (BoardHelper.SquareNameFromIndex (square));
                squareObject.transform.SetParent (transform, false);
                squareRenderers[square] = squareObject.AddComponent<SpriteRenderer> ();
                squareRenderers[square].sprite = squareSprite;

                GameObject pieceObject = new GameObject ("Piece");
                pieceObject.transform.SetParent (squareObject.transform, false);
                pieceRenderers[square] = pieceObject.AddComponent<SpriteRenderer> ();
                pieceRenderers[square].sortingOrder = 1;
            }
            SetPerspective (whiteIsBottom);
        }

        void Update ()
        {
            // Only a left click is handled, and only when a main camera exists. A click off the
            // board is ignored.
            if (!Input.GetMouseButtonDown (0) || Camera.main == null) {
                return;
            }
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            if (TryGetSquareUnderPosition (worldPosition, out int square)) {
                GameManager.Instance.OnSquareClicked (square);
            }
        }

        public void SetShowLegalMoves (bool show)
        {
            showLegalMoves = show;
            ResetSquareColours ();
        }

        public void SetShowLastMove (bool show)
        {
            showLastMove = show;
            ResetSquareColours ();
        }

        public void SetPerspective (bool whiteIsBottom)
        {
            this.whiteIsBottom = whiteIsBottom;
            for (int square = 0; square < 64; square++) {
                squareRenderers[square].transform.localPosition = GetLocalSquarePosition (square);
            }
        }

        /// <summary>
        /// Empty squares have their renderer disabled. Loading a position also drops any selection
        /// and repaints, while the last-move highlight is kept.
        /// </summary>
        public void UpdatePosition (Board board)
        {
            for (int square = 0; square < 64; square++) {
                Sprite sprite = pieceTheme != null ? pieceTheme.GetPieceSprite (board.Square[square]) : null;
                pieceRenderers[square].sprite = sprite;
                pieceRenderers[square].enabled = board.Square[square] != Piece.None;
            }
            DeselectSquare ();
        }

        public void SetLastMove (Move move)
        {
            lastMove = move;
            ResetSquareColours ();
        }

        /// <summary>
        /// Only target squares are kept, so the caller should pass just the selected piece's moves.
        /// </summary>
        public void SelectSquare (int square, IEnumerable<Move> moves)
        {
            selectedSquare = square;
            selectedTargets.Clear ();
            foreach (Move move in moves) {
                selectedTargets.Add (move.TargetSquare);
            }
            ResetSquareColours ();
        }

        public void DeselectSquare ()
        {
            selectedSquare = -1;
            selectedTargets.Clear ();
            ResetSquareColours ();
        }

        public void HighlightSquare (int square, Color colour)
        {
            squareRenderers[square].color = colour;
        }

        public Color GetSquareColour (int square) => squareRenderers[square].color;

        /// <summary>
        /// Returns null for an empty square even when a stale sprite is still assigned.
        /// </summary>
        public Sprite GetPieceSprite (int square) => pieceRenderers[square].enabled ? pieceRenderers[square].sprite : null;

        /// <summary>
        /// Colours are layered in order: base colour, then last move, then selection and targets,
        /// and each later layer wins. A selected piece standing on the last move's target therefore
        /// shows selectedColour.
        /// </summary>
        public void ResetSquareColours ()
        {
            for (int square = 0; square < 64; square++) {
                bool light = BoardHelper.LightSquare (BoardHelper.FileIndex (square), BoardHelper.RankIndex (square));
                squareRenderers[square].color = light ? lightColour : darkColour;
            }
            if (showLastMove && !lastMove.IsNull) {
                HighlightSquare (lastMove.StartSquare, lastMoveColour);
                HighlightSquare (lastMove.TargetSquare, lastMoveColour);
            }
            if (selectedSquare >= 0) {
                HighlightSquare (selectedSquare, selectedColour);
                if (showLegalMoves) {
                    foreach (int target in selectedTargets) {
                        HighlightSquare (target, legalMoveColour);
                    }
                }
            }
        }

        public Vector3 GetSquarePosition (int square)
        {
            return transform.TransformPoint (GetLocalSquarePosition (square));
        }

        /// <summary>
        /// For example, local (0.2, -3.7) gives file floor(4.2) = 4 and rank floor(0.3) = 0, or 3
        /// and 7 when flipped. Square is computed before the range test, so it is only meaningful
        /// when the method returns true.
        /// </summary>
        public bool TryGetSquareUnderPosition (Vector2 worldPosition, out int square)
        {
            Vector3 local = transform.InverseTransformPoint (worldPosition);
            int file = Mathf.FloorToInt (local.x + 4);
            int rank = Mathf.FloorToInt (local.y + 4);
            if (!whiteIsBottom) {
                file = 7 - file;
                rank = 7 - rank;
            }
            square = BoardHelper.IndexFromCoord (file, rank);
            return file >= 0 && file < 8 && rank >= 0 && rank < 8;
        }

        Vector3 GetLocalSquarePosition (int square)
        {
            int file = BoardHelper.FileIndex (square);
            int rank = BoardHelper.RankIndex (square);
            if (!whiteIsBottom) {
                file = 7 - file;
                rank = 7 - rank;
            }
            // File 0, rank 0 lands at (-3.5, -3.5), or at (3.5, 3.5) with black at the bottom.
            return new Vector3 (file - 3.5f, rank - 3.5f, 0);
        }
    }
}

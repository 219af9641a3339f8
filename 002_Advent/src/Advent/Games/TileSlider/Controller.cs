/*
 * Runs the sliding-tile game on an int array of cells. It creates one Tile per number and one
 * empty anchor per cell, and turns clicks into slides that update the array at once while the
 * tiles animate. The static fields hold game-wide values; canMoveCounter gates both clicks and
 * solver playback. Set texture before StartGame, which rebuilds everything. ExecuteAISolver plays
 * a path for the board that StartAISolver handed over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    /// <summary>
    /// The board driver: cuts the picture into numberOfRows² tiles (the last cell stays empty),
    /// shuffles them by random legal slides, moves a clicked tile next to the gap, counts moves,
    /// starts the timer on the first move and reports the win. It also runs the auto-solver and
    /// plays back the path it finds.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        /// <summary>
        /// All board math reads this at call time, so a new value should be followed by StartGame.
        /// For example, 3 gives 9 cells and 8 tiles.
        /// </summary>
        public static int numberOfRows = 3;
        /// <summary>
        /// StartGame zeroes this after issuing the shuffle slides, so those slides start the count
        /// from nothing.
        /// </summary>
        public static int numberOfMoves;
        /// <summary>
        /// Tiles still sliding; input and the hint wait until it is back to zero.
        /// </summary>
        public static int canMoveCounter;
        public static float scaledBoardSize;
        public static float pieceMoveTime;

        [SerializeField] private Tile tilePrefab;
        [SerializeField] private UIScript uiScript;
        [SerializeField] private PuzzleSolver solver;
        [SerializeField] private Transform tileParent;

        [Tooltip("Board width in world units before scaling.")]
        [SerializeField] private float boardSize = 6f;
        [Tooltip("Seconds a slide across the whole board takes.")]
        [SerializeField] private float moveTime = 1f;
        [Tooltip("Random slides made from the solved board per cell.")]
        [SerializeField] private int shuffleMovesPerCell = 20;

        public bool firstMoveMade;

        private Texture2D boardTexture;
        /// <summary>
        /// CreateTile cuts sprites from this texture. If it is null, each tile keeps its prefab
        /// sprite.
        /// </summary>
        public Texture2D texture
        {
            set { boardTexture = value; }
        }

        // board[cell] = tile number; the empty tile is numberOfRows² - 1, and the board is solved
        // when board[i] == i. Cells run row by row from the top left.
        private int[] board = new int[0];
        /// <summary>
        /// Tiles are created in number order, so tiles[n] is tile n, and board[cell] indexes this
        /// list directly.
        /// </summary>
        private readonly List<Tile> tiles = new List<Tile>();
        /// <summary>
        /// One anchor per cell, placed at CellPosition. The magic solve sends each tile to the
        /// anchor of its own number.
        /// </summary>
        private readonly List<Transform> cellAnchors = new List<Transform>();
        private bool isSolving;
        private bool isWon;
        private Coroutine playback;

        private int EmptyTile
        {
            // For example, 3 rows give 8, the number of the last cell.
            get { return numberOfRows * numberOfRows - 1; }
        }

        private float CellSize
        {
            // For example, a board 6 units wide at scale 1 with 3 rows gives cells 2 units wide.
            get { return scaledBoardSize / numberOfRows; }
        }

        void Awake()
        {
            if (tileParent == null)
            {
                tileParent = transform;
            }
            pieceMoveTime = moveTime;
            scaledBoardSize = boardSize * transform.lossyScale.x;
        }

        void Update()
        {
            if (!Input.GetMouseButtonDown(0) || Camera.main == null)
            {
                return;
            }

            // CellAt returns -1 for points off the board, so those clicks do nothing.
            int cell = CellAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (cell >= 0)
            {
                SelectCell(cell);
            }
        }

        public void StartGame()
        {
            // The solver and any playback are stopped before the tiles they would move are
            // destroyed.
            CancelAISolver();
            foreach (Tile tile in tiles)
            {
                Destroy(tile.gameObject);
            }
            tiles.Clear();
            foreach (Transform anchor in cellAnchors)
            {
                Destroy(anchor.gameObject);
            }
            cellAnchors.Clear();

            // Recomputed here so a scale change since Awake is picked up.
            scaledBoardSize = boardSize * transform.lossyScale.x;
            pieceMoveTime = moveTime;
            canMoveCounter = 0;
            firstMoveMade = false;
            isWon = false;

            int cells = numberOfRows * numberOfRows;
            board = new int[cells];
            for (int i = 0; i < cells; i++)
            {
                board[i] = i;

                Transform anchor = new GameObject("Cell " + i).transform;
                anchor.SetParent(tileParent, false);
                anchor.position = CellPosition(i);
                cellAnchors.Add(anchor);

                // The last cell is the gap and gets no tile.
                if (i < EmptyTile)
                {
                    tiles.Add(CreateTile(i));
                }
            }

            // Shuffle only rearranges the array. Until the loop below runs, every tile still sits
            // at its home cell.
            Shuffle();

            // Each tile slides from its home to its shuffled cell; those slides are not moves.
            for (int cell = 0; cell < cells; cell++)
            {
                if (board[cell] != EmptyTile)
                {
                    tiles[board[cell]].Move(CellPosition(cell));
                }
            }
            numberOfMoves = 0;
        }

        public int CheckPieceCount()
        {
            return tiles.Count;
        }

        /// <summary>
        /// Solve button: hands the current board to the solver.
        /// </summary>
        public void StartAISolver()
        {
            // Ignored while a run or playback is active, after a win, while tiles are sliding, or
            // before any board exists.
            if (isSolving || isWon || canMoveCounter != 0 || tiles.Count == 0)
            {
                return;
            }

            isSolving = true;
            uiScript.StopTimer();
            // Cloning the array lets the solver work on its own copy while this board stays
            // untouched.
            solver.StartSolving(numberOfRows, (int[])board.Clone());
        }

        public void CancelAISolver()
        {
            if (solver != null)
            {
                solver.CancelSolver();
            }
            if (playback != null)
            {
                StopCoroutine(playback);
                playback = null;
            }
            isSolving = false;
        }

        /// <summary>
        /// Plays the solver's path (tile numbers in order); null means it gave up, and the tiles
        /// fly home by magic instead.
        /// </summary>
        public void ExecuteAISolver(List<int> tileNumbersOrNull)
        {
            // The coroutine is stored so CancelAISolver can stop it halfway.
            playback = StartCoroutine(PlaySolution(tileNumbersOrNull));
        }

        private IEnumerator PlaySolution(List<int> path)
        {
            if (path == null)
            {
                // The array is set to solved at once, and each tile flies to the anchor of its own
                // number.
                for (int cell = 0; cell < board.Length; cell++)
                {
                    board[cell] = cell;
                }
                foreach (Tile tile in tiles)
                {
                    tile.MagicSolve(cellAnchors[tile.tileNumber]);
                }
            }
            else
            {
                foreach (int tileNumber in path)
                {
                    // Each step waits for the previous slide to finish, so input stays in step
                    // with the animation.
                    while (canMoveCounter != 0)
                    {
                        yield return null;
                    }

                    // Finds the cell holding this tile, which must be beside the gap for the step
                    // to be played.
                    int cell = System.Array.IndexOf(board, tileNumber);
                    if (!IsNextToEmpty(cell))
                    {
                        Debug.LogError("Solver step " + tileNumber + " is not next to the gap");
                        // Leaving the loop here still runs the code after it, which ends the run
                        // as a win.
                        break;
                    }
                    Slide(cell);
                }

                // The win is reported only once the last tile has settled.
                while (canMoveCounter != 0)
                {
                    yield return null;
                }
            }

            isSolving = false;
            isWon = true;
            playback = null;
            uiScript.GameWon_AutoSolved();
        }

        private void SelectCell(int cell)
        {
            // The length check also covers the empty array before the first StartGame, where any
            // cell is out of range.
            if (isSolving || isWon || canMoveCounter != 0 || cell >= board.Length || board[cell] == EmptyTile)
            {
                return;
            }

            Tile tile = tiles[board[cell]];
            if (!IsNextToEmpty(cell))
            {
                tile.CallShake();
                return;
            }

            // The timer starts on the first real move rather than at StartGame, so shuffle time is
            // not counted.
            if (!firstMoveMade)
            {
                firstMoveMade = true;
                uiScript.StartTimer();
            }

            Slide(cell);
            uiScript.UpdateMoveCount(numberOfMoves);

            if (IsSolved())
            {
                isWon = true;
                uiScript.GameWon();
            }
        }

        private void Slide(int cell)
        {
            // The tile and the gap swap places in the array at once, and the tile then animates to
            // the old gap cell.
            int empty = System.Array.IndexOf(board, EmptyTile);
            Tile tile = tiles[board[cell]];
            board[empty] = board[cell];
            board[cell] = EmptyTile;
            tile.Move(CellPosition(empty));
        }

        private bool IsNextToEmpty(int cell)
        {
            int empty = System.Array.IndexOf(board, EmptyTile);
            // Cells are adjacent when the row and column differences sum to 1. With 3 rows, cells
            // 5 and 8 differ by one row and no column, so they are adjacent. Cells 2 and 3 are
            // consecutive indices but sit in different rows and columns (sum 3), so they are not.
            int rowDistance = Mathf.Abs(cell / numberOfRows - empty / numberOfRows);
            int colDistance = Mathf.Abs(cell % numberOfRows - empty % numberOfRows);
            return rowDistance + colDistance == 1;
        }

        private bool IsSolved()
        {
            for (int i = 0; i < board.Length; i++)
            {
                if (board[i] != i)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Random legal slides from the solved board, so the result is always solvable; repeated
        /// until the board is not solved.
        /// </summary>
        private void Shuffle()
        {
            // The gap's cell equals its tile number only on a solved board, so Shuffle assumes it
            // starts from one, as StartGame gives.
            int empty = EmptyTile;
            // Dropping the previous gap cell stops a slide from being undone straight away. The
            // starting value -1 removes nothing.
            int previous = -1;
            do
            {
                for (int i = 0; i < shuffleMovesPerCell * board.Length; i++)
                {
                    List<int> options = new List<int>();
                    if (empty / numberOfRows > 0) options.Add(empty - numberOfRows);
                    if (empty / numberOfRows < numberOfRows - 1) options.Add(empty + numberOfRows);
                    if (empty % numberOfRows > 0) options.Add(empty - 1);
                    if (empty % numberOfRows < numberOfRows - 1) options.Add(empty + 1);
                    options.Remove(previous);

                    // With at least 2 rows every cell has two or more neighbours, so at least one
                    // option is left after the removal.
                    int next = options[Random.Range(0, options.Count)];
                    board[empty] = board[next];
                    board[next] = EmptyTile;
                    previous = empty;
                    empty = next;
                }
            } while (IsSolved());
        }

        private Tile CreateTile(int tileNumber)
        {
            Tile tile = Instantiate(tilePrefab, tileParent);
            tile.tileNumber = tileNumber;
            tile.name = "Tile " + tileNumber;
            // The tile starts at its home cell. StartGame then slides it to its shuffled cell.
            tile.transform.position = CellPosition(tileNumber);

            SpriteRenderer spriteRenderer = tile.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null && boardTexture != null)
            {
                float pixels = (float)boardTexture.width / numberOfRows;
                int row = tileNumber / numberOfRows;
                int col = tileNumber % numberOfRows;
                // Texture rows run bottom-up while board rows run top-down.
                Rect rect = new Rect(col * pixels, boardTexture.height - (row + 1) * pixels, pixels, pixels);
                // For a 600 px texture and 3 rows, each tile is 200 px. Row 0 starts at y = 600 −
                // 200 = 400. With 2-unit cells, 200 / 2 = 100 pixels per unit makes the sprite
                // exactly one cell wide.
                spriteRenderer.sprite = Sprite.Create(boardTexture, rect, new Vector2(0.5f, 0.5f), pixels / CellSize);
            }

            return tile;
        }

        private Vector3 CellPosition(int cell)
        {
            // For example, with the board centred at 0, 6 units wide and 3 rows, cell 0 sits at
            // (-2, 2) and cell 5 at (2, 0).
            Vector3 center = transform.position;
            float half = scaledBoardSize / 2f;
            return new Vector3(center.x - half + CellSize * (cell % numberOfRows + 0.5f),
                center.y + half - CellSize * (cell / numberOfRows + 0.5f), center.z);
        }

        private int CellAt(Vector3 worldPoint)
        {
            // This is the inverse of CellPosition and ignores z. Local point (2, 0) gives column
            // floor(5/2) = 2 and row floor(3/2) = 1, so cell 5. Points left of or above the board
            // floor to negative values and give -1.
            Vector3 local = worldPoint - transform.position;
            float half = scaledBoardSize / 2f;
            int col = Mathf.FloorToInt((local.x + half) / CellSize);
            int row = Mathf.FloorToInt((half - local.y) / CellSize);
            if (col < 0 || row < 0 || col >= numberOfRows || row >= numberOfRows)
            {
                return -1;
            }
            return row * numberOfRows + col;
        }
    }
}

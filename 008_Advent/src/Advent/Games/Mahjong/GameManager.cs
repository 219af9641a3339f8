/*
 * Runs a Unity Mahjong solitaire game. It builds one of three stacked layouts as a set of grid
 * cells, deals tile types onto them in pairs so that the deal can be cleared, and handles clicks,
 * matching, undo and redo, hints, shuffles, guides, timing and the win or lose result. The 3D
 * array tiles is the shared board state, where a null cell means empty; the removal rule, the
 * match finders and the guides all read it. Start and ResetBoard run SetupBoard to fill
 * turtlePositions, then SpawnTiles to create the tiles, then FindScore to load that board's best
 * time. A click goes through OnTileClicked, which selects a free tile and hands a second one to
 * TryMatch; TryMatch updates the grid, the move history, the counters and the win and lose checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Advent.Games.Mahjong
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to the most recently awoken manager.
        /// </summary>
        public static GameManager Instance;

        [SerializeField] private Color colourSelected = Color.yellow;
        [SerializeField] private Color colourHint = Color.blue;

        /// <summary>
        /// Indexed [x, layer y, row z]. A null cell is empty. Matched tiles are nulled at once,
        /// although their objects stay alive until the fade ends.
        /// </summary>
        public MahjongTile[,,] tiles;
        public GameObject tilePrefab;
        public Transform tileParent;

        /// <summary>
        /// Cache of the last elapsed value computed by CurrentTime. It stays frozen while the timer
        /// is stopped, and ResetBoard sets it back to zero.
        /// </summary>
        public TimeSpan LastTime = TimeSpan.Zero;
        public TimeSpan EndTime = TimeSpan.Zero;

        /// <summary>
        /// While the timer runs, each read recomputes the elapsed time from startTime and caches it
        /// in LastTime; otherwise the cached value is returned. For example, a first click 90
        /// seconds ago reads as 00:01:30.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get
            {
                if (TimerStarted)
                {
                    LastTime = DateTime.Now - startTime;
                    return LastTime;
                }

                return LastTime;
            }
        }

        /// <summary>
        /// Also used as the delay before matched tile objects are destroyed, so a tile is removed
        /// only after its fade has finished.
        /// </summary>
        [SerializeField] [Min(0f)] private float matchFadeOutDuration = 0.5f;

        private DateTime startTime = DateTime.MinValue;

        /// <summary>
        /// Layout cells for the chosen board, filled by SetupBoard through AddLineOfTiles and
        /// consumed by SpawnTiles.
        /// </summary>
        private HashSet<Vector3Int> turtlePositions;
        private List<MahjongTileType> tileIDs;

        /// <summary>
        /// First tile of a pending pair, or null when nothing is selected.
        /// </summary>
        private MahjongTile selectedTile;
        [SerializeField] private Mahjong_EndPanel panelWin;
        [SerializeField] private Mahjong_EndPanel panelLose;
        [SerializeField] private List<Sprite> mahjongSprites;

        /// <summary>
        /// Entries [0, CurrentMoveIndex) are applied moves; any entries after that can be redone.
        /// </summary>
        public List<MahjongMove> Moves = new List<MahjongMove>();
        /// <summary>
        /// Counts tiles still on the board. SpawnTileAtPosition increments it, which also covers
        /// undo; TryMatch subtracts two per match.
        /// </summary>
        public int TilesToGo = 0;

        /// <summary>
        /// Set by the first click, so the clock does not run while the board is only being looked
        /// at.
        /// </summary>
        private bool TimerStarted = false;

        /// <summary>
        /// Set by Win and Lose and cleared by ResetBoard. In Update it gates only mouse clicks.
        /// </summary>
        public bool BlockInput = false;
        private bool GuideOn = false;

        public TimeSpan finalTime;

        /// <summary>
        /// Invoked directly on each match, undo and ClearBoard with the current match count, so a
        /// handler must be attached before any of these run.
        /// </summary>
        public Action<int> OnMatchEvent;
        public int CurrentMatches = 0;

        public GameboardSelectionPanel GameboardSelectionPanel;
        public OnboardingManager onboarding;

        /// <summary>
        /// Number of Moves entries that are applied; UndoMove and RedoMove walk this boundary.
        /// </summary>
        private int CurrentMoveIndex;
        /// <summary>
        /// Keeps PlayAllAvailableMatches from starting a second coroutine while one is already
        /// running.
        /// </summary>
        private bool autoPlayInProgress;

        /// <summary>
        /// The board index is appended to this prefix, so each layout keeps its own best time.
        /// </summary>
        private string BestTimePlayerPrefKey = "MAHJONGBEST_";
        private string MahjongBoardPlayerPrefKey = "MAHJONG_BOARD";

        /// <summary>
        /// -1 means no best time is stored for the current board.
        /// </summary>
        private float BestTime = -1;

        private List<MahjongTile> guidedPieces = new List<MahjongTile>();

        /// <summary>
        /// Runs before Start, so MahjongBoard.Selection is set before the first board is built.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            int board = PlayerPrefs.GetInt(MahjongBoardPlayerPrefKey, -1);
            if (board == -1)
            {
                // With no saved board the selection panel opens, yet Selection still falls back to
                // 0, so Start builds board 0 behind the panel.
                GameboardSelectionPanel.OpenPanel(false);
            }

            MahjongBoard.Selection = board == -1 ? 0 : board;
        }

        private void StartTimer()
        {
            TimerStarted = true;
            startTime = DateTime.Now;
        }

        /// <summary>
        /// Stops the clock without saving a result. The next tile click calls StartTimer again.
        /// </summary>
        private void ResetTimer()
        {
            TimerStarted = false;
            startTime = DateTime.Now;
        }

        /// <summary>
        /// TimerStarted is cleared first, so CurrentTime returns the cached LastTime; EndTime
        /// becomes the last value read while the timer was running. Win and Lose read CurrentTime
        /// themselves before calling this.
        /// </summary>
        private void StopTimer()
        {
            TimerStarted = false;
            EndTime = CurrentTime;
        }

        /// <summary>
        /// Drops all listeners when the application quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            OnMatchEvent = null;
        }

        void Start()
        {
            tileIDs = new List<MahjongTileType>();
            foreach (MahjongTileType tileType in Enum.GetValues(typeof(MahjongTileType)))
            {
                for (int j = 0; j < 4; j++)
                {
                    tileIDs.Add(tileType);
                }
            }

            // The order matters: SpawnTiles needs the tiles array and the turtlePositions set that
            // SetupBoard creates, and FindScore keys on the Selection that is already set.
            SetupBoard();
            SpawnTiles();
            FindScore();
        }

		/// <summary>
		/// Passing -1 reuses the saved board choice; any other value is saved as the new choice
		/// before the board is rebuilt.
		/// </summary>
		public void ResetBoard(int board)
        {
            if (board == -1)
            {
                board = PlayerPrefs.GetInt(MahjongBoardPlayerPrefKey, -1);
            }
            else
            {
                PlayerPrefs.SetInt(MahjongBoardPlayerPrefKey, board);
            }

            MahjongBoard.Selection = board;
			// ClearBoard destroys the old tiles and nulls the array before SetupBoard allocates a
			// new one, so no old tile is left in the new grid.
			ClearBoard();
			SetupBoard();
			SpawnTiles();

            FindScore();

            // New tiles start without guide flags, so guides are recomputed when they were on.
            if (GuideOn)
            {
                RefreshGuides();
            }

            // The timer is stopped by ClearBoard, so the display shows zero until the next first
            // click restarts it.
            LastTime = TimeSpan.Zero;

            BlockInput = false;
        }

        /// <summary>
        /// Resets BestTime to -1 first, so a board with no stored time does not show the previous
        /// board's record.
        /// </summary>
        private void FindScore()
        {
            BestTime = -1;
            if (PlayerPrefs.HasKey(BestTimePlayerPrefKey + MahjongBoard.Selection))
            {
                BestTime = PlayerPrefs.GetFloat(BestTimePlayerPrefKey + MahjongBoard.Selection);
            }
        }

        private void SaveScore(float f)
        {
            PlayerPrefs.SetFloat(BestTimePlayerPrefKey + MahjongBoard.Selection, f);
        }

        /// <summary>
        /// A fresh set is made every time, so cells from an earlier board never carry over.
        /// </summary>
        private void SetupBoard()
        {
            turtlePositions = new HashSet<Vector3Int>();
            // Selections other than 0, 1 and 2 leave the set empty, and tiles then keeps whatever
            // value it had.
            switch(MahjongBoard.Selection)
            {
                case 0:
                    BuildFirstBoard();
                    break;
                case 1:
                    BuildSecondBoard();
                    break;
                case 2:
                    BuildThirdBoard();
                    break;
            }
        }

        private void BuildTestBoard()
        {
            int xWidth = 15;
            int yHeight = 5;
            int zDepth = 6;
            tiles = new MahjongTile[xWidth, yHeight, zDepth];
            AddLineOfTiles(3, 6, 2);
            AddLineOfTiles(4, 6, 2);
            AddLineOfTiles(4, 1, 3);
        }

        /// <summary>
        /// The rows add up to 86 + 37 + 16 + 4 + 1 = 144 cells, which gives 72 pairs. Every board
        /// is sized 15 wide, so the x + 1 and y + 1 lookups in CanRemove stay inside the array.
        /// </summary>
        private void BuildFirstBoard()
        {
            int xWidth = 15;
            int yHeight = 6;
            int zDepth = 9;

            tiles = new MahjongTile[xWidth, yHeight, zDepth];
            AddLineOfTiles(1, 12, 0);
            AddLineOfTiles(2, 8, 0);
            AddLineOfTiles(3, 10, 0);
            AddLineOfTiles(4, 12, 0);
            AddLineOfTiles(5, 12, 0);
            AddLineOfTiles(6, 10, 0);
            AddLineOfTiles(7, 10, 0);
            AddLineOfTiles(8, 12, 0);

            AddLineOfTiles(2, 6, 1);
            AddLineOfTiles(3, 6, 1);
            AddLineOfTiles(4, 6, 1);
            AddLineOfTiles(5, 7, 1);
            AddLineOfTiles(6, 6, 1);
            AddLineOfTiles(7, 6, 1);

            AddLineOfTiles(3, 4, 2);
            AddLineOfTiles(4, 4, 2);
            AddLineOfTiles(5, 4, 2);
            AddLineOfTiles(6, 4, 2);

            // These two rows form a 2x2 block at x 6–7, z 3–4, layer 3.
            AddLineOfTiles(4, 2, 3);
            AddLineOfTiles(5, 2, 3);

            // The single top tile lands at cell (7, 4, 4), the cell that CanRemove and
            // CanRemovePosition treat as locking the whole 2x2 block beneath it.
            AddLineOfTiles(5, 1, 4);
        }

        /// <summary>
        /// The rows add up to 85 + 38 + 12 + 4 + 1 = 140 cells, or 70 pairs. It uses the same 2x2
        /// block and top cell as the first board.
        /// </summary>
        private void BuildSecondBoard()
        {
            tiles = new MahjongTile[15, 6, 9];
            AddLineOfTiles(1, 14, 0);
            AddLineOfTiles(2, 12, 0);
            AddLineOfTiles(3, 10, 0);
            AddLineOfTiles(4, 6, 0);
            AddLineOfTiles(5, 6, 0);
            AddLineOfTiles(6, 10, 0);
            AddLineOfTiles(7, 13, 0);
            AddLineOfTiles(8, 14, 0);

            AddLineOfTiles(2, 8, 1);
            AddLineOfTiles(3, 6, 1);
            AddLineOfTiles(4, 4, 1);
            AddLineOfTiles(5, 6, 1);
            AddLineOfTiles(6, 6, 1);
            AddLineOfTiles(7, 8, 1);

            AddLineOfTiles(3, 4, 2);
            AddLineOfTiles(4, 2, 2);
            AddLineOfTiles(5, 2, 2);
            AddLineOfTiles(6, 4, 2);

            AddLineOfTiles(4, 2, 3);
            AddLineOfTiles(5, 2, 3);

            AddLineOfTiles(5, 1, 4);
        }

        /// <summary>
        /// The rows add up to 80 + 62 + 21 + 4 + 1 = 168 cells, or 84 pairs.
        /// </summary>
        private void BuildThirdBoard()
        {
            tiles = new MahjongTile[15, 6, 9];
            // z, width, height
            AddLineOfTiles(1, 6, 0);
            AddLineOfTiles(2, 8, 0);
            AddLineOfTiles(3, 12, 0);
            AddLineOfTiles(4, 14, 0);
            AddLineOfTiles(5, 14, 0);
            AddLineOfTiles(6, 12, 0);
            AddLineOfTiles(7, 8, 0);
            AddLineOfTiles(8, 6, 0);

            AddLineOfTiles(2, 8, 1);
            AddLineOfTiles(3, 12, 1);
            AddLineOfTiles(4, 12, 1);
            AddLineOfTiles(5, 12, 1);
            AddLineOfTiles(6, 10, 1);
            AddLineOfTiles(7, 8, 1);

            AddLineOfTiles(3, 4, 2);
            AddLineOfTiles(4, 6, 2);
            AddLineOfTiles(5, 6, 2);
            AddLineOfTiles(6, 5, 2);

            AddLineOfTiles(4, 2, 3);
            AddLineOfTiles(5, 2, 3);

            AddLineOfTiles(5, 1, 4);
        }

        private void Update()
        {
            // The H and S keys work even while BlockInput is set.
            if (Input.GetKeyDown(KeyCode.H))
            {
                Hint();
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                Shuffle();
            }

            // Clicks are ignored during the first onboarding run.
            if (onboarding == null || !onboarding.IsFirstRun)
            {
                if (!BlockInput && Input.GetMouseButtonDown(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        // Only objects that still sit in the grid count. Matched tiles that are
                        // still fading have already been nulled, so clicks on them are ignored.
                        if (DoubleArrayContains(hit.transform))
                        {
                            OnTileClicked(hit.transform.GetComponent<MahjongTile>());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of all 15 × 6 × 9 = 810 cells for a tile whose transform is the one hit.
        /// </summary>
        private bool DoubleArrayContains(Transform transform)
        {
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];
                        if (temp != null && temp.transform == transform)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Centres a row of numTiles cells on the array width. With a width of 15: 12 tiles start
        /// at 7 − 6 = 1 and cover x 1–12; 7 tiles start at 7 − 3 = 4 and cover x 4–10; 1 tile sits
        /// at x 7.
        /// </summary>
        void AddLineOfTiles(int z, int numTiles, int y)
        {
            int startX = (tiles.GetLength(0) / 2) - (numTiles / 2);
            // A row that would run past either edge is logged and skipped, which leaves the board
            // smaller.
            if (startX < 0 || startX + numTiles > tiles.GetLength(0))
            {
                Debug.LogError("Invalid line of tiles. StartX: " + startX + ", numTiles: " + numTiles);
                return;
            }

            for (int x = startX; x < startX + numTiles; x++)
            {
                // The z argument is one-based, so z = 1 becomes row 0.
                turtlePositions.Add(new Vector3Int(x, y, z - 1));
            }
        }

        /// <summary>
        /// Each tile type appears twice in the shuffled list, and each list entry names one
        /// position pair. One type can therefore fill up to two pairs, which is four tiles.
        /// </summary>
        void SpawnTiles()
        {
            List<MahjongTileType> tileList = new List<MahjongTileType>();
            foreach (MahjongTileType tileType in Enum.GetValues(typeof(MahjongTileType)))
            {
                tileList.Add(tileType);
                tileList.Add(tileType);
            }

            ShuffleList(tileList);

            // If no order is found within the attempt limit, no tiles are spawned and TilesToGo
            // stays 0.
            if (!TryBuildSolvablePositionPairs(turtlePositions, out List<Vector3Int[]> positionPairs))
            {
                Debug.LogError("Could not generate a solvable Mahjong position order.");
                return;
            }

            // Both cells of pair i receive the same type. Because the pairs were taken in an order
            // that can be played, clearing them in that order solves the deal. tileList needs at
            // least as many entries as there are pairs.
            for (int i = 0; i < positionPairs.Count; i++)
            {
                MahjongTileType tileType = tileList[i];
                SpawnTileAtPosition(tileType, positionPairs[i][0]);
                SpawnTileAtPosition(tileType, positionPairs[i][1]);
            }
        }

        /// <summary>
        /// Plays the game in reverse on bare cells: it keeps taking two random free cells out of
        /// the remaining set and records them as a pair. Clearing the pairs in recorded order is
        /// then a legal sequence of moves. A try that gets stuck is thrown away and retried, up to
        /// 100 times.
        /// </summary>
        bool TryBuildSolvablePositionPairs(IEnumerable<Vector3Int> occupiedPositions, out List<Vector3Int[]> positionPairs)
        {
            const int maxAttempts = 100;

            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                // Each attempt starts from a fresh copy, so a failed try leaves nothing behind.
                HashSet<Vector3Int> remainingPositions = new HashSet<Vector3Int>(occupiedPositions);
                List<Vector3Int[]> pairs = new List<Vector3Int[]>();

                while (remainingPositions.Count > 0)
                {
                    List<Vector3Int> selectablePositions = new List<Vector3Int>();
                    foreach (Vector3Int position in remainingPositions)
                    {
                        if (CanRemovePosition(position, remainingPositions))
                        {
                            selectablePositions.Add(position);
                        }
                    }

                    // Fewer than two free cells means this try is a dead end. The loop exits, and
                    // the non-empty set makes the attempt fail.
                    if (selectablePositions.Count < 2)
                    {
                        break;
                    }

                    ShuffleList(selectablePositions);
                    Vector3Int first = selectablePositions[0];
                    Vector3Int second = selectablePositions[1];
                    pairs.Add(new[] { first, second });
                    remainingPositions.Remove(first);
                    remainingPositions.Remove(second);
                }

                // Success only when every cell has been paired.
                if (remainingPositions.Count == 0)
                {
                    positionPairs = pairs;
                    return true;
                }
            }

            positionPairs = null;
            return false;
        }

        /// <summary>
        /// Set-based copy of CanRemove, used before any tile objects exist. The two must keep the
        /// same rules, or a generated deal may not be solvable in play.
        /// </summary>
        bool CanRemovePosition(Vector3Int position, HashSet<Vector3Int> occupiedPositions)
        {
            if (occupiedPositions.Contains(position + Vector3Int.up))
            {
                return false;
            }

            // The top tile at (7, 4, 4) sits over the whole 2x2 block at x 6–7, layer 3. Cell
            // adjacency would catch only the cell directly below it, so this rule blocks all four
            // while the top cell is filled.
            Vector3Int specialLockPosition = new Vector3Int(7, 4, 4);
            if (position.x == 6 || position.x == 7)
            {
                if (position.y == 3 && occupiedPositions.Contains(specialLockPosition) && position != specialLockPosition)
                {
                    return false;
                }
            }

            // Free when nothing is above and at least one side along x is open; x = 0 counts as an
            // open left side.
            return position.x == 0 || !occupiedPositions.Contains(position + Vector3Int.left) || !occupiedPositions.Contains(position + Vector3Int.right);
        }

        /// <summary>
        /// Creates a tile object for one cell, records it in the grid and counts it. UndoMove also
        /// uses it to restore matched tiles.
        /// </summary>
        void SpawnTileAtPosition(MahjongTileType type, Vector3Int position)
        {
            // Grid to world scale. For example, cell (7, 4, 4) maps to (7.98, 0.04, 6.08), and the
            // layer-4 shift below moves it to (7.13, 0.04, 5.58).
            Vector3 tileOffset = new Vector3(1.14f, 0.01f, 1.52f);
            Vector3 calcPosition = new Vector3(position.x * tileOffset.x, position.y * tileOffset.y, position.z * tileOffset.z);
            // Higher layers are shifted in x and z, so stacked tiles sit over the tiles below
            // them. Layer 0 gets no shift. Shuffle repeats these same numbers and has to stay in
            // step with them.
            switch(position.y)
            {
                case 4:
                    calcPosition += new Vector3(-0.85f, 0, -0.5f);
                    break;
                case 3:
                    calcPosition += new Vector3(-0.26f, 0, 0.27f);
                    break;
                case 2:
                    calcPosition += new Vector3(-0.17f, 0, 0.18f);
                    break;
                case 1:
                    calcPosition += new Vector3(-0.1f, 0, 0.09f);
                    break;
            }

            MahjongTile newObject = Instantiate(
                tilePrefab,
                calcPosition,
                Quaternion.identity,
                tileParent
            ).GetComponent<MahjongTile>();

            newObject.id = type;
            newObject.position = position;
            newObject.gameObject.name =
                string.Format("{0} {1} {2}", position.x, position.y, position.z);

            // Looks for a sprite named after the type with the suffix "_0". If none matches, the
            // picture is left unchanged.
            foreach (Sprite sprite in mahjongSprites)
            {
                if (sprite.name == $"{type}_0")
                {
                    newObject.SetPicture(sprite);
                    break;
                }
            }

            tiles[(int)position.x, (int)position.y, (int)position.z] = newObject;
            TilesToGo++;
        }

        /// <summary>
        /// Fisher–Yates shuffle in place. Lists of zero or one item are left as they are.
        /// </summary>
        void ShuffleList<T>(List<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // The integer overload of Random.Range excludes its upper bound, so k runs from 0
                // to n inclusive; the item at n can stay where it is.
                int k = Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Free when no tile is directly above, the top-tile lock does not apply, and x is 0 or a
        /// neighbour along x is empty. Reading y + 1 and x ± 1 relies on the array being at least
        /// one cell larger than the used range.
        /// </summary>
        public bool CanRemove(MahjongTile tile)
        {
            // if there is a tile above, can't remove
            if (tiles[tile.position.x, tile.position.y + 1, tile.position.z] != null)
            {
                return false;
            }

            // special cases
            // x=7, y=4, z=4 - blocks x=6 or x=7, y=3 from being removed
            if (tile.position.x == 6 || tile.position.x == 7)
            {
                // The normal check above catches only the cell directly under the top tile; this
                // extends the block to all four cells of the layer-3 block.
                if (tile.position.y == 3 && tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                {
                    return false;
                }
            }

            // leftmost tile is always removable
            if (tile.position.x == 0)
            {
                return true;
            }

            // left or right is open
            if (tiles[tile.position.x - 1, tile.position.y, tile.position.z] == null || tiles[tile.position.x + 1, tile.position.y, tile.position.z] == null)
            {
                return true;
            }

            // not removable then
            return false;
        }

        /// <summary>
        /// Flashes the Incorrect state and plays the mismatch sound, then restores the highlight
        /// after 0.3 seconds.
        /// </summary>
        void ShowIncorrectTile(MahjongTile tile)
        {
            TileHighlightState currentHighlight = tile.GetCurrentState;


            tile.SetHighlight(TileHighlightState.Incorrect);
            MahjongAudioManager.Instance.PlayClipMismatch();

            // With guides on, the tile returns to Normal only if it is a guided, removable tile;
            // otherwise it goes back to Hidden.
            StartCoroutine(HandleAfterDelay(0.3f, () =>
            {
                if (GuideOn)
                {
                    tile.SetHighlight(tile.GuideOn?TileHighlightState.Normal:TileHighlightState.Hidden);
                }
                else
                {
                    tile.SetHighlight(TileHighlightState.Normal);
                }
            }));
        }

        /// <summary>
        /// The first click on a free tile selects it; a click on the selected tile deselects it;
        /// any other second click is passed to TryMatch. The top-tile lock is tested before
        /// anything else, so a locked tile only gets the incorrect feedback.
        /// </summary>
        public void OnTileClicked(MahjongTile tile)
        {
            // The clock starts on the first click of a board, even if that click is rejected.
            if (!TimerStarted)
            {
                StartTimer();
            }

            if (selectedTile == null)
            {
                // special cases
                // x=7, y=4, z=4 - blocks x=6 or x=7, y=3 from being removed
                if (tile.position.x == 6 || tile.position.x == 7)
                {
                    if (tile.position.y == 3 && tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                    {
                        ShowIncorrectTile(tile);
                        return;
                    }
                }

                // Tiles that are not free are never selected; they flash as incorrect instead.
                if (CanRemove(tile))
                {
                    selectedTile = tile;
                    tile.SetHighlight(TileHighlightState.Selected);
                    MahjongAudioManager.Instance.PlayTileSelect();
                }
                else
                {
                    if (tile != null)
                    {
                        ShowIncorrectTile(tile);
                    }
                }
                return;
            }

            // if they click the same tile, deselect it
            if (selectedTile == tile)
            {
                tile.SetHighlight(TileHighlightState.Normal);
                MahjongAudioManager.Instance.PlayTileDeselect();
                selectedTile = null;
                return;
            }

            // special cases
            // x=7, y=4, z=4 - blocks x=6 or x=7, y=3 from being removed
            if (tile.position.x == 6 || tile.position.x == 7)
            {
                // A locked second tile is rejected before TryMatch, and the first tile stays
                // selected.
                if (tile.position.y == 3 && tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                {
                    ShowIncorrectTile(tile);
                    return;
                }
            }

            // On a mismatch TryMatch leaves selectedTile set, so the player can pick another
            // partner without selecting again.
            TryMatch(selectedTile, tile);
        }

        /// <summary>
        /// Restores the last applied move by spawning fresh tiles of that type at both recorded
        /// cells. TilesToGo rises by two through SpawnTileAtPosition. The Moves entry is kept so
        /// that RedoMove can replay it.
        /// </summary>
        public void UndoMove()
        {
            if (CurrentMoveIndex <= 0)
            {
                return;
            }

            MahjongMove m = Moves[CurrentMoveIndex - 1];
            SpawnTileAtPosition(m.tileType, m.firstLocation);
            SpawnTileAtPosition(m.tileType, m.secondLocation);
            CurrentMoveIndex--;
            
            CurrentMatches--;
            OnMatchEvent(CurrentMatches);
        }

        /// <summary>
        /// Replays the move just past CurrentMoveIndex on the tiles that UndoMove respawned.
        /// newMove is false, so the history is not truncated or appended, and TryMatch moves the
        /// index forward.
        /// </summary>
        public void RedoMove()
        {
            if (Moves.Count <= CurrentMoveIndex)
            {
                return;
            }

            MahjongMove m = Moves[CurrentMoveIndex];
            TryMatch(
                tiles[m.firstLocation.x, m.firstLocation.y, m.firstLocation.z],
                tiles[m.secondLocation.x, m.secondLocation.y, m.secondLocation.z],
                false);
        }

        /// <summary>
        /// Matches when both tiles share a type and both are free. On success it updates the grid,
        /// the history, the counters and the end-of-game checks, then fades out and destroys the
        /// pair.
        /// </summary>
        public void TryMatch(MahjongTile tile1, MahjongTile tile2, bool newMove = true)
        {
            if (tile1.id == tile2.id && CanRemove(tile1) && CanRemove(tile2))
            {
                tile1.isMatched = true;
                tile2.isMatched = true;

                // The cells are cleared at once, so the end-game checks and the guide refresh
                // below already see the board without this pair.
                tiles[(int)tile1.position.x, (int)tile1.position.y, (int)tile1.position.z] = null;
                tiles[(int)tile2.position.x, (int)tile2.position.y, (int)tile2.position.z] = null;

                tile1.SetHighlight(TileHighlightState.Correct);
                tile2.SetHighlight(TileHighlightState.Correct);

                tile1.FadeOut(matchFadeOutDuration);
                tile2.FadeOut(matchFadeOutDuration);

                if (newMove)
                {
                    // cut off moves if we undid some
                    if (CurrentMoveIndex != Moves.Count)
                    {
                        // A new move after undos drops the redo tail. For example, with 5 recorded
                        // moves and index 3, only the first 3 are kept before the new one is
                        // added.
                        Moves = Moves.GetRange(0, CurrentMoveIndex);
                    }

                    Moves.Add(new MahjongMove(tile1.id, tile1.position, tile2.position));
                }

                CurrentMoveIndex++;
                CurrentMatches++;
                OnMatchEvent(CurrentMatches);
                TilesToGo -= 2;

                // Reaching zero tiles, for example going from 2 to 0, wins.
                if (TilesToGo <= 1)
                {
                    Win();
                }
                // With one pair left, the game is lost if those two tiles cannot be matched, for
                // example when they differ in type or one lies on top of the other.
                if (TilesToGo == 2)
                {
                    MahjongTile[] tileToMatch = FindMatch();
                    if (tileToMatch[0] == null)
                    {
                        Lose();
                    }
                }

                // Destroying waits for the fade. The objects are already gone from the grid, so no
                // lookups reach them in the meantime.
                StartCoroutine(HandleAfterDelay(matchFadeOutDuration, () =>
                    {
                        Destroy(tile1.gameObject);
                        Destroy(tile2.gameObject);
                    }));

                MahjongAudioManager.Instance.PlayClipMatch();
                guidedPieces.Remove(tile1);
                guidedPieces.Remove(tile2);
                if (GuideOn)
                {
                    RefreshGuides();
                }

                selectedTile = null;
                return;
            }

            // A failed redo, where no tile is selected, gives no feedback.
            if (selectedTile != null)
            {
                ShowIncorrectTile(tile2);
            }
        }

        public void DebugMakeNextMove()
        {
            PlayNextAvailableMatch();
        }

        /// <summary>
        /// Finds a free pair, highlighting tiles from the top layer first, and plays it through
        /// OnTileClicked, so the timer, the lock checks and the sounds behave as for player clicks.
        /// It does not check BlockInput.
        /// </summary>
        public void PlayNextAvailableMatch()
        {
            MahjongTile[] tileToMatch = FindMatchFromTop();
            if (tileToMatch[0] == null)
            {
                return;
            }

            // Clicking the selected tile again deselects it, so the next two clicks form a fresh
            // pair.
            if (selectedTile != null)
            {
                OnTileClicked(selectedTile);
            }

            OnTileClicked(tileToMatch[0]);
            OnTileClicked(tileToMatch[1]);
        }

        public void PlayAllAvailableMatches()
        {
            if (autoPlayInProgress)
            {
                return;
            }

            StartCoroutine(PlayAllAvailableMatchesRoutine());
        }

        IEnumerator PlayAllAvailableMatchesRoutine()
        {
            autoPlayInProgress = true;
            // Plays one pair every 0.1 seconds until no free pair remains or a win leaves fewer
            // than two tiles.
            while (tiles != null && TilesToGo > 1)
            {
                MahjongTile[] tileToMatch = FindMatchFromTop();
                if (tileToMatch[0] == null)
                {
                    break;
                }

                PlayNextAvailableMatch();
                yield return new WaitForSeconds(0.1f);
            }

            autoPlayInProgress = false;
        }

        /// <summary>
        /// Scans layers from the top down, then x, then z, for the first free tile; then searches
        /// again from the top for any free tile of the same type. Returns two nulls when no pair
        /// exists.
        /// </summary>
        private MahjongTile[] FindMatchFromTop()
        {
            MahjongTile[] retVal = new MahjongTile[2];
            for (int j = tiles.GetLength(1) - 1; j >= 0; j--)
            {
                for (int i = 0; i < tiles.GetLength(0); i++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];

                        if (temp == null || !CanRemove(temp))
                        {
                            continue;
                        }

                        for (int jj = tiles.GetLength(1) - 1; jj >= 0; jj--)
                        {
                            for (int ii = 0; ii < tiles.GetLength(0); ii++)
                            {
                                for (int kk = 0; kk < tiles.GetLength(2); kk++)
                                {
                                    MahjongTile temp2 = tiles[ii, jj, kk];
                                    if (temp2 != null && temp != temp2 && temp.id == temp2.id && CanRemove(temp2))
                                    {
                                        retVal[0] = temp;
                                        retVal[1] = temp2;
                                        return retVal;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs the callback once after the given delay, using scaled game time.
        /// </summary>
        IEnumerator HandleAfterDelay(float delay, Action OnComplete)
        {
            yield return new WaitForSeconds(delay);
            OnComplete();
        }

        /// <summary>
        /// Records the time and saves it when it is the first time for this board or faster than
        /// the stored one. For example, 95.2 s beats a stored 120 s. The result is shown, the clock
        /// stops and clicks are blocked.
        /// </summary>
        public void Win()
        {
            finalTime = CurrentTime;
            if (BestTime == -1 || BestTime > finalTime.TotalSeconds)
            {
                SaveScore((float)finalTime.TotalSeconds);
                BestTime = (float)finalTime.TotalSeconds;
            }
            panelWin.SetPanel((float)finalTime.TotalSeconds, BestTime);
            StopTimer();
            BlockInput = true;
            MahjongAudioManager.Instance.PlayWinSound();
            // Broadcasts the victory through the shared event manager with no payload.
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);
        }

        /// <summary>
        /// Without a lose panel this returns at once, so the timer keeps running and input stays
        /// open.
        /// </summary>
        private void Lose()
        {
            if (panelLose == null)
            {
                return;
            }

            finalTime = CurrentTime;
            panelLose.SetPanel((float)finalTime.TotalSeconds, BestTime);
            StopTimer();
            BlockInput = true;
        }

        IEnumerator ExecuteAfterTime(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        public void SetBlockInput(bool b)
        {
            BlockInput = b;
        }

        /// <summary>
        /// Resets the history, counters, selection and timer, then destroys every tile object and
        /// nulls the grid. Callers must build a new board before any grid scan runs again.
        /// </summary>
        public void ClearBoard()
        {
            Moves.Clear();
            CurrentMatches = 0;
            CurrentMoveIndex = 0;
            ResetTimer();
            selectedTile = null;
            OnMatchEvent(CurrentMatches);
            TilesToGo = 0;
            foreach (MahjongTile tile in tiles)
            {
                if (tile != null)
                {
                    Destroy(tile.gameObject);
                }
            }

            tiles = null;
        }

        /// <summary>
        /// Scans the whole grid in x, y, z order for free tiles that have a free partner of the
        /// same type. Returns two nulls when none exists. Both the hint and the lose check use it.
        /// </summary>
        MahjongTile[] FindMatch()
        {
            MahjongTile[] retVal = new MahjongTile[2];

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];
                        if (temp == null)
                        {
                            continue;
                        }

                        if (!CanRemove(temp))
                        {
                            continue;
                        }

                        for (int ii = 0; ii < tiles.GetLength(0); ii++)
                        {
                            for (int jj = 0; jj < tiles.GetLength(1); jj++)
                            {
                                for (int kk = 0; kk < tiles.GetLength(2); kk++)
                                {
                                    MahjongTile temp2 = tiles[ii, jj, kk];
                                    if (temp2 != null && temp != temp2 && temp.id == temp2.id && CanRemove(temp2))
                                    {
                                        retVal[0] = temp;
                                        retVal[1] = temp2;
                                        // The break leaves only the innermost loop, so scanning
                                        // goes on and a later pair can overwrite this one; the
                                        // result is the last pair found in scan order.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        List<MahjongTile> FindAllMatch()
        {
            List<MahjongTile> retVal = new List<MahjongTile>();

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];
                        if (retVal.Contains(temp))
                        {
                            continue;
                        }
                        if (temp == null)
                        {
                            continue;
                        }

                        if (!CanRemove(temp))
                        {
                            continue;
                        }

                        bool found = false;
                        for (int ii = 0; ii < tiles.GetLength(0); ii++)
                        {
                            for (int jj = 0; jj < tiles.GetLength(1); jj++)
                            {
                                for (int kk = 0; kk < tiles.GetLength(2); kk++)
                                {
                                    MahjongTile temp2 = tiles[ii, jj, kk];
                                    if (found || retVal.Contains(temp2))
                                    {
                                        continue;
                                    }
                                    if (temp2 != null && temp != temp2 && temp.id == temp2.id && CanRemove(temp2))
                                    {
                                        retVal.Add(temp);
                                        retVal.Add(temp2);
                                        found = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// All tiles currently free, in x, y, z scan order.
        /// </summary>
        List<MahjongTile> FindAllSelectable()
        {
            List<MahjongTile> retVal = new List<MahjongTile>();

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];
                        if (temp == null)
                        {
                            continue;
                        }

                        if (!CanRemove(temp))
                        {
                            continue;
                        }

                        retVal.Add(temp);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Marks one free pair with the hint state. Earlier hint highlights are not cleared here.
        /// </summary>
        public void Hint()
        {
            MahjongTile[] tileToMatch = FindMatch();
            if (tileToMatch[0] != null)
            {
                MahjongTile temp = tileToMatch[0];
                MahjongTile temp2 = tileToMatch[1];
                temp.SetHighlight(TileHighlightState.Hint);
                temp2.SetHighlight(TileHighlightState.Hint);
            }

            return;
        }

        /// <summary>
        /// Deals the remaining tiles onto the occupied cells again so that the result can be
        /// solved. Tiles of each type are split into pairs, and each pair is placed on a position
        /// pair from TryBuildSolvablePositionPairs, which keeps every matching pair clearable in
        /// order. Tiles are moved, not recreated.
        /// </summary>
        public void Shuffle()
        {
            bool guideOn = false;
            guideOn = GuideOn;
            // The guide state is saved and the guides are cleared, so no Hidden highlights stay on
            // tiles that move.
            TurnOffGuides();
            List<MahjongTile> currentTiles = new List<MahjongTile>();
            List<Vector3Int> currentPositions = new List<Vector3Int>();
            selectedTile = null;
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile temp = tiles[i, j, k];
                        if (temp != null)
                        {
                            currentTiles.Add(temp);
                            currentPositions.Add(new Vector3Int(i, j, k));
                        }
                    }
                }
            }

            // Groups tiles by type, so pairs are built only from tiles that can match each other.
            Dictionary<MahjongTileType, List<MahjongTile>> tilesByType = new Dictionary<MahjongTileType, List<MahjongTile>>();
            foreach (MahjongTile tile in currentTiles)
            {
                if (!tilesByType.TryGetValue(tile.id, out List<MahjongTile> typedTiles))
                {
                    typedTiles = new List<MahjongTile>();
                    tilesByType.Add(tile.id, typedTiles);
                }

                typedTiles.Add(tile);
            }

            List<MahjongTile[]> matchingTilePairs = new List<MahjongTile[]>();
            foreach (List<MahjongTile> typedTiles in tilesByType.Values)
            {
                // An odd count means one tile could never be paired, so the shuffle stops and the
                // tiles keep their places.
                if (typedTiles.Count % 2 != 0)
                {
                    Debug.LogError("Cannot create a solvable Mahjong shuffle: a tile type has an odd number of tiles.");
                    return;
                }

                ShuffleList(typedTiles);
                for (int i = 0; i < typedTiles.Count; i += 2)
                {
                    matchingTilePairs.Add(new[] { typedTiles[i], typedTiles[i + 1] });
                }
            }

            // Shuffling the pair order changes which type lands on which position pair.
            ShuffleList(matchingTilePairs);

            // Both lists hold half the tile count when the solver succeeds. On failure the tiles
            // keep their old cells, although the grid was only read so far.
            if (!TryBuildSolvablePositionPairs(currentPositions, out List<Vector3Int[]> positionPairs) || positionPairs.Count != matchingTilePairs.Count)
            {
                Debug.LogError("Could not generate a solvable Mahjong shuffle order.");
                return;
            }

            for (int pairIndex = 0; pairIndex < matchingTilePairs.Count; pairIndex++)
            {
                for (int tileIndex = 0; tileIndex < 2; tileIndex++)
                {
                    Vector3Int newPos = positionPairs[pairIndex][tileIndex];
                    MahjongTile temp = matchingTilePairs[pairIndex][tileIndex];
                    tiles[(int)newPos.x, (int)newPos.y, (int)newPos.z] = temp;
                    temp.position = newPos;
                    
                    // Same layer offsets as SpawnTileAtPosition, so moved tiles line up with newly
                    // spawned ones.
                    Vector3 tileOffset = new Vector3(1.14f, 0.01f, 1.52f);
                    Vector3 calcPosition = new Vector3(newPos.x * tileOffset.x, newPos.y * tileOffset.y, newPos.z * tileOffset.z);
                    switch(newPos.y)
                    {
                        case 4:
                            calcPosition += new Vector3(-0.85f, 0, -0.5f);
                            break;
                        case 3:
                            calcPosition += new Vector3(-0.26f, 0, 0.27f);
                            break;
                        case 2:
                            calcPosition += new Vector3(-0.17f, 0, 0.18f);
                            break;
                        case 1:
                            calcPosition += new Vector3(-0.1f, 0, 0.09f);
                            break;
                    }

                    temp.transform.position = calcPosition;
                    // Render order is updated for the tile's new cell.
                    temp.SetSortingOrder();
                    temp.SetHighlight(TileHighlightState.Normal);
                }
            }

            // Redo entries name cells whose tiles were just re-dealt, so they are dropped. Undo stays valid: the cells
            // of applied moves are empty and were not re-dealt.
            Moves = Moves.GetRange(0, CurrentMoveIndex);

            // Guides come back only if they were on before the shuffle, and they are recomputed
            // for the new layout.
            if (guideOn)
            {
                GuideOn = true;
                RefreshGuides();
            }
        }

        public void ToggleGuide()
        {
            if (GuideOn)
            {
                TurnOffGuides();
            }
            else
            {
                ShowGuide();
            }
        }

        /// <summary>
        /// Sets GuideOn on free tiles and hides all other tiles. Free tiles keep their current
        /// highlight.
        /// </summary>
        public void ShowGuide()
        {
            GuideOn = true;
            List<MahjongTile> temp = FindAllSelectable();

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile tile = tiles[i, j, k];
                        if (tile == null) continue;

                        if (!temp.Contains(tile))
                        {
                            tile.SetHighlight(TileHighlightState.Hidden);
                            tile.GuideOn = false;
                        }
                        else
                        {
                            tile.GuideOn = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns every tile to Normal and clears all guide flags.
        /// </summary>
        public void TurnOffGuides()
        {
            GuideOn = false;
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile tile = tiles[i, j, k];
                        if (tile == null) continue;
                        
                        tile.SetHighlight(TileHighlightState.Normal);
                        tile.GuideOn = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Like ShowGuide, but free tiles are also reset to Normal. After a match or reset it also
        /// clears leftover hint or selection states.
        /// </summary>
        private void RefreshGuides()
        {
            List<MahjongTile> temp = FindAllSelectable();

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    for (int k = 0; k < tiles.GetLength(2); k++)
                    {
                        MahjongTile tile = tiles[i, j, k];
                        if (tile == null) continue;

                        if (!temp.Contains(tile))
                        {
                            tile.SetHighlight(TileHighlightState.Hidden);
                            tile.GuideOn = false;
                        }
                        else
                        {
                            tile.SetHighlight(TileHighlightState.Normal);
                            tile.GuideOn = true;
                        }
                    }
                }
            }
        }
    }
}

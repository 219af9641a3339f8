/*
 * Builds and runs the Nonogram board UI from a NonogramPuzzle: LoadPuzzle destroys old objects,
 * sizes cells to fit the component's current width, and creates one NonogramCell per position and
 * one clue object per row and column. Each cell click raises OnCellChanged, raises OnIssuePenalty
 * for a wrong fill, recolors that cell's row and column clues, auto-marks solved lines, and then
 * checks the whole board. On a win it latches hasWon, raises OnPuzzleSolved and starts a color
 * reveal; VictoryPuzzleShrink and VictoryReset tween the board out and back. The cells array,
 * indexed [x, y], is shared by all checks, and ValidateRow, ValidateColumn, ValidateCell and the
 * fill helpers index it without null checks, so they need LoadPuzzle to have run.
 */
using System.Collections.Generic;
using DG.Tweening;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Advent.Games.Nonogram {
    /// <summary>
    /// Main Nonogram puzzle controller.
    /// Manages the grid display, clues, and game state.
    /// </summary>
    public class NonogramGrid : MonoBehaviour {

        #region Serialized Fields

        /// <summary>
        /// Parent of the cell objects; if it has a GridLayoutGroup, cells are laid out in creation
        /// order, row by row, with the column count set to the puzzle width.
        /// </summary>
        [Header("References")]
        [SerializeField]
        private Transform gridContainer;
        /// <summary>
        /// Child i of each clue container is taken to be the clue for row or column i, with its
        /// text as the first child; ValidateRowsAndCols depends on that order.
        /// </summary>
        [SerializeField] private Transform rowCluesContainer;
        [SerializeField] private Transform columnCluesContainer;
        /// <summary>
        /// Image faded out by VictoryPuzzleShrink and restored by VictoryReset.
        /// </summary>
        [SerializeField]
        private GameObject gridBorder;

        /// <summary>
        /// Hidden when the victory shrink starts and shown again by VictoryReset.
        /// </summary>
        [SerializeField]
        private GameObject toggleControls;

        [Header("Prefabs")]
        [SerializeField]
        private GameObject cellPrefab;

        [SerializeField]
        private GameObject cluePrefab;

        /// <summary>
        /// If set in the inspector, Start loads it; LoadPuzzle replaces it with each valid puzzle.
        /// </summary>
        [Header("Current Puzzle")]
        [SerializeField]
        private NonogramPuzzle currentPuzzle;

        #endregion

        #region Colors
        [Header("Colors")]
        [SerializeField]
        public Color ClueColor = new Color(0, 0, 0, 1);
        [SerializeField]
        public Color ClearedClueColor = new Color(0.5f, 0.5f, 0.5f, 1);
        /// <summary>
        /// Tint that UserValidatePuzzle applies to cells contradicting the solution.
        /// </summary>
        [SerializeField]
        public Color ValidateColor = new Color(1f, .6f, .6f, 1f);
        #endregion

        #region Grid Settings
        /// <summary>
        /// CreateSameSizeGrid overwrites this from the component's width on every load, before
        /// cells and clues read it, so the inspector value is replaced.
        /// </summary>
        [Header("Grid Settings")]
        [SerializeField]
        private float cellSize = 50f;

        [SerializeField]
        private float cellSpacing = 2f;

        /// <summary>
        /// Every Nth column and row, counted from 1, is drawn slightly narrower to form a divider
        /// line.
        /// </summary>
        [SerializeField] private int dividerEvery = 5;
        /// <summary>
        /// Local position that VictoryReset snaps the board back to.
        /// </summary>
        [SerializeField]
        private Vector3 gridCoordinates = new Vector3(0, -54, 0);
        #endregion

        #region Victory Animation

        /// <summary>
        /// Target scale and local Y for VictoryPuzzleShrink, picked per device class by GetScale
        /// and GetY.
        /// </summary>
        [Header("Victory Animation")]

        [SerializeField]
        private float DesktopScale = 0.3f;
        [SerializeField]
        private float TabletScale = 0.3f;
        [SerializeField]
        private float MobileScale = 0.4f;

        [SerializeField]
        private float DesktopY = 150;
        [SerializeField]
        private float TabletY = 150;
        [SerializeField]
        private float MobileY = 225;
        #endregion

        #region Private Fields
        /// <summary>
        /// Null before the first load and after ClearGrid; methods that guard on null treat that as
        /// no board.
        /// </summary>
        private NonogramCell[,] cells;
        private List<GameObject> clueObjects = new List<GameObject>();
        /// <summary>
        /// Latches the solved state so OnPuzzleSolved and the color reveal fire once per solve;
        /// LoadPuzzle and ResetGrid clear it.
        /// </summary>
        private bool hasWon = false;
        #endregion

        #region Events
        /// <summary>
        /// OnPuzzleSolved fires when the board first matches the solution; OnCellChanged fires on
        /// every click, before any checking.
        /// </summary>
        public System.Action OnPuzzleSolved;
        public System.Action<NonogramCell> OnCellChanged;

        /// <summary>
        /// Raised for a clicked cell that is Filled where the solution is empty.
        /// </summary>
        public System.Action<NonogramCell> OnIssuePenalty;

        /// <summary>
        /// Kept so VictoryReset can kill a shrink that is still running.
        /// </summary>
        public Sequence VictoryAnimation;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current puzzle.
        /// </summary>
        public NonogramPuzzle CurrentPuzzle => currentPuzzle;

        /// <summary>
        /// Gets the grid width.
        /// </summary>
        public int Width => currentPuzzle?.width ?? 0;

        /// <summary>
        /// Gets the grid height.
        /// </summary>
        public int Height => currentPuzzle?.height ?? 0;

        /// <summary>
        /// Pixel size of the grid, set during grid creation and read by clue creation to size the
        /// clue containers, so it must be set before CreateClues runs.
        /// </summary>
        Vector2 gridSize;
        #endregion

        #region Unity Methods

        /// <summary>
        /// Loads only an inspector-assigned puzzle; otherwise the board stays empty until
        /// LoadPuzzle is called.
        /// </summary>
        private void Start() {
            if (currentPuzzle != null) {
                LoadPuzzle(currentPuzzle);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads and displays a puzzle.
        /// </summary>
        public void LoadPuzzle(NonogramPuzzle puzzle) {
            // A null puzzle, or one whose solution or color data is not width * height long, is
            // ignored and the current board stays as it is.
            if (puzzle == null || !puzzle.IsValid()) {
                return;
            }

            currentPuzzle = puzzle;
            hasWon = false;

            // Old cells and clues are destroyed first so they do not remain in the containers or
            // keep sending clicks.
            ClearGrid();

            // Cells must exist before clues: clue creation reads gridSize and cellSize, and a zero
            // clue immediately marks its line's cells.
            CreateSameSizeGrid();
            CreateClues();
        }

        /// <summary>
        /// Clears the grid display.
        /// </summary>
        public void ClearGrid() {
            // Destroy existing cells GameObject
            if (cells != null) {
                // foreach over a two-dimensional array visits every element, skipping slots that
                // are already gone.
                foreach (NonogramCell cell in cells) {
                    if (cell != null) {
                        Destroy(cell.gameObject);
                    }
                }
            }

            cells = null;

            // Clear clue objects
            foreach (GameObject clue in clueObjects) {
                if (clue != null) {
                    Destroy(clue);
                }
            }
            clueObjects.Clear();
        }

        /// <summary>
        /// Fixed-cell-size layout: cells keep cellSize and this RectTransform is resized to fit
        /// them.
        /// </summary>
        private void CreateGrid() {
            cells = new NonogramCell[currentPuzzle.width, currentPuzzle.height];

            // Setup grid layout

            GridLayoutGroup grid = null;
            if (gridContainer.TryGetComponent<GridLayoutGroup>(out grid)) {
                grid.cellSize = new Vector2(cellSize, cellSize);
                grid.spacing = new Vector2(cellSpacing, cellSpacing);
                grid.childAlignment = TextAnchor.MiddleCenter;
                grid.constraintCount = currentPuzzle.width;
            }


            //Create cells
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    CreateCell(x, y);
                }
            }

            // One spacing on each outer side plus one between neighbours gives width + 1 gaps; 5
            // cells of 50 with spacing 2 give 5 * 50 + 2 * 6 = 262 pixels.
            gridSize = new Vector2(cellSize * currentPuzzle.width + cellSpacing * (currentPuzzle.width + 1),
                      cellSize * currentPuzzle.height + cellSpacing * (currentPuzzle.height + 1));
            GeneralUtils.GetRectTransform(this).sizeDelta = gridSize;
        }

        /// <summary>
        /// Fit-to-width layout: the component keeps its current size and cellSize is derived from
        /// its width, with rows using the same square size.
        /// </summary>
        private void CreateSameSizeGrid() {
            gridSize = new Vector2(GeneralUtils.GetRectTransform(this).sizeDelta.x, GeneralUtils.GetRectTransform(this).sizeDelta.y);

            cells = new NonogramCell[currentPuzzle.width, currentPuzzle.height];

            // Removes width + 1 spacings and splits the rest; a 262 pixel wide grid with 5 columns
            // and spacing 2 gives (262 - 12) / 5 = 50.
            cellSize = (gridSize.x - (cellSpacing * (currentPuzzle.width + 1))) / currentPuzzle.width;

            // Setup grid layout

            GridLayoutGroup grid = null;
            if (gridContainer.TryGetComponent<GridLayoutGroup>(out grid)) {
                grid.cellSize = new Vector2(cellSize, cellSize);
                grid.spacing = new Vector2(cellSpacing, cellSpacing);
                grid.childAlignment = TextAnchor.MiddleCenter;
                grid.constraintCount = currentPuzzle.width;
            }


            //Create cells
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    CreateCell(x, y);
                }
            }
        }

        /// <summary>
        /// Creates one cell from the prefab or a plain fallback, names it by position, applies
        /// divider scaling and wires its click handler.
        /// </summary>
        private void CreateCell(int x, int y) {
            GameObject cellObj;

            if (cellPrefab != null) {
                cellObj = Instantiate(cellPrefab, gridContainer);
            }
            else {
                // Create simple cell
                cellObj = CreateSimpleCell();
                cellObj.transform.SetParent(gridContainer, false);
            }

            cellObj.name = $"Cell_{x}_{y}";

            // Top-left pivot, so the shrink from divider scaling pulls in the right and bottom
            // edges.
            GeneralUtils.GetRectTransform(cellObj).pivot = new Vector2(0, 1);

            Vector2 scaleSize = new Vector2(1, 1);

            // (x + 1) % dividerEvery picks every Nth column, and the last column is excluded so
            // the outer edge keeps full size; with 5 and width 10, only x = 4 drops to 95% width.
            if ((x + 1) % dividerEvery == 0 && x + 1 != currentPuzzle.width) {
                scaleSize.x = .95f;
            }

            if ((y + 1) % dividerEvery == 0 && y + 1 != currentPuzzle.height) {
                scaleSize.y = .95f;
            }

            GeneralUtils.GetRectTransform(cellObj).localScale = scaleSize;
            // Setup cell component
            NonogramCell cell = cellObj.GetComponent<NonogramCell>();
            if (cell == null) {
                // The component is added if the prefab lacks one; subscribing HandleCellClicked is
                // what routes each click into the checks.
                cell = cellObj.AddComponent<NonogramCell>();
            }

            cell.Initialize(x, y);
            cell.OnCellClicked += HandleCellClicked;
            cells[x, y] = cell;
        }

        /// <summary>
        /// Fallback cell with just a white Image at the current cellSize, used when no prefab is
        /// set.
        /// </summary>
        private GameObject CreateSimpleCell() {
            GameObject obj = new GameObject("Cell", typeof(RectTransform), typeof(Image));
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize, cellSize);
            obj.GetComponent<Image>().color = Color.white;
            return obj;
        }

        private void CreateClues() {
            CreateRowClues();
            CreateColumnClues();
        }

        private void CreateRowClues() {
            if (rowCluesContainer == null) {
                return;
            }

            // Setup container
            VerticalLayoutGroup layout;
            // Spacing matches cell spacing so each row clue lines up with its row.
            if (rowCluesContainer.TryGetComponent<VerticalLayoutGroup>(out layout)) {
                layout.spacing = cellSpacing;
                layout.childAlignment = TextAnchor.MiddleRight;
            }

            // Height follows the grid height minus the two outer spacings; width is a fixed 100.
            GeneralUtils.GetRectTransform(rowCluesContainer).sizeDelta = new Vector2(100, gridSize.y - cellSpacing * 2);

            for (int y = 0; y < currentPuzzle.height; y++) {
                // Runs of filled cells become numbers: a row 1,1,0,1,1 gives {2, 2}; a row with no
                // filled cells gives {0}.
                int[] clues = currentPuzzle.GetRowClues(y);
                CreateClueDisplay(clues, rowCluesContainer, true, y);
            }
        }

        private void CreateColumnClues() {
            if (columnCluesContainer == null) {
                return;
            }

            // Setup container
            HorizontalLayoutGroup layout;
            if (columnCluesContainer.TryGetComponent<HorizontalLayoutGroup>(out layout)) {
                layout.spacing = cellSpacing;
                layout.childAlignment = TextAnchor.LowerCenter;
            }

            GeneralUtils.GetRectTransform(columnCluesContainer).sizeDelta = new Vector2(gridSize.x - cellSpacing * 2, 100);

            for (int x = 0; x < currentPuzzle.width; x++) {
                int[] clues = currentPuzzle.GetColumnClues(x);
                CreateClueDisplay(clues, columnCluesContainer, false, x);
            }
        }

        /// <summary>
        /// With a prefab, the NonogramClue component sizes itself from cellSize; without one, a
        /// plain text object is built.
        /// </summary>
        private void CreateClueDisplay(int[] clues, Transform parent, bool isRow, int index) {
            GameObject clueObj;
            if (cluePrefab != null) {
                clueObj = Instantiate(cluePrefab, parent);
                clueObj.GetComponent<NonogramClue>().SetupClues(cellSize, isRow, index, currentPuzzle.width);
            }
            else {
                clueObj = CreateSimpleClue(clues, isRow);
                clueObj.transform.SetParent(parent, false);
            }

            clueObj.name = isRow ? $"RowClue_{index}" : $"ColClue_{index}";

            // Set text
            TextMeshProUGUI text = clueObj.GetComponentInChildren<TextMeshProUGUI>();
            if (text == null) {
                text = clueObj.GetComponentInChildren<TextMeshProUGUI>();
            }

            if (text != null) {
                // Row clues read left to right with two spaces between numbers, column clues stack
                // one per line; {2, 1} shows as "2  1" or as 2 above 1.
                string separator = isRow ? "  " : "\n";
                text.text = string.Join(separator, clues);
            }

            // Text exactly "0" means the line has no filled cells, so it starts grayed and all its
            // cells are marked at once.
            if (text.text == "0") {
                text.color = ClearedClueColor;
                if (isRow) {
                    FillRowWithXs(index);
                }
                else {
                    FillColumnWithXs(index);
                }
            }
            else {
                text.color = ClueColor;
            }

            // Tracked so ClearGrid can destroy it on the next load.
            clueObjects.Add(clueObj);
        }

        /// <summary>
        /// Fallback clue: a 300 pixel extent along the clue's axis gives room for several numbers,
        /// with a stretched TextMeshPro child.
        /// </summary>
        private GameObject CreateSimpleClue(int[] clues, bool isRow) {
            GameObject obj = new GameObject("Clue", typeof(RectTransform));

            RectTransform rect = obj.GetComponent<RectTransform>();
            if (isRow) {
                rect.sizeDelta = new Vector2(300, cellSize); // Allow space for multiple numbers
            }
            else {
                rect.sizeDelta = new Vector2(cellSize, 300); // Allow space for multiple numbers
            }

            // Add text
            GameObject textObj = new GameObject("Text", typeof(RectTransform), typeof(TextMeshProUGUI));
            textObj.transform.SetParent(obj.transform, false);


            RectTransform textRect = textObj.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with a zero sizeDelta make the text rect exactly fill its parent.
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.sizeDelta = Vector2.zero;

            TextMeshProUGUI text = textObj.GetComponent<TextMeshProUGUI>();
            text.alignment = isRow ? TextAlignmentOptions.Right : TextAlignmentOptions.Center;
            text.fontSize = 36;
            text.color = Color.black;

            return obj;
        }

        /// <summary>
        /// Runs on every cell click, in order: notify listeners, penalty check for this cell, clue
        /// update for its row and column, then the full win check.
        /// </summary>
        private void HandleCellClicked(NonogramCell cell, int button) {
            OnCellChanged?.Invoke(cell);

            ValidateCell(cell);

            // Auto-marks placed here never change Filled states, so they cannot alter the win
            // check that follows.
            ValidateRowsAndCols(cell);

            // Check win condition
            CheckWinCondition();
        }

        /// <summary>
        /// Checks if the current grid state matches the solution.
        /// </summary>
        public bool CheckWinCondition() {
            if (currentPuzzle == null || cells == null) {
                return false;
            }

            if (hasWon) {
                return true; // Already won, no need to check again
            }

            // The board wins when Filled cells match the solution exactly; Marked and empty both
            // count as not filled, so blank cells need no marking.
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    bool shouldBeFilled = currentPuzzle.IsCellFilled(x, y);
                    bool isFilled = cells[x, y].State == NonogramCell.CellState.Filled;

                    // Cell should be filled but isn't
                    if (shouldBeFilled && !isFilled) {
                        return false;
                    }

                    // Cell is filled but shouldn't be
                    if (!shouldBeFilled && isFilled) {
                        return false;
                    }
                }
            }

            // Latched before raising the event, so a handler that calls CheckWinCondition again
            // gets true without a second trigger.
            hasWon = true;
            OnPuzzleSolved?.Invoke();
            CreateVictoryAnimation();

            return true;
        }

        /// <summary>
        /// Resets the grid to empty state.
        /// </summary>
        public void ResetGrid() {
            // Cleared even when no board is loaded.
            hasWon = false;
            if (cells == null) {
                return;
            }

            foreach (NonogramCell cell in cells) {
                cell?.Reset();
            }

            // A second pass recomputes clue colors only after every cell is reset; lines with no
            // filled cells in the solution pass at once and get their marks back.
            foreach (NonogramCell cell in cells) {
                ValidateRowsAndCols(cell);
            }
        }

        /// <summary>
        /// Gets the cell at the specified position.
        /// </summary>
        public NonogramCell GetCell(int x, int y) {
            // Positions outside the loaded board, or no board at all, give null instead of
            // throwing.
            if (cells == null || x < 0 || x >= Width || y < 0 || y >= Height) {
                return null;
            }
            return cells[x, y];
        }

        /// <summary>
        /// Reveals the correct solution (for testing/hints).
        /// </summary>
        [ContextMenu("Reveal Solution")]
        public void RevealSolution() {
            if (currentPuzzle == null || cells == null) {
                return;
            }

            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    NonogramCell.CellState state =
                        currentPuzzle.IsCellFilled(x, y) ?
                        NonogramCell.CellState.Filled :
                        NonogramCell.CellState.Marked;
                    cells[x, y].SetState(state);
                }
            }
        }

        /// <summary>
        /// A line whose Filled cells match the solution is grayed and its other empty cells are
        /// auto-marked; otherwise its clue returns to ClueColor, and marks placed earlier stay.
        /// </summary>
        public void ValidateRowsAndCols(NonogramCell cell) {
            if (ValidateColumn(cell.X)) {
                columnCluesContainer.GetChild(cell.X).GetChild(0).GetComponent<TextMeshProUGUI>().color = ClearedClueColor;
                FillColumnWithXs(cell.X);
            }
            else {
                columnCluesContainer.GetChild(cell.X).GetChild(0).GetComponent<TextMeshProUGUI>().color = ClueColor;
            }
            if (ValidateRow(cell.Y)) {
                rowCluesContainer.GetChild(cell.Y).GetChild(0).GetComponent<TextMeshProUGUI>().color = ClearedClueColor;
                FillRowWithXs(cell.Y);
            }
            else {
                rowCluesContainer.GetChild(cell.Y).GetChild(0).GetComponent<TextMeshProUGUI>().color = ClueColor;
            }
        }

        /// <summary>
        /// Marked counts as not filled; for solution 1,0,1, states Filled, Marked, Filled pass,
        /// while Filled, Filled, Filled fail at x = 1.
        /// </summary>
        public bool ValidateRow(int row) {
            for (int x = 0; x < currentPuzzle.width; x++) {
                bool shouldBeFilled = currentPuzzle.IsCellFilled(x, row);
                bool isFilled = cells[x, row].State == NonogramCell.CellState.Filled;

                // Cell should be filled but isn't
                if (shouldBeFilled && !isFilled) {
                    return false;
                }

                // Cell is filled but shouldn't be
                if (!shouldBeFilled && isFilled) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same rule as ValidateRow, walking down column col.
        /// </summary>
        public bool ValidateColumn(int col) {
            for (int y = 0; y < currentPuzzle.height; y++) {
                bool shouldBeFilled = currentPuzzle.IsCellFilled(col, y);
                bool isFilled = cells[col, y].State == NonogramCell.CellState.Filled;

                // Cell should be filled but isn't
                if (shouldBeFilled && !isFilled) {
                    return false;
                }

                // Cell is filled but shouldn't be
                if (!shouldBeFilled && isFilled) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Marks only cells that the solution leaves empty and the player has not Filled, so
        /// solution cells and the player's fills are left as they are.
        /// </summary>
        public void FillColumnWithXs(int col) {
            for (int y = 0; y < currentPuzzle.height; y++) {
                bool shouldBeFilled = currentPuzzle.IsCellFilled(col, y);
                bool isFilled = cells[col, y].State == NonogramCell.CellState.Filled;

                // Cell is empty and user hasn't marked it yet
                if (!shouldBeFilled && !isFilled) {
                    cells[col, y].SetState(NonogramCell.CellState.Marked);
                }
            }
        }

        public void FillRowWithXs(int row) {
            for (int x = 0; x < currentPuzzle.width; x++) {
                bool shouldBeFilled = currentPuzzle.IsCellFilled(x, row);
                bool isFilled = cells[x, row].State == NonogramCell.CellState.Filled;

                // Cell is empty and user hasn't marked it yet
                if (!shouldBeFilled && !isFilled) {
                    cells[x, row].SetState(NonogramCell.CellState.Marked);
                }
            }
        }

        /// <summary>
        /// Only a wrong fill counts; leaving a solution cell blank or marking it raises no penalty.
        /// </summary>
        public void ValidateCell(NonogramCell cell) {
            bool shouldBeFilled = currentPuzzle.IsCellFilled(cell.X, cell.Y);
            bool isFilled = cells[cell.X, cell.Y].State == NonogramCell.CellState.Filled;
            bool isCorrect = true;

            // Cell is filled but shouldn't be
            if (!shouldBeFilled && isFilled) {
                isCorrect = false;
            }

            if (!isCorrect) {
                OnIssuePenalty?.Invoke(cell);
            }
        }

        /// <summary>
        /// Timestamps grow by 1.5 / width along each row and restart at 0 on every row, so each row
        /// gets the same series: width 5 gives 0, 0.3, 0.6, 0.9, 1.2.
        /// </summary>
        public void CreateVictoryAnimation() {
            float timestamp = 0.0f;
            float timeIncrement = 1.5f / currentPuzzle.width;
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    cells[x, y].VictoryColorChange(currentPuzzle.GetCellColor(x, y), timestamp);
                    timestamp += timeIncrement;
                }
                timestamp = 0.0f;
            }
        }

        /// <summary>
        /// Tints each cell that contradicts the solution; cell states and hasWon are left
        /// unchanged.
        /// </summary>
        public void UserValidatePuzzle() {
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    if (!UserValidateCell(cells[x, y])) {
                        cells[x, y].ChangeCellColor(ValidateColor);
                    }
                }
            }
        }

        /// <summary>
        /// Stricter than ValidateCell: a solution cell the player marked also fails, while blank
        /// unmarked cells pass.
        /// </summary>
        public bool UserValidateCell(NonogramCell cell) {
            bool shouldBeFilled = currentPuzzle.IsCellFilled(cell.X, cell.Y);
            bool isFilled = cells[cell.X, cell.Y].State == NonogramCell.CellState.Filled;
            bool isMarked = cells[cell.X, cell.Y].State == NonogramCell.CellState.Marked;

            // Cell is empty but user filled it
            if (!shouldBeFilled && isFilled) {
                return false;
            }

            // Cell should be filled but user marked it empty
            if (shouldBeFilled && isMarked) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Non-mobile devices get DesktopScale; on mobile, isMobile(7) returning true picks
        /// MobileScale and false picks TabletScale.
        /// </summary>
        public float GetScale() {
            if (!DeviceUtils.isMobileDevice()) {
                return DesktopScale;
            }
            return !DeviceUtils.isMobile(7) ? TabletScale : MobileScale;
        }
        /// <summary>
        /// Same device split as GetScale, for the target local Y.
        /// </summary>
        public float GetY() {
            if (!DeviceUtils.isMobileDevice()) {
                return DesktopY;
            }
            return !DeviceUtils.isMobile(7) ? TabletY : MobileY;
        }

        /// <summary>
        /// Clue containers and border fade over 0.3 s from time 0, then from 0.3 s the board scales
        /// and moves over 1 s, ending at 1.3 s; needs a CanvasGroup on both clue containers and an
        /// Image on gridBorder.
        /// </summary>
        public void VictoryPuzzleShrink() {
           VictoryAnimation = DOTween.Sequence().Append(rowCluesContainer.GetComponent<CanvasGroup>().DOFade(0, .3f).SetEase(Ease.Linear))
                .Insert(0,columnCluesContainer.GetComponent<CanvasGroup>().DOFade(0, .3f).SetEase(Ease.Linear))
                .Insert(0,gridBorder.GetComponent<Image>().DOFade(0, .3f).SetEase(Ease.Linear))
                .Insert(.3f,gameObject.transform.DOScale(GetScale(), 1.0f))
                .Insert(.3f,gameObject.transform.DOLocalMoveY(GetY(), 1.0f));

            toggleControls.SetActive(false);
        }

        public void VictoryReset() {

            // The sequence and any tweens on each target are killed before values are snapped, so
            // a running tween cannot overwrite the restored values on its next update.
            if (VictoryAnimation != null && VictoryAnimation.IsActive()) {
                VictoryAnimation.Kill();
            }

            VictoryAnimation = null;
            gameObject.transform.DOKill();
            rowCluesContainer.GetComponent<CanvasGroup>().DOKill();
            columnCluesContainer.GetComponent<CanvasGroup>().DOKill();
            gridBorder.GetComponent<Image>().DOKill();


            gameObject.transform.localPosition = gridCoordinates;
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            rowCluesContainer.GetComponent<CanvasGroup>().alpha = 1;
            columnCluesContainer.GetComponent<CanvasGroup>().alpha = 1;
            // A zero-duration fade sets the border alpha back to 1.
            gridBorder.GetComponent<Image>().DOFade(1, 0f);
            Debug.Log("VICTORY RESET" + gridBorder.GetComponent<Image>().color.a);
            toggleControls.SetActive(true);
        }

        public void SaveGame() {
            for (int y = 0; y < currentPuzzle.height; y++) {
                for (int x = 0; x < currentPuzzle.width; x++) {
                    
                }
            }
        }
        #endregion
    }
}

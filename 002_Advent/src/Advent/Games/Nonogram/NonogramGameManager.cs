/*
 * Runs a nonogram session in Unity. It opens on the level-select screen with one thumbnail per
 * puzzle, loads the chosen puzzle into the grid, and tracks time, moves, hints and mistakes during
 * play. The grid reports back through three events (solved, cell changed, penalty), which are
 * subscribed in Start and removed in OnDestroy. A penalty adds time, shows a popup and locks every
 * cell while the cell's mistake animation plays. A solve locks the board, saves progress and the
 * best star count to PlayerPrefs under keys built from "nonogram" plus the puzzle index, then
 * fades in the win panel.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Nonogram
{
    /// <summary>
    /// Manages the Nonogram game state, timing, and user interactions.
    /// </summary>
    public class NonogramGameManager : MonoBehaviour
    {
        #region 1. Header & Serialized Fields
        #region 1.1 Settings
        /// <summary>
        /// When false, Update and AddPenaltyTime leave elapsedTime untouched, and
        /// HandlePuzzleSolved does not raise OnPuzzleCompleted.
        /// </summary>
        [Header("Settings")] [SerializeField] private bool enableTimer = true;
        /// <summary>
        /// Copied into hintsRemaining on every load and reset; UseHint does nothing once that copy
        /// reaches zero.
        /// </summary>
        [SerializeField] private int maxHints = 3;
        [SerializeField] public bool enablePenalty = true;
        [SerializeField] public float timePenaltyInSeconds = 30f;
        /// <summary>
        /// Penalty count at which MistakeMade is set, which costs one star in AwardStars.
        /// </summary>
        [SerializeField] private int maxMistakes = 3;
        /// <summary>
        /// LoadPuzzle sets this to 0 and HandleIssuePenalty increments it; ResetCurrentPuzzle
        /// leaves it as it is.
        /// </summary>
        private int myMistakes = 3;

        #endregion

        #region 1.2 References

        [Header("References")] [SerializeField]
        private NonogramGrid grid;

        #endregion

        #region 1.3 UI Elements

        [Header("UI Elements")] [SerializeField]
        private TextMeshProUGUI puzzleNameText;

        [SerializeField] private TextMeshProUGUI timerText;
        [SerializeField] private TextMeshProUGUI timerPopup;
        [SerializeField] private Button resetButton;
        [SerializeField] private Button hintButton;
        [SerializeField] private Button validateButton;
        [SerializeField] private Button debugWinButton;
        [SerializeField] private GameObject winPanel;
        [SerializeField] private NonogramStars winPanelStars;
        [SerializeField] private GameObject winPanelNormal;
        [SerializeField] private GameObject winPanelFinal;
        [SerializeField] private GameObject LevelSelectionCanvas;
        [SerializeField] private GameObject GameCanvas;
        [SerializeField] private NonogramMenuThumb levelThumbPrefab;
        [SerializeField] private GameObject MobileControlsUI;
        [SerializeField] private GameObject UI_ingame;
        [SerializeField] private GameObject UI_levelselect;

        #endregion

        #region 1.4 Puzzles

        [Header("Puzzles")] [SerializeField] private NonogramPuzzle[] availablePuzzles;
        /// <summary>
        /// Used for the PlayerPrefs progress and star keys, for next/previous navigation and for
        /// choosing the normal or final win panel.
        /// </summary>
        [SerializeField] private int currentPuzzleIndex;

        #endregion

        #endregion

        #region 2. State Variables

        private float elapsedTime;
        private bool isPlaying;
        private int hintsRemaining;

        /// <summary>
        /// Raised by one for each OnCellChanged from the grid; a count of zero makes AwardStars
        /// return 0.
        /// </summary>
        public int moveCount;
        private bool MistakeMade;
        private bool HintUsed;
        private bool PenaltyActive;

        #endregion

        #region 3. Properties

        /// <summary>
        /// Gets whether the game is currently in a playing state.
        /// </summary>
        public bool IsPlaying => isPlaying;

        /// <summary>
        /// Gets the elapsed time in seconds since the puzzle started.
        /// </summary>
        public float ElapsedTime => elapsedTime;

        /// <summary>
        /// Gets the number of moves made.
        /// </summary>
        public int MoveCount => moveCount;

        /// <summary>
        /// Gets the number of hints remaining.
        /// </summary>
        public int HintsRemaining => hintsRemaining;

        #endregion

        #region 4. Events

        public System.Action<NonogramPuzzle> OnPuzzleLoaded;
        public System.Action<float> OnPuzzleCompleted;
        public System.Action PeanaltyOver;

        #endregion

        #region 5. Private Fields

        /// <summary>
        /// Built once in Start, then paused and kept alive so AddPenaltyTime can replay it with
        /// Restart on each penalty.
        /// </summary>
        private Sequence PenaltyTextAnim;
        private Sequence WinPanelSequence;
        private CanvasGroup winPanelCG;
        private CanvasGroup ingameUICG;

        #endregion

        #region 6. Unity Lifecycle

        /// <summary>
        /// Runs before Start, so the grid is found before Start subscribes to its events, and the
        /// canvas groups exist before any fade uses them.
        /// </summary>
        private void Awake()
        {
            // Auto-find references if not assigned
            if (grid == null) grid = FindFirstObjectByType<NonogramGrid>();

            // Cache CanvasGroups for fade transitions
            if (winPanel != null) winPanelCG = GetOrAddCanvasGroup(winPanel);
            if (UI_ingame != null) ingameUICG = GetOrAddCanvasGroup(UI_ingame);
        }

        /// <summary>
        /// Returns the CanvasGroup already on the object, or adds one, so the fades work even when
        /// none was set up in the scene.
        /// </summary>
        private static CanvasGroup GetOrAddCanvasGroup(GameObject target)
        {
            var cg = target.GetComponent<CanvasGroup>();
            return cg != null ? cg : target.AddComponent<CanvasGroup>();
        }

        private void Start()
        {
            // Setup button listeners
            if (resetButton != null)
                resetButton.onClick.AddListener(ResetCurrentPuzzle);
            if (hintButton != null)
                hintButton.onClick.AddListener(UseHint);
            if (validateButton != null)
                validateButton.onClick.AddListener(UseValidate);
            if (debugWinButton != null)
                debugWinButton.onClick.AddListener(DebugWin);

            // Subscribe to events
            if (grid != null)
            {
                grid.OnPuzzleSolved += HandlePuzzleSolved;
                grid.OnCellChanged += HandleCellChanged;
                grid.OnIssuePenalty += HandleIssuePenalty;
            }

            // The game opens with the win panel hidden and the in-game UI interactable; the board
            // itself stays inactive until a puzzle is picked.
            HideWinPanel();

            GameCanvas.SetActive(false);
            LevelSelectionCanvas.SetActive(true);
            UIRightShowLevelSelect();
            UIGeneratePuzzleThumbs();

            //Setup Anims
            PenaltyTextAnim = DOTween.Sequence();
            // The popup rises from local y -20 to its placed position over 0.5 s, then fades from
            // fully opaque to invisible over 0.5 s with OutBack easing.
            PenaltyTextAnim
                .Append(timerPopup.gameObject.transform.DOLocalMoveY(-20f, 0.5f)
                    .From())
                .Append(timerPopup.DOFade(0f, 0.5f)
                    .From(1, true)
                    .SetEase(Ease.OutBack));
            PenaltyTextAnim.Pause();
            PenaltyTextAnim.SetAutoKill(false);
            timerPopup.gameObject.SetActive(false);

            MobileControlsUI.SetActive(true);
            // Raises DOTween's pool capacity to 3125 tweeners and 2730 sequences.
            DOTween.SetTweensCapacity(3125, 2730);
        }

        private void Update()
        {
            // The timer stops when HandlePuzzleSolved clears isPlaying, so the solve time stays on
            // screen.
            if (isPlaying && enableTimer)
            {
                elapsedTime += Time.deltaTime;
                UpdateTimerDisplay();
            }
        }

        /// <summary>
        /// Called by HandleIssuePenalty. It only has an effect during timed play, so penalties
        /// after a solve add nothing.
        /// </summary>
        public void AddPenaltyTime(float secondsToAdd)
        {
            if (isPlaying && enableTimer)
            {
                elapsedTime += secondsToAdd;
                UpdateTimerDisplay();
                //Pop Up +00:30
                timerPopup.text = "+00:" + secondsToAdd.ToString();
                timerPopup.gameObject.SetActive(true);
                PenaltyTextAnim.Restart();
            }
        }

        #endregion

        #region 7. Public Methods

        /// <summary>
        /// Loads a puzzle by index from the available puzzles array.
        /// </summary>
        /// <param name="index">Index of the puzzle to load.</param>
        public void LoadPuzzle(int index)
        {
            // A null array or an out-of-range index only logs a warning, and the current game is
            // left as it was.
            if (availablePuzzles == null || index < 0 || index >= availablePuzzles.Length)
            {
                Debug.LogWarning("Invalid puzzle index!");
                return;
            }

            currentPuzzleIndex = index;
            // The puzzle overload does the actual reset and load; only this overload records the
            // index.
            LoadPuzzle(availablePuzzles[index]);
        }

        /// <summary>
        /// Loads a specific puzzle and starts the game.
        /// </summary>
        /// <param name="puzzle">The puzzle data to load.</param>
        public void LoadPuzzle(NonogramPuzzle puzzle)
        {
            // A null puzzle returns before any state is reset.
            if (puzzle == null)
                return;

            // Reset state
            elapsedTime = 0f;
            moveCount = 0;
            hintsRemaining = maxHints;
            isPlaying = true;
            HintUsed = false;
            MistakeMade = false;
            myMistakes = 0;

            HideWinPanel();

            // Update UI
            if (puzzleNameText != null)
                puzzleNameText.text = puzzle.puzzleName;

            UpdateTimerDisplay();

            // Load into grid
            grid.LoadPuzzle(puzzle);
            // Raised after the grid holds the new puzzle, so listeners can read grid cells.
            OnPuzzleLoaded?.Invoke(puzzle);

            // Update victory animation
            grid.VictoryReset();
        }

        /// <summary>
        /// Resets the current puzzle to its initial state.
        /// </summary>
        public void ResetCurrentPuzzle()
        {
            // Unlike LoadPuzzle, this keeps HintUsed, MistakeMade and myMistakes, so stars lost
            // before the reset stay lost.
            elapsedTime = 0f;
            moveCount = 0;
            hintsRemaining = maxHints;
            isPlaying = true;
            HideWinPanel();

            grid.ResetGrid();
        }

        /// <summary>
        /// Uses a hint to reveal one correct cell.
        /// </summary>
        public void UseHint()
        {
            // No hint is given after a solve, because HandlePuzzleSolved clears isPlaying.
            if (hintsRemaining <= 0 || !isPlaying)
                return;

            // Find a cell that should be filled but isn't
            var puzzle = grid.CurrentPuzzle;
            if (puzzle == null)
                return;

            // Find all correct cells that are not yet filled
            var availableHints = new List<(int x, int y)>();
            for (var y = 0; y < puzzle.height; y++)
            {
                for (var x = 0; x < puzzle.width; x++)
                {
                    var cell = grid.GetCell(x, y);
                    // Candidates are cells that the solution fills and that are not yet Filled,
                    // including empty cells and cells in any other state.
                    if (cell != null && puzzle.IsCellFilled(x, y) && cell.State != NonogramCell.CellState.Filled)
                    {
                        availableHints.Add((x, y));
                    }
                }
            }

            if (availableHints.Count > 0)
            {
                // Pick a random hint
                var randomHint = availableHints[UnityEngine.Random.Range(0, availableHints.Count)];
                var hintX = randomHint.x;
                var hintY = randomHint.y;

                var cell = grid.GetCell(hintX, hintY);
                cell.SetState(NonogramCell.CellState.Filled);


                // Revalidates the row and column of the revealed cell so their state reflects it.
                grid.ValidateRowsAndCols(cell);

                HintUsed = true;
                hintsRemaining--;
                // A hint can complete the puzzle, so the win check runs right after the reveal.
                grid.CheckWinCondition();
            }
        }

        /// <summary>
        /// Validation is done entirely by the grid.
        /// </summary>
        public void UseValidate()
        {
            grid.UserValidatePuzzle();
        }

        /// <summary>
        /// Moves to the next puzzle in the list.
        /// </summary>
        public void NextPuzzle()
        {
            grid.VictoryReset();
            // With 5 puzzles, index 2 loads index 3, but index 4 returns to level select, so the
            // modulo wrap to 0 is never used to load.
            var nextIndex = (currentPuzzleIndex + 1) % availablePuzzles.Length;
            if (currentPuzzleIndex >= availablePuzzles.Length - 1)
            {
                LevelSelectionCanvas.SetActive(true);
                GameCanvas.SetActive(false);
                UIRightShowLevelSelect();
                return;
            }

            LoadPuzzle(nextIndex);
        }

        /// <summary>
        /// Moves to the previous puzzle in the list.
        /// </summary>
        public void PreviousPuzzle()
        {
            var prevIndex = currentPuzzleIndex - 1;
            // From index 0 this wraps to the last puzzle.
            if (prevIndex < 0) prevIndex = availablePuzzles.Length - 1;

            LoadPuzzle(prevIndex);
        }

        #endregion

        #region 8. Private Methods

        private void HandlePuzzleSolved()
        {
            isPlaying = false;
            LockOutAllCells();
            PenaltyActive = true;

            // Progress values are 2 for solved and 1 for unlocked. The next puzzle is raised to 1
            // only when below 1, so a solved level keeps its 2.
            PlayerPrefs.SetInt("nonogram" + currentPuzzleIndex, 2);
            var nextIndex = currentPuzzleIndex + 1;
            if (nextIndex >= availablePuzzles.Length)
            {
                Debug.Log("You Beat the Game!");
            }
            else if (PlayerPrefs.GetInt("nonogram" + nextIndex) < 1)
            {
                PlayerPrefs.SetInt("nonogram" + nextIndex, 1);
            }

            if (winPanel != null)
                ShowWinPanel();

            if (enableTimer)
            {
                FormatTime(elapsedTime);
                OnPuzzleCompleted?.Invoke(elapsedTime);
            }

            //Save Stars
            var Stars = AwardStars();
            winPanelStars.SetStars(Stars);
            // Stars are saved only when better than the stored best, so replaying can never lower
            // the record.
            var savedStars = PlayerPrefs.GetInt("nonogram" + currentPuzzleIndex + "Stars", 0);
            if (Stars > savedStars)
            {
                PlayerPrefs.SetInt("nonogram" + currentPuzzleIndex + "Stars", Stars);
            }

            // The level select thumbnails show the new progress (this one solved, the next unlocked).
            foreach (var thumb in LevelSelectionCanvas.GetComponentsInChildren<NonogramMenuThumb>(true)) thumb.UpdatePuzzle();
        }

        /// <summary>
        /// All three stars need at least one move, no hint and fewer than maxMistakes penalties.
        /// For example, moves made with MistakeMade set but no hint gives 3 - 1 = 2.
        /// </summary>
        private int AwardStars()
        {
            int StarsAvailable = 3;
            if (moveCount == 0)
            {
                return 0;
            }

            if (MistakeMade)
            {
                StarsAvailable--;
            }

            if (HintUsed)
            {
                StarsAvailable--;
            }

            return StarsAvailable;
        }

        /// <summary>
        /// The panel blocks clicks at once but becomes interactable only at the end: a 1.5 s wait,
        /// the grid's shrink, a 0.4 s wait and a 1 s fade, about 2.9 s in total.
        /// </summary>
        private void ShowWinPanel()
        {
            // A sequence still running from an earlier solve is killed so two fades never act on
            // the same panel.
            WinPanelSequence?.Kill();

            winPanelCG.alpha = 0f;
            winPanelCG.interactable = false;
            winPanelCG.blocksRaycasts = true;
            winPanel.SetActive(true);
            SetIngameUIInteractable(false);

            // On the last puzzle the final panel is shown instead of the normal one.
            if (currentPuzzleIndex >= availablePuzzles.Length - 1)
            {
                winPanelNormal.SetActive(false);
                winPanelFinal.SetActive(true);
            }
            else
            {
                winPanelNormal.SetActive(true);
                winPanelFinal.SetActive(false);
            }

            WinPanelSequence = DOTween.Sequence()
                .AppendInterval(1.5f)
                .AppendCallback(grid.VictoryPuzzleShrink)
                .AppendInterval(0.4f)
                .Append(winPanelCG.DOFade(1f, 1f))
                .OnComplete(() =>
                {
                    winPanelCG.interactable = true;
                    SetIngameUIInteractable(true);
                    WinPanelSequence = null;
                });
        }

        /// <summary>
        /// Killing the sequence first stops a pending fade from reopening the panel after it is
        /// hidden.
        /// </summary>
        private void HideWinPanel()
        {
            WinPanelSequence?.Kill();
            WinPanelSequence = null;

            if (winPanel != null)
                winPanel.SetActive(false);
            SetIngameUIInteractable(true);
        }

        private void SetIngameUIInteractable(bool interactable)
        {
            if (ingameUICG != null)
                ingameUICG.interactable = interactable;
        }

        private void HandleCellChanged(NonogramCell cell)
        {
            moveCount++;
        }

        /// <summary>
        /// With penalties disabled, nothing happens here, not even the lockout or the mistake
        /// count.
        /// </summary>
        private void HandleIssuePenalty(NonogramCell cell)
        {
            if (enablePenalty)
            {
                AddPenaltyTime(timePenaltyInSeconds);
                LockOutAllCells();

                // OnComplete sets the completion callback of the cell's mistake sequence, so the
                // win check runs once the mistake animation finishes.
                cell.MistakeSequence.OnComplete(() => grid.CheckWinCondition());
                cell.MistakeSequence.Restart();

                PenaltyActive = true;

                // Each penalty counts; MistakeMade turns true once the count reaches maxMistakes,
                // for example on the 3rd penalty with the default of 3.
                myMistakes++;
                if (myMistakes >= maxMistakes)
                    MistakeMade = true;
            }
        }


        /// <summary>
        /// Walks every cell of the current puzzle, so a puzzle must be loaded into the grid first.
        /// </summary>
        private void LockOutAllCells()
        {
            for (var y = 0; y < grid.CurrentPuzzle.height; y++)
                for (var x = 0; x < grid.CurrentPuzzle.width; x++)
                    grid.GetCell(x, y).LockOut();
        }

        public void PenaltyDeactivate()
        {
            PenaltyActive = false;
        }

        private void UpdateTimerDisplay()
        {
            if (timerText != null)
                timerText.text = FormatTime(elapsedTime);
        }

        private void UpdateHintButton()
        {
            if (hintButton != null)
            {
                hintButton.interactable = hintsRemaining > 0;
                var text = hintButton.GetComponentInChildren<TextMeshProUGUI>();
                if (text != null)
                    text.text = $"Hint ({hintsRemaining})";
            }
        }

        /// <summary>
        /// Whole minutes and seconds, each padded to two digits: 125.7 s becomes "02:05".
        /// </summary>
        private string FormatTime(float seconds)
        {
            var mins = Mathf.FloorToInt(seconds / 60f);
            var secs = Mathf.FloorToInt(seconds % 60f);
            return $"{mins:00}:{secs:00}";
        }

        private void OnDestroy()
        {
            // Stops a running win-panel sequence so its callbacks do not act on this object after
            // it is destroyed.
            WinPanelSequence?.Kill();

            //Unsub from events
            if (grid != null)
            {
                grid.OnPuzzleSolved -= HandlePuzzleSolved;
                grid.OnCellChanged -= HandleCellChanged;
                grid.OnIssuePenalty -= HandleIssuePenalty;
            }
        }

        private void DebugWin()
        {
            // Invoking the grid's solved delegate directly runs HandlePuzzleSolved as if the
            // player had solved the puzzle.
            grid.OnPuzzleSolved();
            grid.CreateVictoryAnimation();
        }


        #endregion

        #region 9. UI Screen Navigation

        /// <summary>
        /// LoadPuzzle(puzzle) does not set currentPuzzleIndex, so it is set here before any win
        /// handling reads it.
        /// </summary>
        public void UILoadPuzzle(NonogramPuzzle myPuzzle, int myPuzzleNumber)
        {
            LoadPuzzle(myPuzzle);
            currentPuzzleIndex = myPuzzleNumber;
            LevelSelectionCanvas.SetActive(false);
            GameCanvas.SetActive(true);
            UIRightShowIngame();
        }

        public void UIStartFirstPuzzle()
        {
            // Ignored while a game is showing or when no puzzles are configured.
            if (GameCanvas.activeInHierarchy || availablePuzzles == null || availablePuzzles.Length == 0)
                return;
            UILoadPuzzle(availablePuzzles[0], 0);
        }

        public void UIGeneratePuzzleThumbs()
        {
            var i = 0;
            foreach (var puzzle in availablePuzzles)
            {
                var level = Instantiate(levelThumbPrefab);
                // Each thumbnail is parented under the Levels object of the NonogramLevelSelect
                // found in the level-select canvas.
                level.transform.SetParent(LevelSelectionCanvas.GetComponentInChildren<NonogramLevelSelect>().Levels
                    .transform);
                var script = level.GetComponent<NonogramMenuThumb>();
                script.PuzzleNumber = i;
                script.MyPuzzle = puzzle;
                script.myManager = this;
                script.ThumbnailSolved = puzzle.puzzleThumbnail;
                // Local scale is set back to 1 after reparenting so every thumbnail has the same
                // size.
                level.GetRectTransform().localScale = new Vector3(1f, 1f, 1f);
                level.UpdatePuzzle();
                i++;
            }
        }

        public void UILevelSelect()
        {
            LevelSelectionCanvas.SetActive(true);
            HideWinPanel();
            UIRightShowLevelSelect();
        }

        public void UIRightShowIngame()
        {
            UI_levelselect.SetActive(false);
            UI_ingame.SetActive(true);
        }

        public void UIRightShowLevelSelect()
        {
            UI_levelselect.SetActive(true);
            UI_ingame.SetActive(false);
        }

        /// <summary>
        /// Returns to whichever right-hand panel matches the active canvas: in-game when a puzzle
        /// is showing, level select otherwise.
        /// </summary>
        public void UIRightExitOnboarding()
        {
            if (GameCanvas.activeInHierarchy)
            {
                UIRightShowIngame();
                return;
            }

            UIRightShowLevelSelect();
        }

        /// <summary>
        /// Turns on mobile controls for every cell and sets whether a tap fills (true) or applies
        /// the other mode (false).
        /// </summary>
        public void UIMobileFillSelect(bool fill)
        {
            for (var y = 0; y < grid.CurrentPuzzle.height; y++)
            {
                for (var x = 0; x < grid.CurrentPuzzle.width; x++)
                {
                    var cell = grid.GetCell(x, y);
                    cell.ToggleMobileControls(true);
                    cell.ToggleMobileFillOnClick(fill);
                }
            }
        }

        #endregion
    }
}

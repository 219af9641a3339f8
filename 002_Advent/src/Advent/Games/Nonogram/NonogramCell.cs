/*
 * Each grid cell of a nonogram turns pointer presses and drags into changes between Empty, Filled
 * and Marked, and reports each change to its owner through OnCellClicked. The drag, penalty,
 * solved and control-mode fields are static, so all cells share them. A drag that starts on one
 * cell paints that cell's new state onto every cell the pointer enters while the same button stays
 * held. Initialize must run before any input, because it sets the coordinates, clears the shared
 * flags and builds MistakeSequence from backgroundImage. Playing MistakeSequence locks input,
 * flashes the cell and then empties it; a later mouse release seen in Update lifts the lock while
 * the puzzle is unsolved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;


namespace Advent.Games.Nonogram
{
    public class NonogramCell : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
    {
        [Header("Visual References")]
        [SerializeField] private Image backgroundImage;
        /// <summary>
        /// Shown only while the cell is Filled; UpdateVisuals accepts a null reference here.
        /// </summary>
        [SerializeField] private GameObject fillImage;
        [SerializeField] private GameObject markImage;

        [Header("Colors")]
        [SerializeField] private Color emptyColor = Color.white;
        [SerializeField] private Color filledColor = new Color(0.2f, 0.2f, 0.2f);
        [SerializeField] private Color markedColor = new Color(0.9f, 0.9f, 0.9f);
        [SerializeField] private Color mistakeColor = Color.red;

        /// <summary>
        /// Set only by Initialize; the cell never reads X or Y itself, so they are there for
        /// listeners of OnCellClicked and OnCellHovered.
        /// </summary>
        public int X { get; private set; }
        public int Y { get; private set; }
        public CellState State { get; private set; }

        /// <summary>
        /// The int is the mouse button index taken from PointerEventData (0 left, 1 right). The
        /// event fires after the state has already changed, both on a press and on each cell a drag
        /// enters.
        /// </summary>
        public Action<NonogramCell, int> OnCellClicked;
        public Action<NonogramCell> OnCellHovered;
        
        private static bool isDragging = false;
        /// <summary>
        /// Holds the state the pressed cell moved to, and cells entered later in the same drag are
        /// given that state.
        /// </summary>
        private static CellState dragTargetState;
        private static int dragButton;
        /// <summary>
        /// Set when the mistake sequence starts or by LockOut, and blocks all input on every cell
        /// until it is cleared.
        /// </summary>
        private static bool penaltyActive = false;
        private static bool puzzleSolved = false;
        private static bool enableMobileControls = false;
        private static bool fillOnClick = true;
        
        /// <summary>
        /// Stays paused and is not auto-killed, so the owner can replay the same sequence after
        /// each mistake.
        /// </summary>
        public Sequence MistakeSequence;

        public enum CellState
        {
            Empty,
            Filled,
            Marked
        }

        public void Initialize(int x, int y)
        {
            X = x;
            Y = y;
            State = CellState.Empty;
            // Setting up any cell clears the grid-wide solved and penalty flags, which lets a new
            // puzzle take input again.
            puzzleSolved = false;
            penaltyActive = false;
            UpdateVisuals();
            SetupSequences();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (penaltyActive || puzzleSolved)
                return;
            
            // Because of this cast, any button other than 0 toggles Marked in the default mode.
            int button = (int) eventData.button;
            isDragging = true;
            dragButton = button;
            ProcessClick(button);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover is reported before the lock checks, so listeners still get it during a penalty
            // or after the puzzle is solved.
            OnCellHovered?.Invoke(this);

            // isDragging is only cleared on a release seen in Update, so this check also confirms
            // the button is still physically held.
            if (isDragging && Input.GetMouseButton(dragButton))
            {
                // Like the OnPointerDown guard, this stops if either penaltyActive or puzzleSolved
                // is set.
                if(!penaltyActive && !puzzleSolved)
                {
                    // SetDraggingState is used here instead of SetState so that a marking drag
                    // cannot overwrite filled cells.
                    SetDraggingState(dragTargetState);
                    // This fires even when SetDraggingState left the state unchanged.
                    OnCellClicked?.Invoke(this, dragButton);
                    UpdateVisuals();
                }
            }
        }

        public void OnPointerExit()
        {
            if(!penaltyActive && !puzzleSolved)
                UpdateVisuals();
        }

        private void Update()
        {
            if (!penaltyActive || !puzzleSolved)
            {
                // Only a press on a cell (OnPointerDown) arms a drag, as it also picks the state the
                // drag paints; a press elsewhere leaves entered cells alone.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    // When both buttons go down in the same frame, the left button wins.
                    dragButton = Input.GetMouseButtonDown(0) ? 0 : 1;
                }
                if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
                {
                    // Every cell's Update runs these lines, but the fields are shared, so a
                    // release ends the drag and lifts the penalty for the whole grid.
                    isDragging = false;
                    penaltyActive = false;
                }
            }
        }
        
        private void ProcessClick(int button)
        {
            // Example: a left press on a Filled cell gives Empty. That becomes dragTargetState, so
            // dragging across the grid afterwards clears cells instead of filling them.
            CellState nextState = GetNextState(button);
            SetState(nextState);
            dragTargetState = nextState;
            OnCellClicked?.Invoke(this, button);
        }

        /// <summary>
        /// Each branch toggles a state: a cell already in the target state goes back to Empty, and
        /// any other cell moves to the target. So a right press on a Filled cell makes it Marked.
        /// </summary>
        private CellState GetNextState(int button)
        {
            // mobile users need the option for having left click fill the cell to allow for a drag motion
            if (!enableMobileControls)
            {
                // standard user behaviour is left click for filled and right click for marked states
                if (button == 0)
                    return State == CellState.Filled ? CellState.Empty : CellState.Filled;
                else
                    return State == CellState.Marked ? CellState.Empty : CellState.Marked;
            }
            else
            {
                // mobile users will only mark on right click
                if (button == 1)    // right click so mark
                    return State == CellState.Marked ? CellState.Empty : CellState.Marked;
                else
                {
                    // With fillOnClick off, both buttons mark cells.
                    if (fillOnClick) // left click so fill if we want to
                        return State == CellState.Filled ? CellState.Empty : CellState.Filled;
                    else            // otherwise mark
                        return State == CellState.Marked ? CellState.Empty : CellState.Marked;
                }
            }
        }

        /// <summary>
        /// The cell is only repainted when its state actually changes.
        /// </summary>
        public void SetState(CellState newState)
        {
            if (State != newState)
            {
                State = newState;
                UpdateVisuals();
            }
        }
        
        public void SetDraggingState(CellState newState)
        {
            if (State != newState)
            {
                // Filled and Empty always apply, but Marked only applies to cells that are not
                // Filled. Example: a right-drag that began by marking a cell leaves any filled
                // cells it passes unchanged. The visuals are refreshed in both cases.
                if ((newState == CellState.Marked && State != CellState.Filled) || newState == CellState.Filled || newState == CellState.Empty)
                    State = newState;
                
                UpdateVisuals();
            }
        }

        /// <summary>
        /// Unlike Initialize, this empties the cell without touching the shared solved or penalty
        /// flags.
        /// </summary>
        public void Reset()
        {
            State = CellState.Empty;
            UpdateVisuals();
        }

        private void UpdateVisuals()
        {
            // Without a background image, the fill and mark objects are not updated either.
            if (backgroundImage == null) return;

            backgroundImage.color = State switch
            {
                CellState.Filled => filledColor,
                CellState.Marked => markedColor,
                _ => emptyColor
            };

            if (fillImage != null)
                fillImage.SetActive(State == CellState.Filled);

            if (markImage != null)
                markImage.SetActive(State == CellState.Marked);
        }

        public void SetupSequences()
        {
            // The prepended callbacks run at time 0, before the tweens, so input is locked at
            // once. The 0-second append snaps the cell to mistakeColor, and the next step fades it
            // back to emptyColor over 0.8 s with the sequence's InQuad ease. The final callback
            // then sets the state to Empty.
            MistakeSequence = DOTween.Sequence()
                .Append(backgroundImage.DOColor(mistakeColor, 0f))
                .Append(backgroundImage.DOColor(emptyColor, 0.8f))
                .SetEase(Ease.InQuad)
                .PrependCallback(() => { isDragging = false; })
                .PrependCallback(() => { penaltyActive = true; })
                .Pause()
                .SetAutoKill(false)
                .AppendCallback(() => { SetState(CellState.Empty); });
        }
        
        /// <summary>
        /// Blocks input without any visual change; Initialize clears the lock, and so does a mouse
        /// release handled in Update while the puzzle is unsolved.
        /// </summary>
        public void LockOut()
        {
            penaltyActive = true;
            isDragging = false;
        }

        /// <summary>
        /// Both toggles write static fields, so calling them on any one cell changes GetNextState
        /// for every cell.
        /// </summary>
        public void ToggleMobileControls(bool mySetting) => enableMobileControls = mySetting;
        public void ToggleMobileFillOnClick(bool mySetting) => fillOnClick = mySetting;

        // used by the victory animation in the nonogram grid
        public void VictoryColorChange(Color aColor, float aDelay)
        {
            // aDelay is used as the duration of both the color tween and the scale tween.
            backgroundImage.DOColor(aColor, aDelay).SetEase(Ease.Linear);
            backgroundImage.transform.DOScale(1.08f, aDelay).SetEase(Ease.Linear);
            markImage.SetActive(false);
            // Setting this blocks input on all cells until some cell is initialized again.
            puzzleSolved = true;
        }

        /// <summary>
        /// This sets the color directly without changing State, so the next UpdateVisuals call
        /// replaces it.
        /// </summary>
        public void ChangeCellColor(Color aColor) => backgroundImage.color = aColor;
    }
}

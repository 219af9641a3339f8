/*
 * Drives one sliding block on the puzzle board. A pointer press starts a drag, Update then moves
 * the block each frame along its own axis, and the position is clamped between the nearest
 * occupied cells in BoardManager.instance.Blocks. On release the block snaps to the nearest cell
 * through BoardManager.UpdateGridPosition. Cells and UI positions convert through GetGridLocation,
 * which rounds the anchored position, and currentX and currentY hold the last committed cell. A
 * release onto a different cell counts a move, saves temporary state and, for the winning block,
 * checks whether it reached the exit columns.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Advent.Games.Klotski
{
    public class BlockController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set to dragging by OnPointerDown and back to none on a snapped release; while it is
        /// dragging, Update calls HandleDrag every frame.
        /// </summary>
        public DragState currentDragState;

        public Size size;
        /// <summary>
        /// Number of cells the block covers along its orientation; SetLength keeps size in step
        /// with it.
        /// </summary>
        public int length = 2;

        public Orientation currentOrientation = Orientation.horizontal;

        public bool IsHorizontal
        {
            get { return currentOrientation == Orientation.horizontal; }
        }

        /// <summary>
        /// Passed to the sprite manager to pick among block sprite variants; the winning block
        /// ignores it and gets the gold sprite.
        /// </summary>
        public int spriteIndex;

        private Vector2 StartPointerPosition;
        private Vector2 CurrentPointerPosition;
        /// <summary>
        /// Anchored position minus the pointer position at press time; adding it to the live
        /// pointer keeps the grabbed point under the pointer instead of jumping the block's origin
        /// to it.
        /// </summary>
        private Vector2 offset;

        public bool isWinningBlock;

        private float HalfBlockSize
        {
            get {return BoardManager.instance.HalfBlockSize; }
        }

        /// <summary>
        /// Cached half board width in cells (gridWidth / 2), used to turn a blocking index into a
        /// clamp limit in half-block units.
        /// </summary>
        private int HalfGrid;

        public bool IsLevelBuilder;
        /// <summary>
        /// True once BoardManager.SetBlockAtPosition has registered the block; releases of unplaced
        /// blocks are ignored.
        /// </summary>
        public bool IsPlaced;

        public Image MainSprite;

        /// <summary>
        /// Lets the slide sound play once per drag; reset on each release.
        /// </summary>
        private bool PlayedDragSound;

        public void OnPointerClick(PointerEventData eventData)
        {

        }
    

        public void OnPointerDown(PointerEventData eventData)
        {
            // In the builder only the winning block can be dragged; the other blocks stay put and
            // can only be removed by a double release.
            if (IsLevelBuilder && !isWinningBlock)
            {
                return;
            }

            currentDragState = DragState.dragging;
            StartPointerPosition = eventData.position;

            // Calculate the offset between the mouse position and the panel's position
            offset = (Vector2)transform.GetComponent<RectTransform>().anchoredPosition - StartPointerPosition;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }

        public void OnPointerExit(PointerEventData eventData)
        {

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PlayedDragSound = false;
            // Builder releases go through the double-click check first; in play only placed blocks
            // snap.
            if (IsLevelBuilder && IsPlaced)
            {
                HandlePointerUpBuilder(eventData);
                return;
            }
            if (IsPlaced)
            {
                HandlePointerUp(eventData);
            }
        }

        private float lastClickTime;
        /// <summary>
        /// Longest gap in seconds between two releases that still counts as a double click.
        /// </summary>
        private const float doubleClickThreshold = 0.3f;

        private void HandlePointerUpBuilder(PointerEventData eventData)
        {
            // Measured between releases: two releases 0.2 s apart remove the block, while 0.5 s
            // apart only snap it (winning block) or do nothing.
            float time = Time.time - lastClickTime;
            lastClickTime = Time.time;

            if (time < doubleClickThreshold)
            {
                BoardManager.instance.RemoveBlock(this);
                return;
            }
            if (isWinningBlock)
            {
                HandlePointerUp(eventData);
            }
        }

        private int currentX;
        private int currentY;

        /// <summary>
        /// Records the committed cell without moving anything; the next release in HandlePointerUp
        /// is compared against it.
        /// </summary>
        public void SetCurrentPosition(int x, int y)
        {
            currentX = x;
            currentY = y;
        }

        /// <summary>
        /// Reads the cell back from the current transform; SetBlockAtPosition calls it right after
        /// snapping.
        /// </summary>
        public void SetCurrentPosition()
        {
            GetGridLocation(out int x, out int y);
            currentX = x;
            currentY = y;
        }


        private void HandlePointerUp(PointerEventData eventData)
        {
            // The cell comes from the rounded anchored position left by the last drag frame, not
            // from the pointer.
            CurrentPointerPosition = Input.mousePosition;
            currentDragState = DragState.none;

            GetGridLocation(out int x,  out int y);

            // Only a real change of cell counts: releasing in the same cell still snaps the block,
            // but no move is added and nothing is saved.
            if(x != currentX || y != currentY)
            {
                if (!IsLevelBuilder)
                {
                    Stats.instance.AddMove();

                    GameManager.instance.SaveTempJson();

                    if (isWinningBlock)
                    {
                        CheckWin();
                    }
                }
            }

            // Clears the block's old cells, writes the new ones and snaps the transform to the
            // exact cell position, which also resets currentX and currentY.
            BoardManager.instance.UpdateGridPosition(this, x, y);
            SetCurrentPosition(x, y);
        }

        private void Start()
        {
            // Read in Start, after every Awake has run, so BoardManager.instance is already set.
            HalfGrid = BoardManager.instance.HalfBoardSize;
        }

        private void Update()
        {
            if (currentDragState == DragState.dragging)
            {
                HandleDrag();
            }
        }

        public void SetLength(int l)
        {
            length = l;

            // Length 3 gives size value 1, and any other length gives value 0.
            size = (Size)(l == 3 ? 1 : 0);

            // Enables the first length children and disables the rest, leaving the last child out
            // of the loop; e.g. length 2 with four children turns children 0 and 1 on, child 2
            // off, and leaves child 3 as it is.
            for (int i = 0; i < transform.childCount-1;i++)
            {
                if (i < length)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }

            SetSprite();
        }


        /// <summary>
        /// Picks the gold sprite for the winning block, otherwise one chosen by size, orientation
        /// and spriteIndex, then stretches MainSprite over length cells.
        /// </summary>
        void SetSprite()
        {
            if (isWinningBlock)
            {
                MainSprite.sprite = BoardManager.instance.sprites.GoldBlockSprite;
            }
            else
            {
                MainSprite.sprite = BoardManager.instance.sprites.GetBlockSprite(size, currentOrientation, spriteIndex);
            }

            if (currentOrientation == Orientation.horizontal)
            {
                MainSprite.rectTransform.sizeDelta = new Vector2((BoardManager.instance.blockSize * length), BoardManager.instance.blockSize);

                // Centres the sprite over the covered cells: with blockSize 30 and length 3, x =
                // 15 * 2 - 1.5 = 28.5.
                MainSprite.rectTransform.anchoredPosition = new Vector2((HalfBlockSize * (length-1)) - ((BoardManager.instance.blockSize / 20f)), 0);
            }
            else
            {
                MainSprite.rectTransform.sizeDelta = new Vector2(BoardManager.instance.blockSize, (BoardManager.instance.blockSize * length));

                MainSprite.rectTransform.anchoredPosition = new Vector2((HalfBlockSize * (length - 1)) - (BoardManager.instance.blockSize / 20f), 0);

                // Vertical blocks are rotated 90 degrees as a whole by
                // BoardManager.CreateVerticalBlock; the sprite's own rotation is reset here.
                MainSprite.rectTransform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }

        /// <summary>
        /// Toggles the raycast target on every child, each of which must carry an Image, so the
        /// children stop or resume catching pointer raycasts.
        /// </summary>
        public void SetClickable(bool clickable)
        {
            for(int i=0;i<transform.childCount;i++)
            {
                transform.GetChild(i).GetComponent<Image>().raycastTarget = clickable;
            }
        }

        private void RemoveBlock()
        {
            BoardManager.instance.RemoveBlock(this);
        }

        /// <summary>
        /// Horizontal blocks slide on x and vertical blocks on y. The winning block uses its own
        /// limits in play so it can leave the board, but in the builder it is limited like any
        /// other horizontal block.
        /// </summary>
        private void HandleDrag()
        {

            CurrentPointerPosition = Input.mousePosition;

            if(currentOrientation == Orientation.horizontal)
            {
                if (isWinningBlock && !IsLevelBuilder)
                {
                    HandleWinningBlockDrag();
                    return;
                }
                HandleHorizontalDrag();
            }
            else
            {
                HandleVerticalDrag();
            }
        }

        /// <summary>
        /// Works like HandleHorizontalDrag, but the right limit reaches into the two exit columns
        /// at Blocks indices gridWidth and gridWidth + 1.
        /// </summary>
        private void HandleWinningBlockDrag()
        {
            GetGridLocation(out int x, out int y);

            if (!PlayedDragSound)
            {
                if (x != currentX || y != currentY)
                {
                    PlayedDragSound = true;
                    SFXPlayer.instance.PlayOneShot(GameManager.instance.SlideSfx);
                }
            }

            // Limits are in half-block units from the board centre: -gridWidth is the left edge,
            // and gridWidth + 4 minus twice the length puts the left end at column gridWidth, so
            // with gridWidth 10 and length 2 the block can cover columns 10 and 11.
            int minPos = -BoardManager.instance.gridWidth;
            int maxPos = BoardManager.instance.gridWidth + 4;

            // Taken from size rather than the length field: Size.Long means 3 cells and any other
            // size 2.
            int length = size == Size.Long ? 3 : 2;

            // The scan runs upward, so the last hit is the nearest blocker on the left; a blocker
            // at column i lets the block start no further left than column i + 1.
            for (int i = 0; i < x; i++)
            {
                if (BoardManager.instance.Blocks[i, y] != null && BoardManager.instance.Blocks[i, y] != this)
                {
                    minPos = -BoardManager.instance.gridWidth + ((i + 1) * 2);
                }

            }

            // The scan runs downward from the last exit column, so the last hit is the nearest
            // blocker beyond the block's far end.
            for (int i = BoardManager.instance.gridWidth + 1; i > x + length - 1; i--)
            {
                if (BoardManager.instance.Blocks[i, y] != null && BoardManager.instance.Blocks[i, y] != this)
                {
                    maxPos = (i - HalfGrid) * 2;
                }
            }

            // Turns the blocker's position into the furthest left-end position; e.g. a blocker at
            // column 7 with HalfGrid 5 and length 2 gives (7 - 5) * 2 - 4 = 0, so the block covers
            // columns 5 and 6.
            maxPos -= length * 2;

            Vector3 position = CurrentPointerPosition + offset;

            // Only x follows the pointer; y stays on the row.
            position.y = transform.GetComponent<RectTransform>().anchoredPosition.y;

            position.x = Mathf.Clamp(position.x, minPos * HalfBlockSize, maxPos * HalfBlockSize);

            transform.GetComponent<RectTransform>().anchoredPosition = position;
        }


        /// <summary>
        /// Called only after a winning block's release has changed its cell outside the builder.
        /// </summary>
        private void CheckWin()
        {
            GetGridLocation(out int x, out int y);

            int minPos = -BoardManager.instance.gridWidth;
            int maxPos = BoardManager.instance.gridWidth + 4;

            Vector3 position = CurrentPointerPosition + offset;

            position.x = Mathf.Clamp(position.x, minPos * HalfBlockSize, maxPos * HalfBlockSize);

            if (IsPlaced && !IsLevelBuilder)
            {
                // Wins when the left end sits at gridWidth - length + 2, so the far end is the
                // last exit column; e.g. gridWidth 10 and length 2 give column 10, covering
                // columns 10 and 11.
                if (x == BoardManager.instance.gridWidth - length+2)
                {
                    GameManager.instance.TriggerWin();
                }
            }
        }

        private void HandleHorizontalDrag()
        {
            GetGridLocation(out int x, out int y);

            if (!PlayedDragSound)
            {
                if (x != currentX || y != currentY)
                {
                    PlayedDragSound = true;
                    SFXPlayer.instance.PlayOneShot(GameManager.instance.SlideSfx);
                }
            }

            int minPos = -BoardManager.instance.gridWidth;
            // By default the block stays on the board: gridWidth minus twice the length lets its
            // left end reach column gridWidth - length.
            int maxPos = BoardManager.instance.gridWidth;

            // The nearest occupied column on the left sets the left limit; cells holding this
            // block itself are ignored.
            for ( int i = 0;  i < x; i++ )
            {
                if (BoardManager.instance.Blocks[i, y] != null && BoardManager.instance.Blocks[i, y] != this)
                {
                    minPos = -BoardManager.instance.gridWidth + ((i+1) * 2);
                }
                
            }

            // Scans from the board's last column down to just past the block's far end, so the
            // last hit is the nearest blocker on the right.
            for (int i = BoardManager.instance.gridWidth-1; i > x + length-1; i--)
            {
                if (BoardManager.instance.Blocks[i, y] != null && BoardManager.instance.Blocks[i, y] != this) {
                maxPos = (i - HalfGrid) * 2;
                }
            }
            maxPos -= length * 2;

            Vector3 position = CurrentPointerPosition + offset;

            position.y = transform.GetComponent<RectTransform>().anchoredPosition.y;

            // Limits in half-block units times HalfBlockSize give anchored positions: with
            // blockSize 30, minPos -10 becomes -150, the left edge of a board 10 cells wide.
            position.x = Mathf.Clamp(position.x, minPos * HalfBlockSize, maxPos * HalfBlockSize);

            transform.GetComponent<RectTransform>().anchoredPosition = position;
        }

        private void HandleVerticalDrag()
        {
            GetGridLocation(out int x,out int y);

            if (!PlayedDragSound)
            {
                if (x != currentX || y != currentY)
                {
                    PlayedDragSound = true;
                    SFXPlayer.instance.PlayOneShot(GameManager.instance.SlideSfx);
                }
            }

            // The same scheme on the y axis, with a default range from the bottom edge to
            // gridHeight minus twice the length in half-block units.
            int minPos = -BoardManager.instance.gridHeight;
            int maxPos = BoardManager.instance.gridHeight - (length*2);

            // The nearest occupied cell below in this column raises the lower limit. The nearest
            // one above, found by the downward loop, lowers the upper limit, taking off two more
            // half-units for each cell of length beyond two.
            for (int i = 0; i < y; i++) {
                if (BoardManager.instance.Blocks[x, i] != null && BoardManager.instance.Blocks[x, i] != this)
                {
                    minPos = -BoardManager.instance.gridHeight + ((i + 1) * 2);
                }
            }

            for (int i = BoardManager.instance.gridHeight - 1; i > y + length-1; i--)
            {
                if (BoardManager.instance.Blocks[x, i] != null && BoardManager.instance.Blocks[x, i] != this)
                {
                    maxPos = ((i - HalfGrid) * 2) - ((length-2)*2);
                }
            }

            Vector3 position = CurrentPointerPosition + offset;

            // Only y follows the pointer; x stays on the column.
            position.x = transform.GetComponent<RectTransform>().anchoredPosition.x;

            position.y = Mathf.Clamp(position.y, minPos * HalfBlockSize, maxPos * HalfBlockSize);

            transform.GetComponent<RectTransform>().anchoredPosition = position;
        }

        private void DebugclickPosition()
        {

            int posX = Mathf.RoundToInt((transform.GetComponent<RectTransform>().anchoredPosition.x + BoardManager.instance.gridWidth * BoardManager.instance.blockSize / 2f) / BoardManager.instance.blockSize);
            int posY = Mathf.RoundToInt((transform.GetComponent<RectTransform>().anchoredPosition.y + BoardManager.instance.gridHeight * BoardManager.instance.blockSize / 2f) / BoardManager.instance.blockSize);
        }

        /// <summary>
        /// Inverts BoardManager's cell-to-position formula and rounds: on a board 10 cells wide
        /// with blockSize 30, anchored x -93 gives (-93 + 150) / 30 = 1.9, which is column 2, so
        /// offsets under half a block never change the cell.
        /// </summary>
        public void GetGridLocation(out int x, out int y)
        {
            x = Mathf.RoundToInt((transform.GetComponent<RectTransform>().anchoredPosition.x + BoardManager.instance.gridWidth * BoardManager.instance.blockSize / 2f) / BoardManager.instance.blockSize);
            y = Mathf.RoundToInt((transform.GetComponent<RectTransform>().anchoredPosition.y + BoardManager.instance.gridHeight * BoardManager.instance.blockSize / 2f) / BoardManager.instance.blockSize);
        }

        public Vector2 GetGridLocation()
        {
            GetGridLocation(out int x, out int y);
            return new Vector2(x, y);
        }

        public Vector2 GridLocation
        {
            get { return GetGridLocation(); }
        }

        /// <summary>
        /// Must run before SetLength so that SetSprite picks the gold sprite; it tints the first
        /// three children, so the block needs at least three.
        /// </summary>
        public void SetAsWinningBlock()
        {
            isWinningBlock = true;

            transform.GetChild(0).GetComponent<Image>().color = Color.green;
            transform.GetChild(1).GetComponent<Image>().color = Color.green;
            transform.GetChild(2).GetComponent<Image>().color = Color.green;
        }
    }

}

/*
 * Owns the puzzle grid. Blocks maps each cell to the BlockController covering it, and TileGrid
 * holds the background tiles; both are gridWidth + 2 wide, which gives the winning row two exit
 * columns past the right edge. ClearBoard and BuildBoard allocate the arrays, then CreateBlocks
 * loads save data through GameManager and creates each block, which SetBlockAtPosition registers
 * and snaps to its cell. Blocks call back through the static instance to move or remove
 * themselves, and GetCurrentBlockData turns the placed blocks back into BlockData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Klotski
{
    public class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several managers exist, the last one to wake wins.
        /// </summary>
        private static BoardManager manager;

        public static BoardManager instance
        {
            get { return manager; }
        }

        public ScriptableLevel Level;

        /// <summary>
        /// Indexed [column, row]; a block of length n fills n consecutive cells starting from its
        /// lowest column (horizontal) or row (vertical).
        /// </summary>
        public BlockController[,] Blocks;

        public GameObject[,] TileGrid;

        public GameObject TilePrefab;
        public GameObject BlockPrefab;

        public Transform GridParent;
        public Transform BlockParent;

        public int gridWidth = 10;
        public int gridHeight = 6;

        public int blockSize = 30;

        public SpriteManager sprites;

        public Color BackgroundTileColor = Color.grey;

        public bool DebugBoard;

        public float HalfBlockSize
        {
            get { return blockSize / 2f; }
        }

        /// <summary>
        /// Half the board width in whole cells, so an odd gridWidth rounds down; BlockController
        /// uses it for both drag axes.
        /// </summary>
        public int HalfBoardSize
        {
            get { return gridWidth / 2; }
        }

        /// <summary>
        /// Row that holds the exit columns: row 3 with the default gridHeight of 6.
        /// </summary>
        public int WinYPosition
        {
            get
            {
                return gridHeight / 2;
            }
        }

        private void Awake()
        {
            manager = this;

            if(sprites == null)
            {
                // Falls back to a SpriteManager on the same object when none is assigned.
                sprites = GetComponent<SpriteManager>();
            }
        }

        private void Start()
        {
            // Resizes the prefabs themselves, so blocks instantiated before this Start runs keep
            // the old sizes.
            ScalePrefabSizes();
        }

        /// <summary>
        /// Every block created here; entries for destroyed blocks stay in the list but compare
        /// equal to null under Unity's overloaded equality.
        /// </summary>
        List<BlockController> ActiveBlocks = new List<BlockController>();

        public void CreateBlocks(string path = null)
        {
            // ResetBoard passes GameManager.currentPath and ResetTempBoard passes null;
            // CurrentData must be loaded before the loop reads it.
            GameManager.instance.LoadSaveData(path);

            foreach (BlockData block in GameManager.instance.CurrentData.currentBlocks)
            {
                CreateBlock(block);
            }
        }

        public List<BlockData> GetCurrentBlockData()
        {
            List<BlockData> result = new List<BlockData>();

            foreach (BlockController block in ActiveBlocks)
            {
                // Skips destroyed and unplaced blocks; positions come from each block's rounded
                // transform, not from Blocks.
                if (block != null && block.IsPlaced)
                {
                    block.GetGridLocation(out int posx, out int posy);

                    BlockData data = new BlockData
                    {
                        position = new Vector2(posx, posy),
                        size = block.size,
                        length = block.length,
                        orientation = block.currentOrientation,
                        isWinningBlock = block.isWinningBlock,
                        spriteIndex = block.spriteIndex,
                    };

                    result.Add(data);
                }
            }

            return result;
        }

        /// <summary>
        /// Destroys the old objects, reallocates the arrays, then recreates the blocks from the
        /// save at the current path.
        /// </summary>
        public void ResetBoard()
        {
            Debug.Log("reset boards");
            ClearBoard();
            BuildBoard();
            CreateBlocks(GameManager.instance.currentPath);
        }

        public void ResetTempBoard()
        {
            ClearBoard();
            BuildBoard();
            CreateBlocks(null);
        }
    

        void CreateBlock(BlockData block)
        {
            
            // Winning blocks are always built horizontal and ignore spriteIndex.
            if (block.isWinningBlock)
            {
                CreateWinningBlock((int)block.position.x, (int)block.position.y,block.length);
                return;
            }

            if (block.orientation == Orientation.horizontal)
            {
                CreateHorizontalBlock((int)block.position.x, (int)block.position.y, block.length,block.spriteIndex);
            }
            else
                CreateVerticalBlock((int)block.position.x, (int)block.position.y, block.length,block.spriteIndex);
        }

        /// <summary>
        /// Spaces the prefab's cell children one block apart, each pulled left by a tenth of a
        /// block (27 and 57 with blockSize 30), and makes child 3 three blocks wide.
        /// </summary>
        void ScalePrefabSizes()
        {
            TilePrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize, blockSize);

            BlockPrefab.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize, blockSize);

            BlockPrefab.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize, blockSize);

            BlockPrefab.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize, blockSize);
            BlockPrefab.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(blockSize - blockSize / 10f, 0);

            BlockPrefab.transform.GetChild(2).GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize, blockSize);
            BlockPrefab.transform.GetChild(2).GetComponent<RectTransform>().anchoredPosition = new Vector2(blockSize * 2 - blockSize / 10f, 0);

            BlockPrefab.transform.GetChild(3).GetComponent<RectTransform>().sizeDelta = new Vector2(blockSize * 3, blockSize);
            BlockPrefab.transform.GetChild(3).GetComponent<RectTransform>().anchoredPosition = new Vector2(15, 0);
        }

        /// <summary>
        /// Destroy takes effect only at the end of the frame, so the old children remain until
        /// then; the arrays are replaced at once.
        /// </summary>
        public void ClearBoard()
        {
            foreach(Transform child in BlockParent)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in GridParent)
            {
                Destroy(child.gameObject);
            }

            Blocks = new BlockController[gridWidth + 2, gridHeight];
            TileGrid = new GameObject[gridWidth + 2, gridHeight];
        }

        public void BuildBoard()
        {
            Blocks = new BlockController[gridWidth + 2, gridHeight];
            TileGrid = new GameObject[gridWidth + 2, gridHeight];

            // Without a LevelCreationManager in the scene, only the empty arrays are set up and no
            // tiles are made.
            if (!FindAnyObjectByType<LevelCreationManager>()) return;

            for (int i = 0; i < gridWidth + 2; i++)
            {
                for (int j = 0; j < gridHeight; j++)
                {
                    // Board columns get a tile in every row, while the two extra columns get one
                    // only in the WinYPosition row.
                    if(i < gridWidth || j == WinYPosition)
                    {
                        GameObject Row = Instantiate(TilePrefab, new Vector3(0, 0, 0), Quaternion.identity, GridParent);
                        Row.GetComponent<RectTransform>().anchoredPosition = new Vector3((i * blockSize) - (gridWidth / 2f * blockSize), (j * blockSize) - (gridHeight / 2f * blockSize));
                        TileGrid[i, j] = Row;
                        Blocks[i, j] = null;
                    }
                    if(i >= gridWidth && j == WinYPosition)
                    {
                        // Shifts exit-column tiles 5 units right; the tile exists because this
                        // same iteration just created it.
                        TileGrid[i, j].GetComponent<RectTransform>().anchoredPosition += new Vector2(5, 0);
                    }
                }
            }

            UpdateDebugHighlights();
        }

        /// <summary>
        /// Checks every cell the block would cover from its rounded position. Any occupant,
        /// including the block itself, makes the result false, so the block's own spot reads as
        /// open only while it is unregistered.
        /// </summary>
        public bool IsSpotOpen(BlockController block)
        {
            block.GetGridLocation(out int x, out int y);

            if (block.currentOrientation == Orientation.horizontal)
            {
                for (int i = 0; i < block.length; i++)
                {
                    if (Blocks[x + i, y] != null)
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < block.length; i++)
                {
                    if (Blocks[x, y + i] != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void CreateStandardWinningBlock(bool isLevelBuilder = false)
        {
            // (0, 3) is the left end of the WinYPosition row for the default gridHeight of 6.
            CreateWinningBlock(0, 3, 2, isLevelBuilder);
        }

        public void CreateWinningBlock(int x, int y, int length, bool isLevelBuilder = false)
        {

            BlockController winningBlock = Instantiate(BlockPrefab,new Vector3(0, 0, 0),Quaternion.identity,BlockParent).GetComponent<BlockController>();
            winningBlock.currentOrientation = Orientation.horizontal;
            // Called before SetLength so that SetSprite sees isWinningBlock and picks the gold
            // sprite.
            winningBlock.SetAsWinningBlock();
            winningBlock.SetLength(length);
            winningBlock.IsLevelBuilder = isLevelBuilder;

            SetBlockAtPosition(winningBlock, x, y);
            ActiveBlocks.Add(winningBlock);
        }


        public void CreateVerticalBlock(int x, int y, int length,int spriteIndex)
        {
            // Rotated 90 degrees about z with the pivot at the top-left, so the block's cell
            // children, laid out along local x, run up the column.
            BlockController winningBlock = Instantiate(BlockPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 90),BlockParent).GetComponent<BlockController>();
            winningBlock.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            winningBlock.currentOrientation = Orientation.vertical;

            winningBlock.spriteIndex = spriteIndex;

            winningBlock.SetLength(length);

            SetBlockAtPosition(winningBlock, x, y);
            ActiveBlocks.Add(winningBlock);
        }

        public void CreateHorizontalBlock(int x, int y, int length, int spriteIndex)
        {
            BlockController winningBlock = Instantiate(BlockPrefab, new Vector3(0, 0, 0), Quaternion.identity, BlockParent).GetComponent<BlockController>();
            winningBlock.currentOrientation = Orientation.horizontal;

            winningBlock.spriteIndex = spriteIndex;

            winningBlock.SetLength(length);

            SetBlockAtPosition(winningBlock, x, y);
            ActiveBlocks.Add(winningBlock);


        }

        /// <summary>
        /// Clears the block's old cells, then registers the new ones. The scan reaches the block's
        /// lowest column or row first, and clearing the whole span there leaves no later match.
        /// </summary>
        public void UpdateGridPosition(BlockController block, int x, int y)
        {
            for (int i = 0; i < gridWidth; i++)
            {
                for (int j = 0; j < gridHeight; j++)
                {
                    if (Blocks[i, j] == block)
                    {

                        if (block.currentOrientation == Orientation.horizontal)
                        {
                            for (int k = 0; k < block.length; k++)
                            {
                                Blocks[i + k, j] = null;
                            }
                        }
                        else
                        {
                            for (int k = 0; k < block.length; k++)
                            {
                                Blocks[i, j + k] = null;
                            }
                        }
                    }
                }
            }

            SetBlockAtPosition(block, x, y);
        }

        /// <summary>
        /// The same clearing as UpdateGridPosition without re-registering, used before the block is
        /// destroyed.
        /// </summary>
        private void RemoveFromGrid(BlockController block)
        {
            for (int i = 0; i < gridWidth; i++)
            {
                for (int j = 0; j < gridHeight; j++)
                {
                    if (Blocks[i, j] == block)
                    {

                        if (block.currentOrientation == Orientation.horizontal)
                        {
                            for (int k = 0; k < block.length; k++)
                            {
                                Blocks[i + k, j] = null;
                            }
                        }
                        else
                        {
                            for (int k = 0; k < block.length; k++)
                            {
                                Blocks[i, j + k] = null;
                            }
                        }
                    }
                }
            }
        }

        public void SetBlockAtPosition(BlockController block, int x, int y)
        {
            // Accepts columns 0 to gridWidth, so a horizontal block can start in the first exit
            // column; any other position is logged, and the block is left unregistered and
            // unmoved.
            if (x < 0 || x >= gridWidth + 1 || y < 0 || y >= gridHeight)
            {
                Debug.LogError("Position out of bounds for block placement: (" + x + ", " + y + ") for block " + block.name);
                return;
            }

            // Overwrites whatever the cells held; no occupancy check is made here.
            if (block.currentOrientation == Orientation.horizontal)
            {
                for (int i = 0; i < block.length; i++)
                {
                    Blocks[x + i, y] = block;
                }
            }
            else
            {
                for (int i = 0; i < block.length; i++)
                {
                    Blocks[x, y + i] = block;
                }
            }

            block.IsPlaced = true;

            // Example with gridWidth 10, gridHeight 6 and blockSize 30: a horizontal block at cell
            // (2, 3) lands at (60 - 150 - 3, 90 - 90 - 5) = (-93, -5), which GetGridLocation
            // rounds back to (2, 3).
            Vector3 position = new Vector3((x * blockSize) - (gridWidth / 2f * blockSize), (y * blockSize) - (gridHeight / 2f * blockSize), 0);
            if (block.currentOrientation == Orientation.horizontal)
            {
                position.x -= (blockSize / 10f);
                position.y -= 5f;
            }
            else
            {
                position.x -= 5f;
                position.y -= (blockSize / 10f);
            }

            block.GetComponent<RectTransform>().anchoredPosition = position;

            // Resets z so the block stays in the canvas plane.
            position = block.transform.localPosition;
            position.z = 0;
            block.transform.localPosition = position;

            // Reads the cell back from the snapped position and records it as the block's
            // committed cell.
            block.SetCurrentPosition();
            UpdateDebugHighlights();
        }

        /// <summary>
        /// Registers the block at the cell nearest its current position.
        /// </summary>
        public void SetBlockAtPosition(BlockController block)
        {
            block.GetGridLocation(out int x, out int y);
            SetBlockAtPosition(block, x, y);
            block.IsPlaced = true;
        }

        /// <summary>
        /// Tiles are cleared to transparent unless DebugBoard is on, in which case occupied cells
        /// show cyan and free ones BackgroundTileColor; the loop does not reach the exit-column
        /// tiles.
        /// </summary>
        public void UpdateDebugHighlights()
        {
            for (int i = 0; i < gridWidth; i++)
            {
                for (int j = 0; j < gridHeight; j++)
                {
                    if (TileGrid[i, j] == null)
                        continue;

                    if(!DebugBoard)
                    {
                        TileGrid[i,j].GetComponent<Image>().color = Color.clear;
                        continue;
                    }

                    if (Blocks[i, j] != null)
                    {
                        TileGrid[i, j].GetComponent<Image>().color = Color.cyan;
                    }
                    else
                    {
                        TileGrid[i, j].GetComponent<Image>().color = BackgroundTileColor;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the block's cells before destroying it, so Blocks holds no reference to the
        /// destroyed object.
        /// </summary>
        public void RemoveBlock(BlockController block)
        {
            RemoveFromGrid(block);
            Destroy(block.gameObject);
            UpdateDebugHighlights();
        }
    }
}

/*
 * Drives the level editor. A block chosen from the palette follows the mouse as DroppingBlock, and
 * clicking a board tile places a copy of it wherever the spot is open. SaveLevel turns every
 * placed block into BlockData and writes it as a JSON level into Resources/UnblockmeLevels, the
 * folder GameManager.LoadSaveData loads levels from. DroppingBlock is shared state: each spawn
 * method replaces it, AttemptPlace copies it without consuming it, and a right mouse button
 * release discards it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Advent.Games.Klotski
{
    public class LevelCreationManager : MonoBehaviour
    {
        private static LevelCreationManager manager;
        public static LevelCreationManager instance => manager;
        List<BlockData> blockList = new List<BlockData>();
        string fileName = "Level";
        public BlocksSctucture levelData;
        public Button SaveLevelButton;
        private string persistantPath;
        private string resourcePath;

        public BlockController DroppingBlock;


        void Awake()
        {
            manager = this;
            // Saved levels go into the Resources folder under Application.dataPath; the persistent
            // Unblockme folder is also created here so it exists before anything writes to it.
            resourcePath = Path.Combine(Application.dataPath, "Resources/UnblockmeLevels");

            if (!Directory.Exists(resourcePath))
            {
                Directory.CreateDirectory(resourcePath);
            }

            if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "Unblockme")))
            {
                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Unblockme"));
            }
            persistantPath = Path.Combine(Application.persistentDataPath, "Unblockme");
        }

        void Start()
        {
            BoardManager.instance.BuildBoard();
            BoardManager.instance.CreateStandardWinningBlock(true);

        }

        public void ClearLevel()
        {
            BoardManager.instance.ClearBoard();
            BoardManager.instance.BuildBoard();
            BoardManager.instance.CreateStandardWinningBlock(true);
        }

        void Update()
        {
            if (DroppingBlock != null)
            {
                // Turns the mouse position into an offset from the screen centre, then shifts it
                // by half a block on each axis; on a 1920×1080 screen with blockSize 100, a mouse
                // at (1000, 600) gives an anchored position of (−10, 10).
                Vector3 pos = Input.mousePosition;
                pos.x -= Screen.width / 2f;
                pos.y -= Screen.height / 2f;

                pos.x -= BoardManager.instance.blockSize / 2f;
                pos.y -= BoardManager.instance.blockSize / 2f;
                pos.z = 0;
                DroppingBlock.GetComponent<RectTransform>().anchoredPosition = pos;
            }

            // Releasing the right mouse button cancels the pending block.
            if (Input.GetMouseButtonUp(1) && DroppingBlock != null)
            {
                DestroyDroppingBlock();
            }
        }

        private void DestroyDroppingBlock()
        {
            Destroy(DroppingBlock.gameObject);
            DroppingBlock = null;
        }

        /// <summary>
        /// Always destroys the pending block and sets destroyOnly when it already has the requested
        /// length; only length is compared, so switching orientation at the same length also just
        /// cancels.
        /// </summary>
        private void DestroyOrRefresh(int length, out bool destroyOnly)
        {
            destroyOnly = DroppingBlock.length == length ? true : false;
            Destroy(DroppingBlock.gameObject);
            DroppingBlock = null;
        }


        public void SpawnHorizontalBlock(int length)
        {

            // Asking for the same length again toggles the pending block off; a different length
            // replaces it with a new one.
            bool shouldReturn = false;

            if (DroppingBlock != null)
            {
                DestroyOrRefresh(length, out shouldReturn);
            }

            if (shouldReturn)
            {
                return;
            }

            BlockController block = Instantiate(BoardManager.instance.BlockPrefab, new Vector3(0, 0, 0), Quaternion.identity, BoardManager.instance.BlockParent).GetComponent<BlockController>();
            block.currentOrientation = Orientation.horizontal;
            block.IsLevelBuilder = true;
            block.spriteIndex = 0;
            block.SetLength(length);
            block.SetClickable(false);
            DroppingBlock = block;
        }

        public void SpawnVerticalBlock(int length)
        {
            bool shouldReturn = false;
            if (DroppingBlock != null)
            {
                DestroyOrRefresh(length, out shouldReturn);
            }

            if (shouldReturn)
            {
                return;
            }

            // Vertical blocks are the same prefab rotated 90 degrees about z, with the pivot moved
            // to the top-left corner (0, 1).
            BlockController block = Instantiate(BoardManager.instance.BlockPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 90), BoardManager.instance.BlockParent).GetComponent<BlockController>();
            block.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            block.SetClickable(false);
            block.currentOrientation = Orientation.vertical;
            block.IsLevelBuilder = true;
            block.spriteIndex = 0;
            block.SetLength(length);
            DroppingBlock = block;
        }

        /// <summary>
        /// Works like SpawnVerticalBlock(int) but takes length and sprite index from an existing
        /// block; that block's own orientation is not consulted.
        /// </summary>
        public void SpawnVerticalBlock(BlockController block)
        {

            bool shouldReturn = false;
            if (DroppingBlock != null)
            {
                DestroyOrRefresh(block.length, out shouldReturn);
            }

            if (shouldReturn)
            {
                return;
            }


            BlockController NewBlock = Instantiate(BoardManager.instance.BlockPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 90), BoardManager.instance.BlockParent).GetComponent<BlockController>();
            NewBlock.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            NewBlock.SetClickable(false);
            NewBlock.currentOrientation = Orientation.vertical;
            NewBlock.IsLevelBuilder = true;
            NewBlock.spriteIndex = block.spriteIndex;
            NewBlock.SetLength(block.length);
            DroppingBlock = NewBlock;
        }

        /// <summary>
        /// Copies orientation, length and sprite from an existing block, choosing rotation and
        /// pivot the same way as the dedicated horizontal and vertical spawners.
        /// </summary>
        public void SpawnBlock(BlockController block)
        {

            bool shouldReturn = false;
            if (DroppingBlock != null)
            {
                DestroyOrRefresh(block.length, out shouldReturn);
            }

            if (shouldReturn)
            {
                return;
            }

            BlockController NewBlock = Instantiate(BoardManager.instance.BlockPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, block.currentOrientation == Orientation.vertical ? 90 : 0), BoardManager.instance.BlockParent).GetComponent<BlockController>();
            
            if (block.currentOrientation == Orientation.vertical) 
            {
                NewBlock.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            }

            NewBlock.SetClickable(false);
            NewBlock.currentOrientation = block.currentOrientation;
            NewBlock.IsLevelBuilder = true;
            NewBlock.spriteIndex = block.spriteIndex;
            NewBlock.SetLength(block.length);
            DroppingBlock = NewBlock;
        }

        /// <summary>
        /// Placement is decided from the pending block's own position, which Update keeps under the
        /// cursor, via BoardManager.IsSpotOpen; nothing happens without a pending block or when the
        /// spot is taken.
        /// </summary>
        public void TileSelected(TileController tile)
        {
            if (DroppingBlock == null)
            {
                return;
            }

            if (BoardManager.instance.IsSpotOpen(DroppingBlock))
            {
                AttemptPlace();
            }
        }

        private void AttemptPlace()
        {
            // Places a clone rather than the pending block itself, so DroppingBlock stays under
            // the mouse and can be placed again; spriteIndex and size are copied before the clone
            // is registered with the board and made clickable.
            BlockController block = Instantiate(DroppingBlock.gameObject, DroppingBlock.transform.position, DroppingBlock.transform.rotation, BoardManager.instance.BlockParent).GetComponent<BlockController>();
            block.spriteIndex = DroppingBlock.spriteIndex;
            block.size = DroppingBlock.size;
            BoardManager.instance.SetBlockAtPosition(block);
            block.SetClickable(true);
        }


        public void SaveLevel()
        {
            // Cleared first so each save contains only the blocks present now.
            blockList.Clear();
            // Every child of BlockParent must carry a BlockController, or GetComponent returns
            // null and GetGridLocation throws.
            foreach (Transform t in BoardManager.instance.BlockParent)
            {
                var block = t.GetComponent<BlockController>();
                // The pending block is also spawned under BlockParent, so it has to be skipped
                // here.
                if (DroppingBlock != null && block == DroppingBlock)
                {
                    continue;
                }
                // Each entry stores the grid location from GetGridLocation, not the screen
                // position.
                var gridCoords = block.GetGridLocation();

                BlockData blockData = new BlockData
                {
                    orientation = block.currentOrientation,
                    length = block.length,
                    position = gridCoords,
                    spriteIndex = block.spriteIndex,
                    size = block.size,
                    isWinningBlock = block.isWinningBlock
                };

                blockList.Add(blockData);
            }

            SaveAssetJson();
        }

        void SaveAssetJson()
        {
            // The name is "Level" plus month-day_hour-minute-second, so each save makes a new file
            // unless two saves fall in the same second, when File.WriteAllText overwrites the
            // earlier one.
            string path = Path.Combine(resourcePath, fileName + DateTime.Now.ToString("MM-dd_HH-mm-ss") + ".json");

            string json = JsonUtility.ToJson(new BlockDataWrapper(blockList), true);

            File.WriteAllText(path, json);
        }
    }
}

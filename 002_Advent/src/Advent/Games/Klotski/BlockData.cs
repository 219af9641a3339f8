/*
 * Holds serializable Klotski block data: BlockData describes one block's orientation, size,
 * length, position, sprite index and winning flag, BlocksSctucture keeps blocks in a fixed 100 by
 * 100 array, and BlockDataWrapper bundles a list of blocks with elapsed time, move count and a
 * path string.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Advent.Games.Klotski {
    [System.Serializable]
    public class BlockData {
        public Orientation orientation;
        public Size size;
        public int length;
        public Vector2 position;
        public int spriteIndex; // Index for sprite to be displayed
        public bool isWinningBlock = false;
    }

    public class BlocksSctucture {
        public BlockData[,] currentBlocks;

        public BlocksSctucture() {
            // Allocated at a fixed 100 by 100 size, so indices 0 to 99 on each axis are in range;
            // every slot starts null.
            currentBlocks = new BlockData[100, 100];
        }
    }
    [System.Serializable]
    public class BlockDataWrapper {
        public List<BlockData> currentBlocks;
        public float elapsedTime;
        public int moveCount;
        public string OriginalFilePath;

        public BlockDataWrapper(List<BlockData> data) {
            currentBlocks = data;
        }

        public BlockDataWrapper() {
            currentBlocks = new List<BlockData>();
        }
    }
}

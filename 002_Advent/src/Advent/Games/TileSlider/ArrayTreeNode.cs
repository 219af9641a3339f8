using UnityEngine;


// - Stores branches with links towards other array nodes, each indicating a step
// 	towards a puzzle state
// - When a branch is generated, we check for an existing path - this limits our path
// 	selection process, because it avoids unintended repeating states 

namespace Advent.Games.TileSlider
{
    /// <summary>
    /// Trie of board states: each tier indexes one board cell by the tile number found there, so a
    /// full path of numberOfTiles tiers identifies one permutation.
    /// </summary>
    public class ArrayTreeNode
    {
        public ArrayTreeNode[] children;

        public ArrayTreeNode(int size)
        {
            children = new ArrayTreeNode[size]; // creates an assembly of n children nodes
        }

        public void CreateChild(int tier, int[] newPath)
        {
            if(tier < children.Length)
            {
                // The child must exist before recursing, because the recursive call writes into
                // its children array.
                children[newPath[tier]] = new ArrayTreeNode(children.Length); // need to do this first
                children[newPath[tier]].CreateChild(tier + 1, newPath);
            }

        }

    	// false if branch does not exist yet
    	// true if it does exist
        public bool DidBranchExist(int tier, int[] branch)
        {
            // Running past the last tier means every cell matched an existing path, so the whole
            // state was seen before.
            if(tier < children.Length)
            {
                if (children[branch[tier]] == null)
                {
                    // Inserting on a miss makes the check also record the state, so a second query
                    // with the same board returns true.
                    CreateChild(tier, branch);
                    return false; // meaning we created a new tree branch
                }
                return children[branch[tier]].DidBranchExist(tier + 1, branch);
            }

            return true; // default return
        }

    }
}

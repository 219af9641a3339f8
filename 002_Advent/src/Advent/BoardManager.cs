using UnityEngine;

namespace Advent
{
    /// <summary>
    /// Holds the board of a level-select puzzle: the pieces of the stage in play are generated as
    /// children of this object. BackToLevelSelectButton erases them when the player leaves a level.
    /// </summary>
    public class BoardManager : MonoBehaviour
    {
        public Board board = new Board();

        /// <summary>
        /// Removes the generated stage, so the board counts as not generated again.
        /// </summary>
        public void EraseStage()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
            board.boardGenerated = false;
        }

        [System.Serializable]
        public class Board
        {
            public bool boardGenerated;
        }
    }
}

using Advent.Core;
using UnityEngine;

namespace Advent.Games.Nonogram {
    /// <summary>
    /// One clue cell of the clue prefab: a row clue beside its grid row or a column clue above its
    /// grid column. Its first child holds the clue's TextMeshProUGUI, which the grid fills and
    /// recolours.
    /// </summary>
    public class NonogramClue : MonoBehaviour {

        /// <summary>
        /// Sizes the clue to line up with the grid: a row clue is one cell high and a column clue
        /// one cell wide, keeping the prefab's extent along the other axis.
        /// </summary>
        public void SetupClues(float cellSize, bool isRow, int index, int puzzleWidth) {
            RectTransform rect = GeneralUtils.GetRectTransform(this);
            Vector2 size = rect.sizeDelta;
            if (isRow) {
                size.y = cellSize;
            }
            else {
                size.x = cellSize;
            }
            rect.sizeDelta = size;
        }
    }
}

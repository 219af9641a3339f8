using UnityEngine;

namespace Advent.Games.Nonogram {
    /// <summary>
    /// The level select screen under the level selection canvas. The game manager places one
    /// thumbnail per puzzle under Levels, in puzzle order.
    /// </summary>
    public class NonogramLevelSelect : MonoBehaviour {

        [Header("References")]
        public GameObject Levels;
    }
}

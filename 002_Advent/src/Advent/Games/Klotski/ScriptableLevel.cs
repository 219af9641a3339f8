/*
 * Defines an editor-creatable ScriptableObject asset holding a two-dimensional BlockData array, a
 * bool and a string.
 */
using UnityEngine;

namespace Advent.Games.Klotski {
    [CreateAssetMenu(fileName = "ScriptableLevel", menuName = "Scriptable Objects/ScriptableLevel")]
    public class ScriptableLevel : ScriptableObject {
        public BlockData[,] currentBlocks;
        public bool Test;
        public string TestString;
    }
}

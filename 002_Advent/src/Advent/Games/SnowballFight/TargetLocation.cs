/*
 * A reservation flag for one spot: Reserve sets inUse, Release clears it, and nothing else writes
 * it.
 */
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class TargetLocation : MonoBehaviour
    {
        [field: SerializeField] public bool inUse { get; private set; }

        public void Reserve()
        {
            inUse = true;
        }

        public void Release()
        {
            inUse = false;
        }
    }
}

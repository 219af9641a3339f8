using UnityEngine;

namespace Advent.Games.SnowballFight
{
    // For just making a stream of presents
    public class PresentsTargetSpawner : TargetSpawner
    {

        /// <summary>
        /// Removes the finished present by identity instead of taking the oldest entry, since
        /// presents in a stream can finish out of spawn order.
        /// </summary>
        protected override void OnSpawnedTargetLogicLoopFinished(Target target)
        {
            // Do not remove from list if not in the list yet (happens sometimes if just created)
            for (int i = 0; i < spawnedTargets.Count; i++)
            {
                Target currentTarget = spawnedTargets[i];
                if (currentTarget == target)
                {
                    // Only the first match is removed, so a target listed twice would leave one
                    // stale entry behind.
                    spawnedTargets.RemoveAt(i);
                    break;
                }
            }
        }
    }
}

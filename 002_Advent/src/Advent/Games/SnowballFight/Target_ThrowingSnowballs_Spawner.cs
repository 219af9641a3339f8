/*
 * Gives each spawned throwing target a distinct animator controller. The variant index is picked
 * at random from 0..childCount-1 among indexes not held by another active target. The controller
 * comes from the list named after the target's location. An index is freed when that target's loop
 * finishes or the spawner is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Pairs a location name with controllers indexed by variant; each list needs at least
    /// childCount entries.
    /// </summary>
    [System.Serializable]
    public class Target_ThrowingSnowball_ControllerSet
    {
        [Header("Properties")]
        [SerializeField] private string spawnTargetName;

        [Header("References")]
        [SerializeField] private List<RuntimeAnimatorController> controllers;

        public string SpawnTargetName => spawnTargetName;
        public List<RuntimeAnimatorController> Controllers => controllers;
    }


    public class Target_ThrowingSnowballs_Spawner : TargetSpawner
    {

        [Header("Properties")]
        [SerializeField] private int childCount = 7;
        Dictionary<Target, int> assignedChildIndexes = new Dictionary<Target, int>();

        [Header("References")]
        [SerializeField] private List<Target_ThrowingSnowball_ControllerSet> controllerSets;

        /// <summary>
        /// Allows to prepare all relative costum animations per spawner child (known by the name)
        /// </summary>
        private Dictionary<string, List<RuntimeAnimatorController>> controllersBySpawnTargetName;


        protected override void Awake()
        {
            base.Awake();
            // ToDictionary throws if two sets share a name.
            controllersBySpawnTargetName =
                controllerSets.ToDictionary(
                    controllerSet => controllerSet.SpawnTargetName,
                    controllerSet => controllerSet.Controllers);
        }

        protected override bool TryPrepareTargetForSpawn(Target target)
        {
            // With childCount 7 and indexes 2 and 5 held, the candidates are 0, 1, 3, 4 and 6.
            List<int> remainingChildIndixes = Enumerable.Range(0, childCount).Where(childIndex => assignedChildIndexes.ContainsValue(childIndex) == false).ToList();
            // All variants in use vetoes the spawn.
            if (remainingChildIndixes.Count == 0)
                return false;

            int spawnIndex = remainingChildIndixes[Random.Range(0, remainingChildIndixes.Count)];
            // The cast throws unless every child target is a Target_ThrowingSnowball.
            Target_ThrowingSnowball throwingTarget = (Target_ThrowingSnowball)target;
            throwingTarget.AssignAnimatorController(controllersBySpawnTargetName[throwingTarget.Location.name][spawnIndex]);
            assignedChildIndexes.Add(target, spawnIndex);
            return true;
        }

        protected override void OnTargetLogicLoopFinished(Target target)
        {
            assignedChildIndexes.Remove(target);
        }

        protected override void OnTargetsCleared()
        {
            assignedChildIndexes.Clear();
        }
    }
}

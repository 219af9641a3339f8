/*
 * Listens for the static debug-mode toggle. While debug mode is on, it runs a coroutine that stops
 * and clears every listed spawner, waits two seconds, then loops forever asking each spawner in
 * turn for a debug spawn. It waits for each spawner's callback before moving on to the next one.
 * Turning debug mode off stops this component's coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class TargetSpawnerDebugger : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private List<TargetSpawner> spawners = null;

        [Header("Properties")]
        [SerializeField]
        private bool waitingOnSpawner = false;

        private void Awake()
        {
            // The handler is added on Awake and removed on OnDestroy, so the static event does not
            // keep calling a destroyed component.
            SnowballFightManager.OnDebugModeToggled += SnowballFightManager_OnDebugModeToggled;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnDebugModeToggled -= SnowballFightManager_OnDebugModeToggled;
        }

        private void SnowballFightManager_OnDebugModeToggled(bool debugMode)
        {
            if (debugMode)
            {
                StartCoroutine(Debug());
                return;
            }

            StopAllCoroutines();
        }

        private IEnumerator Debug()
        {
            foreach (TargetSpawner spawner in spawners)
            {
                spawner.StopAndClear();
            }

            yield return new WaitForSeconds(2f);

            while (true)
            {
                foreach (TargetSpawner spawner in spawners)
                {
                    // The flag is raised before DebugSpawn, so a callback that fires during the
                    // call still clears it and the wait below ends at once.
                    waitingOnSpawner = true;
                    spawner.DebugSpawn(ResetWaitingOnSpawner);

                    while (waitingOnSpawner)
                        yield return null;
                }
            }
        }

        private void ResetWaitingOnSpawner()
        {
            waitingOnSpawner = false;
        }
    }
}

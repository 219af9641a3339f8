/*
 * Keeps a set of scene objects hidden until a tangram level is loaded and hides them again on
 * unload. It listens to the static LevelsManager events from Awake until OnDestroy, so it keeps
 * reacting even while its own GameObject is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class EnableObjectsAfterLevelLoad : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> objectsToEnable = new List<GameObject>();

        private void Awake()
        {
            // Starts every listed object hidden, so nothing shows before the first level load.
            objectsToEnable.ForEach(go => go.SetActive(false));

            LevelsManager.OnLevelLoaded += LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded += LevelsManager_OnLevelUnloaded;
        }

        private void LevelsManager_OnLevelLoaded(TangramLevel level, int index)
        {
            objectsToEnable.ForEach(go => go.SetActive(true));
        }

        private void LevelsManager_OnLevelUnloaded(TangramLevel level, int index)
        {
            objectsToEnable.ForEach(go => go.SetActive(false));
        }

        /// <summary>
        /// The events are static and would keep calling these handlers after this component is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded -= LevelsManager_OnLevelUnloaded;
        }
    }
}

/*
 * Shows its own GameObject only while a level is loaded and hides it on unload or completion.
 * Subscribing in Awake lets the hidden object still hear the later load event that turns it back
 * on.
 */
using UnityEngine;

namespace Advent.Tangrams
{
    public class EnabledOnlyIfLevelLoaded : MonoBehaviour 
    {
        private void Awake()
        {
            LevelsManager.OnLevelLoaded += LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded += LevelsManager_OnLevelUnloaded;
            LevelsManager.OnLevelCompleted += LevelsManager_OnLevelCompleted;
        }

        private void Start()
        {
            // Matches the current state once at start, in case a level was already loaded before
            // this object woke.
            gameObject.SetActive(LevelsManager.Instance.IsLevelLoaded);
        }

        private void LevelsManager_OnLevelUnloaded(TangramLevel arg1, int arg2)
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Completion hides the object as well, even though the level may still count as loaded.
        /// </summary>
        private void LevelsManager_OnLevelCompleted(TangramLevel arg1, int arg2)
        {
            gameObject.SetActive(false);
        }

        private void LevelsManager_OnLevelLoaded(TangramLevel arg1, int arg2)
        {
            gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded -= LevelsManager_OnLevelUnloaded;
            LevelsManager.OnLevelCompleted -= LevelsManager_OnLevelCompleted;
        }
    }
}

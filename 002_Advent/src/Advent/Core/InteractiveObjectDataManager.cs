using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Data persistence manager for the states of the homebase's interactive objects (toggles and
    /// decoration cycles). States are kept in PlayerPrefs per user and per object name, applied
    /// again when the scene starts, and saved whenever an object is played or changed.
    /// </summary>
    public class InteractiveObjectDataManager : MonoBehaviour
    {
        private const string STATE_KEY_PREFIX = "EE_STATE_";

        /// <summary>
        /// Toggles whose state is saved. Each is saved under its GameObject name, so names must be
        /// unique.
        /// </summary>
        [SerializeField]
        private List<GameObject> interactiveObjects = new List<GameObject>();

        /// <summary>
        /// Decorations that cycle through variants; RandomDecor shuffles these.
        /// </summary>
        [SerializeField]
        private List<GameObject> cycles = new List<GameObject>();

        public IEnumerable<GameObject> Cycles => cycles;

        private void Start()
        {
            ApplySavedStates(interactiveObjects);
            ApplySavedStates(cycles);
        }

        /// <summary>
        /// Plays the clicked object: a toggle's new state is saved, a click-to-play one just plays.
        /// </summary>
        public void PlayInteractiveObject(GameObject target)
        {
            var toggle = target.GetComponent<IAdventEEToggle>();
            if (toggle != null)
            {
                StateUpdate(target.name, toggle.playEE());
                return;
            }

            target.GetComponent<IAdventEEClickToPlay>()?.playEE();
        }

        public void StateUpdate(string objName, int state)
        {
            PlayerPrefs.SetInt(StateKey(objName), state);
        }

        private void ApplySavedStates(List<GameObject> objects)
        {
            foreach (GameObject obj in objects)
            {
                var toggle = obj ? obj.GetComponent<IAdventEEToggle>() : null;
                if (toggle != null && PlayerPrefs.HasKey(StateKey(obj.name)))
                {
                    toggle.applyCurrentState(PlayerPrefs.GetInt(StateKey(obj.name)));
                }
            }
        }

        /// <summary>
        /// States belong to the signed-in user; without one (anonymous play) they are the device's.
        /// </summary>
        private static string StateKey(string objName)
        {
            return STATE_KEY_PREFIX + PlayerPrefs.GetString("JANUSUserID", string.Empty) + "_" + objName;
        }
    }
}

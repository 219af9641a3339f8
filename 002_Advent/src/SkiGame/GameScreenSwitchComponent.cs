/*
 * Lets a UI event switch to the screen named by sceneToSwitchTo, through the first
 * GameScreenController found at Awake, and invokes onScreenSwitch once the screens have been
 * swapped.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SkiGame
{
    public class GameScreenSwitchComponent : MonoBehaviour
    {
        GameScreenController gameScreenController;
        public string sceneToSwitchTo;
        public UnityEvent onScreenSwitch;

        void Awake() {
            gameScreenController = FindObjectOfType<GameScreenController>();
        }

        public void SwitchToScene() {
            gameScreenController.GoToScreen(sceneToSwitchTo, onScreenSwitch != null ? onScreenSwitch.Invoke : null);
        }
        
    }
}

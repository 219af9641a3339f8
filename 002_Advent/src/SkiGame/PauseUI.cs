/*
 * Shows a pause indicator while the ski game is paused by listening to the controller's static
 * pause and unpause events. Because it subscribes in OnEnable and unsubscribes in OnDisable, pause
 * changes made while this component is disabled do not reach the indicator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class PauseUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject pauseIndicator;


        private void OnEnable()
        {
            SkiGameController.OnPaused += OnGamePaused;
            SkiGameController.OnUnpaused += OnGameUnpaused;
        }

        private void OnDisable()
        {
            SkiGameController.OnPaused -= OnGamePaused;
            SkiGameController.OnUnpaused -= OnGameUnpaused;
        }

        private void OnGamePaused()
        {
            if (!pauseIndicator) { return; }

            pauseIndicator.SetActive(true);
        }

        private void OnGameUnpaused()
        {
            if (!pauseIndicator) { return; }
            pauseIndicator.SetActive(false);

        }
    }
}

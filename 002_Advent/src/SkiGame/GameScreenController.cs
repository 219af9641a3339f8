/*
 * Shows one screen from a fixed list at a time. A named switch is matched without regard to case.
 * A coroutine then fades the transition in, swaps which screen object is active, runs the optional
 * callback and fades out. A flag rejects other requests until the fade-out wait ends.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace SkiGame
{
    public class GameScreen : MonoBehaviour
    {
        public string id;
    }
    
    public class GameScreenController : MonoBehaviour
    {
        public GameScreen[] gameScreens;
        public ScreenTransition screenTransition;
        private bool isChangingScreens;
        public event Action<string> OnScreenSwitched;

        void Start()
        {
            // The first entry in the array is the starting screen and is shown without a fade, so
            // the array must not be empty.
            GoToScreenImmediately(gameScreens[0]);
        }
        
        
        public void GoToScreen(string ID) {
            GoToScreen(ID, null);
        }
        
        /// <summary>
        /// Activates only the given screen and deactivates all others, with no transition; passing
        /// null hides every screen.
        /// </summary>
        public void GoToScreenImmediately(GameScreen screenToEnter) {
            foreach (var screen in gameScreens) {
                screen.gameObject.SetActive(screen == screenToEnter);
            }
        }

        public void GoToScreen(string ID, Action onSwitchCallback = null)
        {
            // Requests made while a transition is running are dropped, not queued.
            if (isChangingScreens)
            {
                return;
            }

            GameScreen screenToEnter = null;
            ID = ID.ToUpperInvariant();
            // If several ids match, the last one in the array wins; an unknown id does nothing.
            foreach (var screen in gameScreens)
            {
                if (screen.id.ToUpperInvariant() == ID)
                {
                    screenToEnter = screen;
                }
            }

            if (screenToEnter == null)
            {
                return;
            }
        
            StartCoroutine(SwitchScreens(screenToEnter, onSwitchCallback));
        }

        System.Collections.IEnumerator SwitchScreens(GameScreen screenToEnter, Action onSwitchCallback = null)
        {
            isChangingScreens = true;

            screenTransition.FadeIn();
            // Screens are swapped only after the fade-in time, so the change happens behind the
            // overlay, and the callback runs after the swap.
            yield return new WaitForSeconds(screenTransition.TotalFadeInTime);
            foreach (var screen in gameScreens)
            {
                screen.gameObject.SetActive(screen == screenToEnter);
            }
            onSwitchCallback?.Invoke();
        
            screenTransition.FadeOut();

            yield return new WaitForSeconds(screenTransition.TotalFadeOutTime);
            isChangingScreens = false;
        }

    }
}

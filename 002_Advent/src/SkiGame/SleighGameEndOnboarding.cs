/*
 * Forces the given ExpandUI closed, but only while the ski game is not paused.
 */
using UnityEngine;

namespace SkiGame
{
    public class SleighGameEndOnboarding : MonoBehaviour
    {
        public ExpandUI expandUI;

        public void CloseExpandUIByPauseState()
        {
            if (!SkiGameController.instance.isPaused)
            {
                expandUI.forceExpandUI(false);
            }
        }
    }
}

/*
 * Routes one call to one of two inspector events: handheld devices run mobileStep, and every other
 * device type runs desktopStep.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SkiGame
{
    public class GoToStepByPlatform : MonoBehaviour
    {
        public UnityEvent desktopStep;
        public UnityEvent mobileStep;

        public void GoToStep()
        {
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
            {
                mobileStep?.Invoke();
                return;
            }
            desktopStep?.Invoke();
        }
    }
}

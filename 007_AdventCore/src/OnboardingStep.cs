using UnityEngine;
using UnityEngine.Events;

namespace Advent.Core
{
    /// <summary>
    /// One onboarding page; onShowStep lets the scene react when the page is shown.
    /// </summary>
    public class OnboardingStep : MonoBehaviour
    {
        public UnityEvent onShowStep;

        public void ShowStep()
        {
            onShowStep?.Invoke();
        }
    }
}

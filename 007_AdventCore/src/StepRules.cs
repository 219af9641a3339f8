using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// A scene's own onboarding hooks, called by its OnboardingManager.
    /// </summary>
    public abstract class StepRules : MonoBehaviour
    {
        /// <summary>
        /// Called each time a step is shown; stepNumber is 0-based.
        /// </summary>
        public abstract void ApplySpecialStepRule(int stepNumber);

        /// <summary>
        /// Called when the onboarding opens, before its first step.
        /// </summary>
        public abstract void PrepareOnboarding();

        /// <summary>
        /// Called when the onboarding closes.
        /// </summary>
        public abstract void CloseOnboarding();
    }
}

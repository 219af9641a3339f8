/*
 * Closes onboarding through the assigned OnboardingManager in any frame where the configured key
 * (Escape by default) goes down; with no manager assigned it does nothing.
 */
using UnityEngine;

namespace Advent.Core
{
    public class CloseOnboarding : MonoBehaviour
    {
        [SerializeField]
        private OnboardingManager OnboardingManager;
        [SerializeField]
        private KeyCode CloseOnboardingKey = KeyCode.Escape;

        private void Update()
        {
            if (Input.GetKeyDown(CloseOnboardingKey) && OnboardingManager)
            {
                OnboardingManager.CloseOnboarding();
            }
        }
    }
}

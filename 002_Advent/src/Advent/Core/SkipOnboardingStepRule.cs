/*
 * Onboarding step rule that changes the last modal's button depending on whether this is the first
 * run. PrepareOnboarding records the first-run flag and sets the button text. The next-or-close
 * handler reads that recorded flag, so it relies on PrepareOnboarding having run first. On a first
 * run the button advances the gallery tutorial; otherwise it closes onboarding. The skip button
 * only stores a value in PlayerPrefs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Advent.Builder;

namespace Advent.Core
{
    public class SkipOnboardingStepRule : StepRules
    {
        #region Inspector
        [Header("References")]
        [SerializeField]
        private OnboardingManager onboardingManager = default;
        [SerializeField]
        private GalleryManager galleryManagerBuilder = default;
        [Header("Button Text Swapping")]
        [SerializeField] private TextMeshProUGUI lastOnboardingModalButtonText;
        [SerializeField]
        private string workshopOnboardingPlayerPrefString = string.Empty;
        [SerializeField]
        private string firstRunText = "Next";
        [SerializeField]
        private string defaultText = "Get started";
        #endregion

        #region Implementation
        /// <summary>
        /// Read once in PrepareOnboarding. Until then it is false, so the button closes onboarding.
        /// </summary>
        private bool wasFirstRun;

        public override void ApplySpecialStepRule(int stepNumber)
        {
        }

        public override void CloseOnboarding()
        {
        }

        public override void PrepareOnboarding()
        {
            wasFirstRun = onboardingManager.IsFirstRun;
            if (wasFirstRun)
            {
                lastOnboardingModalButtonText.text = firstRunText;
            }
            else
            {
                lastOnboardingModalButtonText.text = defaultText;
            }
        }

        public void OnSkipButtonPress()
        {
            // Stores 1 under the key set in the inspector.
            PlayerPrefs.SetInt(workshopOnboardingPlayerPrefString, 1);
        }

        public void OnNextOrCloseButtonPress()
        {
            if (wasFirstRun)
            {
                galleryManagerBuilder.TutorialAdvance();
            }
            else
            {
                onboardingManager.CloseOnboarding();
            }
        }
        #endregion
    }
}

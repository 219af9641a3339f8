/*
 * Onboarding step rules for the gallery: preparing sets the last modal's button label to the
 * first-run or default text based on the onboarding manager's first-run flag, and closing advances
 * the gallery tutorial only on a first run.
 */
using UnityEngine;
using TMPro;
using Advent.Core;

namespace Advent.Builder
{
    public class BuilderGalleryOnboardingStepRules : StepRules
    {
        [Header("Managers")]
        [SerializeField] private OnboardingManager onboardingManager;
        [SerializeField] private GalleryManager galleryManager;

        [Header("Button Text Swapping")]
        [SerializeField] private TextMeshProUGUI lastOnboardingModalButtonText;
        [SerializeField] private string firstRunText = "Next";
        [SerializeField] private string defaultText = "Get started";
        /// <summary>
        /// Captured in PrepareOnboarding, so CloseOnboarding uses the flag as it was when
        /// onboarding opened.
        /// </summary>
        private bool isFirstRun = false;

        public override void PrepareOnboarding()
        {
            isFirstRun = onboardingManager.IsFirstRun;

            if (isFirstRun)
            {
                lastOnboardingModalButtonText.text = firstRunText;
            }
            else
            {
                lastOnboardingModalButtonText.text = defaultText;
            }
        }

        public override void CloseOnboarding()
        {
            if (isFirstRun)
            {
                galleryManager.TutorialAdvance();
            }
        }


        /// <summary>
        /// No per-step rules apply here.
        /// </summary>
        public override void ApplySpecialStepRule(int stepNumber)
        {
        }
    }
}

/*
 * Scripted onboarding steps for the home base, called by other components; the three StepRules
 * overrides do nothing here. The third and fourth steps hide their modal, scroll the
 * ScrollingSceneCamera to a stored position over one second, then show the modal again and
 * reposition its panel. The last step reads OnboardingManager.IsFirstRun both to relabel its
 * button and to decide whether finishing advances or closes onboarding.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Advent.Core
{
    public class HomeBaseOnboardingRules : StepRules
    {
        [SerializeField]
        private OnboardingManager onboardingManager;
        [SerializeField]
        private ScrollingSceneCamera ssCamera;
        [SerializeField]
        private TextMeshProUGUI lastOnboardingStepButtonText;

        [SerializeField]
        private GameObject thirdStepModal;
        [SerializeField]
        private Vector3 onboardingThirdStepScrollPosition;

        [SerializeField]
        private GameObject fourthStepModal;
        [SerializeField]
        private Vector3 onboardingFourthStepScrollPosition;

        public override void ApplySpecialStepRule(int stepNumber) { }

        public override void PrepareOnboarding() { }

        public override void CloseOnboarding() { }

        public void OnboardingThirdStep()
        {
            float transitionTime = 1f;
            // The modal's re-show delay is the same transitionTime that is passed to ScrollTo on
            // the next line.
            StartCoroutine(TimedDisableAndEnable(thirdStepModal, transitionTime));
            ssCamera.ScrollTo(onboardingThirdStepScrollPosition, transitionTime);
        }

        public void OnboardingFourthStep()
        {
            float transitionTime = 1f;
            StartCoroutine(TimedDisableAndEnable(fourthStepModal, transitionTime));
            ssCamera.ScrollTo(onboardingFourthStepScrollPosition, transitionTime);
        }

        public void OnboardingLastStepFinished()
        {
            if (onboardingManager.IsFirstRun)
            {
                onboardingManager.NextStep();
            }
            else
            {
                onboardingManager.CloseOnboarding();
            }
        }

        public void OnboardingLastStep()
        {
            if (!onboardingManager.IsFirstRun)
            {
                lastOnboardingStepButtonText.text = "Close";
            }
        }

        private IEnumerator TimedDisableAndEnable(GameObject modal, float time)
        {
            modal.SetActive(false);
            yield return new WaitForSeconds(time);
            modal.SetActive(true);
            // Layout is rebuilt before AdjustPosition so the panel is placed from current sizes;
            // the search includes inactive children.
            Canvas.ForceUpdateCanvases();
            modal.transform.GetComponentInChildren<OnboardingPanel>(true).AdjustPosition();
        }
    }
}

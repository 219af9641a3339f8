using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Runs a scene's onboarding: its steps are shown one at a time on the onboarding canvas.
    /// It opens by itself on the first run (PlayerPrefs onboardingPlayerPrefKey not 1) unless
    /// openOnFirstRun is off, and a help button can open it again. Closing saves that it ran and
    /// dispatches "Onboarding_Close".
    /// </summary>
    public class OnboardingManager : MonoBehaviour
    {
        [SerializeField]
        protected GameObject OnboardingCanvas;

        [SerializeField]
        protected List<OnboardingStep> OnboardingSteps = new List<OnboardingStep>();

        [SerializeField]
        private StepRules stepRules;

        /// <summary>
        /// Set to 1 once this onboarding has run.
        /// </summary>
        [SerializeField]
        private string onboardingPlayerPrefKey = string.Empty;

        /// <summary>
        /// Off for a manager whose scene opens it itself, such as a MultiflowOnboardingManager
        /// (its flows are opened by name).
        /// </summary>
        [SerializeField]
        private bool openOnFirstRun = true;

        protected int currentStep;
        protected int maxStep;

        public bool IsFirstRun
        {
            get { return PlayerPrefs.GetInt(onboardingPlayerPrefKey, 0) != 1; }
        }

        public bool InProgress
        {
            get { return OnboardingCanvas != null && OnboardingCanvas.activeSelf; }
        }

        /// <summary>
        /// Runs when the component is first enabled, so a disabled manager waits until it is
        /// switched on.
        /// </summary>
        protected virtual void Start()
        {
            if (openOnFirstRun && IsFirstRun)
            {
                OpenOnboarding();
            }
            else if (OnboardingCanvas != null)
            {
                OnboardingCanvas.SetActive(false);
            }
        }

        /// <summary>
        /// Opens at the first step (also the help button's handler).
        /// </summary>
        public void OpenOnboarding()
        {
            if (OnboardingSteps.Count == 0)
            {
                return;
            }

            if (stepRules != null)
            {
                stepRules.PrepareOnboarding();
            }

            maxStep = OnboardingSteps.Count - 1;
            if (OnboardingCanvas != null)
            {
                OnboardingCanvas.SetActive(true);
            }
            ShowStepAt(0);
        }

        /// <summary>
        /// The following step; after the last one, closes.
        /// </summary>
        public virtual void NextStep()
        {
            if (!InProgress)
            {
                return;
            }

            if (currentStep < maxStep)
            {
                ShowStepAt(currentStep + 1);
            }
            else
            {
                CloseOnboarding();
            }
        }

        /// <summary>
        /// Does nothing when the onboarding is not open. The key is saved before the listeners
        /// hear "Onboarding_Close", so they already see it as done.
        /// </summary>
        public virtual void CloseOnboarding()
        {
            if (!InProgress)
            {
                return;
            }

            HideAllSteps();
            OnboardingCanvas.SetActive(false);
            PlayerPrefs.SetInt(onboardingPlayerPrefKey, 1);

            if (stepRules != null)
            {
                stepRules.CloseOnboarding();
            }

            EventManager.instance.DispatchEvent("Onboarding_Close");
        }

        /// <summary>
        /// Hands over to the onboarding of another scene: this one is saved as done and hidden,
        /// without the close rules (they would mark the next scene's onboarding as done too).
        /// </summary>
        public void ContinueOnDifferentScene(string sceneName)
        {
            HideAllSteps();
            if (OnboardingCanvas != null)
            {
                OnboardingCanvas.SetActive(false);
            }
            PlayerPrefs.SetInt(onboardingPlayerPrefKey, 1);

            SceneNavigator.GoToScene(sceneName);
        }

        private void ShowStepAt(int stepNumber)
        {
            HideAllSteps();
            currentStep = stepNumber;

            OnboardingStep step = OnboardingSteps[stepNumber];
            step.gameObject.SetActive(true);

            if (stepRules != null)
            {
                stepRules.ApplySpecialStepRule(stepNumber);
            }

            step.ShowStep();
        }

        private void HideAllSteps()
        {
            foreach (OnboardingStep step in OnboardingSteps)
            {
                if (step != null)
                {
                    step.gameObject.SetActive(false);
                }
            }
        }
    }
}

/*
 * Fires inspector-assigned UnityEvents when the shared step flow starts or ends onboarding, so
 * scene objects can react without subclass code; special per-step rules do nothing.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;

namespace SkiGame
{
    public class BoatGameStepRules : StepRules
    {
        [Header("Onboarding Events")]
        public UnityEvent OnOnboardingStarted;
        public UnityEvent OnOnboardingEnded;

        public override void PrepareOnboarding()
        {
            OnOnboardingStarted?.Invoke();
        }

        public override void CloseOnboarding()
        {
            OnOnboardingEnded?.Invoke();
        }

        public override void ApplySpecialStepRule(int stepNumber)
        {

        }
    }
}

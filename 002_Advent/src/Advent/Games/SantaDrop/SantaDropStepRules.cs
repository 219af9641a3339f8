/*
 * Links onboarding to the piece dropper: preparing onboarding disables it and closing onboarding
 * enables it again, each after a short coroutine wait. This game has no special step rules.
 */
using Advent.Core;
using System.Collections;
using UnityEngine;

namespace Advent.Games.SantaDrop
{
    public class SantaDropStepRules : StepRules
    {
        [SerializeField] private PieceDropper dropper;

        public override void ApplySpecialStepRule(int stepNumber) { }

        public override void CloseOnboarding()
        {
            StartCoroutine(ToggleDropperDelay(true));
        }

        public override void PrepareOnboarding()
        {
            StartCoroutine(ToggleDropperDelay(false));
        }

        IEnumerator ToggleDropperDelay(bool show)
        {
            // The wait means SetEnabled runs in a later frame than the onboarding call itself.
            yield return new WaitForSeconds(0.01f);
            dropper.SetEnabled(show);
        }
    }
}

/*
 * Onboarding step rules for the drop game. Preparing disables the piece dropper after a delay and
 * resets its position, and closing re-enables it after a delay. Both skip when no dropper is
 * assigned, and there are no per-step rules.
 */
using UnityEngine;
using Advent.Core;
using Advent.Games.SantaDrop;

public class SantaDropOnboardingSteps : StepRules
{

    // Change the child component that is affected on certain steps
    [SerializeField] private PieceDropper dropper;

    public override void PrepareOnboarding()
    {
        if(dropper != null)
        {
            dropper.DisableDropperWithDelay();
            dropper.ResetPosition();
        }
    }

    public override void CloseOnboarding()
    {
        if (dropper != null)
        {
            dropper.EnableDropperWithDelay();
        }
    }

    public override void ApplySpecialStepRule(int stepNumber)
    {

    }

}

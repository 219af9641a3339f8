/*
 * Onboarding step rules for the nonogram game. Only closing does anything: it fades out the mock
 * board and shows the real game, then tells the game manager to leave onboarding.
 */
using UnityEngine;
using Advent.Core;
using Advent.Games.Nonogram;
public class NonogramOnboardingRules : StepRules
{
    [SerializeField] private NonogramOnboardingControls onboardingControls;
    [SerializeField] private NonogramGameManager gameManager;

    public override void ApplySpecialStepRule(int stepNumber)
    {
        
    }

    public override void PrepareOnboarding() 
    {
        
    }

    public override void CloseOnboarding()
    {
        onboardingControls.HideEverything();               
        gameManager.UIRightExitOnboarding();           
    }
}

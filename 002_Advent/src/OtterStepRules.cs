/*
 * Onboarding step rules for the otter game. Step 1 loads the onboarding level, blocks drag shots
 * and hides the objective modal. Closing undoes the last two once any step other than 0 has been
 * applied.
 */
using UnityEngine;
using OtterGame;
using Advent.Core;

public class OtterStepRules : StepRules
{
    public DragAndShoot otterDragController;
    public GameManager otterGameManager;

    public GameObject objectiveModal;
    /// <summary>
    /// The last step number passed in; it stays 0 until a step is applied.
    /// </summary>
    private int currentStepNumber;


    public override void ApplySpecialStepRule(int stepNumber)
    {
        currentStepNumber = stepNumber;
        if(stepNumber == 1)
        {
            otterGameManager.LoadOnboardingLevel();

            UpdateOnboardingStarted(true);           
        }
    }   

    public override void PrepareOnboarding()
    {

    }

    public override void CloseOnboarding()
    {
        // At step 0 nothing has been changed, so there is nothing to restore.
        if(currentStepNumber == 0)
        {
            return;
        }

        UpdateOnboardingStarted(false);
    }
    
    private void UpdateOnboardingStarted(bool started)
    {
        otterDragController.ignoreDragInput = started;
        objectiveModal.SetActive(!started);
    }
}

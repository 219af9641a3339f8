/*
 * Onboarding rules for the tile slider. On step 4 it checks the size toggle that matches the saved
 * size. When onboarding closes, it applies the chosen size, either directly or through a
 * confirmation modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

namespace Advent.Games.TileSlider
{
public class TileSliderStepRule : StepRules
{
    public OnboardingManager OnboardingManager;
    public UIScript UIScript;
    public TileSliderPuzzleSelectionScreen PuzzleSelectionScreen;
    bool IsFirstRun;

    int boardSizeIndex = 0;

    public Toggle[] sizeToggles;

    public override void ApplySpecialStepRule(int stepNumber)
    {
        if (stepNumber != 4) return;
        UpdateSizeToggles();
    }

    private void UpdateSizeToggles()
    {
        if(sizeToggles.Length == 0)
        {
            return;
        }
        // A missing key reads as 0, which selects the first toggle.
        boardSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex");
        
        // Clamping keeps an out-of-range saved index from going past the toggle array.
        var clampedIndex = Mathf.Clamp(boardSizeIndex, 0, sizeToggles.Length - 1);
        for (int i = 0; i < sizeToggles.Length; i++)
        {
            var isOn = i == clampedIndex;
            // Setting the toggles without notify avoids firing their change callbacks.
            sizeToggles[i].SetIsOnWithoutNotify(isOn);
        }
    }

    public override void PrepareOnboarding()
    {
        // Recorded before onboarding starts, because CloseOnboarding uses it to decide whether to
        // skip the confirmation.
        IsFirstRun = OnboardingManager.IsFirstRun || PuzzleSelectionScreen.gameObject.activeInHierarchy;
    }

    public override void CloseOnboarding()
    {
        if (IsFirstRun)
            UIScript.SetBoardSize(boardSizeIndex);
        else
            UIScript.SetBoardSizeWithConfirmationModal(boardSizeIndex);
    }

    public void SetBoardSize(int boardSizeIndex)
    {
        this.boardSizeIndex = boardSizeIndex;
    }
}
}

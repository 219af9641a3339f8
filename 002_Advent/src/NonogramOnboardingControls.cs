/*
 * Switches the nonogram onboarding between a mock board and the real game. Each Show method makes
 * the mock board visible, hides the real game and shows at most one of the fill and mark outlines.
 * HideEverything brings back the real game.
 */
using Advent;
using Advent.Games.Nonogram;
using UnityEngine;
using UnityEngine.UI;

public class NonogramOnboardingControls : MonoBehaviour
{

    public GameObject FakeGame;
    public GameObject ActualGame;
    public GameObject FillOutline;
    public GameObject MarkOutline;
    public CanvasGroup FakeGameCG;


    public void ShowFakeGame()
    {
        // Only the canvas group's alpha changes; the mock board object stays active.
        FakeGameCG.alpha = 1;
        ActualGame.SetActive(false);
        FillOutline.SetActive(false);
        MarkOutline.SetActive(false);
    }

    public void ShowFill()
    {
        FakeGameCG.alpha = 1;
        ActualGame.SetActive(false);
        FillOutline.SetActive(true);
        MarkOutline.SetActive(false);
    }

    public void ShowMark()
    {
        FakeGameCG.alpha = 1;
        ActualGame.SetActive(false);
        FillOutline.SetActive(false);
        MarkOutline.SetActive(true);
    }

    public void HideEverything()
    {
        // Outlines are not reset here, so they stay as the last Show call left them.
        FakeGameCG.alpha = 0;
        ActualGame.SetActive(true);
    }

}

/*
 * Sets a button's label when an onboarding step is shown. It uses the first-run text when the
 * onboarding manager reports a first run, and the regular text otherwise.
 */
using Advent.Core;
using TMPro;
using UnityEngine;

public class GalleryOnboardingGettingStartedStep : MonoBehaviour
{
    [SerializeField]
    private OnboardingManager onboardingManager;
    [SerializeField]
    private string firstRunButtonText;
    [SerializeField]
    private string buttonText;
    [SerializeField]
    private TextMeshProUGUI button;

    public void OnStepShow()
    {
        if (!onboardingManager)
        {
            return;
        }

        string buttonTextToApply = onboardingManager.IsFirstRun ? firstRunButtonText : buttonText;

        button.text = buttonTextToApply;
    }
}

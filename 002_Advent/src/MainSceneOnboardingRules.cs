/*
 * Supplies the step rules for the main-scene onboarding. Closing or skipping sets both the
 * main-scene and homebase onboarding flags to 1. The last step hides its modal while the camera
 * zooms out and scrolls to a set position, then shows the modal again and repositions it.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Advent.Core;

public class MainSceneOnboardingRules : StepRules
{

    [SerializeField] private OnboardingManager onboardingManager;
    [SerializeField] private MainSceneScrollingCamera ssCamera;
    [SerializeField] private string MainSceneOnboardingFlag;
    [SerializeField] private string HomebaseOnboardingFlag;
    [SerializeField] private TextMeshProUGUI lastOnboardingStepButtonText;
    [SerializeField] private Vector3 onboardingLastStepScrollPosition;
    [SerializeField] private GameObject lastStepModal;
    public override void ApplySpecialStepRule(int stepNumber)
    {
    }

    public override void PrepareOnboarding()
    {
    }

    public override void CloseOnboarding()
    {
        SkipOnboarding();
    }

    public void SkipOnboarding()
    {
        PlayerPrefs.SetInt(MainSceneOnboardingFlag, 1);
        PlayerPrefs.SetInt(HomebaseOnboardingFlag, 1);
    }

    public void OnboardingLastStep()
    {
        

        if (!onboardingManager.IsFirstRun)
        {
            lastOnboardingStepButtonText.text = "Close";
        }

       
        
        // One duration drives both the hidden time and the camera scroll, so the modal returns as
        // the scroll ends.
        float length = 1;
        StartCoroutine(TimedDisableAndEnable(lastStepModal, length));
        ssCamera.ZoomOut();
        ssCamera.ScrollTo(onboardingLastStepScrollPosition, length);
    }

    public void OnboardingLastStepFinished()
    {
        // On a first run the homebase flag is set to 0 before moving to the homebase scene;
        // otherwise it is set to 1 and onboarding closes in place.
        if (onboardingManager.IsFirstRun)
        {
            PlayerPrefs.SetInt(MainSceneOnboardingFlag, 1);
            PlayerPrefs.SetInt(HomebaseOnboardingFlag, 0);
            SceneNavigator.GoToHomebase();
        }
        else
        {
            PlayerPrefs.SetInt(HomebaseOnboardingFlag, 1);
            onboardingManager.CloseOnboarding();

        }



    }

    IEnumerator TimedDisableAndEnable(GameObject gameObject, float time)
    {
        gameObject.SetActive(false);
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        // Forcing a canvas update first gives AdjustPosition the current layout; passing true
        // finds the panel even when it is inactive.
        Canvas.ForceUpdateCanvases();
        gameObject.transform.GetComponentInChildren<OnboardingPanel>(true).AdjustPosition();
    }
}

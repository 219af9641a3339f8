/*
 * Button handler that asks the assigned OnboardingManager to continue in the named scene, but only
 * on a first run; otherwise it does nothing.
 */
using Advent.Core;
using UnityEngine;

public class GoToSceneIfFirstRunButton : MonoBehaviour
{
    [SerializeField]
    private string nextSceneName = string.Empty;
    [SerializeField]
    private OnboardingManager onboardingManager;

    public void OnNextButtonPress()
    {
        if(!onboardingManager) return;

        if (onboardingManager.IsFirstRun)
        {
            onboardingManager.ContinueOnDifferentScene(nextSceneName);
        }
    }
}

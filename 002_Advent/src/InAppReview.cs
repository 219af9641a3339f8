using System.Collections;
using UnityEngine;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class InAppReview : MonoBehaviour
{
    public static string InAppReviewFlag = "ShowAppReview";

    void Start()
    {
        ReviewPromptConditionsMet();
    }

    bool ReviewPromptConditionsMet()
    {
        if (PlayerPrefs.GetInt(InAppReviewFlag, 0) == 1)
        {
            PlayerPrefs.SetInt(InAppReviewFlag, 0);
            return true;
        }

        return false;
    }

    void ShowAndroidReviewPrompt()
    {
        StartCoroutine(RequestReview());
    }

    IEnumerator RequestReview()
    {
        yield return null;
    }

    void ShowIOSReviewPrompt()
    {
#if UNITY_IOS
        Device.RequestStoreReview();
#endif
    }
}

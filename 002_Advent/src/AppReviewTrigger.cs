/*
 * Sets the in-app review flag in PlayerPrefs to 1 when the object starts.
 */
using UnityEngine;

public class AppReviewTrigger : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.SetInt(InAppReview.InAppReviewFlag, 1);
    }

}

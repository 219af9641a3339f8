/*
 * Hides this object's UI when the "AnonUser" PlayerPrefs flag is nonzero. The flag is read only in
 * OnEnable, so a change applies the next time the object is enabled.
 */
using UnityEngine;

public class HideForAnon : MonoBehaviour
{

    private CanvasGroup cg;
    void OnEnable()
    {
        cg = gameObject.GetOrAddComponent<CanvasGroup>();
        if(PlayerPrefs.GetInt("AnonUser", 0) != 0)
        {
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
        else
        {
            cg.alpha = 1;
            cg.interactable = true;
            cg.blocksRaycasts = true;
        }
    }

}

/*
 * Keeps the restore button hidden by deactivating it each time it is enabled; Restore forwards to
 * the IAP restore call.
 */
using UnityEngine;
using Advent.IAP;
using UnityEngine.UI;

public class RestoreButton : MonoBehaviour
{
    void OnEnable()
    {
        bool isActive = false;

        gameObject.SetActive(isActive);
    }


    public void Restore()
    {
        IAP.Instance.RestorePurchases();
    }
}

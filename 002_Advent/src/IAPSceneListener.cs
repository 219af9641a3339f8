/*
 * Hides a set of in-scene upsell objects once the full calendar is bought or restored on a
 * handheld device. Start subscribes to the store's purchase-success and restore-finished events
 * only when the device is handheld and the full calendar is still locked. Either handler then
 * deactivates every object in UpsellSceneItems, and OnDestroy detaches both handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using Advent.IAP;
using Advent.API;
using Advent.API.Models;
using UnityEngine.Purchasing;

public class IAPSceneListener : MonoBehaviour
{
    public List<GameObject> UpsellSceneItems;

    // Start is called before the first frame update
    void Start()
    {
        if ((SystemInfo.deviceType == DeviceType.Handheld) && !Advent.Core.AccessControl.FullCalendarExperienceUnlocked())
        {
            IAP.Instance.iapStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            IAP.Instance.iapStore.purchaseSucceededEvent += IAPSuccess;
        }
    }



    public void IAPSuccess(Product product, Order order)
    {
        RemoveAllInSceneUpsellItems();
    }


    public void OnRestorePurchasesFinished(bool successful)
    {
        // A successful restore alone is not enough; the Advent product must also report as
        // purchased before the items are hidden.
        if (successful && IAP.Instance.AdventIsPurchased)
        {
            RemoveAllInSceneUpsellItems();
        }
    }


    private void RemoveAllInSceneUpsellItems()
    {
        foreach(GameObject item in UpsellSceneItems)
        {
            item.SetActive(false);
        }
    }

    private void OnDestroy()
    {
            // Removing a handler that was never added does nothing for a C# event, so this is fine
            // even when Start skipped subscribing.
            IAP.Instance.iapStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
            IAP.Instance.iapStore.purchaseSucceededEvent -= IAPSuccess;
    }
}

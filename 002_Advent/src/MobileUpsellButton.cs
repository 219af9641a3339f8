/*
 * Shows the upsell button only on non-desktop devices while the full calendar is locked; each
 * click instantiates a new copy of UpsellPrefab if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.IAP;
using Advent.API;
using Advent.API.Models;

public class MobileUpsellButton : MonoBehaviour
{
    public GameObject UpsellPrefab;



    private void Start()
    {
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop || Advent.Core.AccessControl.FullCalendarExperienceUnlocked())
        {
            gameObject.SetActive(false);
        }
    }
    public void onClick()
    {
        if (UpsellPrefab != null)
        {
            GameObject upsellObject = Instantiate(UpsellPrefab);
        }
    }
}

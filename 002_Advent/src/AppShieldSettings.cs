/*
 * Shield flags read from JSON; the minimum-version strings are parsed later with Version.TryParse.
 */
using UnityEngine;

[System.Serializable]
public class AppShieldSettings
{
    public bool maintenanceInProgress;
    public string minimumiOSVersionRequired = "0.0.0";
    public string minimumAndroidVersionRequired = "0.0.0";
    public string minimumDesktopVersionRequired = "0.0.0";

}

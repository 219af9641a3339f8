/*
 * Logs the user out, loads the LoginScreen scene, then hides the settings menu.
 */
using Advent.Core;
using UnityEngine;

public class SettingsLogoutButton : MonoBehaviour
{
    public void Logout()
    {
        AccessControl.Logout();
        SceneNavigator.GoToScene("LoginScreen");
        SettingsManager.instance.HideSettingsMenu();
    }
}

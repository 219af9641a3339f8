/*
 * Toggles the shared settings menu through the SettingsManager singleton when clicked.
 */
using UnityEngine;

namespace Advent.Core
{
    public class SettingsButton : MonoBehaviour
    {
        public void onClick()
        {
            SettingsManager.instance.ToggleSettingsMenu();
        }
    }
}

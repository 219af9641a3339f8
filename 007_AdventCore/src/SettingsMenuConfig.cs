/*
 * Asset, made from the Assets create menu, holding the URLs opened by SettingsMenu's link buttons
 * and the login scene names its logout uses per platform.
 */
using UnityEngine;

namespace Advent.Core
{
    [CreateAssetMenu(fileName = "SettingsMenuConfig", menuName = "ScriptableObjects/Settings Menu Config", order = 3)]
    public class SettingsMenuConfig : ScriptableObject
    {
        public string HelpLink;

        public string WebsiteLink;

        public string SendAsGiftLink;

        public string TermLink;

        public string PrivatePolicyLink;

        [Header("Logout Scenes")] public string desktopLoginScene = "Update_Desktop";

        public string mobileLoginScene = "Update_Mobile";
    }
}

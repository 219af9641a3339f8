/*
 * Runs the settings panel: tabs picked by index, an account page with unlock status and version,
 * links opened from a SettingsMenuConfig asset, and logged-in-only objects and logout buttons set
 * by login state. Init subscribes those toggles to login and logout events, PrepareTabs sets them
 * from PlayerPrefs flags, and OnEnable refreshes text, login state and the default tab each time
 * the panel opens.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class SettingsMenu : MonoBehaviour
    {
        public const string SETTINGS_TAB_CHANGED_KEY = "SettingsTabChanged";

        [SerializeField] SettingsMenuConfig config;
        public GameObject[] selectors;
        public GameObject[] tabs;
        public TextMeshProUGUI statusText;
        public TextMeshProUGUI versionText;
        public List<GameObject> hideOnLoggedOut;
        public Button[] logoutButtons;
        [SerializeField] int defaultTab;

        void OnEnable()
        {
            UpdateAccountPageText();
            PrepareTabs();
            // Reopening the panel returns to defaultTab, not the last tab viewed.
            SelectTab(defaultTab);
        }

        public void UpdateAccountPageText()
        {
            var accessPermitted = AccessControl.FullCalendarExperienceUnlocked();
            statusText.text = accessPermitted ? "Full calendar experience is unlocked." : "Full calendar experience is locked.";
            
            versionText.text = Application.version;
        }

        public void Init()
        {
            // Login and logout each drive two handlers, one for logged-in-only objects and one for
            // logout buttons.
            EventManager.instance.AddEventListener("onAnonUserEntered", AnonLoginSuccessful);
            EventManager.instance.AddEventListener("onLoginSuccessful", ShowLoggedInObjects);
            EventManager.instance.AddEventListener("onLoginSuccessful", EnableLogoutButtons);
            EventManager.instance.AddEventListener("onLogoutSuccessful", HideLoggedInObjects);
            EventManager.instance.AddEventListener("onLogoutSuccessful", DisableLogoutButtons);
            PrepareTabs();
        }

        public void PrepareTabs()
        {
            // A stored auth token, the AnonUser flag or the DebugActivation flag each count as
            // logged in. The logged-out branch hides objects but leaves the logout buttons as they
            // were.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(Advent.API.AGIApiManager.AUTH_KEY)) || PlayerPrefs.GetInt("AnonUser", 0) != 0 || PlayerPrefs.GetInt("DebugActivation", 0) != 0)
            {
                ShowLoggedInObjects();
                EnableLogoutButtons();
            } else {
                HideLoggedInObjects();
            }
        }

        public void AnonLoginSuccessful(object e = null)
        {
            // Anonymous users can log out either way, but logged-in-only objects appear only when
            // an auth token is also stored.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(Advent.API.AGIApiManager.AUTH_KEY)))
            {
                ShowLoggedInObjects();
                EnableLogoutButtons();
            } else {
                HideLoggedInObjects();
                EnableLogoutButtons();
            }   
        }

        public void ShowLoggedInObjects(object e = null)
        {
            foreach (var item in hideOnLoggedOut)
            {
                item.SetActive(true);
            }
        }

        public void HideLoggedInObjects(object e = null)
        {
            foreach (var item in hideOnLoggedOut)
            {
                item.SetActive(false);
            }
        }

        public void EnableLogoutButtons(object e = null)
        {
            foreach (var item in logoutButtons)
            {
                item.interactable = true;
            }
        }

        public void DisableLogoutButtons(object e = null)
        {
            foreach (var item in logoutButtons)
            {
                item.interactable = false;
            }
        }
        
        public void onHelpClicked()
        {
            // Each link handler does nothing when no config asset is assigned.
            if (config == null) return;

            Application.OpenURL(config.HelpLink);
        }

        public void onJLLinkClicked()
        {
            if (config == null) return;

            Application.OpenURL(config.WebsiteLink);
        }

        public void onSendAsGiftClicked()
        {
            if (config == null) return;

            Application.OpenURL(config.SendAsGiftLink);
        }
        public void onTermsClicked()
        {
            if (config == null) return;

            Application.OpenURL(config.TermLink);
        }

        public void onPrivacyPolicyClicked()
        {
            if (config == null) return;

            Application.OpenURL(config.PrivatePolicyLink);
        }

        public void SelectTab(int tab)
        {
            // The tab-change event is sent before the views switch. Selectors and tabs are paired
            // by index, so tabs needs at least as many entries as selectors, and an index outside
            // them hides every tab.
            EventManager.instance.DispatchEvent(SETTINGS_TAB_CHANGED_KEY, new SettingsTabChangedEvent(tab));
            for (var i = 0; i < selectors.Length; i++)
            {
                var isActive = i == tab;
                selectors[i].SetActive(isActive);
                tabs[i].SetActive(isActive);
            }
        }

        public void closeSettingsMenu()
        {
            SettingsManager.instance.HideSettingsMenu();
        }

        public void logout()
        {
            // Login state is cleared before the scene change starts. The menu is then closed
            // through the SettingsManager singleton it is parented under.
            AccessControl.Logout();

            SceneNavigator.GoToScene(DeviceUtils.isMobileDevice() ? config.mobileLoginScene : config.desktopLoginScene, SceneTransitionType.COLOR);
            closeSettingsMenu();
        }

        public void quit()
        {
            Application.Quit();
        }
    }
}

/*
 * Checks the settings overlay, its two logout paths and the desktop display settings.
 * SettingsManager gets mobile and desktop menu prefabs that share one SettingsMenuConfig, and on
 * the default device the mobile one is instantiated. Escape shows the menu and its overlay.
 * Logging out, either from the menu or through the confirm modal, clears the stored login and
 * loads Update_Mobile. ResolutionSettings is checked for the sizes it lists, for how its two
 * dropdowns change Screen, and for which size is saved as the window size.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Core
{
    public class SettingsTests : EngineTest
    {
        /// <summary>
        /// Each menu prefab gets its tabs, selectors, a logout button and an account object in
        /// hideOnLoggedOut. The config is shared, so the link test can check its URLs.
        /// </summary>
        static GameObject MenuPrefab(string name, SettingsMenuConfig config) => StandIn.Prefab(name, go =>
        {
            var menu = go.AddComponent<SettingsMenu>();
            Set(menu, "config", config);
            menu.statusText = Child(go.transform, "status").AddComponent<TextMeshProUGUI>();
            menu.versionText = Child(go.transform, "version").AddComponent<TextMeshProUGUI>();
            menu.selectors = new[] { Child(go.transform, "s0"), Child(go.transform, "s1") };
            menu.tabs = new[] { Child(go.transform, "t0"), Child(go.transform, "t1") };
            menu.logoutButtons = new[] { Child(go.transform, "logout").AddComponent<Button>() };
            menu.hideOnLoggedOut.Add(Child(go.transform, "account"));
        });

        SettingsManager Manager(out SettingsMenuConfig config)
        {
            // The config comes back through out, and both menu prefabs point at this same
            // instance.
            var cfg = config = ScriptableObject.CreateInstance<SettingsMenuConfig>();
            cfg.HelpLink = "http://help.test/";
            cfg.PrivatePolicyLink = "http://privacy.test/";
            return Make<SettingsManager>("SettingsManager", m =>
            {
                m.overlay = Child(m.transform, "overlay");
                m.mobileSettingsMenu = MenuPrefab("Mobile", cfg);
                m.desktopSettingsMenu = MenuPrefab("Desktop", cfg);
                // The modal is created with false, so its activeSelf after Logout shows that the
                // call opened it.
                m.logoutModal = Child(m.transform, "modal", false).AddComponent<ConfirmModal>();
            });
        }

        [Fact]
        public void OverlayTogglesWithEscape_TabsAndLinksWork_LogoutLeavesForTheLoginScene()
        {
            // The token is stored first, so the menu sees a logged-in user and keeps its logout
            // button interactable until logout.
            PlayerPrefs.SetString("oAuthToken", "token");
            var manager = Manager(out _);
            StandIn.Step();
            // Passing true lets FindObjectOfType return inactive objects too. The name shows which
            // prefab was instantiated, and the menu starts hidden.
            var menu = Object.FindObjectOfType<SettingsMenu>(true);
            Assert.Equal("Mobile(Clone)", menu.name);
            Assert.False(menu.gameObject.activeSelf);

            // Escape shows both the menu and the overlay behind it.
            Input.SetKey(KeyCode.Escape, true);
            StandIn.Step();
            Assert.True(menu.gameObject.activeSelf && manager.overlay.activeSelf);
            Assert.True(menu.logoutButtons[0].interactable);
            // No unlock flag is set, so the status reports the locked state.
            Assert.Equal("Full calendar experience is locked.", menu.statusText.text);

            menu.SelectTab(1);
            Assert.True(menu.tabs[1].activeSelf && !menu.tabs[0].activeSelf && menu.selectors[1].activeSelf);
            menu.onHelpClicked();
            menu.onPrivacyPolicyClicked();
            Assert.Equal(new[] { "http://help.test/", "http://privacy.test/" }, StandIn.OpenedUrls);

            // Logging out from the menu loads Update_Mobile, hides the menu, disables its logout
            // buttons and clears the token. The manager survives the scene change.
            menu.logout();
            StandIn.Step();
            Assert.Equal("Update_Mobile", SceneManager.GetActiveScene().name);
            Assert.False(menu.gameObject.activeSelf);
            Assert.False(menu.logoutButtons[0].interactable);
            Assert.Equal("", PlayerPrefs.GetString("oAuthToken"));
            Assert.NotNull(SettingsManager.instance); // it outlives the scene

            // quit ends in an application quit request, which the test reads from
            // StandIn.QuitRequested.
            menu.quit();
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void ConfirmedLogoutKeepsOnlyTheWindowSize()
        {
            var manager = Manager(out _);
            PlayerPrefs.SetInt("Windowed_size_width", 1280);
            PlayerPrefs.SetInt("Windowed_size_height", 720);
            PlayerPrefs.SetInt("full_calendar_exp", 1);
            // Logout(null) only opens the modal. Confirming it deletes the saved keys except the
            // two window-size ones, which keep 1280 and 720, and a step later Update_Mobile is
            // loaded.
            manager.Logout(null);
            Assert.True(manager.logoutModal.gameObject.activeSelf);
            Call(manager.logoutModal, "OnConfirmButtonClicked");
            Assert.False(PlayerPrefs.HasKey("full_calendar_exp"));
            Assert.Equal((1280, 720), (PlayerPrefs.GetInt("Windowed_size_width"), PlayerPrefs.GetInt("Windowed_size_height")));
            StandIn.Step();
            Assert.Equal("Update_Mobile", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void DisplaySettingsListSizesAndSwitchModes()
        {
            // On Desktop the resolution list runs from the largest size down, so index 3 is
            // 1280x720.
            Device("Desktop");
            var settings = Make<ResolutionSettings>(setup: r =>
            {
                r.dropdown = Child(r.transform, "res").AddComponent<TMP_Dropdown>();
                r.fullscreenDropdown = Child(r.transform, "mode").AddComponent<TMP_Dropdown>();
                r.fullscreenDropdown.AddOptions(new System.Collections.Generic.List<string> { "Full", "Windowed" });
                r.screenModeTitle = Child(r.transform, "title").AddComponent<TextMeshProUGUI>();
            });
            Assert.Equal(new[] { "2560x1440", "1920x1080", "1600x900", "1280x720", "1024x768", "800x600" },
                settings.dropdown.options.ConvertAll(o => o.text));

            // Picking a size applies it in windowed mode and saves its width as the window size.
            settings.dropdown.value = 3;
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(1280, PlayerPrefs.GetInt("Windowed_size_width"));

            // Full screen applies the largest listed size, 2560 wide, and changes the mode title.
            settings.fullscreenDropdown.value = 0;
            Assert.True(Screen.fullScreen);
            Assert.Equal("Fullscreen Mode", settings.screenModeTitle.text);
            Assert.Equal(2560, Screen.width);
            Assert.Equal(1280, PlayerPrefs.GetInt("Windowed_size_width")); // a full-screen size is not saved

            // Switching back to windowed restores the saved 1280x720.
            settings.fullscreenDropdown.value = 1;
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            settings.SelectNewResolution(42); // outside the list: ignored
            Assert.Equal(1280, Screen.width);
            // A size not in the list checks the ratio helper: 1440x900 is reported as 16:10 rather
            // than as the fully reduced 8:5.
            Assert.Equal("16:10", ResolutionSettings.GetAspectRatio(1440, 900));
        }
    }
}

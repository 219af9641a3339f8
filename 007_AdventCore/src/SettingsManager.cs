/*
 * Keeps one settings manager alive across scenes. The instance property finds one in the scene or
 * loads it from Resources, and Awake destroys extra copies. On setup it creates the mobile or
 * desktop menu and registers logout and calendar-reset listeners. It then shows or hides the menu
 * with an overlay, including on Escape. Logout clears PlayerPrefs except the window size,
 * announces onLogoutSuccessful and moves to an update scene.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Core
{
    public class SettingsManager : MonoBehaviour
    {
        public GameObject overlay;
        public GameObject desktopSettingsMenu;
        public GameObject mobileSettingsMenu;
        private GameObject settingsMenu;
        public ConfirmModal logoutModal;

        private static SettingsManager settingsManager;
        public static SettingsManager instance
        {
            get
            {
                // Lazy lookup: an existing scene object is reused first, and the Resources prefab
                // is instantiated only when none is found. The result is cached in the static
                // field.
                if (settingsManager == null)
                {
                    //Check if there is an already existing version in the scene of the script (Useful for unit testing)
                    settingsManager = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
                    if (!settingsManager)
                    {
                        //Create our new object
                        GameObject newSettingsManager = Instantiate(Resources.Load("Prefabs/SettingsManager")) as GameObject;
                        newSettingsManager.name = "SettingsManager";
                        settingsManager = newSettingsManager.GetComponent<SettingsManager>();
                    }
                }
                return settingsManager;
            }
        }

        void Awake()
        {
            // When more than one manager exists, this object destroys itself and skips init and
            // DontDestroyOnLoad.
            if(FindObjectsOfType<SettingsManager>().Length != 1)
            {
                Destroy(gameObject);
                return;
            }
            
            init();
            DontDestroyOnLoad(gameObject);
        }

        void init()
        {
            overlay.SetActive(false);
            // Handheld devices get the mobile menu. It is parented without keeping world position,
            // so it lays out under this object.
            GameObject settingsMenuPrefab = UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld ? mobileSettingsMenu : desktopSettingsMenu;
            settingsMenu = Instantiate(settingsMenuPrefab,transform,false);
            
            // The menu's listeners are registered before it is hidden, so it receives login and
            // logout events while closed.
            settingsMenu.GetComponent<SettingsMenu>()?.Init();
            settingsMenu.SetActive(false);
            EventManager.instance.AddEventListener("logout", Logout);
            EventManager.instance.AddEventListener("ResetCalendarFlow", e => DateModel.instance.resetCalendar());
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ToggleSettingsMenu();
            }
        }

        public void ShowSettingsMenu()
        {
            overlay.SetActive(true);
            settingsMenu.SetActive(true);
        }

        public void HideSettingsMenu()
        {
            overlay.SetActive(false);
            settingsMenu.SetActive(false);
        }

        public void ToggleSettingsMenu()
        {
            // The menu's own active state is the toggle state, so no separate flag can drift from
            // it.
            if (settingsMenu.activeInHierarchy)
            {
                HideSettingsMenu();
            } else {
                ShowSettingsMenu();
            }
        }

        public void Logout(object e)
        {
            HideSettingsMenu();
            logoutModal.SetupModal(
                //confirm Action,
                () =>
                {
                    int width, height;
                    // The window size is read before DeleteAll and written back afterwards, with
                    // -1 marking a missing key, so logging out keeps the player's window size.
                    width = PlayerPrefs.GetInt("Windowed_size_width", -1);
                    height = PlayerPrefs.GetInt("Windowed_size_height", -1);
                    PlayerPrefs.DeleteAll();

                    if (height != -1 && width != -1)
                    {
                        PlayerPrefs.SetInt("Windowed_size_width", width);
                        PlayerPrefs.SetInt("Windowed_size_height", height);
                    }
                    
                    EventManager.instance.DispatchEvent("onLogoutSuccessful");
                    // Desktop devices go to Update_Desktop; any other device type goes to
                    // Update_Mobile.
                    SceneNavigator.GoToScene(SystemInfo.deviceType == DeviceType.Desktop ? "Update_Desktop" : "Update_Mobile", SceneTransitionType.COLOR);
                },
                //Cancel action I.e. click no
                () =>
                {
                    // Cancelling reopens the menu that was hidden before the modal.
                    ShowSettingsMenu();
                });
            logoutModal.showModal();
        }

        /// <summary>
        /// Same cleanup and scene change as the confirmed logout, done at once with no modal and
        /// without touching the menu.
        /// </summary>
        public void LogoutWithoutHidingSettingsMenu(object e)
        {
            int width, height;
            width = PlayerPrefs.GetInt("Windowed_size_width", -1);
            height = PlayerPrefs.GetInt("Windowed_size_height", -1);
            PlayerPrefs.DeleteAll();

            if (height != -1 && width != -1)
            {
                PlayerPrefs.SetInt("Windowed_size_width", width);
                PlayerPrefs.SetInt("Windowed_size_height", height);
            }
            
            EventManager.instance.DispatchEvent("onLogoutSuccessful");
            SceneNavigator.GoToScene(SystemInfo.deviceType == DeviceType.Desktop ? "Update_Desktop" : "Update_Mobile", SceneTransitionType.COLOR);
        }
    }
}

/*
 * Each frame, keeps the boat game controller's pause reasons in step with the open menus:
 * settings, music player, onboarding in progress, and any extra menus. Each reason is paused and
 * unpaused on its own through PauseGame(reason) and UnpauseGame(reason). Missing references are
 * looked up by searching the scene in Awake and Start.
 */
using UnityEngine;
using Advent.Core;

namespace SkiGame
{
    public class PauseGameWhileMenuOpen : MonoBehaviour
    {
        public BoatGameController gameController;

        [Header("Watched Menus")]
        public GameObject settingsOverlay;
        public GameObject musicPlayerUI;
        public OnboardingManager onboardingManager;
        public GameObject[] additionalMenus;

        private void Awake()
        {
            // The controller lookup falls back from the inspector field to a component on this
            // object, then to any controller in the scene.
            if (!gameController)
            {
                gameController = GetComponent<BoatGameController>();
            }

            if (!gameController)
            {
                gameController = FindObjectOfType<BoatGameController>();
            }
        }

        private void Start()
        {
            RefreshMenuReferences();
        }

        /// <summary>
        /// Fills only fields that are still empty, so inspector assignments are kept. Each menu
        /// found through a manager uses that manager's UI object.
        /// </summary>
        public void RefreshMenuReferences()
        {
            if (!settingsOverlay)
            {
                SettingsManager settingsManager = FindObjectOfType<SettingsManager>();
                if (settingsManager)
                {
                    settingsOverlay = settingsManager.overlay;
                }
            }

            if (!musicPlayerUI)
            {
                MusicPlayer musicPlayer = FindObjectOfType<MusicPlayer>();
                if (musicPlayer)
                {
                    musicPlayerUI = musicPlayer.musicPlayerUI;
                }
            }

            if (!onboardingManager)
            {
                onboardingManager = FindObjectOfType<OnboardingManager>();
            }
        }

        private void Update()
        {
            if (!gameController)
            {
                return;
            }

            // Without a controller Update returns above, so none of these reasons is synced.
            SyncPauseReason(BoatPauseReason.Settings, IsOpen(settingsOverlay));
            SyncPauseReason(BoatPauseReason.MusicPlayer, IsOpen(musicPlayerUI));
            SyncPauseReason(BoatPauseReason.Onboarding,
                onboardingManager && onboardingManager.InProgress);
            SyncPauseReason(BoatPauseReason.OtherMenu, IsAnyAdditionalMenuOpen());
        }

        private void SyncPauseReason(BoatPauseReason reason, bool shouldPause)
        {
            // Calls are made only when the state changes, so the controller gets one pause and one
            // unpause per menu opening rather than one every frame.
            bool currentlyPaused = gameController.IsPausedFor(reason);

            if (shouldPause && !currentlyPaused)
            {
                gameController.PauseGame(reason);
            }
            else if (!shouldPause && currentlyPaused)
            {
                gameController.UnpauseGame(reason);
            }
        }

        private bool IsAnyAdditionalMenuOpen()
        {
            if (additionalMenus == null)
            {
                return false;
            }

            foreach (GameObject menu in additionalMenus)
            {
                if (IsOpen(menu))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsOpen(GameObject menu)
        {
            // Unity's object check treats unassigned and destroyed objects as false, and
            // activeInHierarchy is false when any parent is inactive.
            return menu && menu.activeInHierarchy;
        }
    }
}

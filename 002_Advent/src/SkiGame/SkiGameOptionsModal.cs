/*
 * Options modal that shows one of three layouts (desktop, partial mobile or full mobile) and holds
 * a toggle for keeping the mobile control hint visible. The toggle value is kept in PlayerPrefs
 * through the storage interface and reloaded on Start and on every open. Each click flips it,
 * updates the button visuals, tells the ControlsHint in the scene and saves it.
 */
using UnityEngine;

using Advent.Core;

namespace SkiGame
{
    public class SkiGameOptionsModal : BasicModal
    {
        public bool mobilePartialMode = false;

        public const string ALWAYS_DISPLAY_MOBILE_HINT_KEY = "SkiGame_AlwaysDisplay_MobileControls";
        /// <summary>
        /// Static, so every instance shares it, but Start and showModal both reload it from storage
        /// before the buttons are drawn.
        /// </summary>
        private static bool alwaysDisplayMobileHint = false;

        public GameObject desktopModal;
        public GameObject mobilePartialModal;
        public GameObject mobileModal;

        public GameObject[] mobileControlButtonsActive;
        public GameObject[] mobileControlButtonsInactive;

        private void Start()
        {
            alwaysDisplayMobileHint = StorageInterface.Storage.GetBool(ALWAYS_DISPLAY_MOBILE_HINT_KEY, StorageInterface.LocationEventData.PlayerPrefs, false);
            DisplayToggleButtonState();
        }

        public override void showModal()
        {
            base.showModal();
            // Reloaded on each open so the buttons match storage. Handheld devices then choose the
            // partial or full layout through mobilePartialMode, and all other devices get the
            // desktop layout.
            alwaysDisplayMobileHint = StorageInterface.Storage.GetBool(ALWAYS_DISPLAY_MOBILE_HINT_KEY, StorageInterface.LocationEventData.PlayerPrefs, false);
            DisplayToggleButtonState();

            // All variants are hidden first so only the chosen one is active afterwards.
            HideAllModalVariants();
            if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                mobilePartialModal.SetActive(mobilePartialMode);
                mobileModal.SetActive(!mobilePartialMode);
            }
            else
            {
                desktopModal.SetActive(true);
            }
        }

        public override void hideModal()
        {
            base.hideModal();
            HideAllModalVariants();
        }

        private void HideAllModalVariants()
        {
            desktopModal.SetActive(false);
            mobilePartialModal.SetActive(false);
            mobileModal.SetActive(false);
        }

        public void ToggleControls_Click()
        {
            // Flip, redraw, notify the hint, then save. ControlsHint ignores the call until its
            // first fade has finished, but StartFadeout reads the saved value on its next fade.
            alwaysDisplayMobileHint = !alwaysDisplayMobileHint;
            DisplayToggleButtonState();
            ControlsHint hintManager = FindObjectOfType<ControlsHint>();
            if (hintManager)
            {
                hintManager.ToggleMobileHintAlwaysVisible(alwaysDisplayMobileHint);
            }
            StorageInterface.Storage.SetBool(ALWAYS_DISPLAY_MOBILE_HINT_KEY, alwaysDisplayMobileHint,
                new StorageInterface.LocationEventData[] { StorageInterface.LocationEventData.PlayerPrefs });
        }

        private void DisplayToggleButtonState()
        {
            if (alwaysDisplayMobileHint)
            {
                SetToggleButtonsToActive();
            }
            else
            {
                SetToggleButtonsToInactive();
            }
        }

        /// <summary>
        /// The two button sets are always shown as opposites, so exactly one set is visible for
        /// each flag value.
        /// </summary>
        private void SetToggleButtonsToActive()
        {
            foreach (GameObject active in mobileControlButtonsActive)
            {
                active.SetActive(true);
            }

            foreach (GameObject inactive in mobileControlButtonsInactive)
            {
                inactive.SetActive(false);
            }
        }

        private void SetToggleButtonsToInactive()
        {
            foreach (GameObject active in mobileControlButtonsActive)
            {
                active.SetActive(false);
            }

            foreach (GameObject inactive in mobileControlButtonsInactive)
            {
                inactive.SetActive(true);
            }
        }
    }
}

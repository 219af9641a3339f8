/*
 * Connects the ski game's expand menu and its exit and restart confirm modals to the game
 * controller's pause state. The exit and new game buttons pause the game before showing a confirm
 * modal, and each modal's second callback unpauses. When the controller reports that pausing is no
 * longer allowed, both modals are hidden.
 */
using UnityEngine;

namespace SkiGame
{
    public class GameExpandUIController : MonoBehaviour
    {
        public Advent.Core.ConfirmModal exitModal;
        public Advent.Core.ConfirmModal restartModal;

        private void Start()
        {
            // Static event subscription, removed in OnDestroy.
            SkiGameController.OnPausingAllowedChanged += OnPausingAllowedChanged;

            if (exitModal)
            {
                // The first callback exits to the title and the second unpauses, undoing the pause
                // taken in ExitButtonPressed.
                exitModal.SetupModal(
                    SkiGameController.instance.ExitToTitle, 
                    SkiGameController.instance.UnpauseGame);
            }

            if (restartModal)
            {
                // Same pairing for restart: reset with a fade, or unpause to undo the pause from
                // NewGameButtonPressed.
                restartModal.SetupModal(
                    SkiGameController.instance.ResetGameWithFade,
                    SkiGameController.instance.UnpauseGame);
            }
        }

        private void OnDestroy()
        {
            SkiGameController.OnPausingAllowedChanged -= OnPausingAllowedChanged;
        }

        private void OnPausingAllowedChanged(bool isAllowed)
        {
            if (isAllowed == false)
            {
                ForceCloseModals();
            }
        }

        public void ClickedExpandUI()
        {
            var expandUi = SkiGameController.instance.expandUI;

            if (!expandUi) { return; }

            // An open expand panel pauses the game; a closed one unpauses it.
            if (expandUi.IsOpen)
            {
                SkiGameController.instance.PauseGame();
            }
            else
            {
                SkiGameController.instance.UnpauseGame();
            }
        }

        public void ForceCloseModals()
        {
            if (exitModal)
            {
                exitModal.hideModal();
            }
            if (restartModal)
            {
                restartModal.hideModal();
            }
        }

        public void ExitButtonPressed()
        {
            // Ignored while pausing is disallowed, which matches ForceCloseModals hiding these
            // modals when pausing becomes disallowed.
            if (!SkiGameController.instance.PausingAllowed)
            {
                return;
            }

            SkiGameController.instance.PauseGame();
            if (exitModal)
            {
                exitModal.showModal();
            }
        }

        public void NewGameButtonPressed()
        {
            if (!SkiGameController.instance.PausingAllowed)
            {
                return;
            }

            SkiGameController.instance.PauseGame();
            if (restartModal)
            {
                restartModal.showModal();
            }
        }
    }

}

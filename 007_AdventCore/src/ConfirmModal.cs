using System;

namespace Advent.Core
{
    /// <summary>
    /// Yes/no modal: the caller sets both actions with SetupModal, then shows it; either button
    /// runs its action and hides the modal.
    /// </summary>
    public class ConfirmModal : BasicModal
    {
        private Action onConfirm;
        private Action onCancel;

        /// <summary>
        /// Replaces the actions of any earlier setup.
        /// </summary>
        public void SetupModal(Action onConfirm, Action onCancel)
        {
            this.onConfirm = onConfirm;
            this.onCancel = onCancel;
        }

        /// <summary>
        /// Confirm button. The modal hides before the action runs, so the action may show it again.
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            hideModal();
            onConfirm?.Invoke();
        }

        /// <summary>
        /// Cancel button.
        /// </summary>
        public void OnCancelButtonClicked()
        {
            hideModal();
            onCancel?.Invoke();
        }
    }
}

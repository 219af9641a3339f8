/*
 * Refreshes every present indicator each time the results screen is enabled, and shows the win
 * modal once if ShowWinModalOnEnter was called beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class ResultsScreen : GameScreen
    {
        public PresentCollectedIndicator[] presentIndicators;
        public SkiGameWinModal winModal;
        /// <summary>
        /// Static, so a request waits until any results screen is next enabled. It is reset when
        /// the modal is shown, so each request shows the modal once.
        /// </summary>
        private static bool showWinModal = false;

        void OnEnable() {
            UpdateResultsScreen();
            ShowWinModal();
        }

        public static void ShowWinModalOnEnter() {
            showWinModal = true;
        }
        public void ShowWinModal() {
            if (showWinModal) {
                showWinModal = false;
                winModal.showModal();
            }
        }

        public void UpdateResultsScreen() {
            UpdatePresentIndicators();
        }

        private void UpdatePresentIndicators()
        {
            foreach (var presentIndicator in presentIndicators)
            {
                presentIndicator.UpdateState();
            }
        }
    }
}

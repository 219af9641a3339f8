/*
 * Keeps two on/off toggle pairs in step with BoardUI. On wake, the toggles take BoardUI's current
 * ShowLegalMoves and ShowLastMove values without firing listeners; after that, each user change
 * flows one way, from toggle to BoardUI setter. DefaultExecutionOrder(100) places this Awake after
 * scripts at the default order of 0, so BoardUI is read after those have woken.
 */
using Chess.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Chess.UI
{
    /// <summary>
    /// Owns the Legal Moves and Last Move toggle options. Holds references to both toggle pairs, wires up
    /// their value listeners, and drives the shared BoardUI through its Set methods.
    ///
    /// Each option uses one toggle per state; each handler runs only on isOn == true.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class Panel_VisualOptions : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private GameObject content;

        [Header("Legal Moves")]
        [SerializeField] private Toggle showLegalMovesToggle;
        [SerializeField] private Toggle hideLegalMovesToggle;

        [Header("Last Move")]
        [SerializeField] private Toggle showLastMoveToggle;
        [SerializeField] private Toggle hideLastMoveToggle;

        /// <summary>
        /// Re-read from GameManager on every access rather than cached.
        /// </summary>
        private BoardUI BoardUI => GameManager.Instance.boardUI;

        private void Awake()
        {
            showLegalMovesToggle.onValueChanged.AddListener(OnShowLegalMovesChanged);
            hideLegalMovesToggle.onValueChanged.AddListener(OnHideLegalMovesChanged);
            showLastMoveToggle.onValueChanged.AddListener(OnShowLastMoveChanged);
            hideLastMoveToggle.onValueChanged.AddListener(OnHideLastMoveChanged);

            // The without-notify setters keep this sync from calling the handlers and writing the
            // same values back into BoardUI.
            SyncToggles();

            // Hidden only after syncing, so the toggles already match the board when the panel is
            // first opened.
            content.SetActive(false);
        }

        private void OnDestroy()
        {
            showLegalMovesToggle.onValueChanged.RemoveListener(OnShowLegalMovesChanged);
            hideLegalMovesToggle.onValueChanged.RemoveListener(OnHideLegalMovesChanged);
            showLastMoveToggle.onValueChanged.RemoveListener(OnShowLastMoveChanged);
            hideLastMoveToggle.onValueChanged.RemoveListener(OnHideLastMoveChanged);
        }

        private void SyncToggles()
        {
            showLegalMovesToggle.SetIsOnWithoutNotify(BoardUI.ShowLegalMoves);
            hideLegalMovesToggle.SetIsOnWithoutNotify(!BoardUI.ShowLegalMoves);
            showLastMoveToggle.SetIsOnWithoutNotify(BoardUI.ShowLastMove);
            hideLastMoveToggle.SetIsOnWithoutNotify(!BoardUI.ShowLastMove);
        }

        private void OnShowLegalMovesChanged(bool isOn)
        {
            // Turning a toggle off does nothing by itself; only the toggle switched on sets the
            // board option, so a pair changing over applies just one value.
            if (!isOn)
            {
                return;
            }

            BoardUI.SetShowLegalMoves(true);
        }

        private void OnHideLegalMovesChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            BoardUI.SetShowLegalMoves(false);
        }

        private void OnShowLastMoveChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            BoardUI.SetShowLastMove(true);
        }

        private void OnHideLastMoveChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            BoardUI.SetShowLastMove(false);
        }
    }
}

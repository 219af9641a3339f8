/*
 * Keeps the hint button's clickability and opacity in step with the game. It listens to the hint
 * generator and to the game manager's new-game and game-over events. On each event it recomputes
 * the enabled state from current values rather than from the event's argument. Clicking forwards
 * straight to the hint generator.
 */
using Chess.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Chess.UI
{
    // Disables the hint button while hints are generating or while it is not usable.
    public class Button_Hint : MonoBehaviour
    {
        private const float DisabledAlpha = 0.45f;

        [Header("References")]
        [SerializeField] private HintGenerator hintGenerator;
        [SerializeField] private Button button;
        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// Subscribes and then refreshes at once, so the button shows the right state as soon as it
        /// is enabled, not only after the next event.
        /// </summary>
        private void OnEnable()
        {
            hintGenerator.HintGenerationStateChanged += OnHintGenerationStateChanged;
            GameManager.Instance.onNewGameStarted += OnNewGameStarted;
            GameManager.Instance.onGameOver += OnGameOver;
            RefreshState();
        }

        private void OnDisable()
        {
            hintGenerator.HintGenerationStateChanged -= OnHintGenerationStateChanged;
            GameManager.Instance.onNewGameStarted -= OnNewGameStarted;
            GameManager.Instance.onGameOver -= OnGameOver;
        }

        public void RequestHint()
        {
            hintGenerator.ShowHint();
        }

        private void OnHintGenerationStateChanged(bool isGenerating)
        {
            RefreshState();
        }

        private void OnNewGameStarted()
        {
            RefreshState();
        }

        private void OnGameOver(GameOverInfo gameOverInfo)
        {
            RefreshState();
        }

        /// <summary>
        /// Hints are never allowed in human-versus-human games; for example, a running game with
        /// white Human, black AI and nothing generating leaves the button interactable at full
        /// opacity.
        /// </summary>
        private void RefreshState()
        {
            bool isHumanVsHuman =
                GameManager.Instance.whitePlayerType == GameManager.PlayerType.Human &&
                GameManager.Instance.blackPlayerType == GameManager.PlayerType.Human;

            bool shouldDisable =
                !GameManager.Instance.IsGameRunning ||
                isHumanVsHuman ||
                hintGenerator.IsGeneratingHint;

            button.interactable = !shouldDisable;
            canvasGroup.alpha = shouldDisable ? DisabledAlpha : 1f;
        }
    }
}

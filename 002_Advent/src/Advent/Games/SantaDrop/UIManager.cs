/*
 * Drives the SantaDrop HUD and its modals. Init must be called with the GameManager before a
 * restart is confirmed, since it stores the manager and subscribes to the static new-game and
 * score events; OnDestroy removes those subscriptions. Both confirm flows pause the dropper
 * through an event before the modal opens. The game-over modal shows the run's results next to
 * stored bests and then dispatches a victory-animation event.
 */
using UnityEngine;
using TMPro;
using Advent.Core;
using DG.Tweening;

namespace Advent.Games.SantaDrop
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer NextPieceIcon;
        
        [SerializeField] private TextMeshProUGUI scoreText;
        [SerializeField] private TextMeshProUGUI santaText;

        [Header("Game Over Modal")]
        [SerializeField] private GameObject gameOverContainer;
        [SerializeField] private TextMeshProUGUI gameOverScoreText;
        [SerializeField] private TextMeshProUGUI gameOverSantasText;

        [Header("Confirm Modals")]
        [SerializeField] private ConfirmModal exitConfirmModal;
        [SerializeField] private ConfirmModal restartConfirmModal;
        
        private GameManager gameManager;
        
        private string HighScoreKey = "SantaDrop_HighScore";
        private string HighScoreSantasKey = "SantaDrop_HighScoreSantas";
        
        public void Init(GameManager manager)
        {
            GameManager.OnNewGame += OnNewGame;
            GameManager.OnScoreUpdated += UpdateScore;
            gameManager = manager;
        }

        private void OnNewGame()
        {
            // A new game zeroes both counters and hides the game-over modal.
            scoreText.text = "0";
            santaText.text = "0";
            gameOverContainer.SetActive(false);
        }

        private void UpdateScore(int score, int santas)
        {
            scoreText.text = score.ToString();
            santaText.text = santas.ToString();
        }

        public void SetNextPieceIcon(Sprite icon)=> NextPieceIcon.sprite = icon;
        
        public void ShowGameOverModal(int score, int santas)
        {
            // When no best has been stored, the current values are used as the default. Example:
            // on a first game scoring 120, the modal reads "High Score: 120". These keys are only
            // read here.
            int highScore = PlayerPrefs.GetInt(HighScoreKey, score);
            int highScoreSantas = PlayerPrefs.GetInt(HighScoreSantasKey, santas);
            gameOverScoreText.text = $"Score: {score}\nHigh Score: {highScore}";
            gameOverSantasText.text = $"Santas: {santas}\nMost Santas: {highScoreSantas}";
            gameOverContainer.SetActive(true);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new SantaDropEventData());
        }

        public void ConfirmExit()
        {
            EventManager.instance.DispatchEvent(PieceDropper.PAUSE_DROPPER_EVENT, new SantaDropEventData());
            // The first action leaves for the main scene, and the second re-sends the unpause
            // event so the dropper resumes.
            exitConfirmModal.SetupModal(() =>
            {
                SceneNavigator.GoToMainScene();
            },
            () =>
            {
                EventManager.instance.DispatchEvent(PieceDropper.UNPAUSE_DROPPER_EVENT, new SantaDropEventData());
            });
            
            exitConfirmModal.showModal();
        }

        public void ConfirmNewGame()
        {
            EventManager.instance.DispatchEvent(PieceDropper.PAUSE_DROPPER_EVENT, new SantaDropEventData());
            // Only the second action sends the unpause event; the first one hands control to
            // gameManager.NewGame.
            restartConfirmModal.SetupModal(() =>
            {
                gameManager.NewGame();
            },
            () =>
            {
                EventManager.instance.DispatchEvent(PieceDropper.UNPAUSE_DROPPER_EVENT, new SantaDropEventData());
            });
            
            restartConfirmModal.showModal();
        }
        
        private void OnDestroy()
        {
            GameManager.OnNewGame -= OnNewGame;
            GameManager.OnScoreUpdated -= UpdateScore;
        }
    }
}

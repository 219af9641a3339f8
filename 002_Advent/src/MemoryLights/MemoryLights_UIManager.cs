/*
 * Ties the memory game's end to its win screen. When GameFinished fires, it stores the larger of
 * the saved best and the new streak under the controller's key, shows both in the modal text and
 * dispatches a victory-animation event. Play again hides the modal, plays its cue and resets the
 * board.
 */
using UnityEngine;
using Advent.Core;
using UnityEngine.SceneManagement;
using TMPro;

namespace MemoryLights
{
    public class MemoryLights_UIManager : MonoBehaviour
    {
        public GameController GameController;
        public GameObject WinModal;
        public ConfirmModal ExitModal;
        public ConfirmModal ResetModal;
        public TextMeshProUGUI WinModalScoreText;
        
        private void Start()
        {
            // Subscribing here supplies the GameFinished handler that GameOver needs.
            GameController.GameFinished += GameFinished;
        }

        public void OnPlayAgain()
        {
            WinModal.SetActive(false);

            GameController.Audio.OnPlayAgain();
            GameController.OnResetBoard();
        }

        private void GameFinished(int score, bool NewHighscore)
        {
            // With nothing saved, HighScore is float.MinValue, so the score becomes the best.
            float highscore = Mathf.Max(GameController.HighScore, score);
            PlayerPrefs.SetFloat(GameController.CurrentKey, highscore);
            WinModalScoreText.text = string.Format("Streak: {0}  |  Best Streak: {1}", score, highscore);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new JSONObject());
        }
    }
}

/*
 * Shows the end-of-game result: it compares the score with a high score kept in PlayerPrefs, saves
 * any new best, fills the result text, opens the popup, announces the victory animation and plays
 * a sound if one is set.
 */
using UnityEngine;
using TMPro;

namespace SkiGame
{
    public class SkiGameEndHandler : MonoBehaviour
    {
        private string HELICOPTER_HIGHSCORE_KEY = "HELICOPTER_HIGHSCORE_KEY";

        public GameObject gameResultPopup;
        public TMP_Text scoreAndHighScoreText;
        public AudioClip victorySound;

        public void EndGame()
        {
            int currentScore = SkiGameController.instance.gameState.score;

            // The -1 default means the first game always stores its score, even a score of 0.
            int highscore = PlayerPrefs.GetInt(HELICOPTER_HIGHSCORE_KEY, -1);

            if (currentScore > highscore)
            {
                PlayerPrefs.SetInt(HELICOPTER_HIGHSCORE_KEY, currentScore);
                highscore = currentScore;
            }

            // A score of 12 over a stored 9 shows "Score: 12 | High Score: 12".
            scoreAndHighScoreText.text = string.Format("Score: {0} | High Score: {1}", currentScore, highscore);

            gameResultPopup.SetActive(true);

            Advent.Core.EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationTriggeredEventArgs());

            if (victorySound)
            {
                Advent.Core.SFXPlayer.instance.PlayOneShot(victorySound);
            }
        }
    }
}

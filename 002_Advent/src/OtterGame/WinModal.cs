/*
 * Fills and fades in the otter win screen each time its object is enabled. It chooses between
 * next-level and final-level buttons, restarts a canvas fade from transparent, and shows the
 * current level's stars, time and score. Beside them it shows the best time and high score read as
 * JSON from PlayerPrefs under a per-level key. The fade tween is killed before each restart and on
 * disable, so only one fade runs at once.
 */
using Advent.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OtterGame 
{
    public class WinModal : MonoBehaviour
    {
        public StarDisplay starDisplay;
        public TMP_Text levelTitleText;
        public TMP_Text levelText;
        public TMP_Text completionTimeText;
        public TMP_Text scoreText;
        public GameObject nextLevelButtons;
        public GameObject lastLevelButtons;

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private float fadeInDuration = 1.0f;

        private Tween fadeInTween;

        private void OnEnable()
        {
            SetupModal();
            FetchAndDisplayGameStats();
        }

        private void SetupModal()
        {
            // e.g. with MaxLevelIndex 5, index 4 gives 4 + 1 >= 5, so it counts as the last level
            // and only the final buttons show.
            bool isLastLevel = GameManager.Instance.CurrentLevelIndex + 1 >= GameManager.Instance.MaxLevelIndex;
            lastLevelButtons.SetActive(isLastLevel);
            nextLevelButtons.SetActive(!isLastLevel);
            levelText.text = isLastLevel ? "Great job!" : "Great job! Try the next level.";

            // Kill(false) stops the old fade where it is. Alpha is then forced to 0 so every
            // opening fades from fully transparent.
            fadeInTween?.Kill(false);
            canvasGroup.alpha = 0f;
            fadeInTween = canvasGroup.DOFade(1f, fadeInDuration).OnComplete(() => fadeInTween = null);
        }

        private void FetchAndDisplayGameStats()
        {
            GameManager.GameStats currentStats = GameManager.Instance.currentStats;
            // The key uses the one-based level number. With nothing saved, "{}" yields a
            // LevelStats whose fields keep their defaults.
            string statsJson = PlayerPrefs.GetString("Otter_LevelStats_" + (GameManager.Instance.CurrentLevelIndex + 1), "{}");
            LevelStats levelStats = JsonUtility.FromJson<LevelStats>(statsJson);

            levelTitleText.text = "Level " + (GameManager.Instance.CurrentLevelIndex + 1);
            starDisplay.ShowStars(currentStats.starsEarned);
            completionTimeText.text = "Time: " + GetTimeFormat(currentStats.completionTime) + "\nBest Time: " + GetTimeFormat(levelStats.bestTime);
            scoreText.text = "Score: " + currentStats.pointsEarned + "\nHigh Score: " + levelStats.highScore;
        }

        /// <summary>
        /// Same mm:ss split as the HUD timer, e.g. 61.9 s shows "01:01".
        /// </summary>
        private string GetTimeFormat(float time)
        {
            int minutes = Mathf.FloorToInt(time / 60);
            int seconds = Mathf.FloorToInt(time % 60);
            return string.Format("{0:00}:{1:00}", minutes, seconds);
        }

        private void OnDisable()
        {
            fadeInTween?.Kill(false);
        }

    }
}

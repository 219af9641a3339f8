/*
 * Each time the modal is enabled, it fills in the current level number and time limit from
 * GameManager's state at that moment.
 */
using TMPro;
using UnityEngine;

namespace OtterGame {
    public class ObjectiveModal : MonoBehaviour
    {
        public TMP_Text levelTitleText;
        public TMP_Text levelText;


        private void OnEnable()
        {
            SetupModal();
        }

        private void SetupModal()
        {
            levelTitleText.text = "Level " + (GameManager.Instance.CurrentLevelIndex + 1);
            levelText.text = "Collect all the items in " + CalculateTime(GameManager.Instance.CurrentLevelTimeLimit) + " or less to earn 3 stars.";
        }

        /// <summary>
        /// Example: 95.7 seconds gives 1 minute and 35 seconds, shown as "01:35".
        /// </summary>
        private string CalculateTime(float elapsedTime)
        {
            int minutes = Mathf.FloorToInt(elapsedTime / 60);
            int seconds = Mathf.FloorToInt(elapsedTime % 60);

            return string.Format("{0:00}:{1:00}", minutes, seconds);
        }
    }
}

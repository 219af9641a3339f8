/*
 * Each tile on the select screen reads the saved stats and the unlock limit from PlayerPrefs,
 * shows its level as locked or unlocked, and wires its button to GameManager.LoadLevel. Refresh
 * runs on Start and again whenever LevelSelectScreen.Show is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OtterGame {
    public class LevelSelectTile : MonoBehaviour
    {
        /// <summary>
        /// 1-based, matching the stats key and the unlock limit; the button loads index levelNumber
        /// - 1.
        /// </summary>
        public int levelNumber;
        public Button startLevelButton;
        public StarDisplay starDisplay;

        public TMP_Text levelNumberDisplay;
        public TMP_Text lockedLevelNumberDisplay;
        public GameObject lockedDisplayParent;

        private LevelStats levelStats;

        private void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Cleared first so repeated refreshes do not stack LoadLevel listeners; a locked
            // tile's button ends with none.
            startLevelButton.onClick.RemoveAllListeners();

            string levelStatsString = PlayerPrefs.GetString("Otter_LevelStats_" + levelNumber, "{}");
            // For a level never won this parses "{}", which gives a LevelStats with default field
            // values.
            levelStats = JsonUtility.FromJson<LevelStats>(levelStatsString);


            levelNumberDisplay.SetText(levelNumber.ToString());
            lockedLevelNumberDisplay.SetText(levelNumber.ToString());

            // The limit defaults to 1, so level 1 is always unlocked.
            if (levelNumber <= PlayerPrefs.GetInt("Otter_MaxUnlockedLevel", 1))
            {
                ShowLevelUnlockedState();
            }
            else
            {
                ShowLevelLockedState();
            }
        }

        private void ShowLevelLockedState()
        {
            starDisplay.gameObject.SetActive(false);
            levelNumberDisplay.gameObject.SetActive(false);
            lockedDisplayParent.SetActive(true);
        }

        private void ShowLevelUnlockedState()
        {
            startLevelButton.onClick.AddListener(() =>
            {
                GameManager.Instance.LoadLevel(levelNumber - 1);
            });

            starDisplay.gameObject.SetActive(true);
            starDisplay.ShowStars(levelStats.stars);

            levelNumberDisplay.gameObject.SetActive(true);
            lockedDisplayParent.SetActive(false);
        }
    }
}

/*
 * Modal listing ski game awards. Each time it becomes enabled, it writes the saved high score and
 * turns on one check mark for each achievement the analyzer reports as earned. When it is opened
 * from the win modal, it remembers that, so the back button reopens the win modal before closing
 * itself.
 */
using UnityEngine;
using TMPro;
using Advent.Core;

namespace SkiGame
{
    public class AwardModal :BasicModal
    {
        public TMP_Text highScoreLine;
        public GameObject[] awardChecks;
        /// <summary>
        /// Set after showModal in showModalFromWinModal and cleared by hideModal, so it holds only
        /// while this modal stays open.
        /// </summary>
        bool wasOpenedFromWinModal = false;


        public void showModalFromWinModal()
        {
            showModal();
            wasOpenedFromWinModal = true;
        }

        public override void hideModal()
        {
            base.hideModal();
            wasOpenedFromWinModal = false;
        }

        public void backButtonClicked()
        {
            if (wasOpenedFromWinModal)
            {
                // The true argument includes inactive objects in the search, so a hidden win modal
                // can still be found.
                SkiGameWinModal winModal = FindObjectOfType<SkiGameWinModal>(true);
                if (winModal)
                {
                    winModal.showModalImmediate();
                }
            }

            // Must run after the check above, because hideModal clears the flag that decides
            // whether the win modal reopens.
            hideModal();
        }

        public void OnEnable()
        {
            GameAchievementData achievementData = SkiGameSaveDataController.saveData;

            highScoreLine.text = $"High Score: {achievementData.highScore}";

            // Hide checks
            foreach (GameObject check in awardChecks)
            {
                check.SetActive(false);
            }

            // All checks are cleared first, so with fewer than seven slots assigned none of them
            // shows. Indices 0 to 6 map in order to the seven analyzer tests below.
            if (awardChecks.Length < 7) { return; }

            awardChecks[0].SetActive(SkiGameAchievementAnalyzer.ScoreOver10000());
            awardChecks[1].SetActive(SkiGameAchievementAnalyzer.CollectedSantaHat());
            awardChecks[2].SetActive(SkiGameAchievementAnalyzer.PlayedThreeTimes());
            awardChecks[3].SetActive(SkiGameAchievementAnalyzer.GotFivePresents());
            awardChecks[4].SetActive(SkiGameAchievementAnalyzer.GotThreeHearts());
            awardChecks[5].SetActive(SkiGameAchievementAnalyzer.ScoreOver20000());
            awardChecks[6].SetActive(SkiGameAchievementAnalyzer.GotAllPresents());

        }
    }
}

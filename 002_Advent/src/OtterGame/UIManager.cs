/*
 * Switches the otter game's screens and HUD. The win modal hides the timer and dispatches a
 * victory-animation event. The exit button asks for confirmation only while GameManager reports an
 * active level, and otherwise returns to the last hub. Level select hides the timer and every
 * modal before showing itself. The manager also resets the timer display and writes the score.
 */
using UnityEngine;
using TMPro;
using Advent.Core;

namespace OtterGame
{
    public class UIManager : MonoBehaviour
    {
        public Timer timer;
        public TMP_Text scoreDisplay;
        public LevelSelectScreen levelSelect;
        public GameObject objectiveModal;
        public GameObject winModal;
        public ConfirmModal exitModal;
        public SceneNavigationComponent sceneNavigation;

        public void ShowWinModal()
        {
            timer.HideTimer();
            winModal.SetActive(true);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);
        }

        public void ShowObjectiveModal()
        {
            objectiveModal.SetActive(true);
        }

        public void ExitButton()
        {
            if (GameManager.Instance.IsLevelActive)
            {
                exitModal.showModal();
            }
            else
            {
                sceneNavigation.GoToLastHub();
            }
        }

        public void ShowLevelSelect()
        {
            timer.HideTimer();
            HideAllModals();
            // Show runs after HideAllModals, because HideAllModals deactivates the level select
            // object too.
            levelSelect.Show();
        }

        public void ResetAndShowTimer()
        {
            timer.ResetTimer();
            timer.ShowTimer();
        }
     
        public void SetScoreDisplay(int score)
        {
            scoreDisplay.SetText(score.ToString());
        }
        
        public void HideAllModals()
        {
            winModal.SetActive(false);
            objectiveModal.SetActive(false);
            this.levelSelect.gameObject.SetActive(false);
        }
    }
}

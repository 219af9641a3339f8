/*
 * Difficulty menu. On start it sets the toggles from the saved difficulty. A change first asks for
 * confirmation, then saves the difficulty, hides the menu and starts a new game.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerGameOptionsModal : MonoBehaviour
    {
        [SerializeField] Toggle easyToggle, hardToggle;
        [SerializeField] CodebreakerManager manager;
        [SerializeField] ConfirmModal confirmModal;

        public void Start()
        {
            SyncDifficultyToggles(PlayerPrefs.GetInt(CodebreakerEvents.DIFFICULTY, CodebreakerManager.defaultDifficulty));
        }

        public void SyncDifficultyToggles(int difficulty)
        {
            // 0 is easy and 1 is hard; any other value leaves both toggles as they are.
            // SetIsOnWithoutNotify keeps the toggles' change callbacks from firing.
            switch (difficulty)
            {
                case 0:
                    easyToggle.SetIsOnWithoutNotify(true);
                    break;
                case 1:
                    hardToggle.SetIsOnWithoutNotify(true);
                    break;
            }
        }

        public void ChangeDifficulty(int diff)
        {
            confirmModal.SetupModal(
                () =>
                {
                    // Must be saved before StartGame runs, because StartGame reads the difficulty
                    // from PlayerPrefs to decide whether the code may repeat pieces.
                    PlayerPrefs.SetInt(CodebreakerEvents.DIFFICULTY, diff);

                    SyncDifficultyToggles(diff);
                    gameObject.SetActive(false);

                    manager.StartGame();
                },
                () => { }
            );
            confirmModal.showModal();
        }
    }
}

/*
 * Starts a player-versus-AI game from two groups of toggles, one for difficulty and one for
 * colour, and remembers the last choice in PlayerPrefs. Awake restores the saved choice onto the
 * toggles. A click reads the toggles, saves them, applies the difficulty to the game manager and
 * then starts the game with the player as white or black. Difficulty is stored as its enum
 * integer, and colour as 1 for white or 0 for black.
 */
using Chess.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Chess.UI
{
    public class Button_StartNewGame : MonoBehaviour
    {
        private const string DifficultyPrefKey = "Chess.StartNewGame.Difficulty";
        private const string PlayWhitePrefKey = "Chess.StartNewGame.PlayWhite";

        [Header("Difficulty")]
        [SerializeField] private Toggle easyToggle;
        [SerializeField] private Toggle mediumToggle;
        [SerializeField] private Toggle hardToggle;
        [SerializeField] private Toggle expertToggle;

        [Header("Colour")]
        [SerializeField] private Toggle whiteToggle;
        [SerializeField] private Toggle blackToggle;

        private void Awake()
        {
            LoadSelection();
        }

        // Assign the button OnClick to this method.
        public void StartNewGame()
        {
            AISettings.AIDifficulty difficulty = GetSelectedDifficulty();
            bool playWhite = whiteToggle.isOn;

            SaveSelection(difficulty, playWhite);

            GameManager.Instance.ApplyAIDifficulty(difficulty);

            if (playWhite)
            {
                GameManager.Instance.StartPlayerVsAIAsWhite();
            }
            else
            {
                GameManager.Instance.StartPlayerVsAIAsBlack();
            }
        }

        private void LoadSelection()
        {
            // Defaults to Easy and, on the next read, to white when nothing is saved; a stored
            // integer matching no difficulty leaves every difficulty toggle off.
            AISettings.AIDifficulty difficulty = (AISettings.AIDifficulty)PlayerPrefs.GetInt(
                DifficultyPrefKey,
                (int)AISettings.AIDifficulty.Easy
            );

            bool playWhite = PlayerPrefs.GetInt(PlayWhitePrefKey, 1) == 1;

            SetDifficultyToggle(difficulty);
            whiteToggle.isOn = playWhite;
            blackToggle.isOn = !playWhite;
        }

        private void SaveSelection(AISettings.AIDifficulty difficulty, bool playWhite)
        {
            PlayerPrefs.SetInt(DifficultyPrefKey, (int)difficulty);
            PlayerPrefs.SetInt(PlayWhitePrefKey, playWhite ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Checks toggles in order from easiest, so the first one that is on wins; with none on,
        /// the result is Expert. The hard toggle maps to Advanced.
        /// </summary>
        private AISettings.AIDifficulty GetSelectedDifficulty()
        {
            if (easyToggle.isOn) return AISettings.AIDifficulty.Easy;
            if (mediumToggle.isOn) return AISettings.AIDifficulty.Medium;
            if (hardToggle.isOn) return AISettings.AIDifficulty.Advanced;
            if (expertToggle.isOn) return AISettings.AIDifficulty.Expert;

            return AISettings.AIDifficulty.Expert;
        }

        /// <summary>
        /// Sets every toggle explicitly, turning off each one that doesn't match rather than only
        /// turning on the one that does.
        /// </summary>
        private void SetDifficultyToggle(AISettings.AIDifficulty difficulty)
        {
            easyToggle.isOn = difficulty == AISettings.AIDifficulty.Easy;
            mediumToggle.isOn = difficulty == AISettings.AIDifficulty.Medium;
            hardToggle.isOn = difficulty == AISettings.AIDifficulty.Advanced;
            expertToggle.isOn = difficulty == AISettings.AIDifficulty.Expert;
        }
    }
}

/*
 * Every frame, shows the current slope name from the controller's difficulty level at the game
 * state's level index, optionally with progress through that level's score range.
 */
using UnityEngine;
using TMPro;

namespace SkiGame
{
    public class LevelUI : MonoBehaviour
    {
        private SkiGameController gameController;
        private TMP_Text text;

        private void Awake()
        {
            gameController = FindObjectOfType<SkiGameController>();
            text = GetComponent<TMP_Text>();
        }

        private void Update()
        {
            SkiGameState gameState = gameController.gameState;
            int diffIx = gameState.difficultyLevel;
            DifficultyLevel difLevel = gameController.difficultyLevels[diffIx];

            if (difLevel.showProgressPercentage)
            {
                // InverseLerp clamps to 0..1, so start 1000, max 3000 and score 2000 give 0.5,
                // printed as 50%.
                float prog = Mathf.InverseLerp(difLevel.startingScore, difLevel.maxScore, gameState.score);
                text.text = $"{difLevel.name} Slope ({prog * 100f:00}%)";
            }
            else
            {
                text.text = $"{difLevel.name} Slope";
            }
        }
    }
}

/*
 * Every frame, writes the current game score into its text component, read from the first
 * SkiGameController found in Awake.
 */
using UnityEngine;
using TMPro;

namespace SkiGame
{
    public class ScoreUI : MonoBehaviour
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
            text.text = $"{gameController.gameState.score}";
        }
    }
}

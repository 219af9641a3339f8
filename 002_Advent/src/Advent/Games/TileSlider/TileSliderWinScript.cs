/*
 * Stores per-board-size best moves and best time in PlayerPrefs and fills the win screen texts.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    public class TileSliderWinScript : MonoBehaviour
    {
        public TextMeshProUGUI headerText;
        public TextMeshProUGUI bestMovesText, bestTimeText, newMovesText, newTimeText;

        public void SetWinScreen(int newMoves, float newTime)
        {
            var pieceCountIndex = Controller.numberOfRows;
            // Keys carry the row count, so each board size keeps its own records. For example, 4
            // rows uses "TileBestTime4".
            var bestTime = PlayerPrefs.GetFloat("TileBestTime" + pieceCountIndex);
            var bestMoves = PlayerPrefs.GetInt("TileBestMoves" + pieceCountIndex);

            // A stored 0, which is also what a missing key returns, counts as no record, so the
            // first result is always saved.
            if (newMoves < bestMoves || bestMoves == 0)
            {
                bestMoves = newMoves;
                PlayerPrefs.SetInt("TileBestMoves" + pieceCountIndex, bestMoves);
            }

            if (newTime < bestTime || bestTime == 0)
            {
                bestTime = newTime;
                PlayerPrefs.SetFloat("TileBestTime" + pieceCountIndex, bestTime);
            }

            bestMovesText.text = "Best Moves: " + bestMoves;
            newMovesText.text = "Moves: " + newMoves.ToString("##");

            // For example, 125.7 seconds becomes 2 minutes and 5 seconds, shown as "02:05".
            int minutes = Mathf.FloorToInt(bestTime / 60F);
            int seconds = Mathf.FloorToInt(bestTime % 60F);
            bestTimeText.text = string.Format("Best Time: {00:00}:{1:00}", minutes, seconds);

            minutes = Mathf.FloorToInt(newTime / 60F);
            seconds = Mathf.FloorToInt(newTime % 60F);
            newTimeText.text = string.Format("Time: {00:00}:{1:00}", minutes, seconds);
        }
    }
}

/*
 * Tallies codebreaker outcomes in PlayerPrefs and, after a win, redraws a bar chart of them.
 * UpdateResults bumps one counter, then reads every counter into an array, finds the largest and
 * the sum, and sizes each bar and its percentage label from those two values.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerResults : MonoBehaviour
    {
        [Header("Result Bars")]
        [SerializeField]
        private CodebreakerResultsBar[] resultBars = null;
        [SerializeField]
        private float minHeight = 0f;
        [Header("Bar Options")]
        [SerializeField]
        private float maxHeight = 257.35f;

        private const string CODEBREAKER_RESULTS_KEY_PREFIX = "Codebreaker_Results_";
        private const string CODEBREAKER_RESULTS_LOSS_KEY = "Codebreaker_Results_Loss";

        public void UpdateResults(bool gameWon, int guesses = 0)
        {
            if (gameWon)
            {
                // Wins are bucketed by guess count, e.g. a win in 3 guesses increments
                // "Codebreaker_Results_3".
                string guessKey = CODEBREAKER_RESULTS_KEY_PREFIX + guesses.ToString();
                PlayerPrefs.SetInt(guessKey, PlayerPrefs.GetInt(guessKey, 0) + 1);
            }
            else
            {
                PlayerPrefs.SetInt(CODEBREAKER_RESULTS_LOSS_KEY, PlayerPrefs.GetInt(CODEBREAKER_RESULTS_LOSS_KEY, 0) + 1);
                return; // Don't do anything else if the user loses, just track that loss.
            }
            int[] results = new int[resultBars.Length];
            int maxVal = 0;
            int total = 0;
            for (int i = 0; i < resultBars.Length; i++)
            {
                // All bars but the last show win counts for guess index i; the last bar shows
                // losses.
                if (i < resultBars.Length - 1)
                {
                    results[i] = PlayerPrefs.GetInt(CODEBREAKER_RESULTS_KEY_PREFIX + i.ToString(), 0);
                }
                else
                {
                    results[i] = PlayerPrefs.GetInt(CODEBREAKER_RESULTS_LOSS_KEY, 0);
                }
                maxVal = Mathf.Max(results[i], maxVal);
                total += results[i];
            }
            for (int i = 0; i < resultBars.Length; i++)
            {
                // Heights scale against the tallest bar: counts {2,1,1} give max 2, so the second
                // bar sits halfway between minHeight and maxHeight.
                float normalized = ((float)results[i]) / ((float)maxVal);
                resultBars[i].rect.sizeDelta = new Vector2(resultBars[i].rect.sizeDelta.x, Mathf.Lerp(minHeight, maxHeight, normalized));
                float percent = ((float)results[i]) / ((float)total) * 100f;
                // Nonzero shares under 10% keep one decimal, e.g. 5 of 100 shows "5.0%"; others
                // round to whole numbers.
                string percentStr = percent < 10f && percent != 0f ? percent.ToString("F1") : percent.ToString("F0");
                resultBars[i].percentText.text = percentStr + "%";
            }
        }
    }
}

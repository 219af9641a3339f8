using Chess.Core;
using UnityEngine;

namespace Chess.Game
{
    /// <summary>
    /// How hard the computer plays. Each difficulty has a search depth (0: deepen until the time is up)
    /// and a time after which the search is stopped.
    /// </summary>
    [CreateAssetMenu (menuName = "Chess/AI Settings")]
    public class AISettings : ScriptableObject
    {
        // Stored as ints in PlayerPrefs and saved games: keep the order.
        public enum AIDifficulty
        {
            Easy,
            Medium,
            Advanced,
            Expert
        }

        public AIDifficulty difficulty;

        [Tooltip ("Search depth per difficulty, Easy to Expert; 0 deepens until the think time is up")]
        [SerializeField] int[] searchDepths = { 1, 2, 3, 0 };
        [Tooltip ("Milliseconds after which the search is stopped, per difficulty")]
        [SerializeField] int[] thinkTimeMillis = { 500, 1000, 2000, 2000 };

        public int ThinkTimeMillis => thinkTimeMillis[(int) difficulty];

        public SearchSettings GetSearchSettings ()
        {
            int depth = searchDepths[(int) difficulty];
            return depth > 0
                ? new SearchSettings (SearchSettings.SearchMode.FixedDepth, depth)
                : new SearchSettings (SearchSettings.SearchMode.IterativeDeepening, 0);
        }
    }
}

/*
 * Starts the word finder with either the easy or the hard level, depending on a difficulty flag
 * read from PlayerPrefs.
 */
using DTT.MiniGame.WordFinder;
using UnityEngine;

namespace Advent.Games.WordFinder
{
    public class AdventGameManager : WordFinderManager
    {
        [Header("Difficulty Options")]
        [SerializeField] private WordFinderLevel easyLevel;
        [SerializeField] private WordFinderLevel hardLevel;
        
        private bool isHardDifficulty;
        public bool IsHardDifficulty => isHardDifficulty;

        public const string DifficultyKey = "WordFinder_Difficulty";
        
        public override void StartGame()
        {
            // Only a stored 1 selects hard. A missing key reads as 0, and any other value also
            // means easy.
            isHardDifficulty = PlayerPrefs.GetInt(DifficultyKey, 0) == 1;
            
            if (isHardDifficulty)
            {
                StartGame(hardLevel);
                return;
            }
            
            StartGame(easyLevel);
        }
    }
}

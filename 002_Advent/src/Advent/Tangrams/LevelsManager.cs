/*
 * Tracks which Tangram level is loaded and how far the player has progressed, saving that progress
 * to PlayerPrefs under a configurable key. Loading a level takes a TangramLevel from the level
 * data asset, toggles a scene object and hands the level to the piece manager; unloading reverses
 * this. The puzzle controller's solved event drives CompleteCurrentLevel, which marks the level
 * done, raises static events and a global victory event, and advances the saved progress only when
 * the finished level is at or past it. Other components react through the static events rather
 * than holding a reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

namespace Advent.Tangrams
{
    /// <summary>
    /// Owns Tangram level selection, progression, and UI-facing level events.
    /// Keep MonoBehaviour lifecycle code and serialized scene references here.
    /// </summary>
    public class LevelsManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the saved progress index; a new key reads as 0 until a level is
        /// completed under it.
        /// </summary>
        [SerializeField] private string progressKey = "Tangrams.LevelProgressIndex";

        [Header("References")]
        [SerializeField] private TangramLevels levelData = null;
        [SerializeField] private TangramPuzzlePieceManager puzzlePieceManager = null;
        [SerializeField] private TangramPuzzleController puzzleController = null;
        [SerializeField] private GameObject levelControlledObject = null;

        /// <summary>
        /// Set by the most recent Awake; a previous instance's component is destroyed at that
        /// point.
        /// </summary>
        public static LevelsManager Instance { get; private set; }

        public TangramLevels LevelData => levelData;
        /// <summary>
        /// Null when no piece manager is assigned, so callers must check before use.
        /// </summary>
        public TangramPieceController PieceController => puzzlePieceManager ? puzzlePieceManager.pieceController : null;
        public IReadOnlyList<TangramLevel> Levels => levelData.levels;
        public int LevelsCount => levelData.levels.Count;
        /// <summary>
        /// Number of unlocked levels, kept in 0..LevelsCount, where LevelsCount means every level
        /// is unlocked.
        /// </summary>
        public int ProgressIndex { get; private set; }
        /// <summary>
        /// -1 means no level is loaded; CompleteCurrentLevel ignores the call while it is out of
        /// range.
        /// </summary>
        public int CurrentLevelIndex { get; private set; } = -1;
        public TangramLevel CurrentLevel { get; private set; }
        public bool IsCurrentLevelCompleted { get; private set; }
        public bool IsLevelLoaded => CurrentLevel != null;

        /// <summary>
        /// Arguments are the new progress index and the level count.
        /// </summary>
        public static event Action<int, int> OnProgressChanged;
        public static event Action<TangramLevel, int> OnLevelLoaded;
        public static event Action<TangramLevel, int> OnLevelUnloaded;
        public static event Action<TangramLevel, int> OnLevelCompleted;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(Instance);
            }
            Instance = this;
            // Clamped so a saved value from a longer level list cannot exceed the current count,
            // e.g. saved 9 with 6 levels becomes 6; this needs levelData assigned.
            ProgressIndex = Mathf.Clamp(PlayerPrefs.GetInt(progressKey, 0), 0, LevelsCount);
        }

        private void OnEnable()
        {
            Debug.Log("[Tangrams] LevelsManager subscribing to OnPuzzleSolved.", this);
            // Paired with the removal in OnDisable so a disabled manager does not complete levels.
            puzzleController.OnPuzzleSolved += CompleteCurrentLevel;
        }

        private void OnDisable()
        {
            Debug.Log("[Tangrams] LevelsManager unsubscribing from OnPuzzleSolved.", this);
            puzzleController.OnPuzzleSolved -= CompleteCurrentLevel;
        }

        public void LoadLevel(int index)
        {
            // Out-of-range indices are ignored, leaving the current level and its pieces
            // untouched.
            if (index < 0 || index >= LevelsCount)
            {
                return;
            } 
            CurrentLevel = levelData.levels[index];
            // Cleared on every load, so reloading a completed level lets it be completed again.
            IsCurrentLevelCompleted = false;
            CurrentLevelIndex = index;

            levelControlledObject.SetActive(CurrentLevel.enableLevelObject);
            puzzlePieceManager.LoadPuzzle(CurrentLevel);

            // Fires after the piece manager has received the level, so listeners such as the
            // camera setup run after the puzzle is loaded.
            OnLevelLoaded?.Invoke(CurrentLevel, index);
        }

        public void UnloadLevel()
        {
            if (CurrentLevel == null)
            {
                return;
            }

            // Copied before clearing so OnLevelUnloaded can still report the removed level and its
            // index.
            TangramLevel level = CurrentLevel;
            int index = CurrentLevelIndex;

            puzzlePieceManager.UnloadPuzzle();
            CurrentLevel = null;
            CurrentLevelIndex = -1;
            IsCurrentLevelCompleted = false;

            OnLevelUnloaded?.Invoke(level, index);
        }

        public void LoadNextLevel()
        {
            // Does nothing at the last level; with no level loaded the index is -1, so this loads
            // level 0.
            if (CurrentLevelIndex + 1 >= LevelsCount)
            {
                return;
            }
            CurrentLevelIndex += 1;
            LoadLevel(CurrentLevelIndex);
        }

        public void ReloadLevel()
        {
            // With no level loaded the index is -1 and LoadLevel returns without changes.
            LoadLevel(CurrentLevelIndex);
        }

        public void MoveCurrentLevelPiecesToSolution()
        {
            if (CurrentLevel == null)
            {
                return;
            }

            puzzlePieceManager.MovePiecesToSolution(CurrentLevel);
        }

        public void CompleteCurrentLevel() // This should be on the tangram puzzle controller, which connects to the events in this class's respective method calls.
        {
            Debug.Log($"[Tangrams] CompleteCurrentLevel called. " +
            $"currentIndex={CurrentLevelIndex}, levelsCount={LevelsCount}, " +
            $"currentLevel={(CurrentLevel != null ? CurrentLevel.name : "null")}", this);

            if (CurrentLevelIndex < 0 || CurrentLevelIndex >= LevelsCount)
            {
                return;
            }
            Debug.Log($"[Tangrams] OnLevelCompleted firing. level={CurrentLevel.name}, " +
            $"index={CurrentLevelIndex}", this);

            // Listeners of OnLevelCompleted run before the victory event is dispatched and before
            // progress is saved.
            IsCurrentLevelCompleted = true;
            OnLevelCompleted?.Invoke(CurrentLevel, CurrentLevelIndex);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationTriggeredEventData());

            // Replaying an earlier level leaves progress alone: with ProgressIndex 3, completing
            // index 1 keeps 3, while completing index 3 sets 4.
            if (CurrentLevelIndex >= ProgressIndex)
            {
                ProgressIndex = Mathf.Clamp(CurrentLevelIndex + 1, 0, LevelsCount);
                PlayerPrefs.SetInt(progressKey, ProgressIndex);
                PlayerPrefs.Save();
                OnProgressChanged?.Invoke(ProgressIndex, LevelsCount);
            }
        }

        public void UnlockAllLevels()
        {
            // Uses the top of the range that Awake clamps to, so every level counts as unlocked.
            ProgressIndex = LevelsCount;
            PlayerPrefs.SetInt(progressKey, ProgressIndex);
            PlayerPrefs.Save();
            OnProgressChanged?.Invoke(ProgressIndex, LevelsCount);
        }

        public void ResetProgress()
        {
            ProgressIndex = 0;
            CurrentLevelIndex = -1;
            PlayerPrefs.SetInt(progressKey, ProgressIndex);
            PlayerPrefs.Save();
            OnProgressChanged?.Invoke(ProgressIndex, LevelsCount);
        }
    }
}

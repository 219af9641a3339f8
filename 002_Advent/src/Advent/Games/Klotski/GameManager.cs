/*
 * Runs a sliding-block puzzle session as a scene singleton. It loads a level either from the
 * bundled Resources levels or from an in-progress save, and saves the current board with its move
 * count and time to TempSave.fun. On a win it deletes that save and records the lowest move count
 * per level through ProgressManager. LoadSaveData must run before TriggerWin or GetBestScore,
 * because those read CurrentData.OriginalFilePath. Level order comes from filesNames, which
 * FindNextLevel and IsOnLastLevel compare against currentPath.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Games.Klotski
{
    public class GameManager : MonoBehaviour
    {
        private static GameManager gameManager;
        public static GameManager instance => gameManager;

        private string persistantPath;
        /// <summary>
        /// Holds the folder path from Awake until LoadSaveData replaces it with the level's path or
        /// the saved OriginalFilePath; titles and best scores use its file name without extension.
        /// </summary>
        public string currentPath;
        private string TempFilePath;
        public BlockDataWrapper CurrentData;

        public List<string> filesNames = new List<string>();

        public UIManager UI;
        public Stats GameStats;
        public Animator animator;

        public AudioClip WinSfx, SlideSfx;

        private ProgressData currentProgress;

        void Awake()
        {
            gameManager = this;
            persistantPath = Path.Combine(Application.persistentDataPath, "Unblockme");
            currentPath = persistantPath;
            TempFilePath = Path.Combine(persistantPath, "TempSave.fun");
        }

        /// <summary>
        /// Returns the entry after the one equal to currentPath, or null when currentPath is the
        /// last entry or is not in the list.
        /// </summary>
        public string FindNextLevel()
        {
            for (int i = 0; i < filesNames.Count; i++)
            {
                if (filesNames[i] == currentPath && i + 1 < filesNames.Count)
                {
                    return filesNames[i + 1];
                }
            }

            return null;
        }

        public bool IsOnLastLevel()
        {
            // Enumerable.Last throws on an empty list.
            return currentPath == filesNames.Last();
        }

        public void ClearSaveDataDebug()
        {
            ProgressManager.ClearProgressData();
            ClearTempJson();
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        public void NextLevel()
        {
            // Passes FindNextLevel's result straight on, so on the last level UI.SelectLevel
            // receives null.
            UI.SelectLevel(FindNextLevel());
        }

        public void TriggerWin()
        {
            animator.Play("Sparkles2");
            Advent.Core.SFXPlayer.instance.PlayOneShot(WinSfx);
            UI.TriggerWin();

            Advent.Core.EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new { });
                
            ClearTempJson();

            // Lower is better: with 20 stored, a 17-move win stores 17 and a 25-move win keeps 20,
            // while a level with no entry stores the current count.
            currentProgress = ProgressManager.LoadProgress();

            string levelName = Path.GetFileNameWithoutExtension(CurrentData.OriginalFilePath);
            if (currentProgress.levelTotalMoves.ContainsKey(levelName))
            {
                if (Stats.instance.GetMoveCount() < currentProgress.levelTotalMoves[levelName])
                {
                    currentProgress.levelTotalMoves[levelName] = Stats.instance.GetMoveCount();
                }
            }
            else
            {
                UnityEngine.Debug.Log("New best score for level " + levelName + ": " + Stats.instance.GetMoveCount());
                currentProgress.levelTotalMoves.Add(levelName, Stats.instance.GetMoveCount());
            }

            ProgressManager.SaveProgressData(currentProgress);

            // Keeps the UI's copy current, because LoadSaveData reads best scores from
            // UI.currentProgressData rather than from disk.
            UI.currentProgressData = currentProgress;
        }

        /// <summary>
        /// Reloads progress from disk on every call and returns 0 when the level has never been
        /// won.
        /// </summary>
        public int GetBestScore()
        {
            string levelName = Path.GetFileNameWithoutExtension(CurrentData.OriginalFilePath);
            currentProgress = ProgressManager.LoadProgress();

            if (currentProgress.levelTotalMoves.ContainsKey(levelName))
            {
                return currentProgress.levelTotalMoves[levelName];
            }
            else
            {
                return 0;
            }
        }


        public void SaveTempJson()
        {
            if (!Directory.Exists(persistantPath))
            {
                Directory.CreateDirectory(persistantPath);
            }

            string filePath = Path.Combine(persistantPath, "TempSave.fun");

            BlockDataWrapper wrapper = new BlockDataWrapper(BoardManager.instance.GetCurrentBlockData());
            wrapper.elapsedTime = GameStats.GetUnformattedTime();
            wrapper.moveCount = GameStats.GetMoveCount();

            // Falls back to currentPath so a resumed save still knows which level it came from.
            if (string.IsNullOrEmpty(wrapper.OriginalFilePath))
            {
                wrapper.OriginalFilePath = currentPath;
            }

            string json = JsonUtility.ToJson(wrapper, true);

            File.WriteAllText(filePath, json);
        }

        public BlockDataWrapper LoadSaveData(string path = null)
        {
            Debug.Log("load save data");
            string json = "";
            // A non-null path is a Resources name under UnblockmeLevels, given without extension
            // as Resources.Load expects; null resumes from the temp save, and File.ReadAllText
            // throws if that file does not exist.
            if (path != null)
            {
                Debug.Log("load save data from: " + path);
                json = Resources.Load<TextAsset>("UnblockmeLevels/" + path).text;
            }
            else
            {
                json = File.ReadAllText(TempFilePath);
            }

            BlockDataWrapper wrapper = JsonUtility.FromJson<BlockDataWrapper>(json);

            // When resuming, the level identity comes from the saved OriginalFilePath.
            currentPath = path == null ? wrapper.OriginalFilePath : path;

            if (string.IsNullOrEmpty(wrapper.OriginalFilePath))
            {
                wrapper.OriginalFilePath = path;
            }

            GameStats.SetMoveCount(wrapper.moveCount);

            GameStats.SetBestScore(ProgressManager.FindBestScore(UI.currentProgressData, Path.GetFileNameWithoutExtension(currentPath)));
            UI.SetTitle("Level " + Path.GetFileNameWithoutExtension(currentPath));
            CurrentData = wrapper;

            return wrapper;
        }

        public void ClearTempJson()
        {
            string filePath = Path.Combine(persistantPath, "TempSave.fun");

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }



    }
}

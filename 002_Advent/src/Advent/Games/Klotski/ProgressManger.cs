/*
 * Keeps each level's best move count in ProgressSave.fun in the persistent Unblockme folder, keyed
 * by level file name without extension. Newtonsoft.Json handles the Dictionary, which Unity's
 * JsonUtility does not serialize. The paths are fixed once, when the class is first used.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Advent.Games.Klotski
{
    [System.Serializable]
    public class ProgressData
    {
        [SerializeField] public Dictionary<string, int> levelTotalMoves = new Dictionary<string, int>();
    }

    public static class ProgressManager
    {
        static string progressSaveName = "ProgressSave.fun";
        static string persistantPath = Path.Combine(Application.persistentDataPath, "Unblockme");
        static string progressPath = Path.Combine(persistantPath, progressSaveName);

        public static ProgressData LoadProgress()
        {
            // On first use, creates the file and writes an empty dictionary, so later loads find
            // valid JSON.
            if (File.Exists(progressPath))
            {
                return JsonConvert.DeserializeObject<ProgressData>(File.ReadAllText(progressPath));
            }
            else
            {
                File.Create(progressPath).Close();
                ProgressData data = new ProgressData
                {
                    levelTotalMoves = new Dictionary<string, int>()
                };
                SaveProgressData(data);
                return data;
            }
        }

        /// <summary>
        /// Deleting the file makes the next LoadProgress start over with an empty record.
        /// </summary>
        public static void ClearProgressData()
        {
            if (File.Exists(progressPath))
            {
                File.Delete(progressPath);
            }
        }


        public static void SaveProgressData(ProgressData data)
        {
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);
            File.WriteAllText(progressPath, json);
        }

        /// <summary>
        /// Returns 0 for a level with no record, the same convention as GameManager.GetBestScore.
        /// </summary>
        public static int FindBestScore(ProgressData data, string level)
        {
            if (data.levelTotalMoves.ContainsKey(level))
            {
                return data.levelTotalMoves[level];
            }
            else
            {
                return 0;
            }
        }
    }

}

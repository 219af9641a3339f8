/*
 * Keeps lifetime achievements across runs: a static GameAchievementData is loaded at Awake, merged
 * with the finished run's achievements by UpdateSaveData, and written through Storage as a
 * string-to-string dictionary under one key. GameAchievementData converts itself to and from that
 * dictionary, storing flags as "1" or "0" and presents as a ten-character string.
 */
using System.Collections.Generic;
using StorageInterface;
using UnityEngine;

namespace SkiGame
{
	[System.Serializable]
	public class GameAchievementData
	{
		public int highScore;
		public bool collectedSantaHat;
		public int timesPlayed;
		public int totalHeartsCollected;
		/// <summary>
		/// Indexed by present type in CollectPresent; the save format expects exactly 10 entries.
		/// </summary>
		public bool[] uniquePresentsCollected = new bool[10];
		
		public int GetNumberOfUniquePresentsCollected()
		{
			int c = 0;
			foreach(bool g in uniquePresentsCollected)
			{
				if(g) c++;
			}
			return c;
		}
		
		public Dictionary<string, string> ToStringStringDictionary()
		{
			var dict = new Dictionary<string, string>();
			dict.Add("highScore", highScore.ToString());
			dict.Add("collectedSantaHat", collectedSantaHat ? "1" : "0");
			dict.Add("timesPlayed", timesPlayed.ToString());
			dict.Add("totalHeartsCollected", totalHeartsCollected.ToString());
			dict.Add("uniquePresentsCollected", PresentArrayToString(uniquePresentsCollected));
			return dict;
		}
		
		public static GameAchievementData FromStringStringDictionary(Dictionary<string, string> data)
		{
			var saveData = new GameAchievementData();
			
			if(data == null) return saveData;
			
			// Missing keys keep their defaults; int.Parse throws on a value that is not an
			// integer.
			if(data.TryGetValue("highScore", out var highScore))
			{
				saveData.highScore = int.Parse(highScore);
			}
			
			if(data.TryGetValue("collectedSantaHat", out var collectedSantaHat))
			{
				saveData.collectedSantaHat = collectedSantaHat == "1";
			}
			
			if(data.TryGetValue("timesPlayed", out var timesPlayed))
			{
				saveData.timesPlayed = int.Parse(timesPlayed);
			}
			
			if(data.TryGetValue("totalHeartsCollected", out var totalHeartsCollected))
			{
				saveData.totalHeartsCollected = int.Parse(totalHeartsCollected);
			}
			
			if(data.TryGetValue("uniquePresentsCollected", out var uniquePresentsCollected))
			{
				saveData.uniquePresentsCollected = StringToPresentArray(uniquePresentsCollected);
			}
			
			return saveData;
		}
		
		/// <summary>
		/// One character per flag, so collecting presents 0 and 3 gives "1001000000".
		/// </summary>
		static string PresentArrayToString(bool[] flags)
		{
			string s = "";
			foreach(bool g in flags)
			{
				s += g ? "1" : "0";
			}
			return s;
		}
		
		static bool[] StringToPresentArray(string flags)
		{
			var result = new bool[10];
			// Any other length yields all false rather than partial data.
			if(flags.Length != 10) return result;
			for(int i = 0; i < 10; i++)
			{
				result[i] = flags[i] == '1';
			}
			return result;
		}
	}
	
	public class SkiGameSaveDataController : MonoBehaviour
	{
		const string SKIGAME_SAVEDATA_KEY = "SkiGameSaveData";

		public static GameAchievementData saveData = new GameAchievementData();
		
		public void Awake()
		{
			LoadSkiGameData();
		}
		
		/// <summary>
		/// Merges rather than overwrites: best score, any Santa hat ever, one more play, summed
		/// hearts and OR-ed present flags. If the present arrays differ in length or are not 10
		/// long, it returns before writing, so only the in-memory counters change.
		/// </summary>
		public static void UpdateSaveData()
		{
			if(saveData == null) LoadSkiGameData();
			
			var gameState = SkiGameController.instance.gameState;
			var achievements = gameState.achievements;
			
			saveData.highScore = Mathf.Max(saveData.highScore, gameState.score);
			saveData.collectedSantaHat = saveData.collectedSantaHat || achievements.collectedSantaHat;
			saveData.timesPlayed++;
			saveData.totalHeartsCollected += achievements.totalHeartsCollected;
			if(saveData.uniquePresentsCollected.Length != achievements.uniquePresentsCollected.Length) return;
			if(saveData.uniquePresentsCollected.Length != 10) return;
			for(int i = 0; i < 10; i++)
			{
				saveData.uniquePresentsCollected[i] |= achievements.uniquePresentsCollected[i];
			}
			
			Storage.SetStringStringDictionary(SKIGAME_SAVEDATA_KEY, saveData.ToStringStringDictionary(), "PlayerPrefs");
		}
		
		public static GameAchievementData LoadSkiGameData()
		{
			saveData = GameAchievementData.FromStringStringDictionary(Storage.GetStringStringDictionary(SKIGAME_SAVEDATA_KEY, "PlayerPrefs"));
			return saveData;
		}
		
		public static void ClearSkiGameData()
		{
			// Clears memory as well as the stored key, so a later UpdateSaveData starts from
			// zeros.
			saveData = new GameAchievementData();
			Storage.DeleteKey("PlayerPrefs", SKIGAME_SAVEDATA_KEY);
		}
	}
}

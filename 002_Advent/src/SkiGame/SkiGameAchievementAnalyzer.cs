/*
 * Derives achievement state entirely from the saved data. Each predicate compares one saved value
 * to an inclusive threshold. GetNumberOfAchievements checks all seven predicates again on each
 * call and counts how many hold.
 */
using UnityEngine;

namespace SkiGame
{
	public static class SkiGameAchievementAnalyzer
	{
		public static bool ScoreOver10000()
		{
			return SkiGameSaveDataController.saveData.highScore >= 10000;
		}

		public static bool CollectedSantaHat()
		{
			return SkiGameSaveDataController.saveData.collectedSantaHat;
		}		

		public static bool PlayedThreeTimes()
		{
			return SkiGameSaveDataController.saveData.timesPlayed >= 3;
		}

		public static bool GotFivePresents()
		{
			return SkiGameSaveDataController.saveData.GetNumberOfUniquePresentsCollected() >= 5;
		}

		public static bool GotThreeHearts()
		{
			return SkiGameSaveDataController.saveData.totalHeartsCollected >= 3;
		}

		public static bool ScoreOver20000()
		{
			return SkiGameSaveDataController.saveData.highScore >= 20000;
		}

		public static bool GotAllPresents()
		{
			return SkiGameSaveDataController.saveData.GetNumberOfUniquePresentsCollected() >= 10;
		}

		/// <summary>
		/// The counts nest: a high score of 20000 satisfies both score checks and so counts twice.
		/// Likewise, ten unique presents count for both present checks.
		/// </summary>
		public static int GetNumberOfAchievements()
		{		
			int count = 0;
			if (ScoreOver10000())
			{
				count++;
			}
			if (CollectedSantaHat())
			{
				count++;
			}
			if (PlayedThreeTimes())
			{
				count++;
			}
			if (GotFivePresents())
			{
				count++;
			}
			if (GotThreeHearts())
			{
				count++;
			}
			if (ScoreOver20000())
			{
				count++;
			}
			if (GotAllPresents())
			{
				count++;
			}
			return count;
		}		
	}
}

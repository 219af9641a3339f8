using UnityEngine;

namespace SkiGame {
	public class SkiGameDifficultyManager : MonoBehaviour {
		public float currentDifficultyLevel = 0f;
		  public float minimumDifficultyLevel = 0f;
		[Header("Update")]
		public float currentDifficultyLevelIncreaseOverTime = 0f;
		  public float minimumDifficultyLevelIncreaseOverTime = 0f;
		public float maxDifficultyLevel = 100f;
		// Decrease difficulty by a set amount when the player takes a hit.
		// Array index represents player's health.
		public float[] decreaseDifficultyByHealthTable;
		  public float runTime = 0f;
		  public float timeBasedRateIncrease = 0f;
		public float runTimeInterval = 0f;
		  public float timeBasedRateIncreaseAmount = 0f;
		public float currentDifficultyIncreaseOnJump = 0f;
		  public float minimumDifficultyIncreaseOnJump = 0f;
		[Header("Items")]
		// Allows advancing the counter when the player is wearing the Santa Hat. Effectively allows keeping more Hearts, and adding more Presents.
		// If false, the player will keep the same amount of items while wearing the Santa Hat.
		public bool advanceItemCounterWhileInvincible;
		public int itemsCollected = 0;
		// Number of items required to be collected in order to trigger a replacement Heart or Present.
		public int itemsCollectionInterval;
		public int currentItemReplacement = 0;
		public int storedItemReplacements = 0;
		// The items to be spawned/given to the player.
		public string[] itemTable;
		
		[Header("Effects")]
		public AnimationCurve scrollSpeedCurve;
		public AnimationCurve playerSpeedCurve;
		public AnimationCurve jumpDurationCurve;
		
		public void ResetDifficulty() {
			currentDifficultyLevel = minimumDifficultyLevel = 0;
			itemsCollected = currentItemReplacement = storedItemReplacements = 0;
			runTime = timeBasedRateIncrease = 0;
		} // ResetDifficulty
		
		/// <summary>
		/// The per-frame gain is scaled by deltaTime and the time multiplier. Each whole
		/// runTimeInterval that passes adds timeBasedRateIncreaseAmount to that multiplier.
		/// </summary>
		public void UpdateDifficultySystem() {
			this.IncreaseDifficulty(
				currentDifficultyLevelIncreaseOverTime * (Time.deltaTime * GetTimeBasedDifficultyMultiplier()),
				minimumDifficultyLevelIncreaseOverTime * (Time.deltaTime * GetTimeBasedDifficultyMultiplier())
			);
			
			runTime += Time.deltaTime;
			// A runTimeInterval of 0 or less adds no per-interval increase.
			while(runTimeInterval > 0 && runTime > runTimeInterval) {
				timeBasedRateIncrease += timeBasedRateIncreaseAmount;
				runTime -= runTimeInterval;
			} // while :: per-interval updates
		} // UpdateDifficultySystem
		
		public void IncreaseDifficulty(float currentLevelIncrease, float minimumLevelIncrease) {
			currentLevelIncrease = Mathf.Max(currentLevelIncrease, 0);
			minimumLevelIncrease = Mathf.Max(minimumLevelIncrease, 0);
			
			minimumDifficultyLevel = Mathf.Clamp(minimumDifficultyLevel + minimumLevelIncrease, 0, maxDifficultyLevel);
			// The minimum is raised first and then acts as the floor for the current level, so the
			// current level never falls below it.
			currentDifficultyLevel = Mathf.Clamp(currentDifficultyLevel + currentLevelIncrease, minimumDifficultyLevel, maxDifficultyLevel);
		} // IncreaseDifficulty
		
		public float GetTimeBasedDifficultyMultiplier() {
			// This function prevents negative or zeroized adjustments to run time increases.
			return Mathf.Max(1 + timeBasedRateIncrease, 1);
		} // GetTimeBasedDifficultyMultiplier
		
		public void DecreaseCurrentDifficultyByHealth(int remainingHealth) {
			if(decreaseDifficultyByHealthTable == null || decreaseDifficultyByHealthTable.Length == 0) {
				return;
			}
			
			if(remainingHealth < 0) remainingHealth = 0;
			// Health past the end of the table uses the last entry, and negative health uses entry
			// 0.
			if(remainingHealth >= decreaseDifficultyByHealthTable.Length) remainingHealth = decreaseDifficultyByHealthTable.Length - 1;
			
			DecreaseCurrentDifficulty(decreaseDifficultyByHealthTable[remainingHealth]);
			
		} // DecreaseCurrentDifficultyByHealth
		
		public void DecreaseCurrentDifficulty(float amount) {
			amount = Mathf.Max(amount, 0);
			currentDifficultyLevel = Mathf.Max(currentDifficultyLevel - amount, minimumDifficultyLevel);
		} // DecreaseCurrentDifficulty
		
		public void CollectItem() {
			if(itemsCollectionInterval <= 0) return;
			if(!advanceItemCounterWhileInvincible && SkiGameController.instance.player.IsWearingSantaHat) return;
			
            itemsCollected++;
			// e.g. with an interval of 3, every third item stores one replacement.
			while(itemsCollected >= itemsCollectionInterval) {
				storedItemReplacements++;
				itemsCollected -= itemsCollectionInterval;
			} // while :: item replacements
		} // CollectItem
		
		public string GetNextItemReplacement() {
			if(storedItemReplacements <= 0) {
				return null;
			}
			
			// Walks through itemTable in order and wraps round; each call uses up one stored
			// replacement.
			string itemRef = itemTable[currentItemReplacement];
			storedItemReplacements--;
			
			currentItemReplacement = (currentItemReplacement + 1) % itemTable.Length;
			
			return itemRef;
		} // GetNextItemReplacement
		
		public float GetNormalizedDifficultyLevel() {
			// Values are clamped to 0..1 before being used as the curve input.
			return Mathf.Clamp01(currentDifficultyLevel / maxDifficultyLevel);
		}
		
		public float GetScrollSpeed() {
			return scrollSpeedCurve.Evaluate(GetNormalizedDifficultyLevel());
		}
		public float GetMoveSpeedAdjustment() {
			return playerSpeedCurve.Evaluate(GetNormalizedDifficultyLevel());
		}
		public float GetJumpDurationIncrease() {
			return jumpDurationCurve.Evaluate(GetNormalizedDifficultyLevel());
		}
		
		public void DifficultyIncreaseOnJump() {
			IncreaseDifficulty(currentDifficultyIncreaseOnJump, minimumDifficultyIncreaseOnJump);
		}
	} // SkiGameDifficultyManager
}

/*
 * Debug readout of the ski game's dynamic difficulty. Every frame it copies values from the
 * controller's difficulty manager into a multi-line text. It deactivates its own object in Start,
 * so it stays hidden until something else enables it.
 */
using UnityEngine;
using TMPro;

namespace SkiGame
{
    public class DynamicDifficultyUI : MonoBehaviour
    {
        private TMP_Text text;

        private void Awake()
        {
            text = GetComponent<TMP_Text>();
        }

        private void Start()
        {
            // Awake has already cached the text component before this hides the object, so Update
            // can use it once the object is reactivated.
            gameObject.SetActive(false);
        }

        private void Update()
        {
            float diffVal = SkiGameController.instance.difficultyManager.currentDifficultyLevel;
            float maxDiffVal = SkiGameController.instance.difficultyManager.maxDifficultyLevel;
            float minDiffVal = SkiGameController.instance.difficultyManager.minimumDifficultyLevel;
            float runTime = SkiGameController.instance.difficultyManager.runTime;
            float timeUpAmount = SkiGameController.instance.difficultyManager.timeBasedRateIncreaseAmount;
            float timeInterval = SkiGameController.instance.difficultyManager.runTimeInterval;
            float itemsCollected = SkiGameController.instance.difficultyManager.itemsCollected;
            float itemsInterval = SkiGameController.instance.difficultyManager.itemsCollectionInterval;


            SkiGameDifficultyManager difManager = SkiGameController.instance.difficultyManager;
            // The next item index wraps current plus stored replacements around the table: current
            // 3, stored 2 and a length of 4 give index 1. While the Santa hat is worn and counting
            // is set not to advance, the line reports that counting is disabled instead.
            string nextItemString = !difManager.advanceItemCounterWhileInvincible && SkiGameController.instance.player.IsWearingSantaHat
                ? $"Item Counter DISABLED"
                : $"Next Item: {difManager.itemTable[(difManager.currentItemReplacement+difManager.storedItemReplacements) % difManager.itemTable.Length]} ({difManager.storedItemReplacements})";

            // Ranks are shown as percentages of the maximum, so current 30 of max 120 prints
            // 25.00%. The tier is shown counting from 1, out of 3, and the countdown is the
            // interval minus elapsed run time.
            text.text = $"CurRank: {diffVal / maxDiffVal * 100f:F2}% (Tier {SkiGameController.instance.GetDifficultyTier() + 1}/3)\n" +
                $"MinRank: {minDiffVal / maxDiffVal * 100f:F2}%\n" +
                $"Rank Up: {difManager.GetTimeBasedDifficultyMultiplier():F2}x (+{timeUpAmount}x in {timeInterval - runTime:F2})\n" +
                $"Items Collected: {itemsCollected} / {itemsInterval}\n" +
                $"{nextItemString}\n" +
                $"Scroll Speed: {difManager.GetScrollSpeed():F2}\n" +
                $"Player Speed: +{difManager.GetMoveSpeedAdjustment():F2}\n" +
                $"Jump Extension: +{difManager.GetJumpDurationIncrease():F2}\n";
        }
    }
}

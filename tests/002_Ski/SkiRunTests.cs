/*
 * Plays ski runs end to end through the built controller and player. The first test covers start
 * on the first input, steering, jumping and landing. The second covers pickups and hits up to game
 * over, then checks the saved totals and the results, win and award modals. The last two cover
 * difficulty tiers with the item replacement table, and how loaded save data merges with a new
 * run. Tests call collision and trigger handlers on spawned objects directly and advance simulated
 * time with StandIn.
 */
using System.Linq;
using SkiGame;
using StorageInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Ski
{
    public class SkiRunTests : SkiTest
    {
        [Fact]
        public void RunStartsOnTheFirstInput_SteersAndJumpsOverObstacles()
        {
            Device("Desktop");
            Build<SkiGameController, Player>();
            // A full second passes with no input to show that idle sets carry no objects.
            StandIn.Seconds(1f);
            // Before any input only empty sets scroll by and the difficulty stays put.
            Assert.True(StartText.activeSelf);
            Assert.All(Game.objectSets, s => Assert.Empty(s.levelObjects));
            Assert.Equal(0f, Difficulty.currentDifficultyLevel);

            // The first key press hides the start text, starts the run and steers at once.
            Input.SetKey(KeyCode.RightArrow, true);
            StandIn.Step();
            Assert.False(StartText.activeSelf);
            Assert.True(Skier.movementT > 0.5f && Skier.transform.position.x > 0f);
            var first = Game.objectSets.Last();
            Assert.NotEmpty(first.levelObjects);   // a set or stage from the level files
            Assert.InRange(first.t, 0.2f, 0.25f);  // the head start
            StandIn.Seconds(0.5f);
            Input.SetKey(KeyCode.RightArrow, false);
            Assert.Equal(1f, Skier.movementT);     // held against the right edge
            Assert.True(Difficulty.currentDifficultyLevel > 0f);

            Input.SetKey(KeyCode.UpArrow, true);
            StandIn.Step();
            Input.SetKey(KeyCode.UpArrow, false);
            // The jump sets the animator trigger, and while airborne a tree collision leaves
            // health at 3.
            Assert.Contains("TriggerJump", Skier.animator.History);
            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
            Assert.Equal(3, Skier.health);         // in the air: trees pass below
            // After 0.6 seconds the skier has landed with collisions and movement enabled again,
            // so the next tree costs one health.
            StandIn.Seconds(0.6f);
            Assert.True(Skier.collideWithObstacles && Skier.movementEnabled && Skier.hitCollider.enabled);
            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
            Assert.Equal(2, Skier.health);
        }

        [Fact]
        public void PickupsAndObstaclesChangeScoreAndHealth_GameOverSavesTheRunAndShowsResultsWithAwards()
        {
            Build<SkiGameController, Player>();
            StandIn.Step();

            var present = Spawn<PresentPickup>("PRESENT");
            present.OnTriggerStay2D(Skier.itemCollider);
            // The collected present's type is the first true flag in the achievements, and the
            // score equals that present's point value.
            int type = Game.gameState.achievements.uniquePresentsCollected.ToList().IndexOf(true);
            Assert.Equal(Game.presents[type].pointValue, Game.gameState.score);
            Assert.Contains("present", StandIn.PlayedAudio);

            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
            Assert.Equal(2, Skier.health);
            Assert.Contains("TriggerHit", Skier.animator.History);
            Assert.Contains("hit", StandIn.PlayedAudio);
            // The test waits 0.3 seconds after each hit before the next contact, here and in the
            // loop below.
            StandIn.Seconds(0.3f);

            Spawn<HealthPickup>("HEART").OnTriggerStay2D(Skier.itemCollider);
            Assert.Equal(3, Skier.health);
            Spawn<SantaHat>("SANTAHAT").OnTriggerStay2D(Skier.itemCollider);
            Assert.True(Skier.IsWearingSantaHat);
            // Wearing the Santa hat switches the scroll to the fast speed.
            Assert.Equal(Game.fastScrollSpeed, Game.GetCurrentScrollSpeed());
            Spawn<Obstacle>("ROCK").OnCollisionStay2D(Bump());
            Assert.Equal(3, Skier.health);         // Santa mode ploughs through
            // After one second, invincibility has ended, so the score is taken before the final
            // hits.
            StandIn.Seconds(1f);
            Assert.False(Skier.isInvincible);
            int score = Game.gameState.score;

            // Three tree hits from full health bring health to 0.
            for (int hits = 0; hits < 3; hits++)
            {
                Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
                StandIn.Seconds(0.3f);
            }
            Assert.Equal(0, Skier.health);
            Assert.Contains("TriggerSnowballState", Skier.animator.History);
            // Game over turns pausing off; Until waits for both the results and the win modal.
            Assert.False(Game.PausingAllowed);
            Assert.True(StandIn.Until(() => Results.gameObject.activeSelf && WinModal.gameObject.activeSelf));

            // Save values are stored as strings, and uniquePresentsCollected is a string of '1'
            // and '0' characters indexed by present type.
            var saved = Storage.GetStringStringDictionary("SkiGameSaveData", "PlayerPrefs");
            Assert.Equal(score.ToString(), saved["highScore"]);
            Assert.Equal("1", saved["collectedSantaHat"]);
            Assert.Equal("1", saved["timesPlayed"]);
            Assert.Equal("1", saved["totalHeartsCollected"]);
            Assert.Equal('1', saved["uniquePresentsCollected"][type]);
            Assert.Equal($"High Score: {score}  |  Score: {score}", WinModal.highScoreLine.text);
            Assert.Equal(Color.white, Results.presentIndicators[type].GetComponent<Image>().color);
            Assert.Equal(Color.black, Results.presentIndicators[1 - type].GetComponent<Image>().color);
            Assert.Equal(Color.yellow, Results.presentIndicators[2].GetComponent<Image>().color); // one award earns the trophy

            Awards.showModalFromWinModal();
            // Of the seven award checks, only the second is shown.
            Assert.Equal(new[] { false, true, false, false, false, false, false }, Awards.awardChecks.Select(c => c.activeSelf));
            WinModal.hideModal();
            // Backing out of the awards reopens the win modal that showModalFromWinModal came
            // from.
            Awards.backButtonClicked();
            Assert.False(Awards.gameObject.activeSelf);
            Assert.True(WinModal.gameObject.activeSelf);
        }
    
        [Fact]
        public void DifficultyRises_FallsOnHits_AndEveryThirdItemEarnsAReplacementFromTheTable()
        {
            // Three score tiers: 0 to 100, 100 to 200 and 200 to 300.
            Build<SkiGameController, Player>(game: g => g.difficultyLevels = new[]
            {
                new DifficultyLevel { startingScore = 0, maxScore = 100 }, new DifficultyLevel { startingScore = 100, maxScore = 200 }, new DifficultyLevel { startingScore = 200, maxScore = 300 },
            });
            StandIn.Step();
            Difficulty.itemTable = new[] { "HEART", "SANTAHAT" };
            Difficulty.decreaseDifficultyByHealthTable = new[] { 30f, 20f };
            // Sets the current level to 50 and the minimum to 40, which puts the run in tier 1.
            Difficulty.IncreaseDifficulty(50f, 40f);
            Assert.Equal((50f, 40f, 1), (Difficulty.currentDifficultyLevel, Difficulty.minimumDifficultyLevel, Game.GetDifficultyTier()));
            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());   // health 2: past the table's end, its last entry
            Assert.Equal(40f, Difficulty.currentDifficultyLevel); // never below the minimum
            Difficulty.IncreaseDifficulty(500f, 0f);
            // A 500 increase is held at 100, which moves the run to tier 2.
            Assert.Equal((100f, 2), (Difficulty.currentDifficultyLevel, Game.GetDifficultyTier()));

            // Seven snowflake pickups earn two replacements, one for each third item, taken in
            // table order; the third request returns null.
            for (int i = 0; i < 7; i++) Spawn<ItemPickup>("SNOWFLAKE").OnTriggerStay2D(Skier.itemCollider);
            Assert.Equal(new[] { "HEART", "SANTAHAT", null }, new[] { Difficulty.GetNextItemReplacement(), Difficulty.GetNextItemReplacement(), Difficulty.GetNextItemReplacement() });
            Game.gameState.score = 250;
            StandIn.Step();
            Assert.Equal(2, Game.gameState.difficultyLevel);  // the score tiers climb in order
        }

        [Fact]
        public void SavedTotalsKeepTheBestScoreAndEveryPresentEverFound()
        {
            Build<SkiGameController, Player>();
            StandIn.Step();
            // Seeds a save with a high score of 900, four plays and presents 0 and 1 found.
            Storage.SetStringStringDictionary("SkiGameSaveData", new System.Collections.Generic.Dictionary<string, string>
                { ["highScore"] = "900", ["timesPlayed"] = "4", ["uniquePresentsCollected"] = "1100000000" }, "PlayerPrefs");
            SkiGameSaveDataController.LoadSkiGameData();
            Game.gameState.score = 300;
            Game.gameState.achievements.uniquePresentsCollected[2] = true;
            // Merging keeps 900 over the new 300, raises plays to 5 and adds present 2, giving
            // "1110000000" and a count of 3.
            SkiGameSaveDataController.UpdateSaveData();
            var saved = Storage.GetStringStringDictionary("SkiGameSaveData", "PlayerPrefs");
            Assert.Equal(("900", "5", "1110000000"), (saved["highScore"], saved["timesPlayed"], saved["uniquePresentsCollected"]));
            Assert.Equal(3, SkiGameSaveDataController.saveData.GetNumberOfUniquePresentsCollected());

            saved["uniquePresentsCollected"] = "11";             // a damaged entry counts as none found
            Assert.Equal(0, GameAchievementData.FromStringStringDictionary(saved).GetNumberOfUniquePresentsCollected());
        }
    }
}

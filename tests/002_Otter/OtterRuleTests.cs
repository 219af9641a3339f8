/*
 * xUnit tests that build the otter scene through the OtterTest base and drive GameManager
 * directly. They check four rule areas: star grading against each level's time limit, the
 * per-field best values saved to PlayerPrefs, the drag shot's power clamp and hat bonus, and hat
 * mode lasting while the otter is inside a rock. Win loads a level, advances the timer, then
 * enters both presents. Most tests call it several times on one scene, so later assertions see the
 * state left by earlier wins.
 */
using OtterGame;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Otter
{
    /// <summary>The rules the otter jobs rest on: stars, saved bests, shot power, and the hat mode.</summary>
    public class OtterRuleTests : OtterTest
    {
        /// <summary>Plays the level through to a win after the given time, as collecting both presents does.</summary>
        GameManager.GameStats Win(int level, float seconds)
        {
            // LoadLevel takes a zero-based index, so Win(2, …) plays the third prefab, "Level3",
            // whose limit is 30 × (3 + 1) = 120 s.
            gm.LoadLevel(level);
            // The whole time is added before the presents are entered, so the finish time the win
            // records is exactly the seconds passed in, which the bestTime checks rely on.
            timer.UpdateTimer(seconds);
            Enter("Present0");
            Enter("Present1");
            return gm.currentStats;
        }

        [Fact]
        public void StarsFollowTheTimeLimitAndTheLastLevelOffersNoNextLevel()
        {
            Build();
            // Level 3 has a 120 s limit: 3 stars up to 120 s, 2 up to 150 s, then 1.
            Assert.Equal(3, Win(2, 120f).starsEarned);
            Assert.Equal(2, Win(2, 150f).starsEarned);
            Assert.Equal(1, Win(2, 150.1f).starsEarned);

            // Index 2 is the last of the three prefabs Build adds, so the win modal must show its
            // last-level buttons and hide the next-level ones.
            Assert.True(win.lastLevelButtons.activeSelf);
            Assert.False(win.nextLevelButtons.activeSelf);
            Assert.Equal("Great job!", win.levelText.text);
            Enter("Fish");
            Assert.Equal(300, Score);
        }

        [Fact]
        public void SavedStatsKeepEachBestAndTheUnlockNeverGoesDown()
        {
            Build();
            // 42.7 s is under level one's 60 s limit and gives 385 points and 3 stars.
            Win(0, 42.7f);
            // The slower run is 14 s over, so it scores 300 − 5 × 14 = 230 and earns 2 stars (74 ≤
            // 75). It must not overwrite the first run's stars, points or time.
            Win(0, 74f);
            // Saved takes the one-based level number, so level index 0 is stored under 1.
            var saved = Saved(1);
            Assert.Equal(3, saved.stars);
            Assert.Equal(385, saved.highScore);
            Assert.Equal(42.7f, saved.bestTime, 3);
            Assert.Equal(230, gm.currentStats.pointsEarned);

            // With the unlock preset to 3, a win on index 0 must not lower it; a win on index 2
            // raises it to 4, one past that level's number.
            PlayerPrefs.SetInt("Otter_MaxUnlockedLevel", 3);
            Win(0, 10f);
            Assert.Equal(3, PlayerPrefs.GetInt("Otter_MaxUnlockedLevel"));
            Win(2, 10f);
            Assert.Equal(4, PlayerPrefs.GetInt("Otter_MaxUnlockedLevel"));

            // Index 2 is still loaded, so this clears its saved bests; a slower 100 s run can then
            // become the saved best time, which would otherwise lose to the earlier 10 s.
            gm.ClearSavedStatsForCurrentLevel();
            Win(2, 100f);
            Assert.Equal(100f, Saved(3).bestTime);
        }

        [Fact]
        public void ASlowFinishScoresZeroNotAPositiveTotal()
        {
            Build();
            // 300 for the presents, minus 5 for each of the 140 s over the 60 s limit.
            Win(0, 200f);
            Assert.Equal(0, gm.currentStats.pointsEarned);
            Assert.Equal(0, Saved(1).highScore);
        }

        [Fact]
        public void LoadingWithNoLevelsOnlyLogs()
        {
            // No level prefabs are added, so every LoadLevel index is out of range.
            Build(levels: 0);
            gm.LoadLevel(1);
            Assert.False(gm.IsLevelActive);
            Assert.Contains("No more levels.", StandIn.Log);
        }

        [Fact]
        public void ShotPowerIsClampedWeakShotsAreDroppedAndTheHatAddsAQuarter()
        {
            Build();
            gm.LoadLevel(0);
            StandIn.Frames(2);

            // A 50-pixel drag is too short: no velocity, no launch sound, and the timer keeps
            // running.
            Drag(new Vector2(540, 1000), new Vector2(540, 950));
            StandIn.Step();
            Assert.Equal(Vector3.zero, rb.linearVelocity);
            Assert.DoesNotContain("launch", StandIn.PlayedAudio);
            Assert.False(timer.IsTimerStopped);

            // A 1000-pixel downward drag gives full power, expected as an upward velocity of 1000
            // × Time.fixedDeltaTime, opposite the drag.
            Drag(new Vector2(540, 1000), new Vector2(540, 0));
            StandIn.Step();
            Assert.Equal(1000f * Time.fixedDeltaTime, rb.linearVelocity.y, 2);

            // With the hat taken, an upward drag launches downward at 1.25 × the full 1000.
            Enter("Hat");
            Drag(new Vector2(540, 0), new Vector2(540, 1000));
            StandIn.Step();
            Assert.Equal(-1250f * Time.fixedDeltaTime, rb.linearVelocity.y, 2);
        }

        [Fact]
        public void TheHatModeStaysOnWhileTheOtterIsInsideAPassableObstacle()
        {
            Build();
            gm.LoadLevel(0);
            Enter("Hat");
            Enter("Rock");
            // 11 s pass while the otter stays inside the rock; hat mode and the rock's trigger
            // state must both still hold.
            StandIn.Seconds(11f);
            Assert.True(gm.IsSantaHatModeActive);
            Assert.True(Part("Rock").isTrigger);

            // Once the otter has left, 0.6 s is enough for hat mode to end and the rock to become
            // solid again.
            Exit("Rock");
            StandIn.Seconds(0.6f);
            Assert.False(gm.IsSantaHatModeActive);
            Assert.False(Part("Rock").isTrigger);
        }

        [Fact]
        public void TheOnboardingLevelDoesNotReplaceARunningLevel()
        {
            Build();
            // The third level is running when onboarding is requested; the current index must stay
            // 2.
            gm.LoadLevel(2);
            gm.LoadOnboardingLevel();
            Assert.Equal(2, gm.CurrentLevelIndex);
        }
    }
}

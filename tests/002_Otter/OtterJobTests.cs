/*
 * Tests the otter slide game end to end through the handlers its buttons, inputs and physics call.
 * Each test builds the game with the shared base setup, loads a level by index, then drives it
 * with simulated mouse input, trigger entries and exits, and explicit time steps. It then checks
 * the visible UI, physics values, played sounds and saved PlayerPrefs. Level indexes start at zero
 * but levels are shown from one, so LoadLevel(1) gives "Level2(Clone)" titled "Level 2". Timer
 * values, camera zoom and power-up expiry depend on the Step, Frames and Seconds waits placed
 * between calls.
 */
using System.Collections.Generic;
using Advent.Core;
using OtterGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Advent.Tests.Otter
{
    /// <summary>The jobs of the otter slide game, through the handlers its buttons, inputs and physics call.</summary>
    public class OtterJobTests : OtterTest
    {
        [Fact]
        public void LevelSelectShowsSavedStarsLocksLaterLevelsAndATileLoadsItsLevel()
        {
            // An unlocked count of 2 leaves tiles[0] and tiles[1] open and tiles[2] locked. Stats
            // keys count from one, so "_1" belongs to tiles[0], which should show 2 stars.
            PlayerPrefs.SetInt("Otter_MaxUnlockedLevel", 2);
            PlayerPrefs.SetString("Otter_LevelStats_1", "{\"stars\":2,\"highScore\":300,\"bestTime\":50}");
            Build();
            StandIn.Seconds(1f);

            Assert.True(ui.levelSelect.gameObject.activeSelf);
            Assert.False(otter.activeSelf);
            Assert.False(menu.activeSelf);
            Assert.Equal(2, StarsShown(tiles[0].starDisplay));
            // The second level has no saved stats, so its tile shows zero stars while still being
            // playable.
            Assert.Equal(0, StarsShown(tiles[1].starDisplay));
            Assert.False(tiles[1].lockedDisplayParent.activeSelf);
            Assert.True(tiles[2].lockedDisplayParent.activeSelf);
            Assert.False(tiles[2].starDisplay.gameObject.activeSelf);
            // A locked tile hides its stars and shows its number counted from one, "3" for index
            // 2.
            Assert.Equal("3", tiles[2].lockedLevelNumberDisplay.text);

            // Tapping the locked tile must start nothing. Only the open second tile loads a level,
            // at index 1, and that closes the level select.
            tiles[2].startLevelButton.onClick.Invoke();
            Assert.False(gm.IsLevelActive);
            tiles[1].startLevelButton.onClick.Invoke();
            Assert.True(gm.IsLevelActive);
            Assert.Equal(1, gm.CurrentLevelIndex);
            Assert.False(ui.levelSelect.gameObject.activeSelf);
        }

        [Fact]
        public void LoadingALevelPlacesTheOtterAtItsStartAndShowsTheObjective()
        {
            Build();
            gm.LoadLevel(1);
            // Two frames let the load place the otter, the camera follow object and the timer
            // before they are read.
            StandIn.Frames(2);

            Assert.Equal("Level2(Clone)", Current.name);
            Assert.True(menu.activeSelf);
            Assert.True(flash.activeSelf);
            Assert.True(otter.activeSelf);
            Assert.Equal(new Vector3(0, -4, 0), otter.transform.position);
            Assert.Equal(RigidbodyInterpolation.Interpolate, rb.interpolation);
            // The follow object takes the otter's start x and y, with z set back to -10.
            Assert.Equal(new Vector3(0, -4, -10), follow.transform.position);
            Assert.True(timer.timerParent.activeSelf);
            Assert.Equal("00:00", timer.timerText.text);
            // The clock reads zero and stays stopped until the first shot.
            Assert.True(timer.IsTimerStopped);
            Assert.Equal(0, Score);
            Assert.Equal("Level 2", objective.levelTitleText.text);
            Assert.Equal("Collect all the items in 01:30 or less to earn 3 stars.", objective.levelText.text);
        }

        [Fact]
        public void DraggingAndReleasingShootsTheOtterOppositeToTheDragAndStartsTheTimer()
        {
            Build();
            // The camera zoom is wired to the drag events here, so the zoom-in on drag start and
            // zoom-out on release can be checked.
            drag.onDragStart.AddListener(follow.AnimateCameraSizeIn);
            drag.onDragEnd.AddListener(follow.AnimateCameraSizeOut);
            gm.LoadLevel(0);
            StandIn.Step();

            // Press at y 1000, then move down to 700. That is a 300 px pull downwards, which
            // should launch the otter straight up.
            Input.mousePosition = new Vector3(540, 1000);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Assert.Equal(DragAndShoot.DragState.Dragging, drag.CurrentState);
            Input.mousePosition = new Vector3(540, 700);
            StandIn.Seconds(0.5f);
            // While dragging, the trajectory line holds two points.
            Assert.Equal(2, drag.tl.lr.positionCount);
            // Half a second into the drag the camera has zoomed to size 6. Half a second after
            // release it is back at 8.
            Assert.Equal(6f, Camera.main.orthographicSize, 2);
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();

            // Release switches the state to Moving, counts one shot, clears the line, starts the
            // timer and plays the launch sound.
            Assert.Equal((DragAndShoot.DragState.Moving, 1), (drag.CurrentState, drag.totalShots));
            Assert.Equal(0, drag.tl.lr.positionCount);
            Assert.False(timer.IsTimerStopped);
            Assert.Contains("launchFast", StandIn.PlayedAudio);
            StandIn.Step();
            // 300 px of a 540 px full drag: 0.556 of the power, applied over one physics step, upwards.
            Assert.Equal(0f, rb.linearVelocity.x, 3);
            Assert.Equal(1000f * 300f / 540f * Time.fixedDeltaTime, rb.linearVelocity.y, 2);
            Assert.True(anim.stateVisuals[1].visual.activeSelf);

            StandIn.Seconds(0.5f);
            Assert.Equal(8f, Camera.main.orthographicSize, 2);
            // Slowing the otter to 0.1 is enough for the next step to end the move and zero its
            // velocity.
            rb.linearVelocity = new Vector3(0, 0.1f, 0);
            StandIn.Step();
            Assert.Equal(DragAndShoot.DragState.EndMove, drag.CurrentState);
            Assert.Equal(Vector3.zero, rb.linearVelocity);
        }

        [Fact]
        public void PickupsScoreAndApplyTheirEffects()
        {
            Build();
            gm.LoadLevel(0);
            gm.ShootTriggered();
            // The shot starts the clock, so 12 s pass before pickups. The fish below then leaves 2
            // s, which means it takes 10 s off.
            StandIn.Seconds(12f);
            var collected = 0;
            Current.transform.Find("Snowflake").GetComponent<Collectible>().onCollect.AddListener(() => collected++);

            // The same snowflake entered twice scores once: 30 points and a single onCollect call.
            Enter("Snowflake");
            Enter("Snowflake");
            Assert.Equal(30, Score);
            Assert.Equal(1, collected);
            Assert.Equal("collectSnowflake", StandIn.PlayedAudio[^1]);

            flash.SetActive(false);
            Enter("Fish");
            // The fish adds 150 (30 to 180), takes time off the clock and turns the flash object
            // back on.
            Assert.Equal(180, Score);
            Assert.Equal(2f, timer.CurrentTime, 1);
            Assert.True(flash.activeSelf);

            Enter("Hat");
            // The hat adds 300 and starts hat mode. Rocks become triggers drawn at alpha 100,
            // walls stay solid and holes are switched off.
            Assert.Equal(480, Score);
            Assert.True(gm.IsSantaHatModeActive);
            Assert.True(anim.santaHat.activeSelf);
            Assert.True(Part("Rock").isTrigger);
            Assert.False(Part("Wall").isTrigger);
            Assert.False(Part("Hole").enabled);
            Assert.Equal(new Color32(255, 255, 255, 100), (Color32)Current.transform.Find("Rock").GetComponent<SpriteRenderer>().color);
            // After 10.5 s the mode has ended, the hat is hidden, and rocks and holes are back to
            // normal.
            StandIn.Seconds(10.5f);
            Assert.False(gm.IsSantaHatModeActive);
            Assert.False(anim.santaHat.activeSelf);
            Assert.False(Part("Rock").isTrigger);
            Assert.True(Part("Hole").enabled);

            Enter("Present0");
            // One present adds 150 but does not finish this level, which needs Present0 and
            // Present1.
            Assert.Equal(630, Score);
            Assert.Equal("collectPresent", StandIn.PlayedAudio[^1]);
            Assert.True(gm.IsLevelActive);
        }

        [Fact]
        public void FallingInAHoleFloatsTheOtterThenPutsItBackAtTheStart()
        {
            Build();
            gm.LoadLevel(0);
            StandIn.Frames(2);
            // Moving the otter away from its start, with some speed, makes the later reset to (0,
            // -4, 0) and the zeroed velocity visible.
            otter.transform.position = new Vector3(3, 5, 0);
            rb.linearVelocity = new Vector3(4, 0, 0);

            Bump("Rock");
            Assert.Equal("hitRock1", StandIn.PlayedAudio[^1]);
            // The hole stops the otter, blocks drag input, hides the drag state and shows the
            // floating otter inside the hole.
            Bump("Hole");
            Assert.Equal("waterInSplash", StandIn.PlayedAudio[^1]);
            Assert.Equal(Vector3.zero, rb.linearVelocity);
            Assert.True(drag.ignoreDragInput);
            Assert.Equal(DragAndShoot.DragState.Hidden, drag.CurrentState);
            Assert.True(Current.transform.Find("Hole/Floating otter").gameObject.activeSelf);

            // After 1.6 s the otter is back at its start, the floating copy is hidden, drag works
            // again and the out splash plays.
            StandIn.Seconds(1.6f);
            Assert.Equal(new Vector3(0, -4, 0), otter.transform.position);
            Assert.False(Current.transform.Find("Hole/Floating otter").gameObject.activeSelf);
            Assert.False(drag.ignoreDragInput);
            Assert.Equal(DragAndShoot.DragState.Idle, drag.CurrentState);
            Assert.Equal("waterOutSplash", StandIn.PlayedAudio[^1]);
        }

        [Fact]
        public void FrictionZonesSlowTheOtterUntilItLeaves()
        {
            Build();
            gm.LoadLevel(0);
            StandIn.Frames(2);

            // Slush raises linear and angular damping to 5 and 2. Leaving it restores 0.5 and 0.1.
            Enter("Slush zone");
            Assert.Equal(5f, rb.linearDamping);
            Assert.Equal(2f, rb.angularDamping);
            Exit("Slush zone");
            Assert.Equal(0.5f, rb.linearDamping);
            Assert.Equal(0.1f, rb.angularDamping);
        }

        [Fact]
        public void CollectingEveryPresentWinsWithStarsPointsSavedStatsAndTheWinModal()
        {
            Build();
            var victories = 0;
            // Counts victory events so the test can check the win fires exactly once.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", _ => victories++);
            gm.LoadLevel(0);
            gm.ShootTriggered();
            // The shot starts the clock, so the 42.7 s wait becomes the completion time. It is
            // shown as 00:42 and saved as the best time.
            StandIn.Seconds(42.7f);

            Enter("Present0");
            Enter("Present1");
            // The wait lets the win sequence finish before the modal and saved stats are read.
            StandIn.Seconds(1.5f);

            Assert.False(gm.IsLevelActive);
            Assert.True(drag.ignoreDragInput);
            Assert.False(timer.timerParent.activeSelf);
            Assert.Equal(1, victories);
            // 2 presents (300) + 5 per whole second left of 60 (17).
            Assert.Equal(385, gm.currentStats.pointsEarned);
            Assert.Equal(3, gm.currentStats.starsEarned);
            var saved = Saved(1);
            Assert.Equal((3, 385), (saved.stars, saved.highScore));
            Assert.Equal(42.7f, saved.bestTime, 1);
            // After the first level is won, the unlocked count reads 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Otter_MaxUnlockedLevel"));

            Assert.True(win.gameObject.activeSelf);
            Assert.Equal(3, StarsShown(win.starDisplay));
            Assert.Equal("Level 1", win.levelTitleText.text);
            Assert.Equal("Time: 00:42\nBest Time: 00:42", win.completionTimeText.text);
            Assert.Equal("Score: 385\nHigh Score: 385", win.scoreText.text);
            Assert.True(win.nextLevelButtons.activeSelf);
            Assert.Equal(1f, win.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void NextPreviousAndRestartLoadFreshLevelsAndWrapAtTheEnds()
        {
            Build();
            gm.LoadLevel(0);
            Enter("Snowflake");
            var first = Current;

            // Restart destroys the current level copy. One step later the old reference compares
            // equal to null, the score is 0 and the index is unchanged.
            gm.RestartLevel();
            StandIn.Step();
            Assert.True(first == null);
            Assert.Equal(0, gm.CurrentLevelIndex);
            Assert.Equal(0, Score);

            gm.NextLevel();
            Assert.Equal("Level2(Clone)", Current.name);
            // Previous from index 0 stays at 0. Next from the last level, index 2, wraps to 0.
            gm.PreviousLevel();
            Assert.Equal(0, gm.CurrentLevelIndex);
            gm.PreviousLevel();
            Assert.Equal(0, gm.CurrentLevelIndex);
            gm.LoadLevel(2);
            gm.NextLevel();
            Assert.Equal(0, gm.CurrentLevelIndex);
        }

        [Fact]
        public void ExitAsksForConfirmationDuringALevelAndLeavesForTheHubOtherwise()
        {
            Build();
            gm.LoadLevel(0);
            // With a level active, exit opens the confirmation modal instead of leaving. Cancel
            // closes it and the level keeps running.
            ui.ExitButton();
            StandIn.Step();
            Assert.True(exitModal.gameObject.activeSelf);
            Assert.NotEqual("MainScene", SceneManager.GetActiveScene().name);
            exitModal.OnCancelButtonClicked();
            Assert.False(exitModal.gameObject.activeSelf);
            Assert.True(gm.IsLevelActive);

            gm.NewGame();
            // After NewGame, exit loads MainScene with no modal.
            ui.ExitButton();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void OnboardingLoadsTheFirstLevelWithDragBlockedAndClosingRestoresIt()
        {
            Build();
            // A later level is loaded first, so the test can see onboarding switch back to index
            // 0.
            gm.LoadLevel(1);
            gm.NewGame();
            var steps = new List<OnboardingStep>();
            var canvas = new GameObject("Onboarding");
            // Three inactive step objects under one canvas form the onboarding sequence.
            for (int i = 0; i < 3; i++) steps.Add(Child(canvas.transform, "Step" + i, false).AddComponent<OnboardingStep>());
            // The step rules get the drag controller, game manager and objective modal they act
            // on.
            var rules = Make<OtterStepRules>(setup: r => (r.otterDragController, r.otterGameManager, r.objectiveModal) = (drag, gm, objective.gameObject));
            var onboarding = Make<OnboardingManager>(setup: o =>
            {
                (Get<List<OnboardingStep>>(o, "OnboardingSteps")).AddRange(steps);
                Set(o, "OnboardingCanvas", canvas);
                Set(o, "stepRules", rules);
                // Finishing onboarding stores 1 under this key, as checked below.
                Set(o, "onboardingPlayerPrefKey", "OtterOnboarding");
            });
            StandIn.Step();
            Assert.True(onboarding.InProgress);
            Assert.False(gm.IsLevelActive);

            // The first step loads index 0 but hides the objective and blocks drag. A full drag
            // leaves the state Idle and the clock stopped.
            onboarding.NextStep();
            StandIn.Frames(2);
            Assert.Equal(0, gm.CurrentLevelIndex);
            Assert.True(gm.IsLevelActive);
            Assert.False(objective.gameObject.activeSelf);
            Assert.True(drag.ignoreDragInput);
            Drag(new Vector2(540, 1000), new Vector2(540, 600));
            Assert.Equal(DragAndShoot.DragState.Idle, drag.CurrentState);
            Assert.True(timer.IsTimerStopped);

            // Two more steps finish the three-step sequence. That saves the key, unblocks drag and
            // shows the objective for level 1.
            onboarding.NextStep();
            onboarding.NextStep();
            Assert.False(onboarding.InProgress);
            Assert.Equal(1, PlayerPrefs.GetInt("OtterOnboarding"));
            Assert.False(drag.ignoreDragInput);
            Assert.True(objective.gameObject.activeSelf);
            Assert.Equal("Level 1", objective.levelTitleText.text);
        }
    }
}

/*
 * Tests for the sleigh (HelicopterPlayer) and boat variants of the ski game, built on SkiTest's
 * Build with per-test player and controller setup. The first test wires the super-mode background
 * mover and bonus item launcher to the sleigh. It follows one run from flight, through Santa hat
 * mode and its bonus items, to a crash that shows the result popup and saves the high score. The
 * second test checks the fall rate under super gravity while the hat is worn. The third checks
 * boat lanes, lane-limited hits, pausing for settings and menu, and the end at zero health.
 */
using System.Linq;
using Advent.Core;
using SkiGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Ski
{
    public class FlyAndBoatTests : SkiTest
    {
        /// <summary>
        /// Builds an end handler whose result popup starts inactive, so tests can wait for it to
        /// appear and read the score line from its text child.
        /// </summary>
        SkiGameEndHandler EndHandler(out GameObject popup)
        {
            var p = popup = new GameObject("ResultPopup");
            popup.SetActive(false);
            return Make<SkiGameEndHandler>(setup: h => { h.gameResultPopup = p; h.scoreAndHighScoreText = Child(p.transform, "Text").AddComponent<TextMeshProUGUI>(); });
        }

        [Fact]
        public void SleighClimbsAndFalls_SantaHatFliesIntoTheCloudsWithBonusSnowflakes_CrashSavesTheHighScore()
        {
            Device("Desktop");
            var handler = EndHandler(out var popup);
            var pilot = new GameObject("Pilot");
            Build<SkiGameController, HelicopterPlayer>(p =>
            {
                // One health point, so the single tree hit at the end finishes the run.
                p.maxHealth = 1;
                // Normal and super flight share forces and gravity; only the velocity clamp
                // changes, from ±1 to ±2.
                p.elevateForce = 8f; p.gravity = -4f; p.maxVelocity = new Vector2(-1f, 1f);
                p.superElevateForce = 8f; p.superGravity = -4f; p.superMaxVelocity = new Vector2(-2f, 2f);
                p.bailoutAnimation = Child(p.transform, "Bailout").AddComponent<HelicopterPilotBailout>();
                p.bailoutAnimation.pilot = pilot; p.bailoutAnimation.launchSpeed = Vector3.up;
                p.pilotObjects = new[] { Child(p.transform, "Seated pilot") };
            }, g => g.gameEndHandler = handler);
            var sleigh = (HelicopterPlayer)Skier;
            var mover = Make<SuperHelicopterBGMove>(setup: m =>
            {
                m.gameController = Game; m.bgLayer = Make<ScrollingBackgroundSpriteLayer>();
                m.mainCamera = Make<Camera>(); m.bigClouds = Make<ParticleSystem>("Clouds");
                m.bgDescendCurve = m.cloudDescendCurve = m.bgAscendCurve = m.cloudAscendCurve = AnimationCurve.Linear(0, 0, 1, 1);
                m.enviroOffset = new Vector3(0, -20, 0); m.animationSpeed = 4f;
            });
            var launcher = Make<HelicopterBonusModeItemLauncher>(setup: l =>
            {
                l.superBGMover = mover; l.levelObjectManager = Objects;
                // Items spawn every 0.1 s and live 2 s; collecting 2 stores one super bonus item.
                l.spawnTime = 0.1f; l.objLifetime = 2f; l.objSpeed = 1f; l.superBonusItemCollectionThreshold = 2;
            });
            sleigh.superBGMover = mover; sleigh.superBGItemLauncher = launcher;
            object victory = null;
            // The listener captures the event object so the last assertion can check its type.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victory = e);
            StandIn.Step();

            // Half a second with no input leaves movementT at its starting 0.5.
            StandIn.Seconds(0.5f);
            Assert.Equal(0.5f, sleigh.movementT);  // no gravity before the first input
            Input.SetKey(KeyCode.Space, true);
            // Holding Space for 0.5 s climbs past 0.6; after release, gravity must bring it back
            // below that peak.
            StandIn.Seconds(0.5f);
            float top = sleigh.movementT;
            Assert.True(top > 0.6f);
            Input.SetKey(KeyCode.Space, false);
            StandIn.Seconds(0.6f);
            Assert.True(sleigh.movementT < top);

            // Touching the hat starts super mode at once: the mover's superMode flag, playing
            // clouds and the hat animation trigger.
            Spawn<SantaHat>("SANTAHAT").OnTriggerStay2D(sleigh.itemCollider);
            Assert.True(mover.superMode && mover.bigClouds.isPlaying);
            Assert.Contains("TriggerSantaHat", sleigh.animator.History);
            // StandIn.Until reports whether the condition came true, so each wait is asserted.
            Assert.True(StandIn.Until(() => launcher.launcherEnabled));
            // Once the launcher is on, the sleigh has moved to the middle of the sky.
            Assert.Equal(0.5f, sleigh.movementT);  // moved to the middle of the sky
            Assert.Equal(new Vector3(0, -30, 0), Game.startingLevelScrollPosition); // the level sinks below
            // Waits for at least two bonus items so two different ones can be collected.
            Assert.True(StandIn.Until(() => Object.FindObjectsOfType<BonusItem>().Length > 1));
            int score = Game.gameState.score;
            var bonus = Object.FindObjectsOfType<BonusItem>()[0];
            bonus.OnTriggerStay2D(sleigh.itemCollider);
            Object.FindObjectsOfType<BonusItem>().First(b => b != bonus).OnTriggerStay2D(sleigh.itemCollider);
            // Each snowflake adds 10, and reaching the threshold of 2 stores one super item.
            Assert.Equal(score + 20, Game.gameState.score);
            Assert.Equal(1, launcher.storedSuperBonusItems); // two snowflakes earn a super one
            Assert.True(StandIn.Until(() => Object.FindObjectsOfType<SuperBonusItem>().Length > 0));
            // Super mode lasts until the sleigh stops being invincible, and then the mover and
            // launcher both turn off.
            Assert.True(StandIn.Until(() => !sleigh.isInvincible));
            Assert.False(mover.superMode || launcher.launcherEnabled);

            Input.SetKey(KeyCode.Space, true);
            // With one health point this bump ends the game, starting the bailout and then the
            // result popup.
            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
            Assert.Contains("TriggerGameOver", sleigh.animator.History);
            Assert.True(pilot.activeSelf && !sleigh.pilotObjects[0].activeSelf);  // the pilot bails out
            Assert.True(StandIn.Until(() => popup.activeSelf));
            score = Game.gameState.score;
            // The high score is saved under HELICOPTER_HIGHSCORE_KEY, and the popup line repeats
            // the final score as the high score.
            Assert.Equal(score, PlayerPrefs.GetInt("HELICOPTER_HIGHSCORE_KEY"));
            Assert.Equal($"Score: {score} | High Score: {score}", popup.GetComponentInChildren<TMP_Text>().text);
            Assert.IsType<VictoryAnimationTriggeredEventArgs>(victory);
        }

        [Fact]
        public void SleighWearingTheSantaHatFallsBySuperGravityWhenInputIsReleased()
        {
            Device("Desktop");
            Build<SkiGameController, HelicopterPlayer>(p =>
            {
                // Gravity is −1 normally and −3 with the hat; the 5 s invincibility keeps super
                // mode on through the half second measured.
                p.elevateForce = p.superElevateForce = 8f; p.gravity = -1f; p.superGravity = -3f;
                p.maxVelocity = p.superMaxVelocity = new Vector2(-5f, 5f); p.invincibilityTime = 5f;
                p.bailoutAnimation = Child(p.transform, "Bailout").AddComponent<HelicopterPilotBailout>();
            });
            var sleigh = (HelicopterPlayer)Skier;
            StandIn.Step();
            Input.SetKey(KeyCode.Space, true);
            StandIn.Seconds(0.1f);
            Spawn<SantaHat>("SANTAHAT").OnTriggerStay2D(sleigh.itemCollider);
            // Space is released just after the hat is taken, so the measured half second is pure
            // fall.
            Input.SetKey(KeyCode.Space, false);
            StandIn.Step();
            Assert.True(sleigh.IsWearingSantaHat);

            float before = sleigh.velocity;
            StandIn.Seconds(0.5f);
            // Velocity changes by superGravity × time: −3 × 0.5 = −1.5, well inside the ±5 clamp.
            Assert.Equal(-3f * 0.5f, sleigh.velocity - before, 2); // superGravity per second
        }

        [Fact]
        public void BoatMovesBetweenLanesByDepth_CollidesOnlyInItsLane_PausesForEachOpenMenu_AndEnds()
        {
            Device("Desktop");
            var depth = ScriptableObject.CreateInstance<PlayAreaDepthProfile>();
            // Depth runs from y −4 (near, scale 1) to y 4 (far, scale 0.5); obstacles hit only
            // within 0.5 of the boat's lane.
            depth.minY = -4f; depth.maxY = 4f; depth.nearScale = 1f; depth.farScale = 0.5f; depth.laneCollisionBuffer = 0.5f;
            var expand = Make<ExpandUI>();
            var handler = EndHandler(out var popup);
            Build<BoatGameController, BoatPlayer>(p =>
            {
                // startT 0 puts the boat at the near end; at speed 2 with acceleration 100, 0.25 s
                // of Up moves movementT by about 0.5.
                p.depthProfile = depth; p.verticalSpeed = 2f; p.acceleration = p.deceleration = 100f; p.startT = 0f;
                p.leftMovementPosition = new Vector3(-6, 0, 0); p.rightMovementPosition = new Vector3(-6, 0, 0);
            }, g => { g.depthProfile = depth; g.gameEndHandler = handler; });
            var settings = new GameObject("Settings overlay");
            // The music player starts inactive under the settings overlay, and the overlay is
            // hidden only after the watcher exists.
            var menus = Make<PauseGameWhileMenuOpen>(setup: m => { m.settingsOverlay = settings; m.musicPlayerUI = Child(settings.transform, "Music player", false); });
            settings.SetActive(false);
            StandIn.Step();
            var boat = (BoatPlayer)Skier;
            Assert.Equal(-4f, boat.transform.position.y);  // the near end of the ramp
            Assert.Equal(1f, boat.transform.localScale.x);

            Input.SetKey(KeyCode.UpArrow, true);
            StandIn.Seconds(0.25f);
            Input.SetKey(KeyCode.UpArrow, false);
            StandIn.Step();
            // movementT ≈ 0.5 maps to y ≈ 0, halfway from −4 to 4, and scale ≈ 0.75, halfway from
            // 1 to 0.5.
            Assert.InRange(boat.movementT, 0.45f, 0.55f);
            Assert.InRange(boat.transform.position.y, -0.4f, 0.4f);
            Assert.InRange(boat.transform.localScale.x, 0.72f, 0.78f);  // farther away, smaller

            var rock = Spawn<Obstacle>("ROCK");
            // A rock 2 units above the boat is outside the 0.5 lane buffer; at 0.3 it is inside.
            rock.transform.position = new Vector3(0, boat.transform.position.y + 2f, 0);
            rock.OnCollisionStay2D(Bump());
            Assert.Equal(3, boat.health);                  // another lane
            rock.transform.position = new Vector3(0, boat.transform.position.y + 0.3f, 0);
            rock.OnCollisionStay2D(Bump());
            Assert.Equal(2, boat.health);                  // same lane
            StandIn.Seconds(0.1f);
            // The hit also bounces the boat back toward the near end.
            Assert.True(boat.movementT < 0.45f);           // bounced away
            var flake = Spawn<ItemPickup>("SNOWFLAKE");
            // The snowflake at y 4 is far from the boat's lane yet still counts.
            flake.transform.position = new Vector3(0, 4, 0);
            flake.OnTriggerStay2D(boat.itemCollider);
            Assert.Equal(10, Game.gameState.score);        // pickups count in any lane

            // Opening settings pauses with the Settings reason after one frame.
            settings.SetActive(true);
            StandIn.Step();
            var boats = (BoatGameController)Game;
            Assert.True(boats.isPaused && boats.IsPausedFor(BoatPauseReason.Settings));
            // Toggling pause while settings are open must not add the Menu reason; creating a
            // BoatGamePauseTrigger does, and it opens the ExpandUI.
            boats.TogglePause();
            Assert.False(boats.IsPausedFor(BoatPauseReason.Menu));  // the menu waits for the settings
            var trigger = Make<BoatGamePauseTrigger>();
            Assert.True(boats.IsPausedFor(BoatPauseReason.Menu) && expand.IsOpen);
            // Closing settings removes only its own reason, so the menu keeps the game paused.
            settings.SetActive(false);
            StandIn.Step();
            Assert.True(boats.isPaused);                   // the menu still holds it
            // Deactivating the trigger removes the last reason and closes the menu.
            trigger.gameObject.SetActive(false);
            Assert.False(boats.isPaused || expand.IsOpen);

            // Two more same-lane hits, 0.3 s apart, take health from 2 to 0.
            for (int hits = 0; hits < 2; hits++)
            {
                StandIn.Seconds(0.3f);
                rock.transform.position = boat.transform.position;
                rock.OnCollisionStay2D(Bump());
            }
            Assert.Equal(0, boat.health);
            Assert.Contains("TriggerGameOver", boat.animator.History);
            Assert.True(StandIn.Until(() => popup.activeSelf));
            // The boat saves under the same HELICOPTER_HIGHSCORE_KEY; the value is the 10 points
            // from the snowflake.
            Assert.Equal(10, PlayerPrefs.GetInt("HELICOPTER_HIGHSCORE_KEY"));
        }
    }
}

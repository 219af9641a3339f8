/*
 * Plays the Snowball Fight shooting game with its scene built in code. The constructor clears the
 * manager's static delegate fields, then makes the camera, player, an elf spawner and a thrower
 * spawner, the manager with difficulty and increment at 0, the InteractionManager, and the HUD
 * panels, and runs one frame. Clicks are set through Input and resolved against targets on
 * TargetLayer. A thrown ball's hit is the test calling OnTriggerEnter, and enemy hits on the
 * player go through Player's private handler. Tests that need throwing raise currentDifficulty and
 * ChanceToThrow themselves.
 */
using System;
using System.Linq;
using System.Reflection;
using Advent.Core;
using Advent.Games.SnowballFight;
using Advent.Games.SnowballFight.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Snowball Fight scene: camera, player, an elf and a thrower with their spawners, the managers and HUD panels.
    /// A thrown ball's arrival is the test calling OnTriggerEnter, as the engine would.</summary>
    public class SnowballFightTests : EngineTest
    {
        /// <summary>
        /// Targets and enemy balls go on layer 8, and the InteractionManager mask is 1 &lt;&lt; 8 =
        /// 256, so clicks only hit those.
        /// </summary>
        const int TargetLayer = 8;
        SnowballFightManager Manager;
        Player Player;
        Target_Elf Elf;
        Target_ThrowingSnowball Thrower;
        TargetSpawner ElfSpawner;
        Camera Cam;
        GameObject TapPanel, EndPanel;
        TextMeshProUGUI ScoreLabel, HitsLabel, EndScore, EndHits;
        Toggle[] Lives;
        GameObject BallPrefab;

        /// <summary>
        /// Every target gets a TargetLocation named "Loc" plus its own name, and the optional
        /// action adds fields for one kind of target.
        /// </summary>
        T Target<T>(string name, Vector3 at, Transform parent, Action<T> more = null) where T : Target => Make<T>(name, t =>
        {
            t.transform.position = at;
            t.gameObject.layer = TargetLayer;
            Set(t, "location", new GameObject("Loc" + name).AddComponent<TargetLocation>());
            Set(t, "animator", t.gameObject.AddComponent<Animator>());
            Set(t, "spriteRenderer", t.gameObject.AddComponent<SpriteRenderer>());
            Set(t, "collider", t.gameObject.AddComponent<BoxCollider>());
            more?.Invoke(t);
        }, parent);

        public SnowballFightTests()
        {
            // The static delegates survive between scenes, so they are cleared before a new
            // manager subscribes.
            foreach (var f in typeof(SnowballFightManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))) f.SetValue(null, null);
            Cam = Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            Player = Make<Player>("Player", p => { p.transform.position = new Vector3(0, -4, 0); p.gameObject.AddComponent<BoxCollider>().isTrigger = true; });
            BallPrefab = StandIn.Prefab("Snowball", g => { g.AddComponent<SnowBallPlayer>(); g.AddComponent<BoxCollider>(); });
            var enemy = StandIn.Prefab("EnemySnowball", g => { g.layer = TargetLayer; g.AddComponent<BoxCollider>().size = Vector3.one * 0.5f; g.AddComponent<SnowballEnemy>(); });
            ElfSpawner = Make<TargetSpawner>("Elves", s =>
            {
                // Zero delays let targets show as soon as the game starts.
                Set(s, "spawnDelay", Vector2.zero); Set(s, "delayBetweenSpawns", Vector2.zero);
                Elf = Target<Target_Elf>("Elf", new Vector3(-3, 1, 10), s.transform);
            });
            var set = new Target_ThrowingSnowball_ControllerSet();
            // "LocThrower" is the location name that Target gives the object named "Thrower".
            Set(set, "spawnTargetName", "LocThrower");
            Set(set, "controllers", Enumerable.Range(0, 7).Select(_ => new RuntimeAnimatorController()).ToList());
            Make<Target_ThrowingSnowballs_Spawner>("Friends", s =>
            {
                Set(s, "spawnDelay", Vector2.zero); Set(s, "delayBetweenSpawns", Vector2.zero);
                Set(s, "controllerSets", new System.Collections.Generic.List<Target_ThrowingSnowball_ControllerSet> { set });
                Thrower = Target<Target_ThrowingSnowball>("Thrower", new Vector3(3, 1, 10), s.transform, t =>
                {
                    Set(t, "snowballEnemyPrefab", enemy.GetComponent<SnowballEnemy>());
                    var hand = Child(t.transform, "Hand").transform;
                    // The hand's local z of -5 puts enemy balls at z 5, between the thrower at z
                    // 10 and the camera.
                    hand.localPosition = new Vector3(0, 0, -5);
                    Set(t, "snowballEnemySpawnPoint", hand);
                    Set(t, "cooldownThrowAfterHide", Vector2.zero);
                    t.ChanceToThrow = 0f;
                });
            });
            // Throwers stay at a throw chance of 0 unless a test raises the difficulty.
            Manager = Make<SnowballFightManager>(setup: m => { Set(m, "startingDifficulty", 0f); Set(m, "difficultyIncrement", 0f); });
            Make<InteractionManager>(setup: i =>
            {
                Set(i, "snowballPrefab", BallPrefab); Set(i, "player", Player.transform); Set(i, "targetLayers", (LayerMask)(1 << TargetLayer));
            });
            // Each label is a child object assigned to the panel field of the same name.
            TextMeshProUGUI Label(Component panel, string field) { var l = Child(panel.transform, field).AddComponent<TextMeshProUGUI>(); Set(panel, field, l); return l; }
            Make<Panel_Score>(setup: p => ScoreLabel = Label(p, "labelScore"));
            Make<Panel_Hits>(setup: p => HitsLabel = Label(p, "labelHits"));
            // Eight life toggles match the starting ChancesLeft of 8.
            Lives = Make<Panel_Chances>(setup: p => { for (int i = 0; i < 8; i++) Child(p.transform, "Life").AddComponent<Toggle>(); }).GetComponentsInChildren<Toggle>();
            TapPanel = Make<Panel_TapScreenToStart>().gameObject;
            EndPanel = Make<Panel_GameEnd>(setup: p => { EndScore = Label(p, "labelScore"); EndHits = Label(p, "labelHits"); }).gameObject;
            StandIn.Step();
        }

        void ClickAt(Vector3 world)
        {
            Input.mousePosition = Cam.WorldToScreenPoint(world);
            // The button is released without another frame, so the next frame sees it up.
            Input.SetKey(KeyCode.Mouse0, true); StandIn.Step(); Input.SetKey(KeyCode.Mouse0, false);
        }
        /// <summary>
        /// The click anywhere starts the game, and then the test waits until the elf is showing.
        /// </summary>
        void StartGame() { ClickAt(Vector3.zero); StandIn.Until(() => !Elf.isHidden); }
        SnowBallPlayer[] Balls => UnityEngine.Object.FindObjectsOfType<SnowBallPlayer>();
        SnowballEnemy NextEnemy() { StandIn.Until(() => UnityEngine.Object.FindObjectsOfType<SnowballEnemy>().Any()); return UnityEngine.Object.FindObjectsOfType<SnowballEnemy>().First(); }
        void HitPlayerWith(SnowballEnemy e) => Call(Player, "OnTriggerEnter", e.GetComponent<Collider>());
        /// <summary>
        /// Instantiates an enemy ball directly, without any thrower throwing it.
        /// </summary>
        SnowballEnemy Enemy() => UnityEngine.Object.Instantiate(Get<SnowballEnemy>(Thrower, "snowballEnemyPrefab"));
        void Arrive(Target t, SnowBallPlayer ball) => t.OnTriggerEnter(ball.GetComponent<Collider>());

        [Fact]
        public void ATapStartsTheGameAndTargetsPopUp()
        {
            Assert.True(TapPanel.activeSelf);
            Assert.False(Manager.GameStarted);
            ClickAt(Vector3.zero);
            Assert.True(Manager.GameStarted);
            Assert.False(TapPanel.activeSelf);
            // The starting click throws no snowball.
            Assert.Empty(Balls);
            StandIn.Seconds(1.2f);
            Assert.False(Elf.isHidden);
            Assert.True(Elf.Location.inUse);
            Assert.Contains("Show", Elf.GetComponent<Animator>().History);
        }

        [Fact]
        public void ASnowballThrownAtATargetScoresAHit()
        {
            StartGame();
            ClickAt(Elf.transform.position);
            var ball = Balls.Single();
            StandIn.Seconds(1.1f);
            // Within 1.1 s the ball has reached the elf's position.
            Assert.True((Elf.transform.position - ball.transform.position).magnitude < 0.01f);
            Arrive(Elf, ball);
            // One hit is worth 100 points.
            Assert.Equal((100, 1, "100", "1"), (Manager.PlayerScore, Manager.PlayerHits, ScoreLabel.text, HitsLabel.text));
            StandIn.Step();
            Assert.True(ball == null);
            Assert.True(StandIn.Until(() => Elf.isHidden));
            Assert.Contains(Elf.GetComponent<Animator>().History, s => s.StartsWith("Hit"));
        }

        [Fact]
        public void EnemySnowballsCanBeInterceptedOrCostALife()
        {
            // With difficulty 1 and a throw chance of 1, the thrower always throws.
            Set(Manager, "currentDifficulty", 1f);
            Thrower.ChanceToThrow = 1f;
            StartGame();
            var first = NextEnemy();
            // Clicking an enemy ball in flight destroys it and costs no life.
            ClickAt(first.transform.position);
            StandIn.Step();
            Assert.True(first == null);
            Assert.Equal(8, Manager.ChancesLeft);

            var second = NextEnemy();
            HitPlayerWith(second);
            StandIn.Step();
            Assert.True(second == null);
            // A ball reaching the player costs one life, and the score stays at 0.
            Assert.Equal((7, 0), (Manager.ChancesLeft, Manager.PlayerScore));
            Assert.Equal(7, Lives.Count(l => l.isOn));
        }

        [Fact]
        public void HeartGivesALifeAndSantaHatFreezesThrowing()
        {
            var (a, b) = (new GameObject("A").transform, new GameObject("B").transform);
            Target_FlyingPowerUp Flyer<T>() where T : Target_FlyingPowerUp => Target<T>(typeof(T).Name, Vector3.zero, null, t => { Set(t, "startTarget", a); Set(t, "endTarget", b); });
            var heart = Flyer<Target_FlyingPowerUp_Heart>();
            var hat = Flyer<Target_FlyingPowerUp_SantaHat>();
            StartGame();
            // The player loses a life first, so the heart's extra life shows as 7 back to 8.
            HitPlayerWith(Enemy());
            // DoLogicLoop sends the power-up on its flight between startTarget and endTarget.
            heart.DoLogicLoop();
            StandIn.Step();
            Arrive(heart, UnityEngine.Object.Instantiate(BallPrefab).GetComponent<SnowBallPlayer>());
            Assert.Equal((8, 8), (Manager.ChancesLeft, Lives.Count(l => l.isOn)));

            hat.DoLogicLoop();
            StandIn.Step();
            Arrive(hat, UnityEngine.Object.Instantiate(BallPrefab).GetComponent<SnowBallPlayer>());
            Assert.True(Manager.IsThrowingFrozen);
            HitPlayerWith(Enemy());
            // While throwing is frozen, an enemy ball costs no life.
            Assert.Equal(8, Manager.ChancesLeft);
            // The freeze lasts about five seconds.
            StandIn.Seconds(5.1f);
            Assert.False(Manager.IsThrowingFrozen);
        }

        [Fact]
        public void AThrowerFrozenWhileAboutToThrowHides()
        {
            var hat = Target<Target_FlyingPowerUp_SantaHat>("Hat", Vector3.zero, null, t => { Set(t, "startTarget", new GameObject("A").transform); Set(t, "endTarget", new GameObject("B").transform); });
            Set(Manager, "currentDifficulty", 1f);
            Thrower.ChanceToThrow = 1f;
            // A two-second cooldown after hiding keeps the thrower from showing again during the
            // check.
            Set(Thrower, "cooldownThrowAfterHide", new Vector2(2, 2));
            StartGame();
            Assert.True(StandIn.Until(() => !Thrower.isHidden));

            hat.DoLogicLoop();
            StandIn.Step();
            Arrive(hat, UnityEngine.Object.Instantiate(BallPrefab).GetComponent<SnowBallPlayer>());
            Assert.True(Manager.IsThrowingFrozen);

            // The thrower gets up to 240 frames to hide.
            Assert.True(StandIn.Until(() => Thrower.isHidden, 240));
            Assert.Contains("Hide", Thrower.GetComponent<Animator>().History);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<SnowballEnemy>());
        }

        [Fact]
        public void LosingTheLastLifeEndsTheGameAndSavesTheBest()
        {
            PlayerPrefs.SetInt("SnowballFightHighScore", 50);
            PlayerPrefs.SetInt("SnowballFightMostHits", 5);
            bool victory = false;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", _ => victory = true);
            StartGame();
            // The score is still 0 during these seven lost lives, so it stays 0.
            for (int i = 0; i < 7; i++) HitPlayerWith(Enemy());
            Manager.IncrementScore(300);
            Manager.IncrementHits(3);
            Assert.False(EndPanel.activeSelf);
            HitPlayerWith(Enemy());
            // 300 points minus the last life's 20-point loss leaves 280, which beats the stored
            // 50; 3 hits do not beat 5, so 5 is kept.
            Assert.Equal((280, 5), (PlayerPrefs.GetInt("SnowballFightHighScore"), PlayerPrefs.GetInt("SnowballFightMostHits")));
            Assert.True(EndPanel.activeSelf && victory);
            Assert.Equal("Score: 280\nHigh Score: 280", EndScore.text);
            StandIn.Seconds(1.2f);
            Assert.True(Elf.isHidden);
            // 1.2 s later the end panel is fully faded in and the elf is hidden.
            Assert.Equal(1f, EndPanel.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void PauseStopsTimeAndClicksAndOnboardingPausesARunningGame()
        {
            var paused = Make<Panel_GamePaused>(setup: p => Set(p, "canvasGroup", p.gameObject.AddComponent<CanvasGroup>()));
            var menu = Make<ExpandUI>();
            var onboarding = Make<SnowballFight_OnboardingStepRule>(setup: r => { Set(r, "tapScreenToStartGameObject", TapPanel); Set(r, "expandUiMenu", menu); });
            StartGame();
            Manager.TogglePause();
            // Pausing sets timeScale to 0 and makes the pause panel's CanvasGroup interactable.
            Assert.Equal((0f, true), (Time.timeScale, paused.GetComponent<CanvasGroup>().interactable));
            ClickAt(Elf.transform.position);
            // Clicks during a pause throw nothing.
            Assert.Empty(Balls);
            Manager.TogglePause();
            Assert.Equal(1f, Time.timeScale);

            // Preparing the onboarding pauses a running game, and closing it unpauses and shuts
            // the expanded menu.
            onboarding.PrepareOnboarding();
            Assert.True(Manager.IsPaused);
            menu.forceExpandUI(true);
            onboarding.CloseOnboarding();
            Assert.Equal((false, false), (Manager.IsPaused, menu.IsOpen));
        }

        [Fact]
        public void DebugModeGivesEndlessLivesAndShowsEveryTarget()
        {
            Make<TargetSpawnerDebugger>(setup: d => Set(d, "spawners", new System.Collections.Generic.List<TargetSpawner> { ElfSpawner }));
            StartGame();
            Manager.ToggleDebugMode();
            // Debug mode makes lives endless with int.MaxValue.
            Assert.Equal(int.MaxValue, Manager.ChancesLeft);
            StandIn.Seconds(1.5f);
            // With the debugger present, the elf hides and shows again within the next two
            // seconds.
            Assert.True(Elf.isHidden);
            StandIn.Seconds(2f);
            Assert.False(Elf.isHidden);
            Manager.ToggleDebugMode();
            // Leaving debug mode restores the 8 lives.
            Assert.Equal(8, Manager.ChancesLeft);
        }

        [Fact]
        public void AMissedClickThrowsNothingAndClicksWaitForTheCooldown()
        {
            StartGame();
            // A click at (0, 3) hits no target, so no ball is thrown.
            ClickAt(new Vector3(0, 3, 0));
            Assert.Empty(Balls);
            ClickAt(Elf.transform.position); // the miss still started the cooldown
            Assert.Empty(Balls);
            // After 0.4 s the cooldown is over and the next click throws.
            StandIn.Seconds(0.4f);
            ClickAt(Elf.transform.position);
            Assert.Single(Balls);
        }

        [Fact]
        public void DifficultyRisesEverySecondAndScoreNeverGoesNegative()
        {
            Set(Manager, "startingDifficulty", 0.15f);
            Set(Manager, "difficultyIncrement", 0.1f);
            // NewGame reads the starting difficulty set just before it.
            Manager.NewGame();
            Assert.Equal(0.15f, Manager.CurrentDifficulty, 3);
            StartGame();
            StandIn.Seconds(2.5f);
            // 0.15 plus three increments of 0.1 gives 0.45.
            Assert.Equal(0.45f, Manager.CurrentDifficulty, 3);
            // The thrower's throw chance follows the current difficulty.
            Assert.Equal(Manager.CurrentDifficulty, Thrower.ChanceToThrow, 3);
            Manager.IncrementScore(10);
            Manager.HitPlayer();
            // Losing a life from a score of 10 gives 0, not a negative score.
            Assert.Equal(0, Manager.PlayerScore);
        }

        [Fact]
        public void ATargetWithoutALocationLogsAnError()
        {
            Target<Target_Present>("Present", Vector3.zero, null, t => Set(t, "location", null));
            // A target whose location is null logs an error naming the target.
            Assert.Contains(StandIn.Log, l => l.Contains("[Target] Location has not been assigned to Present"));
        }
    }
}

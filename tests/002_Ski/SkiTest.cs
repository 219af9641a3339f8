/*
 * Assembles a ski, helicopter or boat scene out of new GameObjects so that a test can run the game
 * as a loaded scene would. The constructor wipes the game's static events and singleton and resets
 * the save data. Build then creates, in order, the player, SFX manager, difficulty manager, save
 * controller, screens, the level object manager with one pool per Templates entry, and the game
 * controller. Each callback runs after the defaults are set, so a test can override any of them.
 * Spawn and Bump hand tests pooled objects and the collision a hit would deliver.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SkiGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Tests.Ski
{
    /// <summary>Builds what a ski, helicopter or boat scene holds: player, managers, object pools, screens, results.</summary>
    public abstract class SkiTest : EngineTest
    {
        /// <summary>
        /// Build and BuildScreens set all of these, and they stay null until Build has run.
        /// </summary>
        protected SkiGameController Game;
        protected Player Skier;
        protected LevelObjectManager Objects;
        protected SkiGameDifficultyManager Difficulty;
        protected GameScreenController Screens;
        protected ResultsScreen Results;
        protected SkiGameWinModal WinModal;
        protected AwardModal Awards;
        protected GameObject StartText;

        protected SkiTest()
        {
            // The games keep their state in statics that outlive a scene: start each test with none.
            foreach (var (type, names) in new (Type, string[])[]
            {
                (typeof(SkiGameController), new[] { "instance", "OnReset", "OnPaused", "OnUnpaused", "OnPausingAllowedChanged" }),
                (typeof(Player), new[] { "OnPlayerMovementDetected" }), (typeof(LevelObject), new[] { "ReturnedToPool" }),
                (typeof(BonusItem), new[] { "OnBonusItemCollectedEvent" }),
            })
                foreach (var n in names) type.GetField(n, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
            // Replaces the achievement data, so scores and awards saved by an earlier test don't
            // reach this one.
            SkiGameSaveDataController.saveData = new GameAchievementData();
            // The private static showWinModal is forced back to false so a win modal flagged in
            // one test doesn't show in the next.
            typeof(ResultsScreen).GetField("showWinModal", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        /// <summary>
        /// 44100 samples at 44100 Hz on one channel makes a one-second mono clip that is not
        /// streamed.
        /// </summary>
        protected static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        /// <summary>
        /// Every template gets a SpriteRenderer, the LevelObject subtype T and a BoxCollider2D, and
        /// the optional setup runs last.
        /// </summary>
        static GameObject Template<T>(string name, Action<T> setup = null) where T : LevelObject => StandIn.Prefab(name, go =>
        {
            go.AddComponent<SpriteRenderer>();
            var o = go.AddComponent<T>();
            // The collider is a trigger only when the component is an ItemPickup or derives from
            // one, so obstacles keep a solid collider.
            go.AddComponent<BoxCollider2D>().isTrigger = o is ItemPickup;
            if (o is AnimatedItemPickup a) { a.animator = go.AddComponent<Animator>(); a.returnToPoolDelay = 0.1f; }
            // Pickups default to a value of 10. Setup runs after this, which is why the SuperBonus
            // template ends at 50 rather than 10.
            if (o is ItemPickup i) i.value = 10;
            setup?.Invoke(o);
        });

        /// <summary>The pools the level keys name; a test adds its own with <paramref name="more"/>.</summary>
        protected virtual Dictionary<string, GameObject> Templates() => new Dictionary<string, GameObject>
        {
            ["TREE"] = Template<Obstacle>("Tree"), ["ROCK"] = Template<Obstacle>("Rock"), ["SNOWMAN"] = Template<Obstacle>("Snowman"),
            ["PRESENT"] = Template<PresentPickup>("Present", p => p.soundToPlayKey = "PRESENT"),
            ["HEART"] = Template<HealthPickup>("Heart", h => h.soundToPlayKey = "HEART"),
            ["SANTAHAT"] = Template<SantaHat>("Hat", h => h.soundToPlayKey = "SANTA"),
            ["SNOWFLAKE"] = Template<ItemPickup>("Snowflake"), ["ERROR"] = Template<ItemPickup>("Error"),
            ["BONUS_SNOWFLAKE"] = Template<BonusItem>("Bonus"), ["SUPER_BONUS_SNOWFLAKE"] = Template<SuperBonusItem>("SuperBonus", s => s.value = 50),
        };

        /// <summary>The scene as loaded; its Start calls run on the first frame.</summary>
        protected void Build<TGame, TPlayer>(Action<TPlayer> player = null, Action<TGame> game = null, Action<LevelObjectManager> level = null)
            where TGame : SkiGameController where TPlayer : Player
        {
            // The player is tagged "Player" and given a Rigidbody2D and three separate
            // BoxCollider2Ds for hits, items and big items. Its timings are kept near 0.1 s so
            // states pass within a few frames.
            Skier = Make<TPlayer>("Player", p =>
            {
                p.gameObject.tag = "Player";
                p.gameObject.AddComponent<Rigidbody2D>();
                // Both sprite fields point at the same SpriteRenderer.
                p.playerSprite = p.playerSpriteRenderer = p.gameObject.AddComponent<SpriteRenderer>();
                p.hitCollider = p.gameObject.AddComponent<BoxCollider2D>();
                p.itemCollider = p.gameObject.AddComponent<BoxCollider2D>();
                p.itemColliderBig = p.gameObject.AddComponent<BoxCollider2D>();
                p.animator = p.gameObject.AddComponent<Animator>();
                p.maxHealth = 3; p.moveSpeed = 1f; p.fakeSpeedChangeRate = 1f;
                // These lane positions at x = -5 and 5 match the designer's X bounds set below.
                p.leftMovementPosition = new Vector3(-5, 5, 0); p.rightMovementPosition = new Vector3(5, 5, 0);
                p.jumpStartTime = p.jumpHoldTime = p.jumpExitTime = p.jumpRecoveryTime = 0.1f;
                p.stunTime = p.stunRecoveryTime = 0.1f; p.stunColor = Color.red;
                p.snowballModeWait = 0.1f; p.rollOffScreenTime = 0.2f; p.offsetDistance = 3f;
                p.invincibilityTime = 0.5f; p.invincibilityMercyTime = 0.2f; p.invincibilityMoveSpeed = 2f;
                player?.Invoke(p);
            });
            Make<SkiGameSFXManager>(setup: s =>
            {
                // obstacleHit is a list, so the hit clip is added to it, while the collect sounds
                // are single clips.
                s.sfxCollection.obstacleHit.Add(Clip("hit"));
                s.sfxCollection.heartCollect = Clip("heart"); s.sfxCollection.presentCollect = Clip("present"); s.sfxCollection.santaHatCollect = Clip("santa");
            });
            Difficulty = Make<SkiGameDifficultyManager>(setup: d =>
            {
                // Scroll speed runs linearly from 0.5 at 0 to 1 at 1, for example 0.75 at 0.5. The
                // player-speed and jump-duration curves stay flat at 0.
                d.scrollSpeedCurve = AnimationCurve.Linear(0, 0.5f, 1, 1f);
                d.playerSpeedCurve = AnimationCurve.Linear(0, 0, 1, 0);
                d.jumpDurationCurve = AnimationCurve.Linear(0, 0, 1, 0);
                d.runTimeInterval = 5f; d.currentDifficultyLevelIncreaseOverTime = 1f; d.currentDifficultyIncreaseOnJump = 2f;
                // itemTable names only "HEART", which has to match a pool key from Templates.
                d.itemsCollectionInterval = 3; d.itemTable = new[] { "HEART" };
            });
            Make<SkiGameSaveDataController>();
            Screens = BuildScreens();

            var levelGo = new GameObject("Level");
            // The level object stays inactive while it is configured. Its components' Awake and
            // OnEnable therefore run only at the SetActive below, once the pools, storage,
            // designer and game controller all exist.
            levelGo.SetActive(false);
            Objects = levelGo.AddComponent<LevelObjectManager>();
            var entries = new List<LevelObjectManager.PoolEntry>();
            // Each template key becomes a pool of the same name that starts with 2 instances, so
            // keys added by an override of Templates get pools too.
            foreach (var kv in Templates())
                entries.Add(new LevelObjectManager.PoolEntry { name = kv.Key, pool = new LevelObjectPool { template = kv.Value, startingAmount = 2 } });
            Objects.poolEntries = entries.ToArray();
            Objects.storageTransform = new GameObject("Storage").transform;
            var designer = levelGo.AddComponent<LevelDesigner>();
            designer.levelSetBoundsX = new Vector2(-5, 5); designer.levelSetBoundsY = new Vector2(0, -4);
            Objects.levelDesigner = designer;
            // The level callback runs while the object is still inactive, so anything it changes
            // is in place before the manager wakes.
            level?.Invoke(Objects);

            StartText = new GameObject("Press to start");
            Game = Make<TGame>("SkiGameController", c =>
            {
                // There are two levels: Easy covers scores 0 to 500 at scroll speed 0.5, and Hard
                // starts at 500 at speed 1. These are the two ends of the difficulty scroll curve.
                c.difficultyLevels = new[]
                {
                    new DifficultyLevel { name = "Easy", startingScore = 0, maxScore = 500, scrollSpeed = 0.5f },
                    new DifficultyLevel { name = "Hard", startingScore = 500, maxScore = 100000, scrollSpeed = 1f },
                };
                c.levelObjectManager = Objects; c.gameScreenController = Screens; c._startGameText = StartText;
                // The level scrolls from y = -10 up to y = 10.
                c.startingLevelScrollPosition = new Vector3(0, -10, 0); c.endingLevelScrollPosition = new Vector3(0, 10, 0);
                c.fastScrollSpeed = 1f; c.scrollSpeedSmoothRate = 1f; c.firstSetHeadStart = 0.2f; c.maxZDepth = 10f;
                // The two present types, worth 100 and 200 points, line up with the two present
                // indicators built in BuildScreens.
                c.presents = new[] { new PresentTypeData { name = "Red", pointValue = 100 }, new PresentTypeData { name = "Blue", pointValue = 200 } };
                game?.Invoke(c);
            });
            // Activated last, after the game controller has been made.
            levelGo.SetActive(true);
        }

        /// <summary>
        /// Builds the screen transition and a results screen with a win modal, present indicators,
        /// a trophy and an award modal, then a screen controller over Title, Game and Results.
        /// </summary>
        GameScreenController BuildScreens()
        {
            var transition = Make<ScreenTransition>(setup: t =>
            {
                t.fadeOverlay = Child(t.transform, "Fade").AddComponent<Image>();
                t.darkeningOverlay = Child(t.transform, "Darken").AddComponent<Image>();
                t.fadeEffectSnowParticles = Child(t.transform, "Snow").AddComponent<ParticleSystem>();
                t.renderCamera = Child(t.transform, "SnowCamera").AddComponent<Camera>();
                t.renderImage = Child(t.transform, "SnowImage").AddComponent<RawImage>();
                t.fadeTime = 0.2f; t.snowwait = 0.1f;
            });
            Results = Make<ResultsScreen>("Results", r =>
            {
                r.id = "Results";
                WinModal = Child(r.transform, "WinModal", false).AddComponent<SkiGameWinModal>();
                WinModal.gameObject.AddComponent<CanvasGroup>();
                WinModal.highScoreLine = Child(WinModal.transform, "HighScore").AddComponent<TextMeshProUGUI>();
                r.winModal = WinModal;
                var indicators = new List<PresentCollectedIndicator>();
                // Builds one indicator per present type, with presentIndex 0 and 1 set through
                // Set.
                for (int i = 0; i < 2; i++)
                {
                    var ind = Child(r.transform, "Present" + i).AddComponent<PresentCollectedIndicator>();
                    ind.gameObject.AddComponent<Image>();
                    ind.hiddenColor = Color.black; ind.opaqueColor = Color.white;
                    Set(ind, "presentIndex", i);
                    indicators.Add(ind);
                }
                var trophy = Child(r.transform, "Trophy").AddComponent<Trophy>();
                trophy.gameObject.AddComponent<Image>();
                trophy.hiddenColor = Color.black; trophy.opaqueColor = Color.yellow; trophy.achievementCountThreshold = 1;
                // The trophy shares the indicator array with the presents and uses an achievement
                // threshold of 1.
                indicators.Add(trophy);
                r.presentIndicators = indicators.ToArray();
                Awards = Child(r.transform, "Awards", false).AddComponent<AwardModal>();
                Awards.highScoreLine = Child(Awards.transform, "HighScore").AddComponent<TextMeshProUGUI>();
                // The award modal gets seven check objects, Check0 to Check6.
                Awards.awardChecks = new GameObject[7];
                for (int i = 0; i < 7; i++) Awards.awardChecks[i] = Child(Awards.transform, "Check" + i);
            });
            return Make<GameScreenController>("Screens", s =>
            {
                s.screenTransition = transition;
                // The order is Title, Game, then the Results screen built above with id "Results".
                s.gameScreens = new GameScreen[] { Screen("Title"), Screen("Game"), Results };
            });
        }

        /// <summary>
        /// Gives a bare GameScreen the same name and id.
        /// </summary>
        static GameScreen Screen(string id) => Make<GameScreen>(id, s => s.id = id);

        /// <summary>Takes an object out of its pool, as the level designer does when it places a set.</summary>
        protected T Spawn<T>(string key) where T : LevelObject => (T)Objects.GetPoolEntryByName(key).pool.GetInstanceFromPool();

        /// <summary>What the engine hands an object the player's body bumps into.</summary>
        protected Collision2D Bump() => new Collision2D { collider = Skier.hitCollider };
    }
}

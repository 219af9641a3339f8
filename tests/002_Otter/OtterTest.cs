/*
 * Base for the otter tests. Build assembles the scene by hand with EngineTest helpers: sounds, the
 * otter puck with its drag shot, trajectory line and animation, then the camera, timer, level
 * select, modals and UI manager. Last comes the GameManager, given up to three level prefabs, and
 * one frame is stepped so all of them start. The otter and every object the GameManager references
 * exist before it is made. Enter, Exit and Bump call the engine's physics message methods by
 * reflection, Drag feeds mouse input over three frames, and Saved reads per-level JSON stats from
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Advent.Core;
using OtterGame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Advent.Tests.Otter
{
    /// <summary>The otter scene as its objects join it: camera, otter puck, game manager, UI, sounds and three level prefabs.</summary>
    public abstract class OtterTest : EngineTest
    {
        /// <summary>
        /// Filled by Build and read by the tests; they stay null until Build runs.
        /// </summary>
        protected GameManager gm;
        protected UIManager ui;
        protected Timer timer;
        protected GameObject otter, menu, flash;
        protected Rigidbody rb;
        protected SphereCollider otterCollider;
        protected DragAndShoot drag;
        protected OtterAnimationController anim;
        protected CameraFollowController follow;
        protected LevelSelectTile[] tiles;
        protected WinModal win;
        protected ObjectiveModal objective;
        protected ConfirmModal exitModal;

        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test's
        /// Build.
        /// </summary>
        protected OtterTest()
        {
            // Both singletons outlive a scene.
            GameManager.Instance = null;
            SoundManager.Instance = null;
        }

        /// <summary>
        /// Creates a named child holding a TextMeshProUGUI; every text field the UI scripts read is
        /// made this way.
        /// </summary>
        static TMP_Text Text(Transform parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// The object is deactivated before T is added, so Unity holds back T's Awake and setup can
        /// fill its fields first; the modals built this way start hidden.
        /// </summary>
        static T Inactive<T>(string name, Action<T> setup) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup(c);
            return c;
        }

        /// <summary>
        /// Three containers, each with an Image child, exist before StarDisplay is added on the
        /// parent.
        /// </summary>
        static StarDisplay Stars(Transform parent)
        {
            var go = Child(parent, "Stars");
            for (int i = 0; i < 3; i++)
            {
                var container = Child(go.transform, "Star" + i);
                Child(container.transform, "Image").AddComponent<Image>();
                container.AddComponent<StarContainer>();
            }
            return go.AddComponent<StarDisplay>();
        }

        /// <summary>
        /// Counts lit stars by whether each container's Image is active; passing true lets
        /// GetComponentInChildren also find inactive images, which unlit stars have.
        /// </summary>
        protected static int StarsShown(StarDisplay d)
            => d.starContainers.Count(c => c.GetComponentInChildren<Image>(true).gameObject.activeSelf);

        /// <summary>
        /// Pickups sit at height 3, spread along x, with a trigger sphere so Part can find a
        /// collider and Enter can deliver OnTriggerEnter.
        /// </summary>
        static void Pickup(GameObject level, string name, CollectibleType type, float x)
        {
            var go = Child(level.transform, name);
            go.transform.position = new Vector3(x, 3, 0);
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Collectible>().type = type;
        }

        /// <summary>
        /// The obstacle script is added first, then a sphere collider and a sprite renderer are
        /// added and handed to its fields in one assignment.
        /// </summary>
        static T Block<T>(GameObject level, string name, ObstacleType type) where T : Obstacle
        {
            var go = Child(level.transform, name);
            var o = go.AddComponent<T>();
            (o.type, o.collider, o.spriteRenderer) = (type, go.AddComponent<SphereCollider>(), go.AddComponent<SpriteRenderer>());
            return o;
        }

        /// <summary>A level prefab: start point, two presents, fish, hat, snowflake, rock, wall, hole and a friction zone.</summary>
        static Level LevelPrefab(string name, float timeLimit) => StandIn.Prefab(name, go =>
        {
            var level = go.AddComponent<Level>();
            level.timeLimit = timeLimit;
            // The start point is at (0, −4, 0), below the row of pickups at height 3.
            level.startPoint = Child(go.transform, "Start").transform;
            level.startPoint.position = new Vector3(0, -4, 0);
            Pickup(go, "Present0", CollectibleType.Present, -2);
            Pickup(go, "Present1", CollectibleType.Present, 2);
            Pickup(go, "Fish", CollectibleType.Fish, 0);
            Pickup(go, "Hat", CollectibleType.SantaHat, 1);
            Pickup(go, "Snowflake", CollectibleType.Snowflake, -1);
            Block<Obstacle>(go, "Rock", ObstacleType.Rock);
            Block<Obstacle>(go, "Wall", ObstacleType.Wall);
            var hole = Block<Hole>(go, "Hole", ObstacleType.Hole);
            hole.otterFloatingVisual = Child(hole.transform, "Floating otter", false);
            var zone = Child(go.transform, "Slush zone");
            zone.AddComponent<SphereCollider>().isTrigger = true;
            zone.AddComponent<FrictionTrigger>();
        }).GetComponent<Level>();

        protected void Build(int levels = 3)
        {
            Make<EventSystem>();
            // The SFX player gets an AudioSource prefab through its interruptableSFXPrefab field.
            Make<SFXPlayer>(setup: p => Set(p, "interruptableSFXPrefab", StandIn.Prefab("Source", go => go.AddComponent<AudioSource>())));
            Make<OtterGame.SoundManager>(setup: s =>
            {
                // Every private AudioClip field on SoundManager gets a generated mono clip of 4410
                // samples at 44100 Hz, a tenth of a second, so each sound it plays has a clip.
                foreach (var f in s.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(AudioClip)))
                    f.SetValue(s, AudioClip.Create(f.Name, 4410, 1, 44100, false));
            });

            // The otter stays inactive until every component below is wired, so their Awake and
            // OnEnable run only when their fields are already set.
            otter = new GameObject("Otter");
            otter.SetActive(false);
            rb = otter.AddComponent<Rigidbody>();
            (rb.linearDamping, rb.angularDamping, rb.interpolation) = (0.5f, 0.1f, RigidbodyInterpolation.Interpolate);
            otterCollider = otter.AddComponent<SphereCollider>();
            var line = Child(otter.transform, "Line");
            line.AddComponent<LineRenderer>();
            var tl = line.AddComponent<TrajectoryLine>();
            tl.tip = Child(line.transform, "Tip").AddComponent<SpriteRenderer>();
            drag = otter.AddComponent<DragAndShoot>();
            (drag.rb, drag.tl, drag.puckTrail) = (rb, tl, Child(otter.transform, "Trail"));
            drag.puckTrail.AddComponent<TrailRenderer>();
            (drag.minMaxPower, drag.maxDrag, drag.power, drag.minDrag) = (new Vector2(0.1f, 1f), 0.5f, 1000f, 0.2f);
            otter.AddComponent<OtterCollisionHandler>();
            var visual = Child(otter.transform, "Visual");
            anim = otter.AddComponent<OtterAnimationController>();
            (anim.dragAndShoot, anim.visualRoot, anim.santaHat) = (drag, visual.transform, Child(visual.transform, "Santa hat"));
            Set(anim, "SantaPowerTrails", new List<ParticleSystem> { Child(visual.transform, "Trail").AddComponent<ParticleSystem>() });
            // Adds one state visual each for Idle and Moving, each a child named after its state.
            foreach (var state in new[] { DragAndShoot.DragState.Idle, DragAndShoot.DragState.Moving })
                anim.stateVisuals.Add(new OtterAnimationController.StateVisual { state = state, visual = Child(visual.transform, state + " sprite") });
            otter.SetActive(true);

            // The MainCamera tag lets Camera.main find it; the follow controller tracks the otter,
            // zooming between sizes 8 and 6.
            Make<Camera>("Main Camera", c =>
            {
                c.tag = "MainCamera";
                follow = c.gameObject.AddComponent<CameraFollowController>();
                (follow.target, follow.outSize, follow.inSize, follow.zoomInSpeed, follow.zoomOutSpeed) = (otter.transform, 8f, 6f, 0.3f, 0.3f);
            });

            // The timer text sits inside a "Clock" child that is the timer's parent object.
            timer = Make<Timer>(setup: t => { t.timerParent = Child(t.transform, "Clock"); t.timerText = Text(t.timerParent.transform, "Time"); });
            var select = Make<LevelSelectScreen>("LevelSelect");
            // Three level-select tiles numbered 1 to 3 go under the select screen, each with a
            // button, a star display, number texts and a locked overlay.
            tiles = Enumerable.Range(1, 3).Select(n => Make<LevelSelectTile>("Tile" + n, t =>
            {
                t.levelNumber = n;
                t.startLevelButton = t.gameObject.AddComponent<Button>();
                t.starDisplay = Stars(t.transform);
                (t.levelNumberDisplay, t.lockedLevelNumberDisplay) = (Text(t.transform, "Number"), Text(t.transform, "LockedNumber"));
                t.lockedDisplayParent = Child(t.transform, "Locked");
            }, select.transform)).ToArray();
            // Both modals are created inactive; the UIManager gets them as objects to show.
            objective = Inactive<ObjectiveModal>("ObjectiveModal", o => (o.levelTitleText, o.levelText) = (Text(o.transform, "Title"), Text(o.transform, "Body")));
            win = Inactive<WinModal>("WinModal", w =>
            {
                w.starDisplay = Stars(w.transform);
                // These fields are set by name, so each string must match a WinModal field name.
                foreach (var f in new[] { "levelTitleText", "levelText", "completionTimeText", "scoreText" }) Set(w, f, Text(w.transform, f));
                (w.nextLevelButtons, w.lastLevelButtons) = (Child(w.transform, "Next"), Child(w.transform, "Last"));
                Set(w, "canvasGroup", w.gameObject.AddComponent<CanvasGroup>());
            });
            exitModal = Inactive<ConfirmModal>("ExitModal", _ => { });
            ui = Make<UIManager>(setup: u =>
            {
                (u.timer, u.scoreDisplay, u.levelSelect) = (timer, Text(u.transform, "Score"), select);
                (u.objectiveModal, u.winModal, u.exitModal) = (objective.gameObject, win.gameObject, exitModal);
                u.sceneNavigation = Make<SceneNavigationComponent>();
            });

            menu = new GameObject("Level menu");
            flash = new GameObject("Bloom");
            // The GameManager is made last, so every object its setup references already exists.
            gm = Make<GameManager>(setup: g =>
            {
                Set(g, "menuObjects", new List<GameObject> { menu });
                (g.uiManager, g.timer, g.cameraFollow, g.otterPlayer) = (ui, timer, follow, otter.transform);
                (g.collisionHandler, g.coinCollectBloomEffect) = (otter.GetComponent<OtterCollisionHandler>(), flash);
                // Level i gets a limit of 30 × (i + 1) seconds, so 60, 90 and 120 s; levels: 0
                // leaves the list empty.
                for (int i = 1; i <= levels; i++) g.levelPrefabs.Add(LevelPrefab("Level" + i, 30f * (i + 1)));
            });
            // One frame lets every component made above start before a test acts.
            StandIn.Step();
        }

        /// <summary>
        /// Reads GameManager's private current level instance by reflection.
        /// </summary>
        protected Level Current => Get<Level>(gm, "currentLevelInstance");
        /// <summary>
        /// Finds the named part directly under the loaded level and returns its collider; every
        /// pickup, obstacle and the zone has one.
        /// </summary>
        protected Collider Part(string name) => Current.transform.Find(name).GetComponent<Collider>();
        /// <summary>
        /// Parses the score text as an integer, so the display must hold a plain number.
        /// </summary>
        protected int Score => int.Parse(ui.scoreDisplay.text);

        /// <summary>Sends a physics message to every script on the object, as the engine does.</summary>
        static void Message(GameObject go, string message, object arg)
        {
            // Looks up the method by name on each script, public or not, and calls it with the one
            // argument; scripts without it are skipped.
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(mb, new[] { arg });
        }

        /// <summary>The otter enters or leaves a trigger: both sides hear it.</summary>
        protected void Enter(string part) { Message(otter, "OnTriggerEnter", Part(part)); Message(Part(part).gameObject, "OnTriggerEnter", otterCollider); }
        /// <summary>
        /// The otter hears the message first, then the part; each receives the other's collider, as
        /// the engine passes it.
        /// </summary>
        protected void Exit(string part) { Message(otter, "OnTriggerExit", Part(part)); Message(Part(part).gameObject, "OnTriggerExit", otterCollider); }
        /// <summary>The otter bumps into a solid collider.</summary>
        protected void Bump(string part) { Message(otter, "OnCollisionEnter", new Collision { collider = Part(part) }); }

        /// <summary>Presses the mouse, drags and releases, a frame each.</summary>
        protected static void Drag(Vector2 from, Vector2 to)
        {
            Input.mousePosition = from;
            Input.SetKey(KeyCode.Mouse0, true);
            // Each Step shows DragAndShoot one stage on its own frame: the press, then the move,
            // then the release.
            StandIn.Step();
            Input.mousePosition = to;
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
        }

        /// <summary>
        /// Stats are stored under a key ending in the one-based level number; a missing key falls
        /// back to "{}", which parses to default stats.
        /// </summary>
        protected static LevelStats Saved(int level) => JsonUtility.FromJson<LevelStats>(PlayerPrefs.GetString("Otter_LevelStats_" + level, "{}"));
    }
}

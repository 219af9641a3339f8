/*
 * Sets up a fishing scene for tests and replays a round's events on it. Fishdef, Item and
 * NewCatalog build the catalog data that Build takes. Build creates the animation, journal, game,
 * button, UI, super reel and popup components from that catalog, wires each one by field name
 * through Set, and then steps one frame. The journal gets one entry per catalog item, in fish,
 * treasure and rubbish order. CastAndBite, FinishCatch and Round call the handlers an animation
 * would fire, in the order a real round fires them. Dispose fails the test if the log holds an
 * exception, and Saved reads the persisted journal data back.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Core.Books;
using Advent.Games.FishingGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.FishingGame
{
    /// <summary>Builds what the fishing scene holds (managers, buttons, super reel panel, journal book, popup) and plays a round's animation events.</summary>
    public abstract class FishingTest : EngineTest
    {
        /// <summary>
        /// Handles to the built scene for the tests to drive and inspect; each is null until Build
        /// has run.
        /// </summary>
        protected FishingGameCatalog Catalog;
        protected FishingGameManager Game;
        protected FishingGameAnimationManager Anim;
        protected FishingGameUIManager UI;
        protected FishingGameJournalManager Journal;
        protected ReelButton ReelBtn;
        protected SuperReelButton SuperBtn;
        protected FishingGameButton CastBtn;
        protected SuperReel Super;
        /// <summary>
        /// FishMeter sits on the fish marker and HitMeter on the hit area of the super reel track.
        /// </summary>
        protected FishingMeter FishMeter, HitMeter;
        protected CatchNotification Popup;
        protected TextMeshProUGUI PopupText, TriesText, TimeText;
        /// <summary>
        /// Rod and FishAnim go to the animation manager as its rod and caught-fish animators.
        /// Surfacing is its only surfacing animator, and CastAndBite watches it for the Surface
        /// trigger.
        /// </summary>
        protected Animator Rod, FishAnim, Surfacing;
        protected SurfacingFish Fish;
        protected Book Book;
        protected ConfirmModal ResetModal;
        protected JournalEntry[] Entries;
        /// <summary>
        /// Handed to the journal as its silhouette material, so a test can check whether an entry
        /// image uses it.
        /// </summary>
        protected Material Silhouette = new Material { name = "silhouette" };

        /// <summary>
        /// Every fish gets the same length range (10 to 40), weight range (0.1 to 2) and EASY
        /// animations, so fish differ only by name and odds. Odds default to 1. The animator
        /// controller is named after the fish, so a test can tell which item's controller was
        /// applied.
        /// </summary>
        protected static FishDefinition Fishdef(string name, int odds = 1) => new FishDefinition
        {
            name = name, catchOdds = odds, minLength = 10, maxLength = 40, minWeight = 0.1f, maxWeight = 2f,
            catchAnimationType = FishingAnimationType.EASY, releaseAnimationType = FishingAnimationType.EASY,
            animatorController = new AnimatorOverrideController { name = name },
        };

        /// <summary>
        /// Builds a treasure or rubbish item with only its name, odds and a controller named after
        /// it; every other field keeps its default.
        /// </summary>
        protected static T Item<T>(string name, int odds = 1) where T : FishableObject, new()
            => new T { name = name, catchOdds = odds, animatorController = new AnimatorOverrideController { name = name } };

        /// <summary>
        /// The three ints are the category odds. Items are sorted into lists by runtime type and
        /// keep their given order within each list. For example, NewCatalog(1, 0, 0, Fishdef("A"),
        /// Item&lt;RubbishDefinition&gt;("R")) gives fishes [A], no treasures and rubbish [R]. An
        /// item of any other FishableObject subtype lands in none of the lists.
        /// </summary>
        protected static FishingGameCatalog NewCatalog(int fish, int treasure, int rubbish, params FishableObject[] items)
        {
            var c = ScriptableObject.CreateInstance<FishingGameCatalog>();
            c.fishOdds = fish; c.treasureOdds = treasure; c.rubbishOdds = rubbish;
            c.fishes = items.OfType<FishDefinition>().ToList();
            c.treasures = items.OfType<TreasureDefinition>().ToList();
            c.rubbish = items.OfType<RubbishDefinition>().ToList();
            return c;
        }

        /// <summary>
        /// Creating the object with typeof(RectTransform) makes its transform a RectTransform, so
        /// the cast holds. SetParent with false keeps the local layout under the parent. A null
        /// parent leaves the object at the root.
        /// </summary>
        static RectTransform RectGO(string name, Transform parent, float w, float h)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            if (parent != null) rt.SetParent(parent, false);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        /// <summary>
        /// Every button gets a Button, an Image and two sprites named "on" and "off". The optional
        /// callback runs last, so a button subtype adds its own fields after the common ones.
        /// </summary>
        T Btn<T>(string name, System.Action<T> more = null) where T : FishingGameButton => Make<T>(name, b =>
        {
            Set(b, "button", b.gameObject.AddComponent<Button>());
            Set(b, "image", b.gameObject.AddComponent<Image>());
            Set(b, "enabledSprite", new Sprite { name = "on" });
            Set(b, "disabledSprite", new Sprite { name = "off" });
            more?.Invoke(b);
        });

        /// <summary>The scene as loaded; Start runs on the first frame.</summary>
        protected void Build(FishingGameCatalog catalog, int cooldown = 3, float biteOdds = 100f, float superMeterHeight = 64f)
        {
            Catalog = catalog;
            Rod = new GameObject("Rod").AddComponent<Animator>();
            FishAnim = new GameObject("CaughtFish").AddComponent<Animator>();
            Fish = Make<SurfacingFish>("SurfacingFish");
            // The animator is added to the SurfacingFish object itself, so Fish and the animator
            // that CastAndBite watches share one GameObject.
            Surfacing = Fish.gameObject.AddComponent<Animator>();
            Anim = Make<FishingGameAnimationManager>(setup: a =>
            {
                Set(a, "animator", Rod); Set(a, "fishAnimator", FishAnim); Set(a, "surfacingFishAnimators", new[] { Surfacing });
            });

            // Journal: a book with two spreads, one plain entry per catalog item on page 2, and the reset modal.
            var bookUI = new BookUIElements
            {
                coverPage = RectGO("Cover", null, 10, 10), backCoverPage = RectGO("Back", null, 10, 10),
                bookGameObject = new GameObject("Spread"),
                leftPagePosition = RectGO("Left", null, 10, 10), rightPagePosition = RectGO("Right", null, 10, 10),
                nextButton = new GameObject("Next").AddComponent<Button>(), prevButton = new GameObject("Prev").AddComponent<Button>(),
            };
            // Two BookPage children under each of the left and right page positions give four
            // pages in all.
            foreach (var side in new[] { bookUI.leftPagePosition, bookUI.rightPagePosition })
                for (int i = 0; i < 2; i++) RectGO("Page", side, 10, 10).gameObject.AddComponent<BookPage>();
            Book = Make<Book>("Journal", b => b.bookUI = bookUI);
            ResetModal = Make<ConfirmModal>("ResetModal");
            // The reset modal starts hidden.
            ResetModal.gameObject.SetActive(false);
            // Each entry takes its item's name and has one image plus its own count and stats
            // texts. Entries follow the catalog's fish, treasure and rubbish order.
            Entries = catalog.fishes.Cast<FishableObject>().Concat(catalog.treasures).Concat(catalog.rubbish).Select(o => new JournalEntry
            {
                name = o.name, bookPage = 2, image = new[] { new GameObject(o.name).AddComponent<Image>() },
                count = new GameObject("Count").AddComponent<TextMeshProUGUI>(), stats = new GameObject("Stats").AddComponent<TextMeshProUGUI>(),
            }).ToArray();
            Journal = Make<FishingGameJournalManager>(setup: j =>
            {
                Set(j, "journalEntries", Entries); Set(j, "book", Book); Set(j, "silhouetteMaterial", Silhouette); Set(j, "resetConfirmModal", ResetModal);
            });

            // The game is made after the animation manager and journal because its setup hands
            // both to it. Bite odds default to 100.
            Game = Make<FishingGameManager>(setup: g =>
            {
                Set(g, "animationManager", Anim); Set(g, "journalManager", Journal); Set(g, "fishingCatalog", catalog); Set(g, "fishBiteOdds", biteOdds);
            });

            CastBtn = Btn<FishingGameButton>("Cast");
            ReelBtn = Btn<ReelButton>("Reel", b => Set(b, "superReelImage", new Sprite { name = "super" }));
            SuperBtn = Btn<SuperReelButton>("SuperReel", b =>
            {
                // Cooldown defaults to 3. The progress image, animator and canvas group all sit on
                // the button's own object.
                Set(b, "cooldown", cooldown); Set(b, "progressImage", b.gameObject.AddComponent<Image>());
                Set(b, "animator", b.gameObject.AddComponent<Animator>()); Set(b, "cg", b.gameObject.AddComponent<CanvasGroup>());
            });
            UI = Make<FishingGameUIManager>(setup: u =>
            {
                Set(u, "castButton", CastBtn); Set(u, "reelButton", ReelBtn); Set(u, "superReelButton", SuperBtn);
            });

            // Super reel panel: a 400-high track with the moving hit area and fish marker.
            var track = RectGO("Track", null, 50, 400);
            // The hit area's height defaults to 64 on the 400-high track, against 32 for the fish
            // marker.
            var hitRect = RectGO("HitArea", track, 50, superMeterHeight);
            var fishRect = RectGO("FishMarker", track, 50, 32);
            var hitArea = hitRect.gameObject.AddComponent<HitArea>();
            Set(hitArea, "fishRect", fishRect); Set(hitArea, "hitAreaImage", hitRect.gameObject.AddComponent<Image>());
            // Each meter is given its own RectTransform as the rect it moves.
            HitMeter = hitRect.gameObject.AddComponent<FishingMeter>(); Set(HitMeter, "meterRect", hitRect);
            FishMeter = fishRect.gameObject.AddComponent<FishingMeter>(); Set(FishMeter, "meterRect", fishRect);
            TriesText = new GameObject("Tries").AddComponent<TextMeshProUGUI>();
            TimeText = new GameObject("Time").AddComponent<TextMeshProUGUI>();
            Super = Make<SuperReel>(setup: s =>
            {
                Set(s, "superReel", track); Set(s, "superReelCG", track.gameObject.AddComponent<CanvasGroup>());
                Set(s, "hitArea", hitArea); Set(s, "hitAreaMeter", HitMeter); Set(s, "fishMeter", FishMeter);
                var info = RectGO("Info", null, 10, 10);
                Set(s, "superReelInfo", info); Set(s, "superReelInfoCG", info.gameObject.AddComponent<CanvasGroup>());
                Set(s, "timeText", TimeText); Set(s, "triesText", TriesText);
            });

            PopupText = new GameObject("PopupText").AddComponent<TextMeshProUGUI>();
            Popup = Make<CatchNotification>(setup: p =>
            {
                p.gameObject.AddComponent<RectTransform>();
                Set(p, "notificationText", PopupText); Set(p, "fishingCatalog", catalog);
                // Each comment pool holds one line: its own name followed by "!". The popup text
                // then shows which pool was drawn from; for example, the noCatch pool gives
                // "noCatch!".
                foreach (var pool in new[] { "noCatch", "lostCatch", "smallCatch", "mediumCatch", "largeCatch", "treasure", "christmas", "rubbish" })
                    Set(p, pool + "Comments", new[] { pool + "!" });
            });
            // One frame runs after everything is wired, so the components begin with all their
            // references set.
            StandIn.Step();
        }

        /// <summary>Cast, let the cast animation end, wait for the rolled surfacing and its bite animation event.</summary>
        protected void CastAndBite()
        {
            UI.Cast();
            // Fires the end-of-cast event by hand, in place of the rod animation.
            Anim.OnCastComplete();
            // Steps frames until the surfacing animator receives Surface. With low bite odds this
            // may take several frames; the assertion fails if Until gives up.
            Assert.True(StandIn.Until(() => Surfacing.GetTrigger("Surface")));
            // Clears the trigger so a later CastAndBite waits for a fresh Surface instead of
            // seeing this one still set.
            Surfacing.ResetTrigger("Surface");
            Fish.Bite();
        }

        /// <summary>The catch animation's events: the fight ends, then the catch completes.</summary>
        protected void FinishCatch()
        {
            // The fight has to end before the catch completes, the same order the catch animation
            // fires them in.
            Anim.OnFightingOver();
            Anim.OnCatchComplete();
        }

        protected void Round()
        {
            CastAndBite();
            // A plain reel between the bite and the catch; no super reel is used.
            ReelBtn.Reel();
            FinishCatch();
        }

        /// <summary>No handler may have thrown inside the frame loop.</summary>
        public override void Dispose()
        {
            // The log is read before base teardown. The assertion comes after base.Dispose, so
            // cleanup still runs when the assertion fails.
            var errors = StandIn.Log.Where(l => l.StartsWith("Exception")).ToList();
            base.Dispose();
            Assert.Empty(errors);
        }

        /// <summary>
        /// Reads the "FishingGameSaveData" PlayerPrefs key. When nothing has been saved, the
        /// default JSON parses to an empty list.
        /// </summary>
        protected List<JournalSaveData> Saved()
            => JsonUtility.FromJson<JournalJSONData>(PlayerPrefs.GetString("FishingGameSaveData", "{\"savedData\":[]}")).savedData;
    }
}

/*
 * Drives the main scene's components one at a time. Each test builds the objects a scene would
 * hold with the base class's helpers, steps frames through StandIn, then checks what is active,
 * the colours and positions, PlayerPrefs and the played audio. Expectations that depend on the
 * date are worked out from Today rather than fixed, so the assertions hold on any calendar day.
 * BuildCamera and Prompt are shared builders. The onboarding test reuses BuildCamera so that its
 * rules move the real scrolling camera.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The main scene: day/night and date visibility, camera zoom and parallax, the daily prompt, onboarding.</summary>
    public class MainSceneTests : HomebaseTest
    {
        /// <summary>
        /// An opaque two-key gradient that mixes the colours linearly, so evaluating black to white
        /// at 0.5 gives (0.5, 0.5, 0.5, 1), which the noon assertion relies on.
        /// </summary>
        static Gradient Fade(Color from, Color to)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return g;
        }

        /// <summary>
        /// A shop gated on a day, with an active "Closed" child to show before the day and an
        /// inactive "Open" child to show after it; the test reads which of the two the component
        /// left active.
        /// </summary>
        static MainsceneHideUntilDay Shop(int day) => Make<MainsceneHideUntilDay>("Shop " + day, m =>
        {
            m.hideUntilDay = day;
            m.ShowBeforeBauble = new List<GameObject> { Child(m.transform, "Closed") };
            m.ShowAfterBauble = new List<GameObject> { Child(m.transform, "Open", false) };
        });

        [Fact]
        public void DayNightTintsFollowTheTimeOfDayAndDecorShowsByDate()
        {
            // Marking day 25's activity as visited is what lets window 25 show untinted white
            // before its day comes; window 24 depends only on the date.
            DateModel.instance.visitedActivity(25);
            var window24 = Make<TintUntilDay>("Window 24", t => { t.gameObject.AddComponent<SpriteRenderer>(); t.tintUntilDay = 24; });
            var window25 = Make<TintUntilDay>("Window 25", t => { t.gameObject.AddComponent<SpriteRenderer>(); t.tintUntilDay = 25; });
            var cycle = Make<DayNightCycle>("Day Night", d =>
            {
                d.backgroundGradient = Fade(Color.black, Color.white);
                d.windowGradient = Fade(Color.blue, Color.yellow);
                d.backgroundArray = new List<SpriteRenderer> { Sprite(d.transform, "Hills") };
                d.windowArray = new List<SpriteRenderer> { window24.GetComponent<SpriteRenderer>(), window25.GetComponent<SpriteRenderer>() };
                d.SunMoon = Child(d.transform, "SunMoon");
                d.Moon = Child(d.SunMoon.transform, "Moon");
            });
            var stars = Make<HideDayNight>("Stars");
            var (shop24, shop25) = (Shop(24), Shop(25));
            var eve = Make<MainsceneChristmasEve>("Sleigh");
            // One step runs Start on every component before the slider is touched.
            StandIn.Step();

            cycle.UIControl(0.5f); // the slider: noon
            // Through Fade's linear mix, the hills turn grey at 0.5; the sun-moon pivot turns half
            // of 360 degrees to 180, while the moon keeps 0 and so stays upright.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), cycle.backgroundArray[0].color);
            Assert.Equal(180f, cycle.SunMoon.transform.eulerAngles.z, 3);
            Assert.Equal(0f, cycle.Moon.transform.eulerAngles.z, 3);
            Assert.Equal(Color.white, window25.GetComponent<SpriteRenderer>().color); // its day's activity was visited
            Assert.Equal(Today > 24, window24.dayReached);
            // While day 24 is still to come, window 24 stays tinted, and its colour follows the
            // window gradient at the slider time: halfway from blue to yellow.
            if (Today <= 24) Assert.Equal(Color.Lerp(Color.blue, Color.yellow, 0.5f), window24.GetComponent<SpriteRenderer>().color);
            // CheckTime takes an hour range: noon falls inside 8 to 18, while 0.9 of the day falls
            // after 18.
            Assert.True(cycle.CheckTime(new Vector2(8, 18)));
            cycle.UIControl(0.9f);
            Assert.False(cycle.CheckTime(new Vector2(8, 18)));
            StandIn.Seconds(0.2f); // manual mode keeps the slider's time
            Assert.Equal(new Color(0.9f, 0.9f, 0.9f, 1f), cycle.backgroundArray[0].color);

            // The stars follow DateModel's night flag, not the slider, so the expected value is
            // read from the model.
            Assert.Equal(DateModel.instance.isNight(), stars.gameObject.activeSelf);
            Assert.Equal(Today > 24, shop24.ShowAfterBauble[0].activeSelf);
            Assert.Equal(Today <= 24, shop24.ShowBeforeBauble[0].activeSelf);
            Assert.True(shop25.ShowAfterBauble[0].activeSelf && !shop25.ShowBeforeBauble[0].activeSelf);
            // The sleigh shows only on 24 December.
            Assert.Equal(Today == 24, eve.gameObject.activeSelf);
        }

        /// <summary>
        /// A plain holder, so that tests can reach each piece BuildCamera wires together.
        /// </summary>
        class MainCamera { public MainSceneScrollingCamera scroll; public Camera cam; public ParalaxHelper paralax; public BaubleManager baubles; public GameObject menu, upsell; }

        /// <summary>The main scene's camera with its parallax layers, the bauble manager and the objects hidden while zoomed in.</summary>
        static MainCamera BuildCamera()
        {
            Make<EventSystem>();
            var m = new MainCamera { menu = Make<Transform>("Menu").gameObject, upsell = Make<Transform>("UpsellButton").gameObject };
            m.baubles = Make<BaubleManager>("Baubles", b => Set(b, "showWhenZoomed", new List<GameObject> { Child(b.transform, "Close Up", false) }));
            m.scroll = Make<MainSceneScrollingCamera>("Main Camera", c =>
            {
                c.gameObject.tag = "MainCamera";
                m.cam = c.gameObject.AddComponent<Camera>();
                m.cam.orthographicSize = 5.4f;
                c.paralax = m.paralax = c.gameObject.AddComponent<ParalaxHelper>();
                // The parallax helper and the camera's current and maximum bounds all share the
                // same 40-unit X range, so clamping and the parallax offset agree.
                m.paralax.worldBoundsX = c.worldBoundsX = c.worldMaximumBoundsX = new Vector2(-20, 20);
                c.worldBoundsY = c.worldMaximumBoundsY = new Vector2(10, -10);
                m.paralax.level1margin = 2f;
                // The parallax layers are root objects, so their positions don't depend on the
                // camera's transform.
                m.paralax.level1 = Child(null, "level1");
                m.paralax.level2 = Child(null, "level2");
                m.paralax.level3 = Child(null, "level3");
                m.paralax.level4 = Child(null, "level4");
                c.baubleManager = m.baubles;
                c.zoomMultipler = new Vector3(0.1f, 0.2f, 0.3f);
                // These objects hide while zoomed; on zoom-out the upsell button comes back only
                // when the calendar isn't unlocked, as the locked-phone test checks.
                c.ObjectsToHideOnZoom = new List<GameObject> { m.menu, m.upsell };
                c._zoom_AudioClip = Clip("zoom");
                c.zoomLimits = new Vector2(0, -3.1f);
            });
            return m;
        }

        [Fact]
        public void CameraZoomsInAndOutDrivingTheParallaxAndTheBaubles()
        {
            Sfx();
            AccessControl.SetFullCalendarExperienceUnlock();
            var m = BuildCamera();
            m.cam.transform.position = new Vector3(100, 0, -10); // dragged past the right edge
            StandIn.Frames(2);
            // The orthographic size is the half-height, so the half-width is aspect × 5.4 and the
            // camera is clamped to 20 minus that; for a 16:9 view this is 20 − 9.6 = 10.4.
            Assert.Equal(20 - m.cam.aspect * 5.4f, m.cam.transform.position.x, 3);
            Assert.Equal(2f, m.paralax.level1.transform.position.x, 3); // full scroll: the whole margin

            // A zoom plays the zoom clip once, hides the menu and the upsell button, and sets the
            // bauble manager zoomed at once, before the animation ends.
            m.scroll.Zoom();
            Assert.Equal(new[] { "zoom" }, StandIn.PlayedAudio);
            Assert.False(m.menu.activeSelf || m.upsell.activeSelf);
            Assert.True(m.baubles.IsZoomed);
            StandIn.Seconds(0.5f);
            m.scroll.Zoom(); // still zooming: ignored
            StandIn.Seconds(0.6f);
            // 0.5 s plus 0.6 s covers the whole zoom-in, so the camera has reached the helper's
            // minimum orthographic size.
            Assert.Equal(m.paralax.minMaxZoom.x, m.cam.orthographicSize, 3);
            Assert.Equal(-4.2f, m.cam.transform.position.y, 3);
            Assert.Equal(0.2f, m.paralax.level1multiplier, 3);

            // Zooming out shows the menu again at once, but the baubles stay zoomed until the
            // zoom-out animation has finished.
            m.scroll.Zoom();
            Assert.True(m.menu.activeSelf && !m.upsell.activeSelf); // unlocked: no upsell button
            Assert.True(m.baubles.IsZoomed); // until the zoom-out ends
            StandIn.Seconds(1.1f);
            // After 1.1 s the camera is at the maximum size and the level-1 parallax multiplier is
            // back at 0.48.
            Assert.Equal(m.paralax.minMaxZoom.y, m.cam.orthographicSize, 3);
            Assert.False(m.baubles.IsZoomed);
            Assert.Equal(0.48f, m.paralax.level1multiplier, 3);
        }

        [Fact]
        public void ZoomingOutOnALockedPhoneBringsTheUpsellButtonBack()
        {
            Sfx();
            // Without SetFullCalendarExperienceUnlock the phone counts as locked, so zooming out
            // restores the upsell button as well as the menu.
            var m = BuildCamera();
            StandIn.Step();
            m.scroll.Zoom();
            StandIn.Seconds(1.1f);
            Assert.False(m.upsell.activeSelf);
            m.scroll.Zoom();
            Assert.True(m.menu.activeSelf && m.upsell.activeSelf);
        }

        /// <summary>
        /// Builds the prompt canvas with 25 inactive prompts, one per December day in day order,
        /// and a hidden reminder panel for 1 December.
        /// </summary>
        static DailyPromptCanvas Prompt() => Make<DailyPromptCanvas>("Daily Prompt", c =>
        {
            c.menuButton = Make<ExpandUI>("Menu Button");
            c.firstDecemberReminderModal = Child(c.transform, "Reminder", false).AddComponent<OnboardingPanel>();
            c.dailyPromptModal = new GameObject("Prompt Modal", typeof(RectTransform));
            c.overlay = Child(c.transform, "Overlay");
            c.invisibleOverlay = Child(c.transform, "Invisible Overlay", false);
            c.UpsellPrefab = StandIn.Prefab("Upsell Canvas");
            c.todayDate = Child(c.transform, "Date").AddComponent<TextMeshProUGUI>();
            c.dailyPrompts = Enumerable.Range(1, 25).Select(d => Child(c.transform, "Prompt " + d, false)).ToArray();
            c.lockedText = Child(c.transform, "Locked", false);
        });

        [Fact]
        public void DailyPromptShowsOnceADayAfterOnboarding()
        {
            // GENERAL_ONBOARDING is still unset, so no modal shows.
            Assert.False(Prompt().dailyPromptModal.activeSelf); // general onboarding not done yet
            PlayerPrefs.SetInt("GENERAL_ONBOARDING", 1);
            var p = Prompt();
            StandIn.Frames(2);
            int day = Today;
            // The prompt is expected from 2 December until Christmas has passed; on day 1 the
            // reminder modal shows instead.
            bool prompting = day >= 2 && !DateModel.instance.isPastChristmas();
            Assert.Equal(prompting, p.dailyPromptModal.activeSelf);
            Assert.Equal(day == 1, p.firstDecemberReminderModal.gameObject.activeSelf);
            if (prompting)
            {
                // Showing the prompt stores the day under LAST_DAY_PROMPT_SEEN, and that is what
                // keeps a second visit on the same day from prompting again.
                Assert.Equal(day, PlayerPrefs.GetInt("LAST_DAY_PROMPT_SEEN"));
                // Only the day's prompt is active; the array starts at day 1, so day d sits at
                // index d − 1.
                Assert.Equal(new[] { p.dailyPrompts[day - 1] }, p.dailyPrompts.Where(d => d.activeSelf));
                // Any English ordinal suffix is accepted inside the sup tags.
                Assert.Matches($"^Today is the {day}<sup>(st|nd|rd|th)</sup> of December\\.$", p.todayDate.text);
                Assert.True(p.lockedText.activeSelf); // not unlocked: the prompt says how
            }

            NextVisit();
            p = Prompt(); // the same day: not again
            Assert.False(p.dailyPromptModal.activeSelf);
            p.LearnMoreUpsell(); // a phone opens the upsell in the app
            // LearnMoreUpsell instantiates the upsell prefab, and exactly one clone must then
            // exist.
            Assert.Single(Named("Upsell Canvas(Clone)"));
        }

        [Fact]
        public void DailyPromptDateReadsWithOneSpaceOnTheSecondAndTwentySecond()
        {
            var p = Prompt();
            AccessControl.SetFullCalendarExperienceUnlock();
            // Days 2 and 22 both take "nd"; the modal is expected 1300 wide for the one-digit day
            // and 1400 for the two-digit day, 615 high in both cases.
            foreach (var (day, width) in new[] { (2, 1300f), (22, 1400f) })
            {
                // currentDay is written through reflection, so both days are tested whatever the
                // real date is.
                Set(p, "currentDay", day);
                p.ShowDailyPromptModal();
                Assert.Equal($"Today is the {day}<sup>nd</sup> of December.", p.todayDate.text);
                Assert.Equal(new Vector2(width, 615f), ((RectTransform)p.dailyPromptModal.transform).sizeDelta);
            }
        }

        [Fact]
        public void OnboardingFirstRunEndsByScrollingAndGoingOnToTheHomebase()
        {
            Sfx();
            var m = BuildCamera();
            MainSceneOnboardingRules rules = null;
            GameObject lastModal = null;
            // An onboarding manager with two steps, whose last modal holds an OnboardingPanel; the
            // rules get their manager, camera, flag keys, scroll target and last modal through
            // reflection.
            var manager = Make<OnboardingManager>("Onboarding", o =>
            {
                var canvas = Child(o.transform, "Canvas", false);
                var steps = new List<OnboardingStep> { Child(canvas.transform, "Step 1", false).AddComponent<OnboardingStep>(), Child(canvas.transform, "Step 2", false).AddComponent<OnboardingStep>() };
                lastModal = steps[1].gameObject;
                new GameObject("Panel", typeof(RectTransform), typeof(OnboardingPanel)).transform.SetParent(lastModal.transform, false);
                rules = o.gameObject.AddComponent<MainSceneOnboardingRules>();
                foreach (var (field, value) in new (string, object)[] { ("onboardingManager", o), ("ssCamera", m.scroll), ("MainSceneOnboardingFlag", "MainSceneOnboarding"),
                    ("HomebaseOnboardingFlag", "HomebaseOnboarding"), ("onboardingLastStepScrollPosition", new Vector3(5, -2, -10)), ("lastStepModal", lastModal) })
                    Set(rules, field, value);
                Set(o, "OnboardingCanvas", canvas);
                Set(o, "OnboardingSteps", steps);
                Set(o, "stepRules", rules);
                // The manager's key is the same as the rules' main-scene flag, so finishing the
                // rules also marks the manager's onboarding as done.
                Set(o, "onboardingPlayerPrefKey", "MainSceneOnboarding");
            });
            StandIn.Step();
            // Onboarding is in progress after the first frame because the MainSceneOnboarding pref
            // is not yet set.
            Assert.True(manager.InProgress);
            manager.NextStep();
            rules.OnboardingLastStep(); // the last step's show event
            // The last modal stays hidden while the camera scrolls to the configured position,
            // then shows after about a second with the camera exactly there.
            Assert.False(lastModal.activeSelf);
            StandIn.Seconds(1.1f);
            Assert.True(lastModal.activeSelf);
            Assert.Equal(new Vector3(5, -2, -10), m.cam.transform.position);

            // Finishing stores 1 under the main-scene key and 0 under the homebase key (the −1
            // default proves a value was written), then loads the homebase scene.
            rules.OnboardingLastStepFinished();
            StandIn.Step();
            Assert.Equal(1, PlayerPrefs.GetInt("MainSceneOnboarding"));
            Assert.Equal(0, PlayerPrefs.GetInt("HomebaseOnboarding", -1)); // the homebase onboarding still to come
            Assert.Equal(SceneNavigator.homebaseScene.sceneName, SceneManager.GetActiveScene().name);
        }
    }
}

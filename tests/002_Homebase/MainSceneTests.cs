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
    /// <summary>The main scene: day/night tints and date visibility, camera zoom and parallax, the daily prompt, onboarding.</summary>
    public class MainSceneTests : HomebaseTest
    {
        static Gradient Fade(Color from, Color to)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return g;
        }

        [Fact]
        public void DayNightTintsFollowTheTimeOfDayAndDecorShowsByDate()
        {
            DateModel.instance.visitedActivity(25);
            var plainWindow = Make<TintUntilDay>("Window 24", t => { t.gameObject.AddComponent<SpriteRenderer>(); t.tintUntilDay = 24; });
            var visitedWindow = Make<TintUntilDay>("Window 25", t => { t.gameObject.AddComponent<SpriteRenderer>(); t.tintUntilDay = 25; });
            var cycle = Make<DayNightCycle>("Day Night", d =>
            {
                d.backgroundGradient = Fade(Color.black, Color.white);
                d.windowGradient = Fade(Color.blue, Color.yellow);
                d.backgroundArray = new List<SpriteRenderer> { Sprite(d.transform, "Hills") };
                d.windowArray = new List<SpriteRenderer> { plainWindow.GetComponent<SpriteRenderer>(), visitedWindow.GetComponent<SpriteRenderer>() };
                d.snowParticles = new List<ParticleSystem> { Child(d.transform, "Snow").AddComponent<ParticleSystem>() };
                d.SunMoon = Child(d.transform, "SunMoon");
                d.Moon = Child(d.SunMoon.transform, "Moon");
            });
            var nightOnly = Make<HideDayNight>("Stars");
            var beforeAfter = Make<MainsceneHideUntilDay>("Shop", m =>
            {
                m.hideUntilDay = 24;
                m.ShowBeforeBauble = new List<GameObject> { Child(m.transform, "Closed") };
                m.ShowAfterBauble = new List<GameObject> { Child(m.transform, "Open") };
            });
            var visited = Make<MainsceneHideUntilDay>("Bakery", m =>
            {
                m.hideUntilDay = 25;
                m.ShowBeforeBauble = new List<GameObject> { Child(m.transform, "Closed") };
                m.ShowAfterBauble = new List<GameObject> { Child(m.transform, "Open", false) };
            });
            var eve = Make<MainsceneChristmasEve>("Sleigh");
            StandIn.Step();

            cycle.UIControl(0.5f); // the slider: noon
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), cycle.backgroundArray[0].color);
            Assert.Equal(180f, cycle.SunMoon.transform.eulerAngles.z, 3);
            Assert.Equal(0f, cycle.Moon.transform.eulerAngles.z, 3);
            Assert.True(cycle.snowParticles[0].colorOverLifetime.enabled);
            Assert.Equal(Color.white, visitedWindow.GetComponent<SpriteRenderer>().color); // its day's activity was visited
            Assert.True(visitedWindow.dayReached);
            Assert.Equal(Today > 24, plainWindow.dayReached);
            if (!plainWindow.dayReached) Assert.Equal(Color.Lerp(Color.blue, Color.yellow, 0.5f), plainWindow.GetComponent<SpriteRenderer>().color);
            Assert.True(cycle.CheckTime(new Vector2(8, 18)));
            cycle.UIControl(0.9f); // 21:36
            Assert.False(cycle.CheckTime(new Vector2(8, 18)));
            StandIn.Seconds(0.2f); // manual mode keeps the slider's time
            Assert.Equal(new Color(0.9f, 0.9f, 0.9f, 1f), cycle.backgroundArray[0].color);

            Assert.Equal(DateModel.instance.isNight(), nightOnly.gameObject.activeSelf);
            Assert.Equal(Today > 24, beforeAfter.ShowAfterBauble[0].activeSelf);
            Assert.Equal(Today <= 24, beforeAfter.ShowBeforeBauble[0].activeSelf);
            Assert.True(visited.ShowAfterBauble[0].activeSelf);
            Assert.False(visited.ShowBeforeBauble[0].activeSelf);
            Assert.Equal(Today == 24, eve.gameObject.activeSelf);
        }

        class MainCamera
        {
            public MainSceneScrollingCamera scroll;
            public Camera cam;
            public ParalaxHelper paralax;
            public BaubleManager baubles;
            public GameObject menu, upsell, baubleCloseUp;
        }

        /// <summary>The main scene's camera with its parallax layers, the bauble manager and the objects hidden while zoomed in.</summary>
        static MainCamera BuildCamera()
        {
            Make<EventSystem>();
            var m = new MainCamera();
            m.menu = Make<Transform>("Menu").gameObject;
            m.upsell = Make<Transform>("UpsellButton").gameObject;
            m.baubles = Make<BaubleManager>("Baubles", b =>
            {
                m.baubleCloseUp = Child(b.transform, "Close Up", false);
                Set(b, "showWhenZoomed", new List<GameObject> { m.baubleCloseUp });
            });
            m.scroll = Make<MainSceneScrollingCamera>("Main Camera", c =>
            {
                c.gameObject.tag = "MainCamera";
                m.cam = c.gameObject.AddComponent<Camera>();
                m.cam.orthographicSize = 5.4f;
                m.paralax = c.gameObject.AddComponent<ParalaxHelper>();
                m.paralax.worldBoundsX = new Vector2(-20, 20);
                m.paralax.level1margin = 2f;
                m.paralax.level2margin = 1f;
                foreach (var level in new[] { "level1", "level2", "level3", "level4" })
                    typeof(ParalaxHelper).GetField(level).SetValue(m.paralax, Child(c.transform.parent, level));
                c.paralax = m.paralax;
                c.baubleManager = m.baubles;
                c.zoomMultipler = new Vector3(0.1f, 0.2f, 0.3f);
                c.ObjectsToHideOnZoom = new List<GameObject> { m.menu, m.upsell };
                c._zoom_AudioClip = Clip("zoom");
                c.worldBoundsX = c.worldMaximumBoundsX = new Vector2(-20, 20);
                c.worldBoundsY = c.worldMaximumBoundsY = new Vector2(10, -10);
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
            StandIn.Frames(2);

            m.cam.transform.position = new Vector3(100, 0, -10); // dragged past the right edge
            StandIn.Frames(2);
            float halfWidth = m.cam.aspect * m.cam.orthographicSize;
            Assert.Equal(20 - halfWidth, m.cam.transform.position.x, 3);
            Assert.Equal(2f, m.paralax.level1.transform.position.x, 3); // full scroll: the whole margin
            Assert.Equal(1f, m.paralax.level2.transform.position.x, 3);

            m.scroll.Zoom();
            Assert.Equal(new[] { "zoom" }, StandIn.PlayedAudio);
            Assert.False(m.menu.activeSelf || m.upsell.activeSelf);
            Assert.True(m.baubles.IsZoomed && m.baubleCloseUp.activeSelf);
            StandIn.Seconds(0.5f);
            m.scroll.Zoom(); // still zooming: ignored
            StandIn.Seconds(0.6f);
            Assert.Equal(m.paralax.minMaxZoom.x, m.cam.orthographicSize, 3);
            Assert.Equal(-4.2f, m.cam.transform.position.y, 3);
            Assert.Equal(0.2f, m.paralax.level1multiplier, 3);

            m.scroll.Zoom();
            Assert.True(m.menu.activeSelf);
            Assert.False(m.upsell.activeSelf); // the calendar is unlocked: no upsell button
            Assert.True(m.baubles.IsZoomed); // until the zoom-out ends
            StandIn.Seconds(1.1f);
            Assert.Equal(m.paralax.minMaxZoom.y, m.cam.orthographicSize, 3);
            Assert.False(m.baubles.IsZoomed || m.baubleCloseUp.activeSelf);
            Assert.Equal(0.48f, m.paralax.level1multiplier, 3);
        }

        class Prompt
        {
            public DailyPromptCanvas canvas;
            public GameObject modal, overlay;
        }

        static Prompt BuildPrompt()
        {
            var p = new Prompt();
            p.canvas = Make<DailyPromptCanvas>("Daily Prompt", c =>
            {
                c.menuButton = Make<ExpandUI>("Menu Button");
                c.firstDecemberReminderModal = Child(c.transform, "Reminder", false).AddComponent<OnboardingPanel>();
                p.modal = c.dailyPromptModal = new GameObject("Prompt Modal", typeof(RectTransform));
                c.dailyPromptModal.transform.SetParent(c.transform, false);
                p.overlay = c.overlay = Child(c.transform, "Overlay");
                c.invisibleOverlay = Child(c.transform, "Invisible Overlay", false);
                c.UpsellPrefab = StandIn.Prefab("Upsell Canvas");
                c.todayDate = Child(c.transform, "Date").AddComponent<TextMeshProUGUI>();
                c.dailyPrompts = Enumerable.Range(1, 25).Select(d => Child(c.transform, "Prompt " + d, false)).ToArray();
                c.lockedText = Child(c.transform, "Locked", false);
            });
            return p;
        }

        [Fact]
        public void DailyPromptShowsOnceADayAfterOnboarding()
        {
            var early = BuildPrompt(); // general onboarding not done yet
            Assert.False(early.modal.activeSelf);
            Assert.False(PlayerPrefs.HasKey("LAST_DAY_PROMPT_SEEN"));

            PlayerPrefs.SetInt("GENERAL_ONBOARDING", 1);
            var p = BuildPrompt();
            StandIn.Frames(2);
            int day = Today;
            bool prompting = day >= 2 && !DateModel.instance.isPastChristmas();
            Assert.Equal(prompting, p.modal.activeSelf);
            Assert.Equal(day == 1, p.canvas.firstDecemberReminderModal.gameObject.activeSelf);
            if (prompting)
            {
                Assert.Equal(day, PlayerPrefs.GetInt("LAST_DAY_PROMPT_SEEN"));
                Assert.True(p.canvas.dailyPrompts[day - 1].activeSelf);
                Assert.Equal(1, p.canvas.dailyPrompts.Count(d => d.activeSelf));
                Assert.Matches($"^Today is the {day}<sup>(st|nd|rd|th)</sup> of December\\.$", p.canvas.todayDate.text);
                Assert.True(p.canvas.lockedText.activeSelf); // not unlocked: the prompt tells how
                Assert.Equal(day == 25 ? 1055f : 800f, ((RectTransform)p.modal.transform).sizeDelta.y);
            }

            p.canvas.HideDailyPromptModal();
            SceneManager.LoadScene(SceneNavigator.mainScene.sceneName);
            StandIn.Step();
            var again = BuildPrompt(); // the same day: not again
            Assert.False(again.modal.activeSelf);

            again.canvas.LearnMoreUpsell(); // a phone opens the upsell in the app
            Assert.Single(Named("Upsell Canvas(Clone)"));
        }

        [Fact]
        public void DailyPromptDateReadsWithOneSpaceOnTheSecondAndTwentySecond()
        {
            var p = BuildPrompt();
            AccessControl.SetFullCalendarExperienceUnlock();
            foreach (var (day, text, width) in new[] { (2, "Today is the 2<sup>nd</sup> of December.", 1300f), (22, "Today is the 22<sup>nd</sup> of December.", 1400f) })
            {
                Set(p.canvas, "currentDay", day);
                p.canvas.ShowDailyPromptModal();
                Assert.Equal(text, p.canvas.todayDate.text);
                Assert.Equal(new Vector2(width, 615f), ((RectTransform)p.modal.transform).sizeDelta);
                Assert.False(p.canvas.lockedText.activeSelf);
            }
        }

        OnboardingManager Onboarding(MainCamera m, out MainSceneOnboardingRules rules, out GameObject lastModal, out TextMeshProUGUI buttonText)
        {
            MainSceneOnboardingRules r = null;
            GameObject modal = null;
            TextMeshProUGUI text = null;
            var manager = Make<OnboardingManager>("Onboarding", o =>
            {
                var canvas = Child(o.transform, "Canvas", false);
                var steps = new List<OnboardingStep> { Child(canvas.transform, "Step 1", false).AddComponent<OnboardingStep>(), Child(canvas.transform, "Step 2", false).AddComponent<OnboardingStep>() };
                modal = steps[1].gameObject;
                var panel = new GameObject("Panel", typeof(RectTransform));
                panel.transform.SetParent(modal.transform, false);
                panel.AddComponent<OnboardingPanel>();
                text = Child(modal.transform, "Button Text").AddComponent<TextMeshProUGUI>();
                r = o.gameObject.AddComponent<MainSceneOnboardingRules>();
                Set(r, "onboardingManager", o);
                Set(r, "ssCamera", m.scroll);
                Set(r, "MainSceneOnboardingFlag", "MainSceneOnboarding");
                Set(r, "HomebaseOnboardingFlag", "HomebaseOnboarding");
                Set(r, "lastOnboardingStepButtonText", text);
                Set(r, "onboardingLastStepScrollPosition", new Vector3(5, -2, -10));
                Set(r, "lastStepModal", modal);
                Set(o, "OnboardingCanvas", canvas);
                Set(o, "OnboardingSteps", steps);
                Set(o, "stepRules", r);
                Set(o, "onboardingPlayerPrefKey", "MainSceneOnboarding");
            });
            rules = r; lastModal = modal; buttonText = text;
            return manager;
        }

        [Fact]
        public void OnboardingFirstRunEndsByScrollingAndGoingOnToTheHomebase()
        {
            Sfx();
            var m = BuildCamera();
            var manager = Onboarding(m, out var rules, out var lastModal, out var buttonText);
            StandIn.Step();
            Assert.True(manager.InProgress);

            manager.NextStep();
            rules.OnboardingLastStep(); // the last step's show event
            Assert.False(lastModal.activeSelf);
            Assert.Equal("", buttonText.text);
            StandIn.Seconds(1.1f);
            Assert.True(lastModal.activeSelf);
            Assert.Equal(new Vector3(5, -2, -10), m.cam.transform.position);
            Assert.Equal(m.paralax.minMaxZoom.y, m.cam.orthographicSize, 3);

            rules.OnboardingLastStepFinished();
            StandIn.Step();
            Assert.Equal(1, PlayerPrefs.GetInt("MainSceneOnboarding"));
            Assert.Equal(0, PlayerPrefs.GetInt("HomebaseOnboarding", -1)); // the homebase onboarding still to come
            Assert.Equal(SceneNavigator.homebaseScene.sceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void OnboardingOpenedAgainClosesInPlaceAndMarksBothScenesDone()
        {
            PlayerPrefs.SetInt("MainSceneOnboarding", 1);
            Sfx();
            var m = BuildCamera();
            var manager = Onboarding(m, out var rules, out _, out var buttonText);
            var next = Make<GoToSceneIfFirstRunButton>("Next", b => { Set(b, "onboardingManager", manager); Set(b, "nextSceneName", "HomeInterior_Art"); });
            StandIn.Step();
            Assert.False(manager.InProgress);

            manager.OpenOnboarding(); // the help button
            next.OnNextButtonPress(); // not a first run: stays
            manager.NextStep();
            rules.OnboardingLastStep();
            Assert.Equal("Close", buttonText.text);
            rules.OnboardingLastStepFinished();
            Assert.False(manager.InProgress);
            Assert.Equal(1, PlayerPrefs.GetInt("HomebaseOnboarding"));
            Assert.Equal(1, PlayerPrefs.GetInt("MainSceneOnboarding"));
            StandIn.Step();
            Assert.NotEqual(SceneNavigator.homebaseScene.sceneName, SceneManager.GetActiveScene().name);
        }
    }
}

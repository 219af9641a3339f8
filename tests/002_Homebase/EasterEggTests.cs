using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using FTRuntime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The homebase's easter eggs: toggles saved per user, click-to-play ones, gifts by day and the freemium upsell, random decor.</summary>
    public class EasterEggTests : HomebaseTest
    {
        class Room
        {
            public InteractiveObjectDataManager manager;
            public HomebaseGarland garland;
            public HomebaseTwinkleLights lights;
            public FireplaceFlicker fire;
            public SnowGlobe globe;
        }

        /// <summary>The homebase's toggles and the manager that keeps their states, as the scene holds them.</summary>
        static Room BuildRoom()
        {
            var r = new Room();
            r.garland = Make<HomebaseGarland>("Garland", g =>
            {
                g.garlandStatic = Child(g.transform, "Garland 1", false);
                g.garlandTwinkle = Child(g.transform, "Garland 2", false);
            });
            r.lights = Make<HomebaseTwinkleLights>("Lights", l =>
            {
                l.staticLightsOff = Child(l.transform, "LightSet-Off");
                l.staticLightsOn = Child(l.transform, "LightSet-On", false);
                l.animatedLights = Child(l.transform, "LightSet-Animated", false);
                l.CombineOnAndAnimated = true;
            });
            r.fire = Make<FireplaceFlicker>("Fireplace", f =>
            {
                f.flames = Sprite(f.transform, "Flames");
                f.flames.color = new Color(1, 1, 1, 0);
                f.glow = Sprite(f.transform, "Glow");
                f.highlights = Sprite(f.transform, "Highlights");
                f.embers = Child(f.transform, "Embers").AddComponent<ParticleSystem>();
                f.turnOn = Clip("fire-on");
            });
            r.globe = Make<SnowGlobe>("SnowGlobe", s => { s.snow = Sprite(s.transform, "Snow"); s.snow.color = new Color(1, 1, 1, 0); });
            r.manager = Make<InteractiveObjectDataManager>("Interactive Objects", m =>
                Set(m, "interactiveObjects", new List<GameObject> { r.garland.gameObject, r.lights.gameObject, r.fire.gameObject, r.globe.gameObject }));
            return r;
        }

        [Fact]
        public void TogglesStepThroughTheirStatesAndComeBackOnTheNextVisit()
        {
            Sfx();
            var room = BuildRoom();
            StandIn.Step();

            room.manager.PlayInteractiveObject(room.garland.gameObject);
            room.manager.PlayInteractiveObject(room.garland.gameObject);
            Assert.Equal(HomebaseGarland.GarlandStates.Twinkle, room.garland.myState);
            Assert.True(room.garland.garlandStatic.activeSelf && room.garland.garlandTwinkle.activeSelf);

            room.manager.PlayInteractiveObject(room.lights.gameObject);
            Assert.True(room.lights.staticLightsOn.activeSelf);
            Assert.False(room.lights.staticLightsOff.activeSelf);

            room.manager.PlayInteractiveObject(room.fire.gameObject);
            room.manager.PlayInteractiveObject(room.fire.gameObject); // still lighting: ignored
            Assert.Equal(new[] { "fire-on" }, StandIn.PlayedAudio);
            room.manager.PlayInteractiveObject(room.globe.gameObject);
            StandIn.Seconds(1.1f);
            Assert.True(room.fire.isActive);
            Assert.Equal(1f, room.fire.flames.color.a, 3);
            Assert.Equal(20f, room.fire.embers.emissionRate);
            Assert.Equal(1f, room.globe.snow.color.a, 3);

            // Next visit: a fresh scene restores every saved state at once.
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            var again = BuildRoom();
            StandIn.Step();
            Assert.Equal(HomebaseGarland.GarlandStates.Twinkle, again.garland.myState);
            Assert.True(again.garland.garlandTwinkle.activeSelf);
            Assert.Equal(HomebaseTwinkleLights.LightStates.On, again.lights.myState);
            Assert.True(again.fire.isActive);
            Assert.Equal(1f, again.fire.flames.color.a);
            Assert.True(again.globe.isActive);

            // A third click on the garland wraps round to off.
            again.manager.PlayInteractiveObject(again.garland.gameObject);
            Assert.False(again.garland.garlandStatic.activeSelf);
        }

        [Fact]
        public void StatesBelongToTheSignedInUser()
        {
            var room = BuildRoom();
            StandIn.Step();
            room.manager.PlayInteractiveObject(room.lights.gameObject);

            PlayerPrefs.SetString("JANUSUserID", "someone-else");
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            var other = BuildRoom();
            StandIn.Step();
            Assert.Equal(HomebaseTwinkleLights.LightStates.Off, other.lights.myState);
        }

        HomebaseCracker Cracker(int day, GameObject upsell)
        {
            var cam = Make<ScrollingSceneCamera>("Main Camera", c => c.gameObject.AddComponent<Camera>());
            return Make<HomebaseCracker>("Cracker", c =>
            {
                c.SWFClip = Child(c.transform, "Pull").AddComponent<SwfClipController>();
                c.SWFClip.gameObject.AddComponent<SwfClip>();
                c.CrackercardAnimator = Child(c.transform, "Card").AddComponent<Animator>();
                c.JokeText = Child(c.transform, "Joke").AddComponent<TextMeshPro>();
                c.Jokes = new List<string> { "What do snowmen eat? Brrr-itos.", "Why was the tree nervous? It was spruced up." };
                c.upsellModal = upsell;
                c.myCamera = cam;
                c.hideUntilDay = day;
            });
        }

        [Fact]
        public void CrackerTellsAJokeLocksTheCameraWhileItPlaysAndItsCardClosesAgain()
        {
            var cracker = Cracker(Math.Min(Today, AccessControl.FinalFreemiumDay), StandIn.Prefab("Upsell Canvas"));
            var close = Make<HomebaseCrackerClose>("Card Close", c => c.CrackerAnimator = cracker.CrackercardAnimator);
            StandIn.Step();
            Assert.True(cracker.gameObject.activeSelf);

            cracker.playEE();
            Assert.Contains(cracker.JokeText.text, cracker.Jokes);
            Assert.True(cracker.SWFClip.isPlaying);
            cracker.LockCamera(); // animation event of the pull
            Assert.True(cracker.myCamera.LockCamera);
            Assert.False(cracker.myCamera.enableZooming);
            cracker.UnlockCamera();
            Assert.False(cracker.myCamera.LockCamera);

            close.playEE();
            Assert.Equal(new[] { "Transition", "Transition" }, cracker.CrackercardAnimator.History);
            Assert.Empty(Named("Upsell Canvas(Clone)"));
        }

        [Fact]
        public void CrackerPastTheLastFreeDayOpensTheUpsellUntilTheCalendarIsUnlocked()
        {
            var cracker = Cracker(25, StandIn.Prefab("Upsell Canvas"));
            StandIn.Step();
            Assert.Equal(Today >= 25, cracker.gameObject.activeSelf); // hidden until its day

            cracker.playEE();
            Assert.Single(Named("Upsell Canvas(Clone)"));
            Assert.Equal("", cracker.JokeText.text);
            Assert.False(cracker.SWFClip.isPlaying);

            AccessControl.SetFullCalendarExperienceUnlock();
            cracker.playEE();
            Assert.Single(Named("Upsell Canvas(Clone)"));
            Assert.True(cracker.SWFClip.isPlaying);
        }

        [Fact]
        public void ClockHandsFollowTheTimeAndSpinOnAClick()
        {
            Sfx();
            var clock = Make<EasterEggClock>("Clock", c =>
            {
                c.hourHand = Child(c.transform, "Hour");
                c.minuteHand = Child(c.transform, "Minute");
                c.spinSound = Clip("spin");
            });
            StandIn.Step();
            Quaternion MinuteNow()
            {
                var now = DateModel.instance.getCurrentTime();
                return Quaternion.Euler(0, 0, (now.Minute + now.Second / 60f) / 60f * -360);
            }
            var hourNow = DateModel.instance.getCurrentTime();
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, (hourNow.Hour + hourNow.Minute / 60f) / 24f * -720), clock.hourHand.transform.rotation) < 1f);
            Assert.True(Quaternion.Angle(MinuteNow(), clock.minuteHand.transform.rotation) < 1f);

            clock.playEE();
            StandIn.Seconds(1f);
            Assert.True(Quaternion.Angle(MinuteNow(), clock.minuteHand.transform.rotation) > 10f);
            Assert.Contains("spin", StandIn.PlayedAudio);
            StandIn.Seconds(1.2f);
            Assert.False(Get<bool>(clock, "spinning"));
            Assert.True(Quaternion.Angle(MinuteNow(), clock.minuteHand.transform.rotation) < 1f);
        }

        class Gift
        {
            public HomebaseHideUntilDay gift;
            public SpriteRenderer inside;
            public HomebaseGarland toggle;
            public InteractiveObjectDataManager manager;
            public RevealSparkle sparkle;
        }

        /// <summary>A wrapped gift of the given day: box, an inside decoration, its crumble clip and a garland it reveals.</summary>
        static Gift BuildGift(int day, GameObject upsell = null)
        {
            var g = new Gift();
            g.toggle = Make<HomebaseGarland>("Revealed Garland", t =>
            {
                t.garlandStatic = Child(t.transform, "Garland 1", false);
                t.garlandTwinkle = Child(t.transform, "Garland 2", false);
            });
            g.manager = Make<InteractiveObjectDataManager>("Interactive Objects", m => Set(m, "interactiveObjects", new List<GameObject> { g.toggle.gameObject }));
            g.sparkle = Make<RevealSparkle>("Sparkles", s =>
            {
                s.SparkleParticles = s.gameObject.AddComponent<ParticleSystem>();
                s.Blank = Sprite(s.transform, "Blank");
            });
            g.gift = Make<HomebaseHideUntilDay>("Gift " + day, h =>
            {
                h.hideUntilDay = day;
                h.GiftBox = Sprite(h.transform, "Box").gameObject;
                g.inside = Sprite(h.transform, "Inside", false);
                g.inside.color = new Color(1, 1, 1, 0);
                h.Inside = new[] { g.inside.gameObject };
                var crumble = Child(h.transform, "Crumble");
                crumble.AddComponent<SwfClip>();
                crumble.AddComponent<SwfClipController>();
                h.SWFClip = new[] { crumble };
                h.ToggleObjects = new[] { g.toggle.gameObject };
                h.SparkleParticles = g.sparkle.SparkleParticles;
                h.shimmerSound = Clip("shimmer");
                h.upsellModal = upsell;
                h.gameObject.AddComponent<BoxCollider2D>();
                Set(h, "dataManager", g.manager);
            });
            return g;
        }

        [Fact]
        public void GiftIsHiddenUntilItsDayAndOpensToRevealItsDecorations()
        {
            Sfx();
            var later = BuildGift(Today + 1);
            int day = Math.Min(Today, AccessControl.FinalFreemiumDay);
            var g = BuildGift(day);
            StandIn.Step();
            Assert.False(later.gift.gameObject.activeSelf);
            Assert.True(g.gift.gameObject.activeSelf && g.gift.Wrapped);

            g.gift.playEE();
            var crumble = g.gift.SWFClip[0].GetComponent<SwfClipController>();
            Assert.False(g.gift.GiftBox.activeSelf);
            Assert.True(crumble.isPlaying);
            Assert.False(g.gift.GetComponent<BoxCollider2D>().enabled);
            Assert.True(DateModel.instance.HasPresentBeenOpened(day));
            Assert.Equal(g.gift.GiftBox.GetComponent<SpriteRenderer>(), g.sparkle.SparkleParticles.shape.spriteRenderer);
            Assert.Contains("shimmer", StandIn.PlayedAudio);

            StandIn.Seconds(1.1f); // the crumble clip has played once
            Assert.False(crumble.isPlaying);
            Assert.False(crumble.gameObject.activeSelf);
            Assert.True(g.inside.gameObject.activeSelf);
            Assert.Equal(HomebaseGarland.GarlandStates.On, g.toggle.myState);
            StandIn.Seconds(0.5f); // the open sequence ends
            Assert.Equal(g.sparkle.Blank, g.sparkle.SparkleParticles.shape.spriteRenderer);

            // Next visit: the gift shows opened, its inside fully visible, and can't be clicked open again.
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            var again = BuildGift(day);
            StandIn.Step();
            Assert.False(again.gift.Wrapped);
            Assert.False(again.gift.GiftBox.activeSelf);
            Assert.True(again.inside.gameObject.activeSelf);
            Assert.Equal(1f, again.inside.color.a);
            Assert.False(again.gift.GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(HomebaseGarland.GarlandStates.On, again.toggle.myState);
        }

        [Fact]
        public void GiftPastTheLastFreeDayOpensTheUpsellAndStaysWrappedUntilUnlocked()
        {
            Sfx();
            AccessControl.FinalFreemiumDay = Today - 1; // today's gift lies past the free period
            var g = BuildGift(Today, StandIn.Prefab("Upsell Canvas"));
            StandIn.Step();

            g.gift.playEE();
            Assert.Single(Named("Upsell Canvas(Clone)"));
            Assert.True(g.gift.Wrapped && g.gift.GiftBox.activeSelf);
            Assert.False(DateModel.instance.HasPresentBeenOpened(Today));

            AccessControl.SetFullCalendarExperienceUnlock();
            g.gift.playEE();
            Assert.False(g.gift.Wrapped);
            Assert.True(DateModel.instance.HasPresentBeenOpened(Today));
            Assert.Single(Named("Upsell Canvas(Clone)"));
        }

        [Fact]
        public void RandomDecorShufflesTheCyclesAfterConfirmationAndSavesThem()
        {
            (InteractiveObjectDataManager, RandomDecor, ConfirmModal, EasterEggCycle, EasterEggCycleMultiple) Scene()
            {
                var tree = Make<EasterEggCycle>("Tree", c => c.variants = Enumerable.Range(0, 4).Select(i => Child(c.transform, "Tree" + i, i == 0)).ToList());
                var wreaths = Make<EasterEggCycleMultiple>("Wreaths", c => c.variants = Enumerable.Range(0, 3).Select(i => new EasterEggCycleMultiple.VariantGroup
                {
                    objects = new List<GameObject> { Child(c.transform, "Door" + i, i == 0), Child(c.transform, "Window" + i, i == 0) }
                }).ToList());
                var manager = Make<InteractiveObjectDataManager>("Interactive Objects", m => Set(m, "cycles", new List<GameObject> { tree.gameObject, wreaths.gameObject }));
                var modal = Make<ConfirmModal>("Confirm Modal");
                modal.gameObject.SetActive(false);
                var decor = Make<RandomDecor>("Random Decor", d => { Set(d, "dataManager", manager); Set(d, "confirmModal", modal); });
                return (manager, decor, modal, tree, wreaths);
            }
            var (_, decor, modal, tree, wreaths) = Scene();
            StandIn.Step();

            decor.ConfirmShuffle();
            Assert.True(modal.gameObject.activeSelf);
            modal.OnCancelButtonClicked();
            Assert.False(modal.gameObject.activeSelf);
            Assert.Equal(0, tree.currentState);

            UnityEngine.Random.InitState(7);
            decor.ConfirmShuffle();
            modal.OnConfirmButtonClicked();
            Assert.Equal(new[] { "Tree" + tree.currentState }, tree.variants.Where(v => v.activeSelf).Select(v => v.name));
            Assert.Equal(2, wreaths.variants.SelectMany(v => v.objects).Count(o => o.activeSelf));
            Assert.All(wreaths.variants[wreaths.currentState].objects, o => Assert.True(o.activeSelf));

            decor.ConfirmShuffle(); // confirmed once: no more asking
            Assert.False(modal.gameObject.activeSelf);
            int treeState = tree.currentState, wreathState = wreaths.currentState;

            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            var (_, _, _, tree2, wreaths2) = Scene();
            StandIn.Step();
            Assert.Equal(treeState, tree2.currentState);
            Assert.Equal(wreathState, wreaths2.currentState);
            Assert.True(tree2.variants[treeState].activeSelf);
        }
    }
}

/*
 * Tests the homebase easter eggs: garland, lights, fireplace and snow globe toggles, the cracker,
 * the clock, dated gifts, the freemium upsell and random decor. Each scene is built from Make,
 * Child, Sprite and Clip helpers and then stepped once so Start runs. Tests that check saved state
 * call NextVisit, rebuild the same objects and assert that the earlier states come back. Gift and
 * cracker visibility depend on Today and AccessControl.FinalFreemiumDay, and the upsell tests
 * change that day or unlock the calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using FTRuntime;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The homebase's easter eggs: toggles saved, cracker, clock, gifts by day, the freemium upsell, random decor.</summary>
    public class EasterEggTests : HomebaseTest
    {
        /// <summary>
        /// Both garland children start inactive, so any active child shows the state the garland
        /// set itself.
        /// </summary>
        static HomebaseGarland Garland(string name = "Garland") => Make<HomebaseGarland>(name, g =>
        {
            g.garlandStatic = Child(g.transform, "Static", false);
            g.garlandTwinkle = Child(g.transform, "Twinkle", false);
        });

        /// <summary>
        /// Fills the manager's private list, named by list, with the given components' game
        /// objects. The name is "interactiveObjects" for toggles and gifts, and "cycles" for random
        /// decor.
        /// </summary>
        static InteractiveObjectDataManager Manager(string list, params Component[] objects)
            => Make<InteractiveObjectDataManager>("Interactive Objects", m => Set(m, list, objects.Select(o => o.gameObject).ToList()));

        [Fact]
        public void TogglesStepThroughTheirStatesAndComeBackOnTheNextVisit()
        {
            Sfx();
            (InteractiveObjectDataManager, HomebaseGarland, HomebaseTwinkleLights, FireplaceFlicker, SnowGlobe) Room()
            {
                // Only the "Off" child starts active, so turning the lights on must swap it for
                // "On".
                var lights = Make<HomebaseTwinkleLights>("Lights", l =>
                {
                    l.staticLightsOff = Child(l.transform, "Off");
                    l.staticLightsOn = Child(l.transform, "On", false);
                    l.animatedLights = Child(l.transform, "Animated", false);
                });
                var fire = Make<FireplaceFlicker>("Fireplace", f =>
                {
                    f.flames = Sprite(f.transform, "Flames");
                    f.glow = Sprite(f.transform, "Glow");
                    f.highlights = Sprite(f.transform, "Highlights");
                    f.turnOn = Clip("fire-on");
                });
                var globe = Make<SnowGlobe>("SnowGlobe", s => s.snow = Sprite(s.transform, "Snow"));
                var garland = Garland();
                return (Manager("interactiveObjects", garland, lights, fire, globe), garland, lights, fire, globe);
            }
            var (manager, garland, lights, fire, globe) = Room();
            StandIn.Step();
            manager.PlayInteractiveObject(garland.gameObject);
            manager.PlayInteractiveObject(garland.gameObject);
            Assert.True(garland.garlandStatic.activeSelf && garland.garlandTwinkle.activeSelf);
            manager.PlayInteractiveObject(lights.gameObject);
            Assert.True(lights.staticLightsOn.activeSelf && !lights.staticLightsOff.activeSelf);
            manager.PlayInteractiveObject(fire.gameObject);
            manager.PlayInteractiveObject(fire.gameObject); // still lighting: ignored
            manager.PlayInteractiveObject(globe.gameObject);
            // After 1.1 seconds "fire-on" has played only once, so the second tap made no sound.
            StandIn.Seconds(1.1f);
            Assert.Equal(new[] { "fire-on" }, StandIn.PlayedAudio);
            Assert.True(fire.isActive && globe.isActive);
            Assert.Equal(1f, globe.snow.color.a, 3);

            NextVisit();
            (manager, garland, lights, fire, globe) = Room();
            StandIn.Step();
            Assert.Equal(HomebaseGarland.GarlandStates.Twinkle, garland.myState);
            Assert.Equal(HomebaseTwinkleLights.LightStates.On, lights.myState);
            Assert.True(fire.isActive && globe.isActive);
            // A fire restored as lit shows its flames at full alpha straight away.
            Assert.Equal(1f, fire.flames.color.a);
            manager.PlayInteractiveObject(garland.gameObject); // wraps round to off
            Assert.False(garland.garlandStatic.activeSelf);
        }

        HomebaseCracker Cracker(int day) => Make<HomebaseCracker>("Cracker", c =>
        {
            c.SWFClip = Child(c.transform, "Pull").AddComponent<SwfClipController>();
            c.CrackercardAnimator = Child(c.transform, "Card").AddComponent<Animator>();
            c.JokeText = Child(c.transform, "Joke").AddComponent<TextMeshPro>();
            c.Jokes = new List<string> { "What do snowmen eat? Brrr-itos.", "Why was the tree nervous? It was spruced up." };
            c.upsellModal = StandIn.Prefab("Upsell Canvas");
            c.myCamera = Make<ScrollingSceneCamera>("Main Camera", s => s.gameObject.AddComponent<Camera>());
            c.hideUntilDay = day;
        });

        [Fact]
        public void CrackerTellsAJokeWhileTheCameraIsLockedAndItsCardClosesAgain()
        {
            // Capping the day at both today and the last free day keeps the cracker visible and
            // free to open.
            var cracker = Cracker(Math.Min(Today, AccessControl.FinalFreemiumDay));
            var close = Make<HomebaseCrackerClose>("Card Close", c => c.CrackerAnimator = cracker.CrackercardAnimator);
            StandIn.Step();
            Assert.True(cracker.gameObject.activeSelf);
            cracker.playEE();
            // The joke text must be one of the two configured jokes.
            Assert.Contains(cracker.JokeText.text, cracker.Jokes);
            Assert.True(cracker.SWFClip.isPlaying);
            cracker.LockCamera(); // animation event of the pull
            Assert.True(cracker.myCamera.LockCamera && !cracker.myCamera.enableZooming);
            cracker.UnlockCamera();
            Assert.False(cracker.myCamera.LockCamera);
            close.playEE();
            // The card animator's history must hold two Transition triggers once the card has
            // opened and the close has played.
            Assert.Equal(new[] { "Transition", "Transition" }, cracker.CrackercardAnimator.History);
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
            // The expected minute-hand angle is minutes past the hour as a fraction of 60, times
            // -360. At 15 minutes 30 seconds that is 15.5 / 60 * -360 = -93 degrees.
            float Off()
            {
                var now = DateModel.instance.getCurrentTime();
                return Quaternion.Angle(Quaternion.Euler(0, 0, (now.Minute + now.Second / 60f) / 60f * -360), clock.minuteHand.transform.rotation);
            }
            Assert.True(Off() < 1f);
            clock.playEE();
            StandIn.Seconds(1f);
            // One second into the spin the hand is more than 10 degrees off. After a further 1.2
            // seconds it is back within 1 degree.
            Assert.True(Off() > 10f);
            Assert.Contains("spin", StandIn.PlayedAudio);
            StandIn.Seconds(1.2f);
            Assert.True(Off() < 1f);
        }

        class Gift { public HomebaseHideUntilDay gift; public SpriteRenderer inside; public HomebaseGarland toggle; public RevealSparkle sparkle; }

        /// <summary>A wrapped gift: box, an inside decoration (faded out in the prefab), its crumble clip and a garland it reveals.</summary>
        static Gift BuildGift(int day)
        {
            var g = new Gift { toggle = Garland("Revealed Garland") };
            var manager = Manager("interactiveObjects", g.toggle);
            g.sparkle = Make<RevealSparkle>("Sparkles", s => { s.SparkleParticles = s.gameObject.AddComponent<ParticleSystem>(); s.Blank = Sprite(s.transform, "Blank"); });
            g.gift = Make<HomebaseHideUntilDay>("Gift " + day, h =>
            {
                h.hideUntilDay = day;
                h.GiftBox = Sprite(h.transform, "Box").gameObject;
                g.inside = Sprite(h.transform, "Inside", false);
                g.inside.color = new Color(1, 1, 1, 0);
                h.Inside = new[] { g.inside.gameObject };
                h.SWFClip = new[] { Child(h.transform, "Crumble") };
                h.SWFClip[0].AddComponent<SwfClip>();
                h.SWFClip[0].AddComponent<SwfClipController>();
                h.ToggleObjects = new[] { g.toggle.gameObject };
                h.SparkleParticles = g.sparkle.SparkleParticles;
                h.shimmerSound = Clip("shimmer");
                h.upsellModal = StandIn.Prefab("Upsell Canvas");
                // The collider is what gets disabled once the gift is opened.
                h.gameObject.AddComponent<BoxCollider2D>();
                Set(h, "dataManager", manager);
            });
            return g;
        }

        [Fact]
        public void GiftIsHiddenUntilItsDayAndOpensToRevealItsDecorations()
        {
            Sfx();
            // A gift for tomorrow is built alongside to check that it stays hidden.
            var later = BuildGift(Today + 1);
            int day = Math.Min(Today, AccessControl.FinalFreemiumDay);
            var g = BuildGift(day);
            StandIn.Step();
            Assert.False(later.gift.gameObject.activeSelf);
            Assert.True(g.gift.gameObject.activeSelf && g.gift.Wrapped);

            g.gift.playEE();
            var crumble = g.gift.SWFClip[0].GetComponent<SwfClipController>();
            Assert.True(crumble.isPlaying && !g.gift.GiftBox.activeSelf && !g.gift.GetComponent<BoxCollider2D>().enabled);
            Assert.True(DateModel.instance.HasPresentBeenOpened(day));
            // While the gift shimmers, the sparkle shape uses the box sprite. Half a second after
            // the crumble it switches to Blank.
            Assert.Equal(g.gift.GiftBox.GetComponent<SpriteRenderer>(), g.sparkle.SparkleParticles.shape.spriteRenderer);
            Assert.Contains("shimmer", StandIn.PlayedAudio);
            StandIn.Seconds(1.1f); // the crumble clip has played once
            Assert.False(crumble.isPlaying || crumble.gameObject.activeSelf);
            Assert.True(g.inside.gameObject.activeSelf);
            // Opening a gift moves its garland one step, from off to On.
            Assert.Equal(HomebaseGarland.GarlandStates.On, g.toggle.myState);
            StandIn.Seconds(0.5f);
            Assert.Equal(g.sparkle.Blank, g.sparkle.SparkleParticles.shape.spriteRenderer);

            // Next visit: shown opened, its inside at full alpha, no longer clickable, the garland still on.
            NextVisit();
            g = BuildGift(day);
            StandIn.Step();
            Assert.False(g.gift.Wrapped || g.gift.GiftBox.activeSelf || g.gift.GetComponent<BoxCollider2D>().enabled);
            Assert.True(g.inside.gameObject.activeSelf);
            Assert.Equal(1f, g.inside.color.a);
            Assert.Equal(HomebaseGarland.GarlandStates.On, g.toggle.myState);
        }

        [Fact]
        public void GiftAndCrackerPastTheLastFreeDayOpenTheUpsellUntilTheCalendarIsUnlocked()
        {
            Sfx();
            AccessControl.FinalFreemiumDay = Today - 1; // today lies past the free period
            var g = BuildGift(Today);
            var cracker = Cracker(Today);
            StandIn.Step();
            g.gift.playEE();
            cracker.playEE();
            // One upsell clone from the gift and one from the cracker. Neither opens while the day
            // is locked, and the present is not recorded as opened.
            Assert.Equal(2, Named("Upsell Canvas(Clone)").Length);
            Assert.True(g.gift.Wrapped && g.gift.GiftBox.activeSelf && !cracker.SWFClip.isPlaying);
            Assert.False(DateModel.instance.HasPresentBeenOpened(Today));

            AccessControl.SetFullCalendarExperienceUnlock();
            g.gift.playEE();
            cracker.playEE();
            // Once the calendar is unlocked, both open without adding another upsell.
            Assert.Equal(2, Named("Upsell Canvas(Clone)").Length);
            Assert.True(!g.gift.Wrapped && cracker.SWFClip.isPlaying);
        }

        [Fact]
        public void RandomDecorShufflesTheCyclesAfterConfirmationAndSavesThem()
        {
            (RandomDecor, ConfirmModal, EasterEggCycle, EasterEggCycleMultiple) Scene()
            {
                // Four tree variants, with only the first active at the start.
                var tree = Make<EasterEggCycle>("Tree", c => c.variants = Enumerable.Range(0, 4).Select(i => Child(c.transform, "Tree" + i, i == 0)).ToList());
                // Three groups, each with a door and a window object. Only group 0 starts active.
                var wreaths = Make<EasterEggCycleMultiple>("Wreaths", c => c.variants = Enumerable.Range(0, 3).Select(i => new EasterEggCycleMultiple.VariantGroup
                {
                    objects = new List<GameObject> { Child(c.transform, "Door" + i, i == 0), Child(c.transform, "Window" + i, i == 0) }
                }).ToList());
                var manager = Manager("cycles", tree, wreaths);
                var modal = Make<ConfirmModal>("Confirm Modal");
                modal.gameObject.SetActive(false);
                var decor = Make<RandomDecor>("Random Decor", d => { Set(d, "dataManager", manager); Set(d, "confirmModal", modal); });
                return (decor, modal, tree, wreaths);
            }
            var (decor, modal, tree, wreaths) = Scene();
            StandIn.Step();
            decor.ConfirmShuffle();
            Assert.True(modal.gameObject.activeSelf);
            modal.OnCancelButtonClicked();
            // Cancelling leaves the tree on its first variant.
            Assert.Equal(0, tree.currentState);

            // A fixed seed makes Unity's random sequence, and so the shuffle, the same on every
            // run.
            UnityEngine.Random.InitState(7);
            decor.ConfirmShuffle();
            modal.OnConfirmButtonClicked();
            // Exactly one tree variant is active, the one named by currentState.
            Assert.Equal(new[] { "Tree" + tree.currentState }, tree.variants.Where(v => v.activeSelf).Select(v => v.name));
            // Only the objects of the current wreath group are active.
            Assert.Equal(wreaths.variants[wreaths.currentState].objects, wreaths.variants.SelectMany(v => v.objects).Where(o => o.activeSelf));
            decor.ConfirmShuffle(); // confirmed once: no more asking
            Assert.False(modal.gameObject.activeSelf);
            var states = (tree.currentState, wreaths.currentState);

            NextVisit();
            (_, _, tree, wreaths) = Scene();
            StandIn.Step();
            // Both cycle states come back unchanged after the rebuild.
            Assert.Equal(states, (tree.currentState, wreaths.currentState));
            Assert.True(tree.variants[tree.currentState].activeSelf);
        }
    }
}

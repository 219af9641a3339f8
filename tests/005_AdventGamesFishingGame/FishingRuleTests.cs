/*
 * Checks the fishing rules at their edges: reeling early, weighted item draws and empty
 * categories, the range and rounding of random fish sizes, and how size is graded. It also covers
 * journal records across a reload, multi-part treasure, the choice of super reel reward and a
 * surfacing without a rolled bite. The catch sound, the capped meter re-rolls and the reel button
 * after a failed super reel are tested last. Rounds run through the same Build, Round and callback
 * steps as the round tests, and Set and Get reach private fields to pin wait times or read the
 * prepared catch.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Advent.Core;
using Advent.Games.FishingGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.FishingGame
{
    public class FishingRuleTests : FishingTest
    {
        [Fact]
        public void ReelingBeforeABiteStopsTheWaitAndCatchesNothing()
        {
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            UI.Cast();
            Anim.OnCastComplete();
            // Reeling right after the cast ends the wait: the rod plays Catch_None, and no fish
            // surfaces even 25 s later.
            ReelBtn.Reel();
            Assert.Contains("Catch_None", Rod.History);
            StandIn.Seconds(25f);
            Assert.False(Surfacing.GetTrigger("Surface"));
            Anim.OnCatchComplete();

            // A round without a catch shows noCatch!, saves nothing and leaves super reel progress
            // at 0.
            Assert.Equal(("noCatch!", 0), (PopupText.text, PlayerPrefs.GetInt("FishingGame_SuperReelProgress")));
            Assert.Empty(Saved());
        }

        [Fact]
        public void ItemsAreDrawnByCatchOddsAndAnEmptyCategoryCatchesNothing()
        {
            // Only rubbish can be drawn; with odds 0, 3 and -5, all six rounds draw Tyre, so items
            // with odds of zero or below are never chosen here.
            Build(NewCatalog(0, 0, 1, Fishdef("Trout"), Item<RubbishDefinition>("Boot", 0), Item<RubbishDefinition>("Tyre", 3), Item<RubbishDefinition>("Can", -5)));
            // Both bite waits are set to zero so no round waits before its bite.
            Set(Game, "minWaitForFishBite", 0f);
            Set(Game, "maxWaitForFishBite", 0f);
            for (int i = 0; i < 6; i++) Round();
            Assert.Equal(new[] { ("Tyre", 6) }, Saved().Select(s => (s.name, s.count)));

            // With the rubbish list emptied the chosen category has nothing to draw, so the round
            // catches nothing and Tyre's count stays 6.
            Catalog.rubbish.Clear();
            Round();
            Assert.Equal("noCatch!", PopupText.text);
            Assert.Equal(6, Saved().Single().count);
        }

        [Fact]
        public void FishLengthAndWeightStayInTheirRangesRoundedToCmTenthsAndGrams()
        {
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            // Across 300 draws the length stays within 10 to 40 cm rounded to tenths and the
            // weight within 0.1 to 2 kg rounded to grams, for example 23.4 cm and 1.237 kg.
            for (int i = 0; i < 300; i++)
            {
                Game.PrepareCatch(Catalog.fishes[0]);
                var c = Get<CaughtObject>(Game, "caughtObject");
                Assert.InRange(c.length, 10f, 40f);
                Assert.InRange(c.weight, 0.1f, 2f);
                Assert.Equal(Math.Round(c.length, 1), c.length, 4);
                Assert.Equal(Math.Round(c.weight, 3), c.weight, 5);
            }
        }

        [Fact]
        public void FishSizeIsTheLargerOfTheLengthAndWeightThirds()
        {
            var catalog = NewCatalog(100, 0, 0, Fishdef("Trout"));
            // Length and weight are each graded by thirds of their range and the larger grade
            // wins. 15 cm falls in 10–20 and 0.3 kg below 0.733, giving SMALL; 25 cm falls in
            // 20–30, giving MEDIUM; 1.9 kg is above 1.367, giving LARGE. Pike is not in the
            // catalog, so it gives null.
            FishSize? Size(string name, float length, float weight) => catalog.GetFishSize(new CaughtObject(Fishdef(name), length, weight));
            Assert.Equal(FishSize.SMALL, Size("Trout", 15f, 0.3f));
            Assert.Equal(FishSize.MEDIUM, Size("Trout", 25f, 0.3f));
            Assert.Equal(FishSize.LARGE, Size("Trout", 15f, 1.9f));
            Assert.Equal(FishSize.LARGE, Size("Trout", 40f, 2f));
            Assert.Null(Size("Pike", 40f, 2f));
        }

        [Fact]
        public void JournalKeepsCountsAndBestsNamesTheRecordBeatenAndLoadsThemInTheNextVisit()
        {
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            var trout = Catalog.fishes[0];
            // Each popup names the record it beat. The first catch beats both, 25 cm beats length
            // only, 1.5 kg beats weight only, and the last beats neither. Floats are interpolated,
            // so the expected text follows the current culture's decimal format.
            Journal.AddJournalEntry(new CaughtObject(trout, 20f, 1f));
            Assert.Contains("\nBest length and weight! 20 cm | 1 kg\n", PopupText.text);
            Journal.AddJournalEntry(new CaughtObject(trout, 25f, 0.5f));
            Assert.Contains($"\nBest length! 25 cm | {0.5f} kg\n", PopupText.text);
            Journal.AddJournalEntry(new CaughtObject(trout, 15f, 1.5f));
            Assert.Contains($"\nBest weight! 15 cm | {1.5f} kg\n", PopupText.text);
            Journal.AddJournalEntry(new CaughtObject(trout, 15f, 0.2f));
            Assert.Contains($"\n15 cm | {0.2f} kg\n", PopupText.text);

            // Saving PlayerPrefs before Reset lets the rebuilt game load a count of 4 and bests of
            // 25 cm and 1.5 kg, which came from different catches.
            PlayerPrefs.Save();
            StandIn.Reset();
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            Journal.OpenBook();
            Assert.Equal("Count: 4", Entries[0].count.text);
            Assert.Equal($"Best Length: 25 cm\nBest Weight: {1.5f} kg", Entries[0].stats.text);
        }

        [Fact]
        public void MultiPartTreasureCountsItsCaughtPiecesAndMovesThemLast()
        {
            // The treasure name ends in :1, and after it is caught pieces[1] is the piece shown as
            // caught.
            Build(NewCatalog(0, 1, 0, Fishdef("Trout"), Item<TreasureDefinition>("Wastwater Gnome:1")));
            var pieces = Enumerable.Range(0, 3).Select(i => Make<Image>("Piece" + i, parent: Book.transform)).ToArray();
            // Entry 1 becomes a three-piece multi-part entry on page 2 that reuses the existing
            // count text.
            Entries[1] = new JournalEntry { name = "Wastwater Gnome", image = pieces, count = Entries[1].count, bookPage = 2, multiPartEntry = true };
            Round();
            Round();
            Assert.Equal("You caught a piece of a Wastwater Gnome!\ntreasure!\nDetails in my fishing journal.", PopupText.text);

            Journal.OpenMostRecentJournalEntry();
            Assert.Equal("Count: 2", Entries[1].count.text);
            // Only the caught piece loses the silhouette, and it is moved to be the book's last
            // child.
            Assert.Equal(new Material[] { Silhouette, null, Silhouette }, pieces.Select(p => p.material));
            Assert.Equal(pieces[1].transform, Book.transform.GetChild(Book.transform.childCount - 1));
            Assert.Equal(2, Book.currentPage);
        }

        [Fact]
        public void SuperReelRewardIsNeverRubbishAndFallsBackToAnyItemOnceAllAreObtained()
        {
            // Once the only fish is in the journal, no non-rubbish reward is left unobtained, and
            // the reward must still be that fish rather than the Boot.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout"), Item<RubbishDefinition>("Boot")), cooldown: 0);
            object reward = null;
            Action<object> onReward = e => reward = e;
            // The listener records the event payload and is removed right after activation.
            EventManager.instance.AddEventListener("FishingGame_Super_Reel_Reward_Selected", onReward);
            Journal.AddJournalEntry(new CaughtObject(Catalog.fishes[0], 20f, 1f));
            UI.Cast();
            Anim.OnCastComplete();
            SuperBtn.ActivateSuperReel();
            EventManager.instance.RemoveEventListener("FishingGame_Super_Reel_Reward_Selected", onReward);
            Assert.Same(Catalog.fishes[0], reward);
        }

        // A fish surfacing after a no-bite roll sends the bite event too; the next reel still catches nothing.
        [Fact]
        public void ASurfacingWithoutARolledBiteCatchesNothing()
        {
            // With bite odds of -1 the bite roll never succeeds.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")), biteOdds: -1f);
            CastAndBite();
            Assert.DoesNotContain("FishBite", Rod.History);
            ReelBtn.Reel();
            FinishCatch();
            Assert.Contains("Catch_None", Rod.History);
            Assert.Empty(Saved());
        }

        [Fact]
        public void TheCatchSoundPlaysTheCatchClip()
        {
            Make<SFXPlayer>(setup: p => Set(p, "interruptableSFXPrefab", StandIn.Prefab("Source", go => go.AddComponent<AudioSource>())));
            // Only the cast and catch clips are set, and OnCatchSFX must play the catch clip and
            // nothing else.
            Make<FishingGameSFXManager>(setup: m =>
            {
                Set(m, "cast", AudioClip.Create("cast", 4410, 1, 44100, false));
                Set(m, "fishCatch", AudioClip.Create("catch", 4410, 1, 44100, false));
            });
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            Anim.OnCatchSFX();
            Assert.Equal(new[] { "catch" }, StandIn.PlayedAudio);
        }

        // The meters are re-rolled a limited number of times, so a hit area as high as the track does not hang the game.
        [Fact]
        public void SuperReelSetupEndsWhenTheMetersAlwaysOverlap()
        {
            var fish = Fishdef("Trout");
            fish.meterHeight = 400f;
            Build(NewCatalog(100, 0, 0, fish), cooldown: 0);
            UI.Cast();
            Anim.OnCastComplete();
            ((RectTransform)FishMeter.transform).anchoredPosition = ((RectTransform)HitMeter.transform).anchoredPosition;
            // Activation runs on a worker task with a 10 s limit, so a setup that never ends fails
            // the test instead of hanging it; afterwards the super reel still starts with 3 tries.
            Assert.True(Task.Run(() => SuperBtn.ActivateSuperReel()).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("3", TriesText.text);
        }

        // A failed super reel sends the reel event, so the Reel button turns off.
        [Fact]
        public void AFailedSuperReelTurnsTheReelButtonOff()
        {
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")), cooldown: 0);
            UI.Cast();
            Anim.OnCastComplete();
            SuperBtn.ActivateSuperReel();
            // After three misses the reel button is off, so holding Space afterwards reels nothing
            // and Catch_None appears only once.
            for (int i = 0; i < 3; i++) ReelBtn.Reel();
            Assert.False(Get<Button>(ReelBtn, "button").interactable);
            Input.SetKey(KeyCode.Space, true);
            StandIn.Step();
            Assert.Single(Rod.History, "Catch_None");
        }
    }
}

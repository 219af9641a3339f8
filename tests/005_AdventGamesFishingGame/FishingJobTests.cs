/*
 * Plays whole fishing rounds through the UI buttons, the animation callbacks and simulated keys.
 * It checks the rod and fish animation histories, the saved journal, the popup text and the super
 * reel progress kept in PlayerPrefs. NewCatalog's first three numbers are the fish, treasure and
 * rubbish odds, so (100, 0, 0, ...) lands on a fish and (0, 1, 0, ...) on a treasure. A round
 * starts with UI.Cast and moves on only when Anim callbacks such as OnCastComplete and
 * OnCatchComplete are called, so each test calls them explicitly and in order.
 */
using System.Linq;
using Advent.Core;
using Advent.Games.FishingGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.FishingGame
{
    public class FishingJobTests : FishingTest
    {
        /// <summary>
        /// Reads the private button field of a FishingGameButton, so interactable tells whether the
        /// player can press it now.
        /// </summary>
        bool On(FishingGameButton b) => Get<Button>(b, "button").interactable;

        [Fact]
        public void CastWaitForABiteReelAndCatchAFishThatGoesToTheJournalAndThePopup()
        {
            // With fish odds 100 and no treasure or rubbish, the round lands on the only fish,
            // Trout.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")));
            Assert.True(On(CastBtn));

            UI.Cast();
            Assert.False(On(CastBtn));
            Assert.Contains("Cast", Rod.History);
            // The reel button turns on only once the cast reports completion.
            Anim.OnCastComplete();
            Assert.True(On(ReelBtn));
            StandIn.Seconds(11f); // the cast animation (6.25 s) plus at least 5 s
            // Nothing has surfaced by 11 s, and Until must still see the Surface trigger fire
            // later.
            Assert.False(Surfacing.GetTrigger("Surface"));
            Assert.True(StandIn.Until(() => Surfacing.GetTrigger("Surface")));
            Fish.Bite();
            Assert.Contains("FishBite", Rod.History);

            // Holding Space after the bite reels in, loading the Trout animator on the fish and
            // turning the reel button off.
            Input.SetKey(KeyCode.Space, true);
            StandIn.Step();
            Assert.Equal("Trout", FishAnim.runtimeAnimatorController.name);
            Assert.False(On(ReelBtn));
            FinishCatch();

            Assert.Equal(new[] { "Catch", "Release" }, FishAnim.History);
            Assert.Contains("Catch_Easy", Rod.History);
            Assert.Contains("Release_Easy", Rod.History);
            var saved = Saved().Single();
            Assert.Equal(("Trout", 1), (saved.name, saved.count));
            // Trout lengths stay within 10 to 40 cm and weights within 0.1 to 2 kg.
            Assert.InRange(saved.bestLength, 10f, 40f);
            Assert.InRange(saved.bestWeight, 0.1f, 2f);
            var size = Catalog.GetFishSize(new CaughtObject(Catalog.fishes[0], saved.bestLength, saved.bestWeight)).Value;
            // The size line of the popup depends on the random catch, so the expected line is
            // derived from the saved bests through GetFishSize rather than fixed.
            string pool = size == FishSize.LARGE ? "largeCatch!" : size == FishSize.MEDIUM ? "mediumCatch!" : "smallCatch!";
            Assert.Equal($"You caught a Trout!\n{pool}\nBest length and weight! {saved.bestLength} cm | {saved.bestWeight} kg\nDetails in my fishing journal.",
                PopupText.text);
            StandIn.Seconds(1f);
            // One second later the popup is fully visible and casting is enabled again.
            Assert.Equal(1f, Popup.GetComponent<CanvasGroup>().alpha, 3);
            Assert.True(On(CastBtn));
        }

        [Theory]
        [InlineData(1, 0, "Gold Coin", "You caught a Gold Coin!\ntreasure!\n")]
        [InlineData(1, 0, "Glass Ornament", "You caught an Glass Ornament!\nchristmas!\n")]
        [InlineData(0, 1, "Tin Can", "You caught a Tin Can!\nrubbish!\n")]
        public void TreasureAndRubbishAreCaughtFromTheirCategory(int treasureOdds, int rubbishOdds, string name, string comment)
        {
            // Only the category with non-zero odds supplies the name under test, and the other
            // gets a default item. Items save with zero length and weight, and their popup has no
            // record line.
            Build(NewCatalog(0, treasureOdds, rubbishOdds, Fishdef("Trout"),
                Item<TreasureDefinition>(treasureOdds > 0 ? name : "Gold Coin"), Item<RubbishDefinition>(rubbishOdds > 0 ? name : "Tin Can")));
            Round();

            var saved = Saved().Single();
            Assert.Equal((name, 0f, 0f), (saved.name, saved.bestLength, saved.bestWeight));
            Assert.Equal(comment + "Details in my fishing journal.", PopupText.text);
        }

        [Fact]
        public void SuperReelIsReadyAfterCooldownCatchesAndAHitCatchesAnUnobtainedReward()
        {
            // Each catch adds one to the super reel progress, so with cooldown 2 it is ready after
            // two rounds.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout"), Fishdef("Pike", 0)), cooldown: 2);
            Round();
            Assert.Equal(1, PlayerPrefs.GetInt("FishingGame_SuperReelProgress"));
            Round();
            Assert.Equal(2, PlayerPrefs.GetInt("FishingGame_SuperReelProgress"));

            UI.Cast();
            Assert.False(On(SuperBtn));
            Anim.OnCastComplete();
            // The super button is off during the cast and offered only after OnCastComplete.
            Assert.True(Get<CanvasGroup>(SuperBtn, "cg").interactable);
            SuperBtn.ActivateSuperReel();
            Assert.Equal(0, PlayerPrefs.GetInt("FishingGame_SuperReelProgress"));
            // Activating resets the progress to 0 and starts with 3 tries and 45 seconds.
            Assert.Equal(("3", ":45"), (TriesText.text, TimeText.text));

            ReelBtn.Reel(); // the meters start apart: a miss
            Assert.Equal("2", TriesText.text);
            ((RectTransform)FishMeter.transform).anchoredPosition = ((RectTransform)HitMeter.transform).anchoredPosition;
            // Once the fish meter sits on the hit meter the reel is a hit, and it catches Pike,
            // the fish not yet obtained.
            ReelBtn.Reel();
            Assert.Equal("Pike", FishAnim.runtimeAnimatorController.name);
            Assert.False(On(ReelBtn));
            FinishCatch();

            // Pike is saved after Trout, and the super reel catch itself counts one toward the
            // next super reel.
            Assert.Equal(new[] { ("Trout", 2), ("Pike", 1) }, Saved().Select(s => (s.name, s.count)));
            Assert.Equal(1, PlayerPrefs.GetInt("FishingGame_SuperReelProgress"));
        }

        [Fact]
        public void SuperReelIsLostAfterThreeMissesOrWhenTheTimeRunsOut()
        {
            // Cooldown 0 makes the super reel available on the first cast.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")), cooldown: 0);
            UI.Cast();
            Anim.OnCastComplete();
            SuperBtn.ActivateSuperReel();
            // Three misses use up every try and end in a lost catch.
            for (int i = 0; i < 3; i++) ReelBtn.Reel();
            Anim.OnCatchComplete();
            Assert.Equal("lostCatch!", PopupText.text);

            UI.Cast();
            Anim.OnCastComplete();
            SuperBtn.ActivateSuperReel();
            // At 44.9 s only the Catch_None from the three misses exists; by 45.1 s the timer has
            // run out, a second one appears and the clock reads :0.
            StandIn.Seconds(44.9f);
            Assert.Single(Rod.History, "Catch_None");
            StandIn.Seconds(0.2f);
            Assert.Equal(2, Rod.History.Count(h => h == "Catch_None"));
            Assert.Equal(":0", TimeText.text);
            // Neither failure saves anything.
            Assert.Empty(Saved());
        }

        [Fact]
        public void JournalShowsEachCatchOpensAtTheLatestAndResetsAfterConfirmation()
        {
            Build(NewCatalog(100, 0, 0, Fishdef("Trout"), Fishdef("Pike", 0)));
            // The book starts hidden at alpha 0.
            var bookCG = Book.GetComponent<CanvasGroup>();
            Assert.Equal(0f, bookCG.alpha);
            Round();
            var trout = Saved().Single();

            Journal.OpenBook();
            Assert.Equal((1f, 0), (bookCG.alpha, Book.currentPage));
            Assert.Equal("Count: 1", Entries[0].count.text);
            Assert.Equal($"Best Length: {trout.bestLength} cm\nBest Weight: {trout.bestWeight} kg", Entries[0].stats.text);
            // An obtained entry has no material, while an unobtained one shows count 0 and the
            // Silhouette material.
            Assert.Null(Entries[0].image[0].material);
            Assert.Equal(("Count: 0", Silhouette), (Entries[1].count.text, Entries[1].image[0].material));

            Journal.ToggleBook(false);
            // Opening the latest entry shows the book at page 2 rather than page 0.
            Journal.OpenMostRecentJournalEntry();
            Assert.Equal((1f, 2), (bookCG.alpha, Book.currentPage));

            // Reset asks first: the book hides behind the modal, and cancelling shows it again
            // with progress kept. Confirming deletes FishingGameSaveData and silhouettes the entry
            // again.
            Journal.ResetProgress();
            Assert.Equal((0f, true), (bookCG.alpha, ResetModal.gameObject.activeSelf));
            ResetModal.OnCancelButtonClicked();
            Assert.Equal((1f, false), (bookCG.alpha, ResetModal.gameObject.activeSelf));
            Assert.True(Journal.HasObtained("Trout"));

            Journal.ResetProgress();
            ResetModal.OnConfirmButtonClicked();
            Assert.False(PlayerPrefs.HasKey("FishingGameSaveData"));
            Assert.False(Journal.HasObtained("Trout"));
            Assert.Equal(("Count: 0", Silhouette), (Entries[0].count.text, Entries[0].image[0].material));
        }

        [Fact]
        public void SoundEffectsPlayOnTheGamesEvents()
        {
            // Each clip is named after the FishingGameSFXManager field it fills, so PlayedAudio
            // lists field names.
            Make<SFXPlayer>(setup: p => Set(p, "interruptableSFXPrefab", StandIn.Prefab("Source", go => go.AddComponent<AudioSource>())));
            var clips = new[] { "activateSuperReel", "fishBite", "cast", "reel", "splash", "superReelHit", "superReelMiss", "catchNotification", "fishCatch" };
            Make<FishingGameSFXManager>(setup: m => { foreach (var c in clips) Set(m, c, AudioClip.Create(c, 4410, 1, 44100, false)); });
            var splash = Make<SplashHelper>();
            // Cooldown 1 makes the super reel ready after the first catch.
            Build(NewCatalog(100, 0, 0, Fishdef("Trout")), cooldown: 1);

            CastAndBite();
            ReelBtn.Reel();
            Anim.OnReelStart();
            Anim.OnFightingOver();
            Anim.OnCatchSFX();
            Anim.OnSplashSFX();
            Anim.OnCatchComplete();
            UI.Cast();
            Anim.OnCastComplete();
            SuperBtn.ActivateSuperReel();
            ReelBtn.Reel();
            ((RectTransform)FishMeter.transform).anchoredPosition = ((RectTransform)HitMeter.transform).anchoredPosition;
            ReelBtn.Reel();
            StandIn.Seconds(0.2f);
            splash.OnSplashSFX();

            // The expected order follows the calls: bite, reel, catch and splash from the
            // callbacks, the notification when the catch completes, then super reel start, a miss,
            // a hit and the SplashHelper splash. No cast sound appears although UI.Cast runs
            // twice.
            Assert.Equal(new[] { "fishBite", "reel", "fishCatch", "splash", "catchNotification", "activateSuperReel", "superReelMiss", "superReelHit", "splash" },
                StandIn.PlayedAudio);
        }
    }
}

/*
 * Tests for the Codebreaker game, driven through its scene objects and through its rule logic
 * directly. CodebreakerScene builds the game objects, wires their fields by name and runs the
 * first frame, which deals a secret code. Its helpers then read or overwrite the manager's codes
 * and play guesses by clicking piece buttons and submitting the active row. CodebreakerJobTests
 * play whole rounds, check the saved result counts in PlayerPrefs, the chart, the modals, exit and
 * difficulty. CodebreakerRuleTests score guesses and generate codes on CodebreakerLogic without a
 * scene. Build must run before any helper, and a test that fixes Secret does so after Build,
 * because the first frame deals its own code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Games.Codebreaker;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Codebreaker
{
    /// <summary>The Codebreaker scene: manager, board (row, answer and piece prefabs), results chart, lose panel and modals.</summary>
    public abstract class CodebreakerScene : EngineTest
    {
        protected CodebreakerConfig Config;
        protected CodebreakerManager Manager;
        protected CodebreakerResults Results;
        protected CodebreakerResultsBar[] Bars;
        protected CanvasGroup LosePanel;
        protected ConfirmModal RestartModal, ExitModal;
        protected GameObject Slots, Pieces;
        /// <summary>
        /// A single sprite shared by every slot and the answer as their empty image, so a test can
        /// check an unfilled position by reference with Assert.Same.
        /// </summary>
        protected Sprite Empty = new Sprite { name = "empty" };
        /// <summary>The payload of the last "VictoryAnimationTriggered".</summary>
        protected object Victory;
        /// <summary>
        /// The listener is kept in a field so that Dispose removes the same delegate instance; a
        /// new lambda there would not match the one that was added.
        /// </summary>
        readonly Action<object> onVictory;

        protected CodebreakerScene()
        {
            onVictory = e => Victory = e;
            // Added in the constructor, so the listener is in place before Build and before any
            // game in the test can trigger a victory.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", onVictory);
        }

        public override void Dispose()
        {
            // Removes the delegate added in the constructor, so victory events raised after this
            // test no longer reach this instance.
            EventManager.instance.RemoveEventListener("VictoryAnimationTriggered", onVictory);
            base.Dispose();
        }

        static Image Img(Transform parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Image));
            // Passing false to SetParent keeps the new object's local position, rotation and scale
            // instead of preserving its world placement.
            go.transform.SetParent(parent, false);
            return go.GetComponent<Image>();
        }

        /// <summary>
        /// Builds one item per index 0 to 3, one for each of the four positions of a code.
        /// </summary>
        static List<T> Four<T>(Func<int, T> make) => Enumerable.Range(0, 4).Select(make).ToList();

        /// <summary>Builds the scene and runs its first frame (Start deals the first game).</summary>
        protected void Build()
        {
            Config = ScriptableObject.CreateInstance<CodebreakerConfig>();
            // Six colours, named piece0 to piece5; a guess value is an index into this list, and
            // tests compare the placed sprites by these names.
            Config.pieceTypes = Enumerable.Range(0, 6).Select(i => new Sprite { name = "piece" + i }).ToList();

            // Each row has four piece images, four peg Animators whose last trigger Pegs reads
            // back, a submit button and a highlight object.
            var slotPrefab = StandIn.Prefab("Slot", go =>
            {
                var slot = go.AddComponent<CodebreakerSlot>();
                Set(slot, "PieceImages", Four(i => Img(go.transform, "Piece" + i)));
                Set(slot, "pegs", Four(i => Child(go.transform, "Peg" + i).AddComponent<Animator>()));
                Set(slot, "submitButton", Img(go.transform, "Submit").gameObject.AddComponent<Button>());
                Set(slot, "slotHighlight", Child(go.transform, "Highlight"));
                Set(slot, "emptyImage", Empty);
            });
            // The answer row reveals itself by bringing the fillAmount of each HiddenImages cover
            // down to 0, and its sparkle Animator sits on the root so that a test can find it with
            // GetComponent.
            var answerPrefab = StandIn.Prefab("Answer", go =>
            {
                var answer = go.AddComponent<CodebreakerFinalSlot>();
                Set(answer, "PieceImages", Four(i => Img(go.transform, "Piece" + i)));
                Set(answer, "HiddenImages", Four(i => Img(go.transform, "Cover" + i)));
                Set(answer, "sparkleAnimator", go.AddComponent<Animator>());
                Set(answer, "emptyImage", Empty);
            });
            // Palette buttons are made from this prefab under Pieces; the tests assume button i
            // places colour i, which the new game test checks by reading UserCode after clicking
            // button 4.
            var piecePrefab = StandIn.Prefab("Piece", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
                go.AddComponent<Button>();
                go.AddComponent<CodebreakerAnimatedButton>();
            });

            // Parents that the board fills with rows and palette buttons; Rows and PieceButton
            // search only under these two objects.
            Slots = new GameObject("Slots");
            Pieces = new GameObject("Pieces");
            var board = Make<CodebreakerBoard>(setup: b =>
            {
                Set(b, "slotsParent", Slots);
                Set(b, "slotPrefab", slotPrefab);
                Set(b, "endSlotPrefab", answerPrefab);
                Set(b, "piecesParent", Pieces);
                Set(b, "piecePrefab", piecePrefab);
            });
            // One bar per guess count (maxAttempts) and one for losses.
            Bars = Enumerable.Range(0, 9).Select(i => Make<CodebreakerResultsBar>("Bar" + i, b =>
            {
                b.rect = b.gameObject.AddComponent<RectTransform>();
                b.percentText = b.gameObject.AddComponent<TextMeshProUGUI>();
            })).ToArray();
            Results = Make<CodebreakerResults>(setup: r => Set(r, "resultBars", Bars));
            LosePanel = Make<CanvasGroup>("LosePanel");
            // The lose panel starts inactive, so the loss test can show that it is turned on only
            // after the answer has been revealed.
            LosePanel.gameObject.SetActive(false);
            RestartModal = Modal("RestartModal");
            ExitModal = Modal("ExitModal");
            // Made after every object it refers to, since its setup hands it the board, the
            // results chart, the lose panel and both modals.
            Manager = Make<CodebreakerManager>(setup: m =>
            {
                Set(m, "config", Config);
                Set(m, "board", board);
                Set(m, "winModalResults", Results);
                Set(m, "gameLoseModal", LosePanel);
                Set(m, "restartModal", RestartModal);
                Set(m, "exitModal", ExitModal);
            });
            StandIn.Step();
        }

        protected static ConfirmModal Modal(string name)
        {
            // Modals start inactive, so a test can tell that the game asked by seeing one become
            // active.
            var modal = Make<ConfirmModal>(name);
            modal.gameObject.SetActive(false);
            return modal;
        }

        /// <summary>
        /// The manager's secretCode; a test that writes it after Build fixes the answer, and
        /// Play(Secret) plays the dealt code so the game is won on the first guess.
        /// </summary>
        protected int[] Secret { get => Get<int[]>(Manager, "secretCode"); set => Set(Manager, "secretCode", value); }
        /// <summary>
        /// The guess being built in the active row; -1 marks an empty position, as a fresh board
        /// shows.
        /// </summary>
        protected int[] UserCode => Get<int[]>(Manager, "userCode");
        protected CodebreakerSlot[] Rows => Slots.GetComponentsInChildren<CodebreakerSlot>();
        /// <summary>
        /// SingleOrDefault throws if two rows are active at once, so every use also checks that at
        /// most one row is active; the result is null once a game has ended.
        /// </summary>
        protected CodebreakerSlot ActiveRow => Rows.SingleOrDefault(r => r.isActive);
        /// <summary>
        /// Indexes every Button under Pieces in hierarchy order, which is the order the board
        /// created them.
        /// </summary>
        protected Button PieceButton(int piece) => Pieces.GetComponentsInChildren<Button>()[piece];

        /// <summary>Clicks the pieces into the active row, presses its submit button and waits out the pegs.</summary>
        protected void Play(params int[] guess)
        {
            // The row is taken before the clicks, so the submit goes to the row that received the
            // pieces even though ActiveRow moves on afterwards.
            var row = ActiveRow;
            foreach (int piece in guess) PieceButton(piece).onClick.Invoke();
            row.SubmitGuess();
            StandIn.Seconds(2.6f);
        }

        /// <summary>
        /// Gives the last trigger each peg's Animator received, in peg order, or null for a peg
        /// that was never triggered.
        /// </summary>
        protected static string[] Pegs(CodebreakerSlot row)
            => Get<List<Animator>>(row, "pegs").Select(a => a.History.LastOrDefault()).ToArray();
    }

    public class CodebreakerJobTests : CodebreakerScene
    {
        [Fact]
        public void ARoundScoresEachRowAndAWinRevealsTheAnswerThenTheVictory()
        {
            Build();
            Secret = new[] { 0, 1, 2, 2 };
            // Kept so the pegs of this row can be read after the game has moved on to the next
            // row.
            var first = ActiveRow;

            Play(0, 2, 2, 3);
            Assert.Equal(new[] { 0, 2, 2, 3 }, UserCode);
            // Against 0 1 2 2, the guess 0 2 2 3 matches exactly at positions 0 and 2, giving two
            // Red pegs; of the leftover secret 1 and 2 and the leftover guess 2 and 3, only the 2
            // matches, giving one White peg, and the fourth peg stays untouched.
            Assert.Equal(new[] { "Trigger_Red", "Trigger_Red", "Trigger_White", null }, Pegs(first));
            Assert.Same(Rows[1], ActiveRow);

            Play(0, 1, 2, 2);
            // A win on the second guess is counted under suffix 1, so the suffix is the zero-based
            // number of the guess that won.
            Assert.Equal(1, PlayerPrefs.GetInt("Codebreaker_Results_1"));
            // Right after the winning row nothing has fired yet; the answer reveal and the victory
            // event come only after five more seconds.
            Assert.Null(Victory);
            StandIn.Seconds(5f);
            var answer = Slots.GetComponentInChildren<CodebreakerFinalSlot>();
            Assert.Equal(new[] { "piece0", "piece1", "piece2", "piece2" },
                Get<List<Image>>(answer, "PieceImages").Select(i => i.sprite.name));
            Assert.All(Get<List<Image>>(answer, "HiddenImages"), i => Assert.Equal(0f, i.fillAmount));
            Assert.Contains("Sparkle", answer.GetComponent<Animator>().History);
            Assert.IsType<VictoryAnimationEvent>(Victory);
            Assert.False(LosePanel.gameObject.activeSelf);
            Assert.Null(ActiveRow);
        }

        [Fact]
        public void MissingOnTheLastAttemptRevealsTheAnswerAndFadesTheLosePanelIn()
        {
            Build();
            Secret = new[] { 0, 1, 2, 3 };
            // 5 5 5 5 shares no colour with 0 1 2 3, so each of these seven rows is a plain miss
            // and leaves the eighth row, index 7, as the last attempt.
            for (int i = 0; i < 7; i++) Play(5, 5, 5, 5);
            Assert.Same(Rows[7], ActiveRow);
            Assert.False(LosePanel.gameObject.activeSelf);

            // Every colour is right but none is in place, so the last attempt still fails and the
            // game counts a loss.
            Play(3, 2, 1, 0);
            Assert.Null(ActiveRow);
            Assert.Equal(1, PlayerPrefs.GetInt("Codebreaker_Results_Loss"));
            StandIn.Seconds(6f);
            Assert.True(LosePanel.gameObject.activeSelf);
            // After six seconds the fade has finished, leaving the panel active at full alpha.
            Assert.Equal(1f, LosePanel.alpha);
            Assert.Null(Victory);
        }

        [Fact]
        public void AWinRedrawsTheGuessChartFromTheSavedCounts()
        {
            // These preset counts mean that, with the first-guess win to come, there are 15 games
            // in all: 1 in one guess, 12 in five and 2 losses.
            PlayerPrefs.SetInt("Codebreaker_Results_4", 12);
            PlayerPrefs.SetInt("Codebreaker_Results_Loss", 2);
            Build();

            Play(Secret);

            Assert.Equal(1, PlayerPrefs.GetInt("Codebreaker_Results_0"));
            // Each share is count over 15: 1/15 is 6.67 and shows as 6.7%, 12/15 shows as 80%, and
            // 2/15 is 13.3 and shows as 13%.
            Assert.Equal(new[] { "6.7%", "0%", "0%", "0%", "80%", "0%", "0%", "0%", "13%" }, Bars.Select(b => b.percentText.text));
            // Bar heights scale with count divided by the largest count: the 12-win bar gets the
            // full 257.35, 1 gets 257.35/12, 2 gets 257.35/6 and 0 gets nothing.
            Assert.Equal(257.35f, Bars[4].rect.sizeDelta.y, 3);
            Assert.Equal(257.35f / 12f, Bars[0].rect.sizeDelta.y, 3);
            Assert.Equal(0f, Bars[1].rect.sizeDelta.y);
            Assert.Equal(257.35f / 6f, Bars[8].rect.sizeDelta.y, 3);
        }

        [Fact]
        public void NewGameAsksFirstThenDealsAFreshBoard()
        {
            Build();
            // A placed piece gives the restart something to keep or clear.
            PieceButton(4).onClick.Invoke();

            Manager.ConfirmNewGame();
            Assert.True(RestartModal.gameObject.activeSelf);
            RestartModal.OnCancelButtonClicked();
            Assert.False(RestartModal.gameObject.activeSelf);
            // Cancelling left the game untouched, so the piece placed before the modal is still in
            // the first position.
            Assert.Equal(4, UserCode[0]);

            Manager.ConfirmNewGame();
            RestartModal.OnConfirmButtonClicked();
            // The fresh board is checked only after one more frame.
            StandIn.Step();
            Assert.Equal(new[] { -1, -1, -1, -1 }, UserCode);
            // Still eight rows and six palette buttons after the restart, so the old board was
            // replaced rather than added to.
            Assert.Equal(8, Rows.Length);
            Assert.Same(Rows[0], ActiveRow);
            Assert.All(Get<List<Image>>(Rows[0], "PieceImages"), i => Assert.Same(Empty, i.sprite));
            Assert.Equal(6, Pieces.transform.childCount);
        }

        [Fact]
        public void ExitGoesBackToTheLastHubAskingOnlyOnceAPieceWasPlaced()
        {
            // The hub is visited first so there is a last hub to go back to; the test expects it
            // to be HomeInterior_Art.
            SceneNavigator.GoToHomebase();
            StandIn.Step();
            SceneManager.LoadScene("Codebreaker");
            StandIn.Step();
            Build();
            // With a piece placed, exit has to ask first; in the second game nothing is placed,
            // and exit leaves at once without the modal.
            PieceButton(1).onClick.Invoke();

            Manager.ConfirmExit();
            StandIn.Step();
            Assert.True(ExitModal.gameObject.activeSelf);
            Assert.Equal("Codebreaker", SceneManager.GetActiveScene().name);
            ExitModal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.Equal("HomeInterior_Art", SceneManager.GetActiveScene().name);

            SceneManager.LoadScene("Codebreaker");
            StandIn.Step();
            Build();
            Manager.ConfirmExit();
            StandIn.Step();
            Assert.Equal("HomeInterior_Art", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void HardDifficultyIsSavedOnConfirmAndDealsACodeWithoutRepeats()
        {
            Build();
            // Easy and Hard share one ToggleGroup, so turning one on turns the other off, which
            // the asserts after the confirm rely on.
            var group = Make<ToggleGroup>();
            var easy = Make<Toggle>("Easy");
            var hard = Make<Toggle>("Hard");
            easy.group = hard.group = group;
            var confirm = Modal("DifficultyConfirm");
            var options = Make<CodebreakerGameOptionsModal>(setup: o =>
            {
                Set(o, "easyToggle", easy);
                Set(o, "hardToggle", hard);
                Set(o, "manager", Manager);
                Set(o, "confirmModal", confirm);
            });
            StandIn.Step();
            Assert.True(easy.isOn);

            // Index 1 picks hard, but it only opens the confirm modal; the difficulty is written
            // to PlayerPrefs only on confirm.
            options.ChangeDifficulty(1);
            Assert.True(confirm.gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("Codebreaker_Difficulty"));
            // An all-repeat code is planted, so four distinct values after the confirm prove that
            // the confirm dealt a new hard code.
            Secret = new[] { 0, 0, 0, 0 };
            confirm.OnConfirmButtonClicked();

            Assert.Equal(1, PlayerPrefs.GetInt("Codebreaker_Difficulty"));
            Assert.True(hard.isOn);
            Assert.False(easy.isOn);
            Assert.False(options.gameObject.activeSelf);
            Assert.Equal(4, Secret.Distinct().Count());
        }

        [Fact]
        public void PlacingAPiecePlaysItsSoundAndPressedButtonsShrinkAndGreyOut()
        {
            // The SFX player and the audio manager are made before Build so they exist during the
            // scene's first frame; the clip named place is 4410 samples at 44100 Hz, a tenth of a
            // second.
            var source = StandIn.Prefab("Source", go => go.AddComponent<AudioSource>());
            Make<SFXPlayer>(setup: s => Set(s, "interruptableSFXPrefab", source));
            Make<CodebreakerAudioManager>(setup: a => Set(a, "pieceSetClip", AudioClip.Create("place", 4410, 1, 44100, false)));
            Build();

            PieceButton(2).onClick.Invoke();
            Assert.Equal(new[] { "place" }, StandIn.PlayedAudio);

            var button = PieceButton(3).GetComponent<CodebreakerAnimatedButton>();
            // Pressing shrinks the button to 0.9 and greys it to 0.54; releasing restores scale
            // one and white.
            button.OnPointerDown(new PointerEventData(null));
            Assert.Equal(new Vector3(0.9f, 0.9f, 1f), button.transform.localScale);
            Assert.Equal(new Color(0.54f, 0.54f, 0.54f), button.GetComponent<Image>().color);
            button.OnPointerUp(new PointerEventData(null));
            Assert.Equal(Vector3.one, button.transform.localScale);
            Assert.Equal(Color.white, button.GetComponent<Image>().color);
        }
    }

    public class CodebreakerRuleTests : CodebreakerScene
    {
        /// <summary>
        /// First case: 1 2 1 1 against 1 1 2 3 matches exactly at position 0; from the rest, the
        /// guess's 2 and one 1 find partners, giving 2 misplaced, and its last 1 finds no secret 1
        /// left. The -1 case shows that empty positions never score.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 1, 2, 3 }, new[] { 1, 2, 1, 1 }, 1, 2)]
        [InlineData(new[] { 0, 0, 1, 1 }, new[] { 1, 1, 0, 0 }, 0, 4)]
        [InlineData(new[] { 2, 2, 2, 2 }, new[] { 2, 3, 3, 2 }, 2, 0)]
        [InlineData(new[] { 3, 3, 1, 1 }, new[] { 3, 1, 3, 5 }, 1, 2)]
        [InlineData(new[] { 0, 1, 2, 3 }, new[] { -1, -1, 2, 0 }, 1, 1)]
        [InlineData(new[] { 4, 1, 4, 5 }, new[] { 4, 1, 4, 5 }, 4, 0)]
        public void EachSecretPieceScoresAtMostOncePreferringExactMatches(int[] secret, int[] guess, int exact, int misplaced)
        {
            var logic = new CodebreakerLogic();
            // With 4 and 6, the codes checked below have four positions and values 0 to 5.
            logic.Initialize(4, 6);
            Assert.Equal((exact, misplaced), logic.CheckGuess(guess, secret));
        }

        [Fact]
        public void EasyCodesMayRepeatColoursAndHardCodesUseFourDifferentOnes()
        {
            var logic = new CodebreakerLogic();
            logic.Initialize(4, 6);
            // true asks for an easy code, where repeats may occur, and false for a hard one; 200
            // samples make it practically certain that some easy code repeats and that every
            // colour turns up in every hard position.
            var easy = Enumerable.Range(0, 200).Select(_ => logic.GenerateSecretCode(true)).ToList();
            var hard = Enumerable.Range(0, 200).Select(_ => logic.GenerateSecretCode(false)).ToList();

            Assert.All(easy.Concat(hard), c => Assert.All(c, p => Assert.InRange(p, 0, 5)));
            Assert.Contains(easy, c => c.Distinct().Count() < 4);
            Assert.All(hard, c => Assert.Equal(4, c.Distinct().Count()));
            // Every colour can stand in every position.
            Assert.All(Enumerable.Range(0, 4), pos => Assert.Equal(6, hard.Select(c => c[pos]).Distinct().Count()));
        }

        [Fact]
        public void NewGameDuringTheAnswerRevealDoesNotEndTheNewGame()
        {
            Build();
            Play(Secret);
            // One second into the answer reveal of a first-guess win, a new game is started; six
            // seconds later the old reveal must neither show the lose panel, fire a victory nor
            // end the new game.
            StandIn.Seconds(1f);

            Manager.ConfirmNewGame();
            RestartModal.OnConfirmButtonClicked();
            StandIn.Seconds(6f);

            Assert.False(LosePanel.gameObject.activeSelf);
            Assert.Null(Victory);
            Assert.Same(Rows[0], ActiveRow);
        }
    }
}

/*
 * Plays TriPeaks on a board component. TriPeaks sets the bonus option through Set before the board
 * starts, and Position fills chosen peak stacks while leaving the rest empty. The tests check the
 * deal, one-up-or-down play with combo bonuses, drawing, losing, clearing peaks to a saved win,
 * and the tutorial, which locks the talon until its step allows a deal.
 */
using System.Linq;
using SolitaireEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Solitaire
{
    public class TriPeaksTests : SolitaireTest
    {
        static TripeaksSolitaireComponent TriPeaks(BonusCards bonus = BonusCards.OFF) =>
            Board<TripeaksSolitaireComponent>(SolitaireGame.TRIPEAKS, t =>
            {
                t.gameFile = "tripeaks";
                Set(t, "bonusType", bonus);
                t.comboText = Make<TextMeshProUGUI>("Combo");
                t.gameModalScoreTexts = new TMP_Text[] { Make<TextMeshProUGUI>("WinScore") };
                t.gameModalTimeTexts = new TMP_Text[] { Make<TextMeshProUGUI>("WinTime") };
            });

        /// <summary>Stack 0 the talon, 1..28 the peaks (19..28 the open bottom row), 29 the waste.</summary>
        static void Position(SolitaireComponent t, string talon, string waste, params (int stack, string cards)[] peaks)
            => Load(t, new[] { "Talon: " + talon }
                .Concat(Enumerable.Range(1, 28).Select(i => "Tableau: " + (peaks.FirstOrDefault(p => p.stack == i).cards ?? "EMPTY")))
                .Concat(new[] { "Waste: " + waste }).ToArray());

        [Fact]
        public void DealPlayOneUpOrDownWithCombosDrawAndLoseWhenStuck()
        {
            var t = TriPeaks(BonusCards.ON);
            var g = t.game;
            // The 28 peak cards have 10 open on the bottom row. With 23 in the talon and one on
            // the waste, that makes 52.
            Assert.Equal((28, 10, 23), (g.FindStacks<Tableau>().Sum(s => s.Count), g.FindStacks<Tableau>().Sum(s => s.CountOpenCards), g.FindStack<Talon>().Count));
            // Exactly one bonus card is placed, always among the covered stacks 1 to 18.
            Assert.InRange(g.comboBonusCardLocations.Single(), 1, 18);

            Position(t, "?4C,?9D", "5H", (19, "6S"), (20, "7H"), (21, "KH"), (10, "?8C"));
            // Moving the bonus to stack 20 fixes which card carries it.
            g.comboBonusCardLocations[0] = 20;
            var s = g.stacks;
            Tap(t, s[21]);                                   // a king does not go on a five
            Tap(t, s[19]);
            Tap(t, s[20]);                                   // the bonus card adds 5 to the combo
            // 6S makes the combo 1 and the score 1. 7H adds 1 plus the bonus 5, so the combo
            // reaches 7 and the score reaches 8.
            Assert.Equal(("KH", "5H 6S 7H", 1 + (1 + 1 + 5), 7), (Cards(s[21]), Cards(s[29]), g.score, g.combo));
            Assert.Equal("8C", Cards(s[10]));                // uncovered once 19 and 20 are gone
            // The combo is shown with two digits.
            Assert.Equal("07", t.comboText.text);

            Tap(t, s[0]);                                    // drawing ends the combo
            // The last talon code, 9D, is drawn first.
            Assert.Equal(("9D", 0), (s[29].TopCard().GetNotation(), g.combo));
            // The now-open 8C goes onto 9D.
            Tap(t, s[10]);
            Tap(t, s[29]);                                   // the waste is not played from
            Tap(t, s[0]);
            // Drawing 4C empties the talon, and the only card left is KH, which cannot go on a
            // four.
            Assert.Equal(("4C", true), (s[29].TopCard().GetNotation(), g.IsLoss()));  // talon empty, a king on a four: no move left
            Settle();
            Assert.True(t.loseGamePopup.activeSelf);
            NoErrors();
        }

        [Fact]
        public void ClearingAPeakScoresItsBonusAndClearingTheBoardWinsAndSavesTheBestScore()
        {
            var t = TriPeaks();
            var g = t.game;
            // Stacks 19, 10, 4 and 1 form a chain from 6S down to a face-down 9D, and each card is
            // one rank above the card before it.
            Position(t, "?2C", "5H", (19, "6S"), (10, "?7D"), (4, "?8S"), (1, "?9D"));
            foreach (var i in new[] { 19, 10, 4, 1 }) Tap(t, g.stacks[i]);   // each card turns up once the one over it is gone
            // A four-card combo scores 1 + 2 + 3 + 4 = 10, and clearing the peak adds 15, for 25.
            Assert.Equal((1 + 2 + 3 + 4 + 15, true), (g.score, g.IsWon()));
            Settle();
            Assert.True(t.gameResultPopup.activeSelf);
            Assert.Equal(25, PlayerPrefs.GetInt("Tripeaks_BestScore"));
            Assert.StartsWith("Score: 25", t.gameModalScoreTexts[0].text);
            NoErrors();
        }

        [Fact]
        public void TheTutorialLoadsItsBoardLocksTheTalonUntilTheAceAndStepsToTheEnd()
        {
            var t = TriPeaks();
            var manager = t.gameObject.AddComponent<SolitaireStateManager>();
            manager.solitairegame = t;
            var tutorial = Make<TripeaksTutorial>("Tutorial", x =>
            {
                x.canvas = new GameObject("Canvas").AddComponent<Canvas>();
                x.solitaire = t;
                x.stateManager = manager;
                x.tutorialUIParent = new GameObject("TutorialUI");
                // Seven step texts, indexed 0 to 6.
                x.tutorialTexts = Enumerable.Range(0, 7).Select(i => Make<Text>("Step" + i)).ToArray();
            });
            tutorial.StartTutorial();
            Settle();
            var s = t.game.stacks;
            // The tutorial board has a face-down talon of KC, QD and 2D, with TC on the waste.
            Assert.Equal(("?KC ?QD ?2D", "TC", "?3S"), (Cards(s[0]), Cards(s[29]), Cards(s[2])));

            // steps[i] is the tutorial step expected before play i, and plays[i] is the stack
            // tapped at that point.
            int[] steps = { 0, 1, 1, 2, 2, 2, 3, 3, 3 };
            int[] plays = { 22, 24, 25, 15, 23, 14, 13, 6, 7 };
            for (int i = 0; i < plays.Length; i++)
            {
                Assert.Equal(steps[i], tutorial.curTutorialStep);
                Tap(t, s[0]);                                  // the talon stays locked
                Assert.Equal(3, s[0].Count);
                Tap(t, s[plays[i]]);
            }
            // Nine plays leave the ace of hearts on the waste at step 4.
            Assert.Equal((4, "AH"), (tutorial.curTutorialStep, s[29].TopCard().GetNotation()));
            Tap(t, s[0]);                                      // with the ace on the waste the deal is allowed
            Assert.Equal((5, "2D"), (tutorial.curTutorialStep, s[29].TopCard().GetNotation()));
            // 3S, the last card, goes on 2D and wins the game.
            Tap(t, s[2]);
            Assert.Equal((6, true), (tutorial.curTutorialStep, t.game.IsWon()));
            Assert.True(tutorial.tutorialTexts[6].enabled && !tutorial.tutorialTexts[5].enabled);
            Assert.False(t.gameResultPopup.activeSelf);        // the tutorial keeps the board's own popup away
            NoErrors();
        }
    }
}

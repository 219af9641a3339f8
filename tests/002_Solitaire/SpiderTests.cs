/*
 * Plays Spider on a board component for each suit count. Spider stores the suit mode in
 * PlayerPrefs before the board is built. Position loads a talon, a number of full foundations and
 * up to ten columns. The tests check the two-deck deal and a talon tap, and then that only
 * same-suit runs move and a finished run leaves for a foundation, with undo.
 */
using System.Linq;
using SolitaireEngine;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Solitaire
{
    public class SpiderTests : SolitaireTest
    {
        /// <summary>
        /// A null mode leaves whatever preference is already stored.
        /// </summary>
        internal static SpiderSolitaireComponent Spider(int? mode)
        {
            if (mode != null) PlayerPrefs.SetInt(SpiderSolitaireComponent.PREFERRED_SPIDER_SUIT_KEY, mode.Value);
            return Board<SpiderSolitaireComponent>(SolitaireGame.SPIDER, s =>
            {
                s.Spider1SuitGameFile = "spider1";
                s.Spider2SuitGameFile = "spider2";
                s.Spider4SuitGameFile = "spider4";
                s.gameWinScoreText = Make<TextMeshProUGUI>("WinScore");
                s.gameWinTimeText = Make<TextMeshProUGUI>("WinTime");
            });
        }

        /// <summary>Talon, eight foundations, ten tableaus.</summary>
        internal static void Position(SolitaireComponent s, int fullFoundations, params string[] tableaus)
            => Load(s, new[] { "Talon: EMPTY" }
                .Concat(Enumerable.Range(0, 8).Select(i => "Foundation: " + (i < fullFoundations ? "KS,QS,JS,TS,9S,8S,7S,6S,5S,4S,3S,2S,AS" : "EMPTY")))
                .Concat(tableaus.Concat(Enumerable.Repeat("EMPTY", 10 - tableaus.Length)).Select(t => "Tableau: " + t)).ToArray());

        /// <summary>
        /// Mode 0, 1 and 2 select 1, 2 and 4 suits.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 2)]
        [InlineData(2, 4)]
        public void DealsTwoDecksInTheChosenSuitsAndATalonTapGivesEveryColumnACard(int mode, int suits)
        {
            var s = Spider(mode);
            var g = s.game;
            var tableaus = g.FindStacks<Tableau>();
            Assert.Equal(suits, s.SelectedSuitIndexToSuitCount());
            Assert.Equal(suits, g.stacks.SelectMany(x => x.cards).Select(c => c.suit).Distinct().Count());
            // 4 × 6 + 6 × 5 = 54 cards on the columns plus 50 in the talon make 104, two decks.
            Assert.Equal(new[] { 6, 6, 6, 6, 5, 5, 5, 5, 5, 5 }, tableaus.Select(t => t.Count));
            Assert.Equal(50, g.FindStack<Talon>().Count);
            Tap(s, g.FindStack<Talon>());
            // One tap deals a card to each of the ten columns, so the talon drops from 50 to 40
            // and the open cards go from 10 to 20.
            Assert.Equal((40, 20), (g.FindStack<Talon>().Count, tableaus.Sum(t => t.CountOpenCards)));
            NoErrors();
        }

        [Fact]
        public void OnlySameSuitRunsMoveAndAFinishedRunLeavesForAFoundation()
        {
            var s = Spider(2);
            var g = s.game;
            // Column 0 holds a face-down 5C under hearts from K down to 2, so AH completes the
            // run.
            Position(s, 0, "?5C,KH,QH,JH,TH,9H,8H,7H,6H,5H,4H,3H,2H", "AH", "9C,8D", "9S,8S", "TD", "EMPTY");
            var t = g.FindStacks<Tableau>();

            Assert.False(g.CanMove(t[2], 0));                  // 9C 8D: mixed suits stay
            Assert.True(g.CanMove(t[3], 0));
            Assert.True(s.MoveAndBuild(t[3], 0, t[4]));         // any suit builds down: 9S on TD
            Assert.False(s.MoveAndBuild(t[1], 0, t[4]));        // AH is not one below 8S
            Assert.True(s.MoveAndBuild(t[1], 0, t[0]));         // AH finishes hearts K..A
            // The finished run of 13 cards leaves column 0 for foundation 0, and the 5C under it
            // turns up.
            Assert.Equal(("5C", 13, 1), (Cards(t[0]), g.FindStacks<Foundation>()[0].Count, s.FoundationsCompleted()));

            Settle();
            s.Undo();
            // Undo puts all 13 cards back on column 0, with 5C face down again.
            Assert.Equal((13, "?5C", 0), (t[0].Count, Cards(t[0]).Substring(0, 3), s.FoundationsCompleted()));
        }
    }
}

/*
 * Plays Klondike on a real board component through the taps and drags that SolitaireTest relays to
 * the card handlers. Klondike stores the draw mode in PlayerPrefs before the board is built, so
 * the board reads it while it starts. Position loads a chosen layout, and Run writes full
 * foundation runs. The tests cover dealing in draw-one and draw-three, play with undo, redo and
 * hint through to an automatic win that saves its records, and the building rules.
 */
using System.Linq;
using SolitaireEngine;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Solitaire
{
    public class KlondikeTests : SolitaireTest
    {
        /// <summary>
        /// A mode of 0 deals draw-one and 1 deals draw-three, as the first test shows. A null mode
        /// leaves whatever preference is already stored.
        /// </summary>
        internal static KlondikeSolitaireComponent Klondike(int? mode = 0, System.Action<KlondikeSolitaireComponent> setup = null)
        {
            if (mode != null) PlayerPrefs.SetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, mode.Value);
            return Board<KlondikeSolitaireComponent>(SolitaireGame.KLONDIKE, k =>
            {
                k.Klondike1CardGameFile = "klondike";
                k.Klondike3CardGameFile = "klondike3";
                k.gameWinScoreText = Make<TextMeshProUGUI>("WinScore");
                k.gameWinTimeText = Make<TextMeshProUGUI>("WinTime");
                setup?.Invoke(k);
            });
        }

        /// <summary>Talon, waste, four foundations (clubs, diamonds, spades, hearts) and seven tableaus.</summary>
        static void Position(SolitaireComponent k, string talon, string waste, string[] foundations, params string[] tableaus)
            => Load(k, new[] { "Talon: " + talon, "Waste: " + waste }
                .Concat(foundations.Select(f => "Foundation: " + f))
                .Concat(tableaus.Concat(Enumerable.Repeat("EMPTY", 7 - tableaus.Length)).Select(t => "Tableau: " + t)).ToArray());

        /// <summary>
        /// Ranks are taken from ace upward: Run('D', 12) gives "AD,2D,...,QD", and any count above
        /// 13 still stops at K.
        /// </summary>
        static string Run(char suit, int count) => string.Join(",", "A23456789TJQK".Take(count).Select(r => "" + r + suit));

        [Fact]
        public void DrawOneAndDrawThreeDealSevenColumnsAndTurnTheTalon()
        {
            var k = Klondike();
            var g = k.game;
            var tableaus = g.FindStacks<Tableau>();
            // Columns hold 1 to 7 cards, 28 in all, which leaves 24 in the talon. One draw-one tap
            // takes it to 23.
            Assert.Equal(Enumerable.Range(1, 7), tableaus.Select(t => t.Count));
            Assert.All(tableaus, t => Assert.Equal(1, t.CountOpenCards));
            Tap(k, g.FindStack<Talon>());
            Assert.Equal((23, "1"), (g.FindStack<Talon>().Count, g.FindStack<Waste>().CountOpenCards.ToString()));

            StandIn.Reset();
            k = Klondike(1);
            g = k.game;
            Tap(k, g.FindStack<Talon>());
            // Draw-three turns 3 cards at once, so 24 becomes 21.
            Assert.Equal((21, 3), (g.FindStack<Talon>().Count, g.FindStack<Waste>().CountOpenCards));
            while (g.FindStack<Talon>().Count > 0) Assert.True(k.ReshuffleAndDeal());
            Settle();
            Tap(k, g.FindStack<Talon>());   // the empty talon takes the waste back, face down
            // All 24 cards return to the talon face down, and the waste is empty.
            Assert.Equal((24, 0, 0), (g.FindStack<Talon>().Count, g.FindStack<Talon>().CountOpenCards, g.FindStack<Waste>().Count));
            NoErrors();
        }

        [Fact]
        public void PlayUndoHintAndAutoCompleteToAWinThatSavesMovesAndTimeAndIsReported()
        {
            Make<Analytics.Analytics>();
            var k = Klondike();
            var g = k.game;
            // Clubs are complete, diamonds run to Q and spades and hearts to J. Only QH (face down
            // in the talon), KH, KS, QS and KD are left in play, which makes 52 cards.
            Position(k, "?QH", "EMPTY", new[] { Run('C', 13), Run('D', 12), Run('S', 11), Run('H', 11) }, "KH", "?KS,QS", "KD");
            var t = g.FindStacks<Tableau>();

            Tap(k, g.FindStack<Talon>());
            Assert.Equal("QH", Cards(g.FindStack<Waste>()));
            Drag(k, t[1], 1, t[0]);                                   // black queen on the red king
            Assert.Equal(("KH QS", "KS"), (Cards(t[0]), Cards(t[1])));  // the king under it turned up

            k.Hint();
            Assert.True(k.hintPulse != null && Object.FindObjectsOfType<SpriteRenderer>().Any(r => r.name.StartsWith("HintPulse") && r.gameObject.activeInHierarchy));

            // Undo puts QS back and turns KS face down again.
            k.Undo();
            Settle();
            Assert.Equal(("KH", "?KS QS"), (Cards(t[0]), Cards(t[1])));
            k.Redo();
            Settle();
            Assert.Equal("KH QS", Cards(t[0]));

            Tap(k, g.FindStack<Waste>());                             // one tap sends the queen to her foundation
            // Foundation 3 holds hearts, and index 11 is its twelfth card, the queen.
            Assert.Equal("QH", g.FindStacks<Foundation>()[3][11].GetNotation());
            Assert.True(StandIn.Until(() => g.IsWon(), 2000));       // the rest plays itself out
            Settle();

            Assert.True(k.gameResultPopup.activeSelf);
            // The saved best move count equals the moves this game took.
            Assert.Equal(g.Moves, PlayerPrefs.GetInt("Klondike_BestMoveCount"));
            Assert.True(PlayerPrefs.GetFloat("Klondike_BestTime") > 0);
            // Moves are padded to four digits, so 7 moves shows as "0007".
            Assert.Contains("Score: " + g.Moves.ToString("0000"), k.gameWinScoreText.text);
            var won = DreamTeamMobile.GoogleAnalytics.Instance.Events.Single(e => e.name == "level_end");
            Assert.Equal(("Klondike Solitaire", 1, "Single Deal"), (won.parameters["level_name"], won.parameters["success"], won.parameters["game_mode"]));
            NoErrors();
        }

        [Fact]
        public void TableausBuildDownInAlternateColoursKingsOnEmptyAndFoundationsUpBySuit()
        {
            var k = Klondike();
            var g = k.game;
            // Column 3 holds a face-down 9C under an open 2C. The waste holds 8D and clubs hold
            // AC.
            Position(k, "EMPTY", "8D", new[] { "AC", "EMPTY", "EMPTY", "EMPTY" }, "8H", "7S", "7D", "?9C,2C", "2D", "QC");
            var t = g.FindStacks<Tableau>();
            var f = g.FindStacks<Foundation>();

            Assert.False(k.MoveAndBuild(t[2], 0, t[0]));             // red on red
            Assert.False(k.MoveAndBuild(t[5], 0, t[6]));             // only a king on an empty column
            Assert.False(k.MoveAndBuild(t[4], 0, f[0]));             // 2D on the clubs
            Assert.False(k.MoveAndBuild(g.FindStack<Waste>(), 0, f[1])); // a foundation starts with an ace
            Assert.True(k.MoveAndBuild(t[1], 0, t[0]));
            // Index 1 on column 3 is the 2C, which goes onto AC and leaves 9C turned up.
            Assert.True(k.MoveAndBuild(t[3], 1, f[0]));
            Assert.Equal(("8H 7S", "AC 2C", "9C"), (Cards(t[0]), Cards(f[0]), Cards(t[3])));
            Assert.True(g.CanMove(t[0], 0));                          // 8H 7S moves as a run
        }
    }
}

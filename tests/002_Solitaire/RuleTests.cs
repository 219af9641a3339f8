/*
 * Checks the engine's rules on bare SolGame objects with no board or scene. Game loads a game's
 * text, Put rewrites a stack's cards, and Deal prints every stack so that two games can be
 * compared. The tests cover seeding and restart, TriPeaks one-up-or-down moves with undo, and the
 * solver playing an easy Klondike deal to a win.
 */
using System.Linq;
using SolitaireEngine;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Solitaire
{
    /// <summary>The engine's rules, on the games as their files define them.</summary>
    public class RuleTests : EngineTest
    {
        /// <summary>
        /// Every game, Klondike included, is read from the same Resources folder under
        /// Games/TriPeaks/games.
        /// </summary>
        static T Game<T>(string file) where T : SolGame, new()
        {
            var g = new T();
            g.LoadText(Resources.Load<TextAsset>("Games/TriPeaks/games/" + file).text);
            return g;
        }

        /// <summary>
        /// The stack is cleared first. Codes are added in the order given, and a leading "?" makes
        /// a card face down: "?5S QH" adds a face-down 5S and then an open QH.
        /// </summary>
        static void Put(SolStack stack, string cards)
        {
            stack.Clear();
            foreach (var code in cards.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
                stack.AddCard(new Card(code.TrimStart('?')) { open = !code.StartsWith("?") });
        }

        /// <summary>
        /// Cards in a stack are separated by spaces and stacks by "|", with "?" marking face-down
        /// cards.
        /// </summary>
        static string Deal(SolGame g) => string.Join("|", g.stacks.Select(s => string.Join(" ", s.cards.Select(c => (c.open ? "" : "?") + c.GetNotation()))));

        [Fact]
        public void ASeedDealsTheSameCardsEveryTimeSeedZeroDealsAtRandomAndRestartDealsAgain()
        {
            var a = Game<KlondikeSolGame>("klondike");
            var b = Game<KlondikeSolGame>("klondike");
            a.NewGame(1234);
            b.NewGame(1234);
            Assert.Equal(Deal(a), Deal(b));
            // The deal holds 52 distinct card indexes, so no card is duplicated.
            Assert.Equal(52, a.stacks.SelectMany(s => s.cards).Select(c => c.GetIndex()).Distinct().Count());

            // Seed 0 has the game choose its own seed, which is read back from seed, and two such
            // deals differ.
            b.NewGame(0);
            int first = b.seed;
            b.NewGame(0);
            Assert.NotEqual(first, b.seed);
            Assert.NotEqual(Deal(a), Deal(b));

            string start = Deal(a);
            Assert.True(a.ReshuffleAndDeal());
            // Restart brings back the seeded start position, with no moves and an empty history,
            // even after a deal.
            a.Restart();
            Assert.Equal((start, 0, 0), (Deal(a), a.Moves, a.history.Count));
        }

        [Fact]
        public void PeakCardsMoveOneUpOrDownWithoutWrappingAndUndoPutsBackScoreAndFaceDownCards()
        {
            SolitaireComponent.solitaireName = SolitaireGame.TRIPEAKS;
            var g = Game<TripeaksSolGame>("tripeaks");
            g.NewGame(7);
            // Only five stacks are filled after clearing: the waste (29), two bottom-row cards
            // (19, 20) and face-down cards at 10 and 0.
            foreach (var s in g.stacks) s.Clear();
            Put(g.stacks[29], "AH");
            Put(g.stacks[19], "KS");
            Put(g.stacks[20], "2C");
            Put(g.stacks[10], "?3D");
            Put(g.stacks[0], "?9D");

            Assert.False(g.CanBuild(g.stacks[29], g.stacks[19].CardsAt(0), g.stacks[19]));   // no king on an ace
            // Only 2C on stack 20 can move, onto AH. KS cannot, because ranks don't wrap from king
            // to ace.
            Assert.Equal(new[] { 20 }, g.solver.FindMoves().Where(m => m.moveType == Move.MoveType.Move).Select(m => m.fromStack.id));
            g.MoveAndBuild(g.stacks[20], 0, g.stacks[29]);
            // One card played scores 1 with a combo of 1. Stack 10 stays face down because 19
            // still covers it.
            Assert.Equal(("??", 1, 1), (g.stacks[10].Print(), g.score, g.combo));      // 19 still covers 10

            Assert.True(g.Undo());
            Assert.Equal(("2C", "AH", 0, 0), (g.stacks[20].Print(), g.stacks[29].Print(), g.score, g.combo));
        }

        [Fact]
        public void TheSolverFindsItsWayThroughAnEasyDeal()
        {
            var g = Game<KlondikeSolGame>("klondike");
            g.NewGame(1);
            foreach (var s in g.stacks) s.Clear();
            var t = g.FindStacks<Tableau>();
            Put(t[0], "KC");
            Put(t[1], "KD");
            Put(t[2], "KS");
            Put(t[3], "?5S QH");
            Put(t[4], "KH");
            // The talon holds ranks A to Q in every suit, face down, except QH and 5S, which are
            // already on column 3. Those 46 cards, the four kings, QH and 5S make 52.
            var talon = "A23456789TJQ".SelectMany(r => "CDSH".Select(s => "?" + r + s))
                .Where(c => c != "?QH" && c != "?5S").Reverse();
            Put(g.FindStack<Talon>(), string.Join(" ", talon));

            // At most 300 turns: a move to a foundation is taken first, then any other move, then
            // a deal. Solver prediction stacks are skipped as sources.
            for (int n = 0; n < 300 && !g.IsWon(); n++)
            {
                var moves = g.solver.FindMoves().Where(m => m.moveType == Move.MoveType.Move && !(m.fromStack is SolverPredictionSolStack)).ToList();
                var move = moves.FirstOrDefault(m => m.toStack is Foundation) ?? moves.FirstOrDefault();
                if (move != null) g.MoveAndBuild(move.fromStack, move.cardIndex, move.toStack);
                else Assert.True(g.ReshuffleAndDeal());
            }
            Assert.True(g.IsWon());
        }
    }
}

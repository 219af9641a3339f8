/*
 * Checks the chess rules engine using FEN strings. Positions are loaded into a fresh Board, moves
 * are picked by name from MoveGenerator output and played, and the result is checked by
 * regenerating FEN, counting moves or reading GameResult.GetGameState. Perft walks every move
 * sequence to a depth and unmakes each move, so one board serves the whole count and must end
 * where it began. The searcher runs once to a fixed depth and once on a background task that is
 * stopped with EndSearch.
 */
using System.Linq;
using System.Threading.Tasks;
using Chess.Core;
using Chess.Game;
using Xunit;

namespace Advent.Tests.ChessGame
{
    /// <summary>The rules of Chess.Core and GameResult on their own: move generation, make/unmake, FEN, results, search.</summary>
    public class ChessRulesTests : EngineTest
    {
        /// <summary>
        /// A standard perft position. Its depth 1 and 2 counts, 48 and 2039, are the published
        /// values, and it also serves as a FEN round-trip case and a busy position for the search.
        /// </summary>
        const string Kiwipete = "r3k2r/p1ppqpb1/bn2pnp1/3PN3/1p2P3/2N2Q1p/PPPBBPPP/R3K2R w KQkq - 0 1";

        /// <summary>
        /// Each call builds a new Board, so tests share no position. LoadPosition throws
        /// ArgumentException on unreadable text, as the FEN test expects.
        /// </summary>
        static Board Load(string fen) { var b = new Board(); b.LoadPosition(fen); return b; }

        /// <summary>
        /// Single makes the test fail if the name matches no generated move or more than one. Names
        /// are from-square and to-square, plus a piece letter for promotions, as in "a7b8n".
        /// </summary>
        static Move Find(Board b, string name) => new MoveGenerator().GenerateMoves(b).Single(m => m.Name == name);

        /// <summary>
        /// Each name is looked up in the position left by the previous move, so an illegal move
        /// fails inside Find.
        /// </summary>
        static void Play(Board b, params string[] moves) { foreach (var m in moves) b.MakeMove(Find(b, m)); }

        /// <summary>
        /// Depth 1 returns the generated move count without playing any move. Deeper levels make
        /// each move, recurse and unmake it. From the start position, depth 2 is 20 white moves
        /// times 20 replies, which gives 400.
        /// </summary>
        static long Perft(Board b, int depth)
        {
            var moves = new MoveGenerator().GenerateMoves(b);
            if (depth == 1) return moves.Count;
            long n = 0;
            // The move list is generated before the loop. The unmake after each recursion puts the
            // board back, so every sibling move is played from the same position.
            foreach (var m in moves) { b.MakeMove(m, true); n += Perft(b, depth - 1); b.UnmakeMove(m, true); }
            return n;
        }

        [Fact]
        public void PerftCountsMatchTheKnownValuesAndUnmakeRestoresThePosition()
        {
            var start = Load(FenUtility.StartPositionFEN);
            Assert.Equal(new long[] { 20, 400, 8902 }, new[] { 1, 2, 3 }.Select(d => Perft(start, d)).ToArray());
            var kiwipete = Load(Kiwipete);
            Assert.Equal(48, Perft(kiwipete, 1));
            Assert.Equal(2039, Perft(kiwipete, 2));
            // After 48 + 2039 make/unmake pairs, the FEN must be unchanged, which shows that
            // unmake restored pieces, rights and clocks.
            Assert.Equal(Kiwipete, FenUtility.CurrentFen(kiwipete));
            // Position 3 of the usual perft suite: pins, en passant along the rank and checks.
            Assert.Equal(2812, Perft(Load("8/2p5/3p4/KP5r/1R3p1k/8/4P1P1/8 w - - 0 1"), 3));
        }

        [Fact]
        public void FenRoundTripsAndFollowsTheMoves()
        {
            // These round-trip cases cover an en passant target (d6), nonzero clocks and partial
            // castling rights ("Kq").
            foreach (var fen in new[] { FenUtility.StartPositionFEN, Kiwipete, "8/8/8/3pP3/8/8/k6K/8 w - d6 0 41", "r3k3/8/8/8/8/8/8/4K2R b Kq - 12 30" })
                Assert.Equal(fen, FenUtility.CurrentFen(Load(fen)));

            var b = Load(FenUtility.StartPositionFEN);
            Play(b, "e2e4", "c7c5", "g1f3");
            // After Nf3 the halfmove clock is 1 because a knight move neither captures nor moves a
            // pawn. The fullmove number is 2 because White has completed two moves and Black is to
            // move.
            Assert.Equal("rnbqkbnr/pp1ppppp/8/2p5/4P3/5N2/PPPP1PPP/RNBQKB1R b KQkq - 1 2", FenUtility.CurrentFen(b));
            Assert.Throws<System.ArgumentException>(() => Load("not a position"));
        }

        [Fact]
        public void CastlingIsLegalOnlyWithRightsAndAnUnattackedPathAndKingMovesLoseTheRights()
        {
            var b = Load("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1");
            Play(b, "e1g1");
            Assert.Equal("r3k2r/8/8/8/8/8/8/R4RK1 b kq - 1 1", FenUtility.CurrentFen(b));
            b.UnmakeMove(b.AllGameMoves.Last());
            // Unmaking the castle restores both rooks, the KQkq rights and the clocks.
            Assert.Equal("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", FenUtility.CurrentFen(b));

            Play(b, "e1f1", "a8b8", "f1e1");
            // The king steps away and back, which costs White both rights even though it ends on
            // e1. The black rook leaving a8 removes only q. The halfmove clock counts three quiet
            // moves.
            Assert.Equal("1r2k2r/8/8/8/8/8/8/R3K2R b k - 3 2", FenUtility.CurrentFen(b));
            // A bishop on the king's path (f1) or a check forbids castling; an attacked b1 does not.
            Assert.Equal(new[] { "e1c1" }, CastleMoves("1r2k3/8/8/8/8/8/6b1/R3K2R w KQ - 0 1"));
            Assert.Empty(CastleMoves("4k3/8/8/8/8/8/8/R3K2R w - - 0 1"));
            // The bishop on b4 reaches e1 along the diagonal through c3 and d2, so the king starts
            // in check.
            Assert.Empty(CastleMoves("4k3/8/8/8/1b6/8/8/R3K2R w KQ - 0 1"));
        }

        /// <summary>
        /// Returns the names of castling moves only, in the order the generator produced them.
        /// </summary>
        static string[] CastleMoves(string fen) => new MoveGenerator().GenerateMoves(Load(fen)).Where(m => m.MoveFlag == Move.CastleFlag).Select(m => m.Name).ToArray();

        [Fact]
        public void EnPassantAndPromotionCaptureAndUndoAsTheRulesSay()
        {
            var b = Load("4k3/8/8/8/3p4/8/4P3/4K3 w - - 0 1");
            Play(b, "e2e4");
            Assert.Contains(new MoveGenerator().GenerateMoves(b), m => m.MoveFlag == Move.EnPassantCaptureFlag);
            // The capture removes the pawn from e4, not e3. RemovedPieces records it as a white
            // pawn taken at ply 2.
            Play(b, "d4e3");
            Assert.Equal("4k3/8/8/8/8/4p3/8/4K3 w - - 0 2", FenUtility.CurrentFen(b));
            Assert.Equal((PieceColour.White, PieceType.Pawn, 2), (b.RemovedPieces[0].pieceColour, b.RemovedPieces[0].pieceType, b.RemovedPieces[0].ply));
            b.UnmakeMove(b.AllGameMoves.Last());
            Assert.Empty(b.RemovedPieces);
            // Unmaking the capture empties RemovedPieces and brings back the e3 target with a
            // halfmove clock of 0.
            Assert.Equal("4k3/8/8/8/3pP3/8/8/4K3 b - e3 0 1", FenUtility.CurrentFen(b));
            // The chance is gone one move later.
            Play(b, "e8d8", "e1d1");
            Assert.DoesNotContain(new MoveGenerator().GenerateMoves(b), m => m.MoveFlag == Move.EnPassantCaptureFlag);

            var p = Load("1n2k3/P7/8/8/8/8/8/4K3 w - - 0 1");
            // The pawn can push to a8 or capture on b8, with four piece choices each, which makes
            // 8 promotion moves.
            Assert.Equal(8, new MoveGenerator().GenerateMoves(p).Count(m => m.IsPromotion));
            Play(p, "a7b8n");
            // One knight in index 0 and no pawn there shows that index 0 holds White's pieces.
            // Black's only knight was the captured piece.
            Assert.Equal((1, 0, 1), (p.knights[0].Count, p.pawns[0].Count, p.RemovedPieces.Count));
            p.UnmakeMove(p.AllGameMoves.Last());
            Assert.Equal("1n2k3/P7/8/8/8/8/8/4K3 w - - 0 1", FenUtility.CurrentFen(p));
        }

        /// <summary>
        /// The last two rows differ only in the bishop colours. c8 is a light square and c1 is
        /// dark, so that game goes on. f1 is light like c8, so that material cannot mate.
        /// </summary>
        [Theory]
        [InlineData("6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1", "a1a8", GameResult.Result.BlackIsMated)]
        [InlineData("k7/8/8/1Q6/8/8/8/7K w - - 0 1", "b5b6", GameResult.Result.Stalemate)]
        [InlineData("4k3/8/8/8/8/8/3r4/4K3 w - - 0 1", "e1d2", GameResult.Result.InsufficientMaterial)]
        [InlineData("4k3/8/8/8/8/8/1R6/4K3 w - - 99 80", "b2b3", GameResult.Result.FiftyMoveRule)]
        [InlineData("4k3/8/8/8/8/8/1R6/4K3 w - - 98 80", "b2b3", GameResult.Result.Playing)]
        [InlineData("2b1k3/8/8/8/8/8/3n4/2B1K3 w - - 0 1", "e1d2", GameResult.Result.Playing)]
        [InlineData("2b1k3/8/8/8/8/8/3n4/4KB2 w - - 0 1", "e1d2", GameResult.Result.InsufficientMaterial)]
        public void GameResultsAreDetectedAfterTheMove(string fen, string move, GameResult.Result expected)
        {
            var b = Load(fen);
            // The starting position must still be Playing, so the expected result comes from the
            // move alone.
            Assert.Equal(GameResult.Result.Playing, GameResult.GetGameState(b));
            Play(b, move);
            Assert.Equal(expected, GameResult.GetGameState(b));
        }

        [Fact]
        public void ThreefoldRepetitionIsADraw()
        {
            var b = Load(FenUtility.StartPositionFEN);
            // After these seven plies, the position with Black to move and knights on g1 and f6
            // has occurred twice. The start position has also occurred twice, first at the
            // beginning and then after ply 4.
            Play(b, "g1f3", "g8f6", "f3g1", "f6g8", "g1f3", "g8f6", "f3g1");
            Assert.Equal(GameResult.Result.Playing, GameResult.GetGameState(b));
            // The knight's return produces the start position for the third time.
            Play(b, "f6g8");
            Assert.Equal(GameResult.Result.Repetition, GameResult.GetGameState(b));
        }

        [Fact]
        public void SearchFindsTheMateAndAnEndlessSearchStopsWhenAskedWithALegalMove()
        {
            // The white king on g1 is boxed in by its own pawns on f2, g2 and h2, so Ra1 mates at
            // depth 1.
            var mate = new Searcher(Load("r5k1/8/8/8/8/8/5PPP/6K1 b - - 0 1"), new SearchSettings(SearchSettings.SearchMode.FixedDepth, 1));
            mate.StartSearch();
            Assert.Equal("a8a1", mate.GetSearchResult().move.Name);

            var board = Load(Kiwipete);
            var searcher = new Searcher(board, new SearchSettings(SearchSettings.SearchMode.IterativeDeepening, 0));
            var task = Task.Run(searcher.StartSearch);
            // The wait timing out shows the search is still running after 300 ms.
            Assert.False(task.Wait(300));
            searcher.EndSearch();
            Assert.True(task.Wait(2000));
            Assert.True(searcher.CompletedDepth >= 1);
            // The move found before stopping must be legal in the position, and the board must be
            // left as it was loaded.
            Assert.Contains(searcher.GetSearchResult().move, new MoveGenerator().GenerateMoves(board));
            Assert.Equal(Kiwipete, FenUtility.CurrentFen(board));
        }
    }
}

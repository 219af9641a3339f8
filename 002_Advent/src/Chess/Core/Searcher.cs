/*
 * Chooses a move by iterative deepening: StartSearch calls Search once per depth, and Search runs
 * negamax alpha-beta on the shared board through MakeMove and UnmakeMove, handing off to
 * QuiescenceSearch at the horizon. Only the root node writes bestMoveThisIteration, which is
 * copied to bestMove after each iteration. When another thread sets abortSearch through EndSearch,
 * every node returns 0 and the recursion unwinds. GetSearchResult is meant to be read after
 * StartSearch returns.
 */
using System.Collections.Generic;

namespace Chess.Core
{
    /// <summary>
    /// Alpha-beta (negamax) search with a capture-only quiescence search. StartSearch blocks, so callers
    /// run it on a worker thread; EndSearch may be called from any thread and makes it return soon.
    /// The board passed in belongs to the search while it runs.
    /// </summary>
    public sealed class Searcher
    {
        /// <summary>
        /// Mate scores are MateScore minus the ply of the mate, so shorter mates score higher.
        /// Infinity lies above every score, so a window of ±Infinity starts fully open.
        /// </summary>
        const int MateScore = 100000;
        const int Infinity = 9999999;

        readonly Board board;
        readonly SearchSettings settings;
        readonly MoveGenerator moveGenerator = new MoveGenerator ();

        /// <summary>
        /// volatile makes the flag that EndSearch writes from another thread visible to the search
        /// loop.
        /// </summary>
        volatile bool abortSearch;
        Move bestMove;
        int bestEval;
        Move bestMoveThisIteration;
        int bestEvalThisIteration;

        /// <summary>Deepest search that finished.</summary>
        public int CompletedDepth { get; private set; }

        public Searcher (Board board, SearchSettings settings)
        {
            this.board = board;
            this.settings = settings;
        }

        public void StartSearch ()
        {
            bestMove = Move.NullMove;
            bestEval = 0;
            CompletedDepth = 0;
            bool fixedDepth = settings.mode == SearchSettings.SearchMode.FixedDepth;
            // A fixed depth of 0 or less is raised to 1, so at least one ply is searched.
            int maxDepth = fixedDepth ? System.Math.Max (1, settings.fixedDepth) : SearchSettings.MaxDepth;

            // In fixed-depth mode the loop starts at maxDepth and so runs once; otherwise it
            // deepens from 1 up to 32.
            for (int depth = fixedDepth ? maxDepth : 1; depth <= maxDepth; depth++) {
                bestMoveThisIteration = Move.NullMove;
                bestEvalThisIteration = -Infinity;
                Search (depth, 0, -Infinity, Infinity);

                if (abortSearch) {
                    // Moves of an unfinished iteration were searched best-first, so its best is kept.
                    if (!bestMoveThisIteration.IsNull) {
                        bestMove = bestMoveThisIteration;
                        bestEval = bestEvalThisIteration;
                    }
                    break;
                }
                bestMove = bestMoveThisIteration;
                bestEval = bestEvalThisIteration;
                CompletedDepth = depth;
                // The threshold is 100000 - 64 = 99936. A mate at ply 3 scores 99997, which passes
                // it, so deepening stops once a forced mate has been found.
                if (System.Math.Abs (bestEval) >= MateScore - SearchSettings.MaxDepth * 2) {
                    break;
                }
            }

            // Stopped before any move was searched: any legal move is better than none.
            if (bestMove.IsNull) {
                List<Move> moves = moveGenerator.GenerateMoves (board);
                if (moves.Count > 0) {
                    bestMove = moves[0];
                }
            }
        }

        public void EndSearch ()
        {
            abortSearch = true;
        }

        public (Move move, int eval) GetSearchResult ()
        {
            return (bestMove, bestEval);
        }

        int Search (int depth, int plyFromRoot, int alpha, int beta)
        {
            if (abortSearch) {
                return 0;
            }
            // Positions past the fifty-move limit (100 half-moves) and repeated positions score as
            // draws, but never at the root, so the root still gets a move.
            if (plyFromRoot > 0 && (board.FiftyMoveCounter >= 100 || IsRepetition ())) {
                return 0;
            }
            // A check at the horizon is searched one ply more, so mates are seen.
            if (depth <= 0 && !(board.IsInCheck () && plyFromRoot < SearchSettings.MaxDepth)) {
                return QuiescenceSearch (alpha, beta);
            }

            List<Move> moves = moveGenerator.GenerateMoves (board);
            if (moves.Count == 0) {
                // With no moves, a checkmate scores -(MateScore - ply), for example -99998 at ply
                // 2, and stalemate scores 0. Mates closer to the root therefore score worse for
                // the side being mated.
                return board.IsInCheck () ? -(MateScore - plyFromRoot) : 0;
            }
            // At the root the previous iteration's best move is searched first, which tightens
            // alpha early.
            OrderMoves (moves, plyFromRoot == 0 ? bestMove : Move.NullMove);

            foreach (Move move in moves) {
                board.MakeMove (move, inSearch: true);
                // Negamax: the child searches with the window negated and swapped, and its score
                // is negated back.
                int eval = -Search (depth - 1, plyFromRoot + 1, -beta, -alpha);
                board.UnmakeMove (move, inSearch: true);

                if (abortSearch) {
                    // Returns before a score cut short by the abort can change alpha or the root's
                    // best move.
                    return 0;
                }
                if (eval >= beta) {
                    // Fail-hard: a beta cutoff returns exactly beta, never a score above it.
                    return beta;
                }
                if (eval > alpha) {
                    alpha = eval;
                    if (plyFromRoot == 0) {
                        bestMoveThisIteration = move;
                        bestEvalThisIteration = eval;
                    }
                }
            }
            return alpha;
        }

        int QuiescenceSearch (int alpha, int beta)
        {
            if (abortSearch) {
                return 0;
            }
            // Stand pat: the side to move may decline every capture, so the static evaluation is a
            // lower bound on this node's score.
            int standPat = Evaluation.Evaluate (board);
            if (standPat >= beta) {
                return beta;
            }
            if (standPat > alpha) {
                alpha = standPat;
            }

            // Only captures are searched, so the recursion ends once no captures remain.
            List<Move> captures = moveGenerator.GenerateMoves (board, capturesOnly: true);
            OrderMoves (captures, Move.NullMove);
            foreach (Move move in captures) {
                board.MakeMove (move, inSearch: true);
                int eval = -QuiescenceSearch (-beta, -alpha);
                board.UnmakeMove (move, inSearch: true);
                if (eval >= beta) {
                    return beta;
                }
                if (eval > alpha) {
                    alpha = eval;
                }
            }
            return alpha;
        }

        bool IsRepetition ()
        {
            List<ulong> history = board.RepetitionPositionHistory;
            // Steps back two entries at a time from the third-from-last, so only positions with
            // the same side to move as the last entry are compared. One earlier match already
            // counts as a draw.
            for (int i = history.Count - 3; i >= 0; i -= 2) {
                if (history[i] == board.ZobristKey) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first move given goes first, then captures of valuable pieces by cheap ones, then promotions.</summary>
        void OrderMoves (List<Move> moves, Move firstMove)
        {
            int[] scores = new int[moves.Count];
            for (int i = 0; i < moves.Count; i++) {
                Move move = moves[i];
                int score = 0;
                int captured = Piece.PieceType (board.Square[move.TargetSquare]);
                if (captured != Piece.None) {
                    // The most valuable victim comes first; among equal victims, the cheaper
                    // attacker comes first, so a pawn taking a queen outranks a queen taking a
                    // queen.
                    score = 10 * Evaluation.PieceValue (captured) - Evaluation.PieceValue (Piece.PieceType (board.Square[move.StartSquare]));
                }
                if (move.IsPromotion) {
                    score += Evaluation.PieceValue (move.PromotionPieceType);
                }
                if (Move.SameMove (move, firstMove)) {
                    // Infinity outranks every other score, so firstMove sorts to the front after
                    // the reversal below.
                    score = Infinity;
                }
                scores[i] = score;
            }
            Move[] sorted = moves.ToArray ();
            // Array.Sort puts the moves in ascending order of their parallel scores, and copying
            // them back in reverse leaves the highest scores first.
            System.Array.Sort (scores, sorted);
            for (int i = 0; i < sorted.Length; i++) {
                moves[i] = sorted[sorted.Length - 1 - i];
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chess.Core;
using Chess.Save;
using Chess.UI;
using UnityEngine;

namespace Chess.Game
{
    /// <summary>
    /// Runs a game: starts it, takes the human's clicks, lets the AI think on a worker thread, makes the
    /// moves, undoes them and ends the game. Runs after ChessGameSaveManager (-101) and before the
    /// default-order panels, whose Awake and OnEnable use Instance and board.
    /// </summary>
    [DefaultExecutionOrder (-100)]
    public class GameManager : MonoBehaviour
    {
        public enum PlayerType
        {
            Human,
            AI
        }

        public static GameManager Instance { get; private set; }

        public event Action onNewGameStarted;
        /// <summary>Raised after the move is on the board (RemovedPieces and plyCount already updated).</summary>
        public event Action<Move> onMoveMade;
        public event Action onMoveUndone;
        public event Action<GameOverInfo> onGameOver;
        public event Action<PromotionChoice> onPromotionChoiceRequested;

        [Header ("Players")]
        public PlayerType whitePlayerType = PlayerType.Human;
        public PlayerType blackPlayerType = PlayerType.AI;
        [Tooltip ("Start starts a game between the players above; a loaded save turns this off")]
        public bool startGameAutomatically = true;

        [Header ("References")]
        public BoardUI boardUI;
        public AISettings aiSettings;

        /// <summary>Created in Awake and never replaced: panels subscribe to its events.</summary>
        public Board board { get; private set; }
        public bool IsGameRunning { get; private set; }
        public string GameStartFen { get; private set; }
        public bool IsAIThinking { get; private set; }

        readonly MoveGenerator moveGenerator = new MoveGenerator ();
        int selectedSquare = -1;
        bool awaitingPromotion;

        readonly object aiLock = new object ();
        Searcher aiSearcher;
        int aiSearchId;
        bool hasPendingAIMove;
        Move pendingAIMove;

        void Awake ()
        {
            Instance = this;
            board = new Board ();
        }

        void Start ()
        {
            if (startGameAutomatically) {
                StartNewGame (whitePlayerType, blackPlayerType, FenUtility.StartPositionFEN, whitePlayerType == PlayerType.Human || blackPlayerType == PlayerType.AI);
            }
        }

        void Update ()
        {
            Move move;
            lock (aiLock) {
                if (!hasPendingAIMove) {
                    return;
                }
                move = pendingAIMove;
                hasPendingAIMove = false;
            }
            IsAIThinking = false;
            if (IsGameRunning && !move.IsNull) {
                MakeMove (move);
            }
        }

        void OnDestroy ()
        {
            // Instance stays set: other OnDestroy methods still unsubscribe through it.
            StopAISearch ();
        }

        public void StartPlayerVsAIAsWhite ()
        {
            StartNewGame (PlayerType.Human, PlayerType.AI, FenUtility.StartPositionFEN, true);
        }

        public void StartPlayerVsAIAsBlack ()
        {
            StartNewGame (PlayerType.AI, PlayerType.Human, FenUtility.StartPositionFEN, false);
        }

        public void StartPlayerVsPlayerGame ()
        {
            StartNewGame (PlayerType.Human, PlayerType.Human, FenUtility.StartPositionFEN, true);
        }

        public void ApplyAIDifficulty (AISettings.AIDifficulty difficulty)
        {
            aiSettings.difficulty = difficulty;
        }

        public void LoadTestCase (ChessTestCase testCase)
        {
            bool pvp = testCase >= ChessTestCase.PvpWinInOne;
            StartNewGame (PlayerType.Human, pvp ? PlayerType.Human : PlayerType.AI, TestCaseFen (testCase), true);
        }

        /// <summary>
        /// Replays a saved game. False, with the current game left alone, if the position can't be read,
        /// a move is not legal, or the game was already over.
        /// </summary>
        public bool LoadSavedGame (string startFen, Move[] moves, PlayerType whitePlayer, PlayerType blackPlayer, AISettings.AIDifficulty difficulty, bool whiteIsBottom)
        {
            Board replay = new Board ();
            try {
                replay.LoadPosition (startFen);
            } catch (Exception) {
                return false;
            }
            List<Move> legalMoves = new List<Move> (moves.Length);
            foreach (Move saved in moves) {
                Move legal = moveGenerator.GenerateMoves (replay).FirstOrDefault (m => Move.SameMove (m, saved));
                if (legal.IsNull) {
                    return false;
                }
                replay.MakeMove (legal);
                legalMoves.Add (legal);
            }
            if (GameResult.GetGameState (replay) != GameResult.Result.Playing) {
                return false;
            }

            startGameAutomatically = false;
            aiSettings.difficulty = difficulty;
            StartNewGame (whitePlayer, blackPlayer, startFen, whiteIsBottom, legalMoves);
            return true;
        }

        /// <summary>
        /// The board's click handler. A click on a piece of the side to move selects it; the next click
        /// on one of its targets plays the move.
        /// </summary>
        public void OnSquareClicked (int square)
        {
            if (!IsGameRunning || awaitingPromotion || !IsHumanTurn ()) {
                return;
            }
            if (Piece.IsColour (board.Square[square], board.MoveColour)) {
                selectedSquare = square;
                boardUI.SelectSquare (square, LegalMoves ().Where (m => m.StartSquare == square));
                return;
            }
            if (selectedSquare >= 0) {
                TryMakeHumanMove (selectedSquare, square);
            }
        }

        /// <summary>
        /// Plays the human's move from start to target. With several moves (a promotion) the choice is
        /// asked for first; with no listener the pawn becomes a queen.
        /// </summary>
        public bool TryMakeHumanMove (int startSquare, int targetSquare)
        {
            selectedSquare = -1;
            if (!IsGameRunning || awaitingPromotion || !IsHumanTurn ()) {
                return false;
            }
            Move[] moves = LegalMoves ().Where (m => m.StartSquare == startSquare && m.TargetSquare == targetSquare).ToArray ();
            if (moves.Length == 0) {
                boardUI.DeselectSquare ();
                return false;
            }
            if (moves.Length > 1 && onPromotionChoiceRequested != null) {
                awaitingPromotion = true;
                onPromotionChoiceRequested (new PromotionChoice (moves, PreviewPromotion, ConfirmPromotion, CancelPromotion));
                return true;
            }
            MakeMove (moves[0]);
            return true;
        }

        /// <summary>
        /// Takes back moves until a human is to move again: one move against a human, the AI's reply and
        /// the human's move against the AI. A search under way is stopped.
        /// </summary>
        public void UndoMove ()
        {
            if (!IsGameRunning || awaitingPromotion || board.AllGameMoves.Count == 0) {
                return;
            }
            StopAISearch ();
            do {
                board.UnmakeMove (board.AllGameMoves[board.AllGameMoves.Count - 1]);
            } while (board.AllGameMoves.Count > 0 && !IsHumanTurn ());

            selectedSquare = -1;
            boardUI.UpdatePosition (board);
            boardUI.SetLastMove (board.AllGameMoves.Count > 0 ? board.AllGameMoves[board.AllGameMoves.Count - 1] : Move.NullMove);
            onMoveUndone?.Invoke ();
            NotifyPlayerToMove ();
        }

        public bool IsHumanTurn ()
        {
            return (board.IsWhiteToMove ? whitePlayerType : blackPlayerType) == PlayerType.Human;
        }

        public List<Move> LegalMoves ()
        {
            return moveGenerator.GenerateMoves (board);
        }

        void StartNewGame (PlayerType whitePlayer, PlayerType blackPlayer, string fen, bool whiteIsBottom, List<Move> replayMoves = null)
        {
            StopAISearch ();
            selectedSquare = -1;
            awaitingPromotion = false;
            whitePlayerType = whitePlayer;
            blackPlayerType = blackPlayer;
            GameStartFen = fen;
            board.LoadPosition (fen);
            IsGameRunning = true;

            boardUI.SetPerspective (whiteIsBottom);
            boardUI.SetLastMove (Move.NullMove);
            onNewGameStarted?.Invoke ();

            // Replayed after the new-game event, so the removed-pieces panels see the captures.
            if (replayMoves != null) {
                foreach (Move move in replayMoves) {
                    board.MakeMove (move);
                }
                if (replayMoves.Count > 0) {
                    boardUI.SetLastMove (replayMoves[replayMoves.Count - 1]);
                }
            }
            boardUI.UpdatePosition (board);

            // The mode menu locks the prompts; a game started from it unlocks them again.
            Panel_Prompts.Instance?.ResetPrompts ();
            NotifyPlayerToMove ();
        }

        void MakeMove (Move move)
        {
            selectedSquare = -1;
            board.MakeMove (move);
            boardUI.UpdatePosition (board);
            boardUI.SetLastMove (move);
            onMoveMade?.Invoke (move);

            GameResult.Result result = GameResult.GetGameState (board);
            if (result == GameResult.Result.Playing) {
                NotifyPlayerToMove ();
            } else {
                EndGame (result);
            }
        }

        void EndGame (GameResult.Result result)
        {
            IsGameRunning = false;
            StopAISearch ();
            // Stats first: the end-game panel reads them in its onGameOver handler.
            ChessStatsManager.Instance?.RecordGameOver (result, whitePlayerType, blackPlayerType);
            // A finished game is not resumed on the next launch.
            ChessGameSaveManager.Instance?.ClearSavedGame ();
            onGameOver?.Invoke (new GameOverInfo (result));
        }

        void NotifyPlayerToMove ()
        {
            if (IsGameRunning && !IsHumanTurn ()) {
                StartAISearch ();
            }
        }

        /// <summary>
        /// Searches a copy of the position on a worker thread; the move is played in Update. The search
        /// is stopped after the difficulty's think time.
        /// </summary>
        void StartAISearch ()
        {
            Board searchBoard = new Board ();
            searchBoard.LoadPosition (FenUtility.CurrentFen (board));
            Searcher searcher = new Searcher (searchBoard, aiSettings.GetSearchSettings ());
            int searchId;
            lock (aiLock) {
                searchId = ++aiSearchId;
                aiSearcher = searcher;
                hasPendingAIMove = false;
            }
            IsAIThinking = true;

            CancellationTokenSource timeout = new CancellationTokenSource ();
            Task.Delay (aiSettings.ThinkTimeMillis, timeout.Token).ContinueWith (t => {
                if (!t.IsCanceled) {
                    searcher.EndSearch ();
                }
            });
            Task.Run (() => {
                searcher.StartSearch ();
                timeout.Cancel ();
                lock (aiLock) {
                    // A search stopped by a new game or an undo drops its move.
                    if (searchId == aiSearchId) {
                        pendingAIMove = searcher.GetSearchResult ().Item1;
                        hasPendingAIMove = true;
                    }
                }
            });
        }

        public void StopAISearch ()
        {
            Searcher searcher;
            lock (aiLock) {
                aiSearchId++;
                hasPendingAIMove = false;
                searcher = aiSearcher;
                aiSearcher = null;
            }
            searcher?.EndSearch ();
            IsAIThinking = false;
        }

        void PreviewPromotion (Move move, Color highlightColour)
        {
            boardUI.HighlightSquare (move.TargetSquare, highlightColour);
        }

        void ConfirmPromotion (Move move)
        {
            awaitingPromotion = false;
            if (IsGameRunning && LegalMoves ().Any (m => Move.SameMove (m, move))) {
                MakeMove (move);
            }
        }

        void CancelPromotion ()
        {
            awaitingPromotion = false;
            boardUI.DeselectSquare ();
        }

        static string TestCaseFen (ChessTestCase testCase)
        {
            switch (testCase) {
                case ChessTestCase.PawnPromotion:
                    return "4k3/1P5p/8/8/8/8/7P/4K3 w - - 0 1";
                case ChessTestCase.DoubleCheck:
                    // Nd6 or Nf6 checks with the knight and uncovers the rook.
                    return "4k3/8/8/8/4N3/8/8/4RK2 w - - 0 1";
                case ChessTestCase.WinInOne:
                case ChessTestCase.PvpWinInOne:
                    // Ra8 mates on the back rank.
                    return "6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1";
                case ChessTestCase.LoseInOne:
                case ChessTestCase.PvpLoseInOne:
                    // Black to move mates with Ra1.
                    return "r5k1/8/8/8/8/8/5PPP/6K1 b - - 0 1";
                case ChessTestCase.StalemateInOne:
                case ChessTestCase.PvpStalemateInOne:
                    // Qb6 or Qc7 leaves black no move.
                    return "k7/8/8/1Q6/8/8/8/7K w - - 0 1";
                case ChessTestCase.InsufficientMaterialInOne:
                case ChessTestCase.PvpInsufficientMaterialInOne:
                    // Kxd2 leaves king against king.
                    return "4k3/8/8/8/8/8/3r4/4K3 w - - 0 1";
                default:
                    return FenUtility.StartPositionFEN;
            }
        }
    }
}

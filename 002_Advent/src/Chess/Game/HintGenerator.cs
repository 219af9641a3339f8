/*
 * Suggests a move for a human player and draws it as an arrow. ShowHint copies the position into a
 * new Board, then runs a Searcher on a worker task, with a timer that ends the search after
 * timeLimitMillis. The worker hands its move to Update through fields guarded by hintLock, and
 * Update draws the arrow on the main thread. A move made or undone, game over or disabling bumps
 * searchId so that any result still in flight is dropped, and also clears the arrow.
 */
using System.Threading.Tasks;
using UnityEngine;
using System.Threading;
using Chess.Core;
using Chess.UI;
using Chess.Game;

namespace Chess.Game {
    public class HintGenerator : MonoBehaviour {
        [SerializeField]
        private int timeLimitMillis = 1000;
        [SerializeField]
        private Color hintArrowColor = new Color(0.25f, 0.65f, 1f, 0.85f);
        [SerializeField]
        private ArrowDrawer arrowDrawer;

        /// <summary>
        /// Guards pendingHintMove, hasPendingHint, searchInProgress and the searchId check, which
        /// are shared between the worker task and the main thread.
        /// </summary>
        private readonly object hintLock = new();
        private Searcher currentSearcher;
        private CancellationTokenSource timeoutCancellation;
        private Move pendingHintMove;
        private GameObject currentHintArrow;
        /// <summary>
        /// Generation counter: each search captures its value, and CancelCurrentSearch increments
        /// it, so results from older searches no longer match.
        /// </summary>
        private int searchId;
        private bool hasPendingHint;
        private volatile bool searchInProgress;

        public event HintGenerationStateChangedHandler HintGenerationStateChanged;

        /// <summary>
        /// Stays true after the search ends until Update has consumed the result.
        /// </summary>
        public bool IsGeneratingHint {
            get {
                lock (hintLock) {
                    return searchInProgress || hasPendingHint;
                }
            }
        }

        private void Awake() {
            // Falls back to an ArrowDrawer found in the scene when none was assigned in the
            // inspector.
            if (arrowDrawer is null) {
                arrowDrawer = FindObjectOfType<ArrowDrawer>();
            }
        }

        private void OnEnable() {
            GameManager.Instance.onMoveMade += OnMoveMade;
            GameManager.Instance.onMoveUndone += OnMoveUndone;
            GameManager.Instance.onGameOver += OnGameOver;
        }

        public void ShowHint() {
            if (!GameManager.Instance.IsGameRunning) {
                return;
            }

            // A request made while a search is still running is ignored rather than queued.
            if (searchInProgress) {
                return;
            }

            GameManager gm = GameManager.Instance;
            GameManager.PlayerType currentPlayerType = gm.board.IsWhiteToMove ? gm.whitePlayerType : gm.blackPlayerType;
            if (currentPlayerType != GameManager.PlayerType.Human) {
                return;
            }

            // The search runs on its own Board rebuilt from the FEN, so the worker thread never
            // reads gm.board while play goes on.
            string fen = FenUtility.CurrentFen(gm.board);
            Board hintBoard = new Board();
            hintBoard.LoadPosition(fen);

            SearchSettings settings = new SearchSettings(SearchSettings.SearchMode.IterativeDeepening, 0);
            Searcher searcher = new Searcher(hintBoard, settings);
            CancellationTokenSource timeout = new CancellationTokenSource();

            int thisSearchId = ++searchId;
            currentSearcher = searcher;
            timeoutCancellation = timeout;
            searchInProgress = true;
            HintGenerationStateChanged?.Invoke(true);

            // After timeLimitMillis this ends the search. If the search finishes first, it cancels
            // this token, and IsCanceled makes the continuation do nothing.
            Task.Delay(timeLimitMillis, timeout.Token).ContinueWith(t => {
                if (!t.IsCanceled) {
                    searcher.EndSearch();
                }
            });

            Task.Run(() => {
                searcher.StartSearch();
                // Once StartSearch has returned, the timer is no longer needed.
                timeout.Cancel();

                Move move = searcher.GetSearchResult().Item1;

                lock (hintLock) {
                    // The id was changed while this search ran, so this result is stale and is
                    // discarded.
                    if (thisSearchId != searchId) {
                        return;
                    }

                    pendingHintMove = move;
                    hasPendingHint = true;
                    searchInProgress = false;
                }
            });
        }

        /// <summary>
        /// Draws a fixed arrow between the squares at coordinates (1, 0) and (2, 2) without any
        /// search.
        /// </summary>
        public void ShowKnightMoveHint() {
            DrawHintArrow(new Move(BoardHelper.IndexFromCoord(1, 0), BoardHelper.IndexFromCoord(2, 2)));
        }

        /// <summary>
        /// Clearing hasPendingHint under the lock means each result is consumed once.
        /// </summary>
        private void Update() {
            Move hintMove;
            lock (hintLock) {
                if (!hasPendingHint) {
                    return;
                }

                hintMove = pendingHintMove;
                hasPendingHint = false;
            }

            // A null move draws no arrow. Only the end of generation is signalled.
            if (hintMove.IsNull) {
                HintGenerationStateChanged?.Invoke(false);
                return;
            }

            DrawHintArrow(hintMove);
            HintGenerationStateChanged?.Invoke(false);
        }

        private void OnDisable() {
            GameManager.Instance.onMoveMade -= OnMoveMade;
            GameManager.Instance.onMoveUndone -= OnMoveUndone;
            GameManager.Instance.onGameOver -= OnGameOver;

            CancelCurrentSearch();
            ClearHintArrow();
        }

        private void CancelCurrentSearch() {
            bool wasGenerating;
            lock (hintLock) {
                wasGenerating = searchInProgress || hasPendingHint;
                // Invalidates the running search's id, so its worker drops its result even if it
                // finishes later.
                searchId++;
                hasPendingHint = false;
                searchInProgress = false;
            }

            // Stops the timer and ends the search early. The worker then returns and fails the id
            // check.
            timeoutCancellation?.Cancel();
            currentSearcher?.EndSearch();
            // Listeners are told generation stopped only if a hint was actually in progress.
            if (wasGenerating) {
                HintGenerationStateChanged?.Invoke(false);
            }
        }

        private void OnMoveMade(Move move) {
            CancelCurrentSearch();
            ClearHintArrow();
        }

        private void OnMoveUndone() {
            CancelCurrentSearch();
            ClearHintArrow();
        }

        private void OnGameOver(GameOverInfo gameOverInfo) {
            CancelCurrentSearch();
            ClearHintArrow();
        }

        private void DrawHintArrow(Move hintMove) {
            // Removes the previous arrow so that at most one hint arrow is shown.
            ClearHintArrow();

            currentHintArrow = arrowDrawer.DrawArrow(hintArrowColor, hintMove.StartSquare, hintMove.TargetSquare);
        }

        private void ClearHintArrow() {
            if (currentHintArrow == null) {
                return;
            }

            arrowDrawer.ClearArrow(currentHintArrow);
            currentHintArrow = null;
        }

        public delegate void HintGenerationStateChangedHandler(bool isGenerating);
    }
}

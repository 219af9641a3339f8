/*
 * Drives one line of prompt text from GameManager events, recomputing it for the side to move
 * after each move, undo and new game. Move feedback shows first. On a human's turn, a check
 * warning replaces it; otherwise a coroutine swaps in a turn reminder after turnPromptDelay
 * seconds if the position hasn't changed. Other panels call the public methods to show or hide a
 * results reminder, which can use its own font, or to lock prompts until ResetPrompts. At most one
 * delayed prompt is pending, and each event handler and public method cancels it before changing
 * the text.
 */
using System.Collections;
using UnityEngine;
using Chess.Core;
using Chess.Game;
using TMPro;

namespace Chess.UI
{
    public class Panel_Prompts : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last Panel_Prompts to wake is the one used; on destroy it is
        /// cleared only if it still points here.
        /// </summary>
        public static Panel_Prompts Instance { get; private set; }

        [Header("References")]
        [SerializeField] private TextMeshProUGUI promptText;
        [SerializeField] private TMP_FontAsset resultsReminderFont;

        [Header("Timing")]
        [SerializeField, Min(0f)] private float turnPromptDelay = 5f;

        [Header("Turn Prompts")]
        [SerializeField] private string whiteTurnPrompt = "White, it’s your move.";
        [SerializeField] private string blackTurnPrompt = "Black, it’s your move.";
        [SerializeField] private string kingInDangerPrompt = "The King is in danger!";
        [SerializeField] private string resultsReminderPrompt = "Tap to view your results.";

        [Header("Play Feedback")]
        [SerializeField] private string[] nicePlayPrompts =
        {
            "Nice play!",
        };
        [SerializeField] private string[] knightMovePrompts =
        {
            "Horsing around?",
        };
        [SerializeField] private string[] rookMovePrompts =
        {
            "Rook no further!",
        };
        [SerializeField] private string[] decisiveAdvantagePrompts =
        {
            "Just a matter of time...",
        };

        private Coroutine delayedTurnPrompt;
        /// <summary>
        /// Lets the decisive-advantage prompt appear once per game; new games and ResetPrompts
        /// reset it.
        /// </summary>
        private bool decisiveAdvantagePromptShown;
        /// <summary>
        /// While true, refreshes show nothing and ShowResultsReminder is ignored.
        /// </summary>
        private bool promptsLocked;
        /// <summary>
        /// The font to restore when the results reminder stops showing; it is only meaningful while
        /// isUsingResultsReminderFont is true.
        /// </summary>
        private TMP_FontAsset fontBeforeResultsReminder;
        private bool isUsingResultsReminderFont;

        private void Awake()
        {
            Instance = this;

            if (promptText == null)
            {
                // The fallback search includes inactive children.
                promptText = GetComponentInChildren<TextMeshProUGUI>(true);
            }

            SetPrompt(string.Empty);

            GameManager.Instance.onNewGameStarted += OnNewGameStarted;
            GameManager.Instance.onMoveMade += OnMoveMade;
            GameManager.Instance.onMoveUndone += OnMoveUndone;
            GameManager.Instance.onGameOver += OnGameOver;
        }

        private void Start()
        {
            // Sets the prompt for whatever turn is current when the panel starts, without waiting
            // for the next game event.
            RefreshForCurrentTurn();
        }

        private void OnDestroy()
        {
            GameManager.Instance.onNewGameStarted -= OnNewGameStarted;
            GameManager.Instance.onMoveMade -= OnMoveMade;
            GameManager.Instance.onMoveUndone -= OnMoveUndone;
            GameManager.Instance.onGameOver -= OnGameOver;
            CancelDelayedTurnPrompt();

            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnNewGameStarted()
        {
            decisiveAdvantagePromptShown = false;
            RefreshForCurrentTurn();
        }

        private void OnMoveMade(Move move)
        {
            RefreshForCurrentTurn(showMoveFeedback: true, move);
        }

        private void OnMoveUndone()
        {
            RefreshForCurrentTurn();
        }

        private void OnGameOver(GameOverInfo gameOverInfo)
        {
            // Cancels any pending turn reminder so it can't appear after the game has ended.
            CancelDelayedTurnPrompt();
            SetPrompt(string.Empty);
        }

        public void ShowResultsReminder()
        {
            // While locked, even the results reminder stays hidden.
            if (promptsLocked)
            {
                return;
            }

            CancelDelayedTurnPrompt();
            SetPrompt(resultsReminderPrompt);
        }

        public void HideResultsReminder()
        {
            // Not gated by the lock, so a reminder can always be cleared.
            CancelDelayedTurnPrompt();
            SetPrompt(string.Empty);
        }

        // Used while a game-mode action menu is open over the board, so the board prompts don't
        // show through the menu.
        public void LockPrompts()
        {
            promptsLocked = true;
            CancelDelayedTurnPrompt();
            SetPrompt(string.Empty);
        }

        // Clears any locked/stale state and re-evaluates the current turn.
        public void ResetPrompts()
        {
            promptsLocked = false;
            decisiveAdvantagePromptShown = false;
            RefreshForCurrentTurn();
        }

        private void RefreshForCurrentTurn(bool showMoveFeedback = false, Move move = default)
        {
            // Cancelled up front so a reminder scheduled for an earlier position never fires.
            CancelDelayedTurnPrompt();

            // The square array is checked here because GetMoveFeedback and the check test below
            // read the board.
            if (promptsLocked || !GameManager.Instance.IsGameRunning || GameManager.Instance.board.Square == null)
            {
                SetPrompt(string.Empty);
                return;
            }

            // Feedback is built only after a move; move-specific lines are allowed only when a
            // human made that move, while the decisive-advantage line can follow any move.
            string moveFeedback = showMoveFeedback ? GetMoveFeedback(move, WasLastMoveMadeByHuman()) : string.Empty;

            // Only a human player may be prompted about their own turn. The AI colour shows the
            // normal move feedback but never gets a turn or check prompt.
            if (!IsHumanTurn())
            {
                SetPrompt(moveFeedback);
                return;
            }

            // On the human's turn, a check warning takes precedence over move feedback and
            // schedules no reminder.
            if (GameManager.Instance.board.IsInCheck())
            {
                SetPrompt(kingInDangerPrompt);
                return;
            }

            SetPrompt(moveFeedback);
            // Example: in human versus human, white moves and black is not in check, so the
            // feedback shows now and after turnPromptDelay seconds blackTurnPrompt replaces it if
            // it is still black's turn.
            delayedTurnPrompt = StartCoroutine(ShowTurnPromptAfterDelay(GameManager.Instance.board.IsWhiteToMove));
        }

        private IEnumerator ShowTurnPromptAfterDelay(bool whiteToMove)
        {
            // The side to move was captured before the wait; everything is re-checked afterwards
            // because a move, a lock or a game over can happen meanwhile.
            yield return new WaitForSeconds(turnPromptDelay);

            if (GameManager.Instance.IsGameRunning && !promptsLocked &&
                GameManager.Instance.board.IsWhiteToMove == whiteToMove && IsHumanTurn() &&
                !GameManager.Instance.board.IsInCheck())
            {
                SetPrompt(whiteToMove ? whiteTurnPrompt : blackTurnPrompt);
            }

            // Cleared on finishing so CancelDelayedTurnPrompt doesn't try to stop a completed
            // coroutine.
            delayedTurnPrompt = null;
        }

        private string GetMoveFeedback(Move move, bool allowMoveSpecificFeedback)
        {
            // A promotion uses the type value 1 instead of reading the board, which matches
            // neither the value-2 nor the value-4 branch below; any other move reads the piece on
            // its target square.
            int movedPieceType = move.IsPromotion
                ? 1
                : Piece.PieceType(GameManager.Instance.board.Square[move.TargetSquare]);

            bool capturedQueen = DidLastMoveCaptureQueen();

            // Branches are tried in order: a queen capture, a promotion or a move flag of 2 always
            // gives a nice-play line, then a type value of 2 or 4 gives its own line one time in
            // five, since Random.Range(0, 5) returns 0 to 4.
            if (allowMoveSpecificFeedback && (capturedQueen || move.IsPromotion || move.MoveFlag == 2))
            {
                return RandomPrompt(nicePlayPrompts);
            }

            if (allowMoveSpecificFeedback && movedPieceType == 2 && Random.Range(0, 5) == 0)
            {
                return RandomPrompt(knightMovePrompts);
            }

            if (allowMoveSpecificFeedback && movedPieceType == 4 && Random.Range(0, 5) == 0)
            {
                return RandomPrompt(rookMovePrompts);
            }

            // Checked last and regardless of who moved, so it shows only when no earlier branch
            // has returned.
            if (!decisiveAdvantagePromptShown && HasThreePieceAdvantage())
            {
                decisiveAdvantagePromptShown = true;
                return RandomPrompt(decisiveAdvantagePrompts);
            }

            return string.Empty;
        }

        private bool DidLastMoveCaptureQueen()
        {
            if (GameManager.Instance.board.RemovedPieces.Count == 0)
            {
                return false;
            }

            RemovedPiece removedPiece = GameManager.Instance.board.RemovedPieces[GameManager.Instance.board.RemovedPieces.Count - 1];
            // The newest removed piece counts only if it was recorded at the current ply, meaning
            // by the move just made.
            return removedPiece.ply == GameManager.Instance.board.plyCount &&
                removedPiece.pieceType == PieceType.Queen;
        }

        private bool HasThreePieceAdvantage()
        {
            int whitePieces = CountPieces(0);
            int blackPieces = CountPieces(1);
            // Only the size of the gap matters: for example, 12 pieces against 9 gives 3 and
            // counts for either side.
            return Mathf.Abs(whitePieces - blackPieces) >= 3;
        }

        private int CountPieces(int colourIndex)
        {
            // Sums the five piece lists; kings are not part of the count.
            return GameManager.Instance.board.pawns[colourIndex].Count +
                GameManager.Instance.board.knights[colourIndex].Count +
                GameManager.Instance.board.bishops[colourIndex].Count +
                GameManager.Instance.board.rooks[colourIndex].Count +
                GameManager.Instance.board.queens[colourIndex].Count;
        }

        // True if the player whose turn it is (the side to move) is controlled by a human. False means
        // the AI is on move, so no prompts should address the user.
        private bool IsHumanTurn()
        {
            GameManager.PlayerType sideToMove = GameManager.Instance.board.IsWhiteToMove
                ? GameManager.Instance.whitePlayerType
                : GameManager.Instance.blackPlayerType;
            return sideToMove == GameManager.PlayerType.Human;
        }

        // True if the move that led to the current position was played by a human (not the AI). Used to
        // keep move-feedback prompts aimed at the user.
        private bool WasLastMoveMadeByHuman()
        {
            // The mover is inferred as the opposite of the side now to move: if white is to move,
            // black just moved.
            GameManager.PlayerType colourThatJustMoved = GameManager.Instance.board.IsWhiteToMove
                ? GameManager.Instance.blackPlayerType
                : GameManager.Instance.whitePlayerType;
            return colourThatJustMoved == GameManager.PlayerType.Human;
        }

        private string RandomPrompt(string[] prompts)
        {
            // An empty or unset array gives no prompt instead of throwing.
            if (prompts == null || prompts.Length == 0)
            {
                return string.Empty;
            }

            // The integer Random.Range excludes its maximum, so the index always falls inside the
            // array.
            return prompts[Random.Range(0, prompts.Length)];
        }

        private void CancelDelayedTurnPrompt()
        {
            if (delayedTurnPrompt != null)
            {
                StopCoroutine(delayedTurnPrompt);
                delayedTurnPrompt = null;
            }
        }

        private void SetPrompt(string prompt)
        {
            if (promptText != null)
            {
                // The reminder font is used only when the text equals resultsReminderPrompt and a
                // font is assigned; otherwise the current font stays.
                bool useResultsReminderFont = prompt == resultsReminderPrompt &&
                    resultsReminderFont != null;

                // The previous font is saved only on entering the reminder state, so repeated
                // reminder calls don't overwrite it with the reminder font.
                if (useResultsReminderFont && !isUsingResultsReminderFont)
                {
                    fontBeforeResultsReminder = promptText.font;
                    promptText.font = resultsReminderFont;
                    isUsingResultsReminderFont = true;
                }
                else if (!useResultsReminderFont && isUsingResultsReminderFont)
                {
                    // Any other text restores the saved font and leaves the reminder state.
                    promptText.font = fontBeforeResultsReminder;
                    isUsingResultsReminderFont = false;
                }

                promptText.text = prompt;
            }
        }
    }
}

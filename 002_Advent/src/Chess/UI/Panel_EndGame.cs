/*
 * Shows a modal end-of-game panel that fades in when the GameManager reports game over. It fills
 * in a title, a description and, in player-versus-AI mode, a win/draw/loss stats line. Each
 * instance has one serialized mode and shows only for games that mode accepts; draws by arbiter
 * and games the mode rejects reset it to hidden instead. Closing the modal keeps the result held
 * in displayedCurrentGameResult, shows a reopen button and asks Panel_Prompts for a reminder
 * prompt, and reopening reverses that. A new game, HideEndGamePanel and a rejected game all go
 * through ResetResultState, which drops the held result so close and reopen do nothing until the
 * next game over.
 */
using Chess.Core;
using Chess.Game;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Chess.UI
{
    public class Panel_EndGame : MonoBehaviour
    {
        public enum EndGamePanelMode
        {
            PlayerVersusAI,
            PlayerVersusPlayer,
        }

        /// <summary>
        /// Chooses which games this panel shows for, and switches title, description, stats and
        /// victory-animation rules between local-user wording and white/black wording.
        /// </summary>
        [SerializeField] private EndGamePanelMode panelMode;
        [SerializeField] private GameObject content;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private TMP_Text statsText;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button reopenButton;
        /// <summary>
        /// Seconds for the content's alpha to go from 0 to 1 each time it is shown.
        /// </summary>
        [SerializeField] private float fadeInDuration = 1f;

        [Header("Stats Copy")]
        [SerializeField] private string statsFormat = "Wins: {0}  Draws: {1}  Losses: {2}";

        [Header("Titles")]
        [SerializeField] private string winTitle = "You Win";
        [SerializeField] private string loseTitle = "You Lose";
        [SerializeField] private string drawTitle = "Draw";
        [SerializeField] private string stalemateTitle = "Stalemate";
        [SerializeField] private string whiteWinsTitle = "White Wins";
        [SerializeField] private string blackWinsTitle = "Black Wins";

        [Header("Descriptions")]
        [SerializeField] private string winDescription = "You won the game.";
        [SerializeField] private string lossDescription = "You lost the game.";
        [SerializeField] private string stalemateDescription = "The game ended by stalemate.";
        [SerializeField] private string fiftyMoveRuleDescription = "The game ended by the 50 move rule.";
        [SerializeField] private string threefoldRepetitionDescription = "The game ended by threefold repetition.";
        [SerializeField] private string insufficientMaterialDescription = "The game ended because neither side has enough material to checkmate.";
        [SerializeField] private string whiteWinsDescription = "White won the game.";
        [SerializeField] private string blackWinsDescription = "Black won the game.";

        /// <summary>
        /// Found once in Awake and may be null, so every use goes through ?.
        /// </summary>
        private Panel_Prompts promptsPanel;
        private CanvasGroup contentCanvasGroup;
        /// <summary>
        /// The running fade, kept so that hiding or reshowing can kill it first; it is null when no
        /// fade is running.
        /// </summary>
        private Tween fadeInTween;
        /// <summary>
        /// True from a shown game-over result until the next reset; both CloseModal and ReopenModal
        /// check it.
        /// </summary>
        private bool displayedCurrentGameResult;
        /// <summary>
        /// Mirrors the last SetVisible call, so a close only acts while the modal is actually up.
        /// </summary>
        private bool modalVisible;

        private void Awake()
        {
            promptsPanel = FindObjectOfType<Panel_Prompts>();
            contentCanvasGroup = content.GetComponent<CanvasGroup>();

            // SetVisible drives alpha through a CanvasGroup, so one is added when the content
            // lacks it.
            if (contentCanvasGroup == null)
            {
                contentCanvasGroup = content.AddComponent<CanvasGroup>();
            }

            closeButton?.onClick.AddListener(CloseModal);
            reopenButton?.onClick.AddListener(ReopenModal);

            // Subscribed in Awake and removed in OnDestroy, so the handlers keep running while
            // this component is disabled.
            GameManager.Instance.onNewGameStarted += OnNewGameStarted;
            GameManager.Instance.onGameOver += OnGameOver;

            // Starts hidden, with no held result and no reopen button.
            ResetResultState();
        }

        private void OnDestroy()
        {
            fadeInTween?.Kill();
            closeButton?.onClick.RemoveListener(CloseModal);
            reopenButton?.onClick.RemoveListener(ReopenModal);
            GameManager.Instance.onNewGameStarted -= OnNewGameStarted;
            GameManager.Instance.onGameOver -= OnGameOver;
        }

        private void OnNewGameStarted()
        {
            ResetResultState();
        }

        private void OnGameOver(GameOverInfo gameOverInfo)
        {
            // A draw by arbiter never shows the panel; it clears any earlier result instead.
            if (gameOverInfo.result == GameResult.Result.DrawByArbiter)
            {
                ResetResultState();
                return;
            }

            // A game this panel's mode doesn't accept also clears state, so no result from an
            // earlier game is left behind.
            if (!ShouldShowForCurrentMode())
            {
                ResetResultState();
                return;
            }

            // Text and stats are set before the fade starts, so the content never fades in with
            // old copy.
            SetResultText(gameOverInfo.result);
            SetStats();

            // Raised through the global event manager with a fresh context each time: in
            // player-versus-AI only for a local win, in the other mode for any result with a
            // winner.
            if (ShouldPlayVictoryAnimation(gameOverInfo.result))
            {
                Advent.Core.EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new Chess.CheckmateVictoryEventContext());
            }

            // Set before SetVisible so CloseModal can act once the modal is up; the reopen button
            // stays hidden while the modal shows.
            displayedCurrentGameResult = true;
            SetReopenButtonVisible(false);
            SetVisible(true);
        }

        private void CloseModal()
        {
            // Ignored when nothing is showing, for example on a second close click or a close
            // after a reset.
            if (!displayedCurrentGameResult || !modalVisible)
            {
                return;
            }

            SetVisible(false);
            SetReopenButtonVisible(true);
            // The reminder prompt stands in for the hidden modal until ReopenModal hides it again.
            promptsPanel?.ShowResultsReminder();
        }

        private void ReopenModal()
        {
            // With no held result there is nothing to reopen, so only the stray button is hidden.
            if (!displayedCurrentGameResult)
            {
                SetReopenButtonVisible(false);
                return;
            }

            SetReopenButtonVisible(false);
            promptsPanel?.HideResultsReminder();
            SetVisible(true);
        }

        // Public hook to hide the end-game panel.
        public void HideEndGamePanel()
        {
            // Behaves the same as a new game: content, reopen button and reminder are hidden and
            // the held result is dropped.
            ResetResultState();
        }

        // Clears the current result and any state waiting to reopen it, so the panel no longer
        // shows or reopens for the finished game.
        private void ResetResultState()
        {
            displayedCurrentGameResult = false;

            SetReopenButtonVisible(false);
            // SetVisible(false) also kills any running fade and zeroes alpha.
            SetVisible(false);
            promptsPanel?.HideResultsReminder();
        }

        private bool ShouldShowForCurrentMode()
        {
            GameManager gameManager = GameManager.Instance;
            // Player-versus-AI mode defers to the stats manager's rule for which player-type
            // pairings are recorded, so the panel shows for exactly those games.
            bool statsCounted = ChessStatsManager.Instance.ShouldRecordStats(
                gameManager.whitePlayerType,
                gameManager.blackPlayerType);
            bool playerVersusPlayer =
                gameManager.whitePlayerType == GameManager.PlayerType.Human &&
                gameManager.blackPlayerType == GameManager.PlayerType.Human;

            // Example: with white Human and black Human, playerVersusPlayer is true and a
            // PlayerVersusPlayer panel shows; a PlayerVersusAI panel shows for that game only if
            // ShouldRecordStats returned true.
            switch (panelMode)
            {
                case EndGamePanelMode.PlayerVersusAI:
                    return statsCounted;

                case EndGamePanelMode.PlayerVersusPlayer:
                    return playerVersusPlayer;

                default:
                    return false;
            }
        }

        private void SetResultText(GameResult.Result result)
        {
            titleText.text = GetTitle(result);
            descriptionText.text = GetDescription(result);
        }

        private void SetStats()
        {
            // Other modes leave statsText untouched.
            if (panelMode != EndGamePanelMode.PlayerVersusAI)
            {
                return;
            }

            ChessStatsManager.Stats stats = ChessStatsManager.Instance.CurrentStats;
            // With the default format and 3 wins, 1 draw and 2 losses, this gives "Wins: 3  Draws:
            // 1  Losses: 2".
            statsText.text = string.Format(
                statsFormat,
                stats.wins,
                stats.draws,
                stats.losses);
        }

        private void SetVisible(bool visible)
        {
            modalVisible = visible;
            // Any running fade is killed first, so a hide can't be undone by a fade still raising
            // alpha and a reshow always restarts from 0.
            fadeInTween?.Kill();
            fadeInTween = null;

            if (!visible)
            {
                contentCanvasGroup.alpha = 0f;
                content.SetActive(false);
                return;
            }

            // Alpha is zeroed before activation so the content doesn't appear at its old alpha for
            // a frame.
            contentCanvasGroup.alpha = 0f;
            content.SetActive(true);
            // OnComplete clears the field so a finished tween isn't killed later.
            fadeInTween = contentCanvasGroup.DOFade(1f, fadeInDuration)
                .OnComplete(() => fadeInTween = null);
        }

        private void SetReopenButtonVisible(bool visible)
        {
            if (reopenButton != null)
            {
                reopenButton.gameObject.SetActive(visible);
            }
        }

        private string GetTitle(GameResult.Result result)
        {
            // Stalemate is checked before the general draw test so it gets its own title.
            if (result == GameResult.Result.Stalemate)
            {
                return stalemateTitle;
            }

            if (GameResult.IsDraw(result))
            {
                return drawTitle;
            }

            // In player-versus-AI mode, a result with a winner becomes a win or a loss from the
            // local user's side.
            if (panelMode == EndGamePanelMode.PlayerVersusAI)
            {
                if (DidLocalUserWin(result, out bool localUserWon))
                {
                    return localUserWon ? winTitle : loseTitle;
                }
            }

            // Player-versus-player names the winning colour instead.
            if (panelMode == EndGamePanelMode.PlayerVersusPlayer &&
                GameResult.TryGetWinner(result, out PieceColour winningColour))
            {
                return winningColour == PieceColour.White ? whiteWinsTitle : blackWinsTitle;
            }

            // Reached when no branch above matched, for example when no winner could be read; the
            // title then falls back to winTitle.
            return winTitle;
        }

        private string GetDescription(GameResult.Result result)
        {
            // The specific draw kinds get their own copy; results that no branch below can place
            // fall through to GameResult.GetResultDescription.
            if (result == GameResult.Result.Stalemate)
            {
                return stalemateDescription;
            }

            if (result == GameResult.Result.FiftyMoveRule)
            {
                return fiftyMoveRuleDescription;
            }

            if (result == GameResult.Result.Repetition)
            {
                return threefoldRepetitionDescription;
            }

            if (result == GameResult.Result.InsufficientMaterial)
            {
                return insufficientMaterialDescription;
            }

            if (panelMode == EndGamePanelMode.PlayerVersusAI)
            {
                if (DidLocalUserWin(result, out bool localUserWon))
                {
                    return localUserWon ? winDescription : lossDescription;
                }
            }

            if (panelMode == EndGamePanelMode.PlayerVersusPlayer &&
                GameResult.TryGetWinner(result, out PieceColour winningColour))
            {
                return winningColour == PieceColour.White ? whiteWinsDescription : blackWinsDescription;
            }

            return GameResult.GetResultDescription(result);
        }

        private bool DidLocalUserWin(GameResult.Result result, out bool localUserWon)
        {
            // With no winner (for example a draw) this returns false and leaves localUserWon
            // false, so callers must check the return value first.
            if (!GameResult.TryGetWinner(result, out PieceColour winningColour))
            {
                localUserWon = false;
                return false;
            }

            // The local user is taken to be white whenever white is human, and black otherwise.
            bool localPlayerIsWhite =
                GameManager.Instance.whitePlayerType == GameManager.PlayerType.Human;

            // Example: white is human and black wins, so true == false gives localUserWon false
            // while the method still returns true.
            localUserWon = localPlayerIsWhite == (winningColour == PieceColour.White);
            return true;
        }

        private bool ShouldPlayVictoryAnimation(GameResult.Result result)
        {
            if (panelMode == EndGamePanelMode.PlayerVersusAI)
            {
                return DidLocalUserWin(result, out bool localUserWon) && localUserWon;
            }

            // Outside player-versus-AI, a winner of either colour triggers the animation.
            return GameResult.TryGetWinner(result, out PieceColour _);
        }
    }
}

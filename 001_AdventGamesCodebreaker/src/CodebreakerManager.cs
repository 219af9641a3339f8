/*
 * Runs the game: draws a secret code, keeps the player's current guess as pieces are placed,
 * scores each submitted guess and decides win or loss. It talks to the rows through events.
 * PIECE_SET fills its guess array, SUBMIT_GUESS triggers scoring, and it answers with
 * GUESS_RESULT. When a game ends, it asks the board to reveal the code and waits for
 * ANSWER_REVEALED before showing victory or the lose panel. It also handles the restart and exit
 * confirmations.
 */
using System;
using Advent.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerManager : MonoBehaviour
    {

        [SerializeField] CodebreakerConfig config;
        [SerializeField] CodebreakerBoard board;

        [SerializeField] CodebreakerResults winModalResults;
        [SerializeField] CanvasGroup gameLoseModal;

        [SerializeField] ConfirmModal restartModal, exitModal;

        private int[] secretCode;
        private int[] userCode;

        /// <summary>
        /// Start replaces these defaults with the config's values.
        /// </summary>
        private int codeLength = 4; //4 possible pegs
        private int maxOptions = 6; //6 possible pegs
        private int maxAttempts = 8; //8 attempts for the codebreaker
        private int currentAttempt = 0;
        public const int defaultDifficulty = 0;

        private CodebreakerLogic logicManager;

        bool gameWon = false;
        bool moveMade = false;

        void Start()
        {
            codeLength = config.codeLength;
            maxOptions = config.maxOptions;
            maxAttempts = config.maxAttempts;

            logicManager = new CodebreakerLogic();
            logicManager.Initialize(codeLength, maxOptions);

            StartGame();
        }

        private void OnEnable()
        {
            EventManager.instance.AddEventListener(CodebreakerEvents.PIECE_SET, OnPieceSet);
            EventManager.instance.AddEventListener(CodebreakerEvents.SUBMIT_GUESS, OnGuess);
            EventManager.instance.AddEventListener(CodebreakerEvents.ANSWER_REVEALED, OnGameEnd);
        }
        private void OnDisable()
        {
            EventManager.instance.RemoveEventListener(CodebreakerEvents.PIECE_SET, OnPieceSet);
            EventManager.instance.RemoveEventListener(CodebreakerEvents.SUBMIT_GUESS, OnGuess);
            EventManager.instance.RemoveEventListener(CodebreakerEvents.ANSWER_REVEALED, OnGameEnd);
        }
        /// <summary>
        /// SlotIndex is the position within the active row. The guess array is reused between
        /// attempts, but a row shows its submit button only when every position is filled, so each
        /// position is overwritten before the next guess.
        /// </summary>
        void OnPieceSet(object e)
        {
            PieceSetEvent evt = (PieceSetEvent)e;
            if (evt != null)
            {
                userCode[evt.SlotIndex] = evt.PieceType;
                moveMade = true;
            }
        }

        public void StartGame()
        {
            gameWon = false;
            moveMade = false;
            int difficulty = PlayerPrefs.GetInt(CodebreakerEvents.DIFFICULTY, defaultDifficulty);
            // Difficulty 0 lets the code repeat pieces; any other value draws distinct pieces.
            bool allowDuplicate = (difficulty == 0) ? true : false;

            secretCode = logicManager.GenerateSecretCode(allowDuplicate);
            userCode = new int[codeLength];
            // -1 marks an empty position, which scoring ignores.
            Array.Fill(userCode, -1);
            currentAttempt = 0;

            board.SetupBoard(config);
        }

        void OnGuess(object e)
        {
            Guess();
        }

        public void Guess()
        {
            var (exact, misplaced) = logicManager.CheckGuess(userCode, secretCode);

            // Counts guesses made so far in this game.
            currentAttempt++;

            EventManager.instance.DispatchEvent(CodebreakerEvents.GUESS_RESULT, new GuessResultEvent(exact, misplaced));

            // Win is checked before the attempt limit, so a correct last guess still wins.
            if (exact == codeLength)
            {
                EventManager.instance.DispatchEvent(CodebreakerEvents.GAME_WON);
                board.RevealSecretCode(secretCode);
                winModalResults.UpdateResults(true, currentAttempt - 1);  

                gameWon = true;
                return;
            }

            // With maxAttempts 8, the eighth wrong guess raises the count to 8 and ends the game.
            if (currentAttempt >= maxAttempts)
            {
                EventManager.instance.DispatchEvent(CodebreakerEvents.GAME_LOST);
                board.RevealSecretCode(secretCode);
                winModalResults.UpdateResults(false, 0);

                gameWon = false;

                return;
            }
        }

        /// <summary>
        /// Raised by the final row after its reveal animation, so the result appears only once the
        /// code is shown. gameWon, set in Guess, chooses which result.
        /// </summary>
        void OnGameEnd(object e)
        {
            if (gameWon)
            {
                EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationEvent());
            }
            else
            {
                // The lose panel starts transparent and fades to full opacity over one second.
                gameLoseModal.alpha = 0;
                gameLoseModal.gameObject.SetActive(true);
                gameLoseModal.DOFade(1, 1);
            }
        }

        public void ConfirmNewGame()
        {
            restartModal.SetupModal(
                () =>
                {
                    StartGame();
                },
                () => { }
            );
            restartModal.showModal();
        }

        public void ConfirmExit()
        {
            // moveMade turns true on the first placed piece and back to false in StartGame, so an
            // untouched game exits without asking.
            if (!moveMade)
            {
                SceneNavigator.GoToLastHub();
                return;
            }

            exitModal.SetupModal(
                () =>
                {
                    SceneNavigator.GoToLastHub();
                },
                () => { }
            );
            exitModal.showModal();
        }
    }

    /// <summary>
    /// Payload of GUESS_RESULT, which the board reads to set the current row's pegs.
    /// </summary>
    public class GuessResultEvent
    {
        public int Exact { get; private set; }
        public int Misplaced { get; private set; }

        public GuessResultEvent(int exact, int misplaced)
        {
            this.Exact = exact;
            this.Misplaced = misplaced;
        }
    }
}

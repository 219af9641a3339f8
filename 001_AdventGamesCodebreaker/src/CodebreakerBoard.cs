/*
 * Builds and drives the visible board. SetupBoard clears the parents and recreates one row per
 * allowed attempt, a final row for the hidden code, and one button per piece type. Clicking a
 * piece button places that piece in the current row. Through events, it shows each guess result on
 * the current row. Once that row's pegs finish, it activates the next row, or uncovers the code in
 * the final row if the manager has flagged the game over through RevealSecretCode. Its
 * currentAttempt counts rows and is kept apart from the manager's own counter.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerBoard : MonoBehaviour
    {
        [Header("Board Slots")]
        [SerializeField] GameObject slotsParent;
        [SerializeField] GameObject slotPrefab;
        [SerializeField] GameObject endSlotPrefab;

        [Header("Board Pieces")]
        [SerializeField] GameObject piecesParent;
        [SerializeField] GameObject piecePrefab;

        CodebreakerFinalSlot finalSlot;

        CodebreakerSlot[] slots;
        int maxAttempts = 4;
        int maxOptions = 6;
        /// <summary>
        /// Index of the active row. It is -1 after setup until ActivateNextSlot moves it to 0.
        /// </summary>
        int currentAttempt;

        int[] secretCode;

        bool revealCode;

        private void Start()
        {
            EventManager.instance.AddEventListener(CodebreakerEvents.GUESS_RESULT, OnGuessResult);
            EventManager.instance.AddEventListener(CodebreakerEvents.GO_NEXT_ATTEMPT, OnGoNextAttempt);
        }

        void OnGuessResult(object e)
        {
            GuessResultEvent evt = (GuessResultEvent)e;
            
            if(evt != null)
            {
                // Pegs go on the row of the guess just submitted. currentAttempt moves on only
                // after that row's peg animation raises GO_NEXT_ATTEMPT.
                slots[currentAttempt].SetPegs(evt.Exact, evt.Misplaced);
            }
        }

        private void OnGoNextAttempt(object e)
        {
            // The manager calls RevealSecretCode right after it raises GUESS_RESULT. So by the
            // time this row's pegs finish, the flag already separates a finished game from one
            // that continues.
            if (revealCode)
            {
                finalSlot.RevealSecretCode(secretCode);
            }
            else
            {
                if (currentAttempt + 1 < maxAttempts)
                {
                    ActivateNextSlot();
                }
            }
        }

        public void SetupBoard(CodebreakerConfig config)
        {
            maxAttempts = config.maxAttempts;
            maxOptions = config.maxOptions;

            //Build slot cache
            revealCode = false;

            currentAttempt = -1;

            // Clearing both parents first lets SetupBoard serve a restart as well as the first
            // game.
            foreach (Transform child in slotsParent.transform)
            {
                Destroy(child.gameObject);
            }
            foreach(Transform child in piecesParent.transform)
            {
                Destroy(child.gameObject);
            }
            slots = new CodebreakerSlot[maxAttempts];

            for (int i = 0; i < maxAttempts; i++)
            {
                GameObject newSlot = GameObject.Instantiate(slotPrefab, slotsParent.transform);

                CodebreakerSlot newComponent = newSlot.GetComponent<CodebreakerSlot>();
                slots[i] = newComponent;
                newComponent.Initialize(config);
            }

            GameObject finalSlotObj = GameObject.Instantiate(endSlotPrefab, slotsParent.transform);
            finalSlot = finalSlotObj.GetComponent<CodebreakerFinalSlot>();
            finalSlot.Initialize(config);


            //Build piece cache
            for (int i = 0; i < maxOptions; i++)
            {
                GameObject newPiece = GameObject.Instantiate(piecePrefab, piecesParent.transform);
                int pieceIndex = i;
                // pieceIndex is a fresh copy for each iteration. A C# for loop shares one
                // variable, so capturing i itself would hand every button the same value.
                newPiece.GetComponent<Button>().onClick.AddListener(() => { OnPieceSelected(pieceIndex); });
                // Button i shows the sprite at position i in pieceTypes, the same index the slots,
                // the manager and the logic use.
                newPiece.GetComponent<Image>().sprite = config.pieceTypes[pieceIndex];
            }

            // Moves currentAttempt from -1 to 0 and highlights the first row.
            ActivateNextSlot();
        }

        public void RevealSecretCode(int[] secretCode)
        {
            this.secretCode = secretCode;
            revealCode = true;
        }

        void OnPieceSelected(int pieceType)
        {
            slots[currentAttempt].SetPiece(pieceType);
        }

        void ActivateNextSlot()
        {
            if(currentAttempt < maxAttempts)
            {
                currentAttempt++;
                slots[currentAttempt].ActivateSlot();
            }
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(CodebreakerEvents.GUESS_RESULT, OnGuessResult);
            EventManager.instance.RemoveEventListener(CodebreakerEvents.GO_NEXT_ATTEMPT, OnGoNextAttempt);
        }
    }
}

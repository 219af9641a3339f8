/*
 * Runs a repeat-the-sequence game. Each computer turn appends a random button index to Moves and
 * replays the whole list with sound and timed highlights, then hands control to the player, whose
 * presses are checked one at a time against Moves. Matching the full list starts the next computer
 * turn, with the replay delay shrunk by 5%. A wrong press reports the streak through GameFinished,
 * clears the board and ends the game. GameState gates input and button interactivity, coroutine
 * timers sequence every step, and the reset paths stop all coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


namespace MemoryLights
{
    public enum GameState
    {
        Startup,
        PlayerTurn,
        ComputerTurn,
        End
    };

    public enum GameMode
    {
        Normal,
        Doggo,
    };
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first controller. Any later copy destroys its own GameObject, so
        /// buttons always reach the first one.
        /// </summary>
        public static GameController instance;

        public ButtonController[] Buttons = new ButtonController[4];
        public List<int> Moves = new List<int>();
        public List<int> PlayerMoves = new List<int>();

        TextController Text;
        public AudioController Audio;
        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, giving 0–3, one value per
        /// button.
        /// </summary>
        private int NextMove => UnityEngine.Random.Range(0, 4);

        /// <summary>
        /// The float.MinValue default means any real score is larger when no best has been saved
        /// under CurrentKey.
        /// </summary>
        public float HighScore => PlayerPrefs.GetFloat(CurrentKey, float.MinValue);
        public Button StartButton;

        public float StartDelay = 0.75f;
        /// <summary>
        /// Multiplied by 0.95 after each replay and set back to StartDelay on game over.
        /// </summary>
        public float currentMoveDelay = 0.75f;

        public GameState State;
        public GameMode Mode;


        private int MoveCount;
        private int TotalMovesCount;
        private int startupCurrent;
        public string CurrentKey;
        /// <summary>
        /// GameOver invokes this without a null check, so something must subscribe before a game
        /// can end.
        /// </summary>
        public System.Action<int, bool> GameFinished;

        private void Awake()
        {
            Text = GetComponent<TextController>();
            Audio = GetComponent<AudioController>();
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
        }

        private void Start()
        {
            StartButton.onClick.AddListener(() => StartGame());
        }

        /// <summary>
        /// Flashes every pad for a second, locks input, and after 1 s adds the first move and
        /// replays it.
        /// </summary>
        public void StartGame()
        {
            ShowHighlights();
            SetGameState(GameState.ComputerTurn);
            StartCoroutine(Timer(1f, ProceedToComputerNextTurn));
            StartButton.gameObject.SetActive(false);
        }

        private void SetGameState(GameState state)
        {
            State = state;
            Text.SetTurn(state);
            // Buttons are clickable in every state except ComputerTurn, including Startup and End.
            if (state == GameState.ComputerTurn)
            {
                SetButtonsInteractable(false);
            }
            else
            {
                SetButtonsInteractable(true);
            }
        }

        public void PlayerMove(int i, System.Action OnHighlight)
        {
            HandleSinglePlayerInput(i, OnHighlight);
        }

        private void HandleSinglePlayerInput(int i, System.Action OnHighlight)
        {
            // Presses outside the player's turn are dropped without running the highlight
            // callback.
            if (State != GameState.PlayerTurn)
            {
                return;
            }

            PlayerMoves.Add(i);

            // PlayerMoves.Count - 1 is the index of the press just made, e.g. with Moves [2,0,3]
            // the third press is checked against Moves[2], which is 3.
            if (Moves[PlayerMoves.Count - 1] == i)
            {
                Audio.PlayButton(i);

                // The whole sequence matched, so the streak shown equals Moves.Count.
                if (PlayerMoves.Count == Moves.Count)
                {
                    Text.SetMoves(Moves.Count);

                    SetGameState(GameState.ComputerTurn);
                    // Cleared so the next round's presses index Moves from 0 again.
                    PlayerMoves.Clear();
                    OnHighlight();

                    StartCoroutine(Timer(0.25f, ProceedToComputerNextTurn));
                }
                else
                {
                    OnHighlight();
                }
            }
            else
            {
                Audio.PlayWrong();
                GameOver();
            }
        }

        private void ProceedToComputerNextTurn()
        {
            int move = NextMove;
            Moves.Add(move);
            StartCoroutine(PlaySequence());
        }

        IEnumerator PlaySequence()
        {
            // Ten waits of 0.1 s give about a one-second pause before the replay.
            float delayTimer = 1f;
            float current = 0f;
            while (current < delayTimer)
            {
                current += 0.1f;
                yield return new WaitForSeconds(0.1f);
            }

            int currentMoveCount = 0;
            while (currentMoveCount < Moves.Count)
            {
                Audio.PlayButton(Moves[currentMoveCount]);
                // Each pad stays lit for half the step delay, e.g. at 0.75 s it lights for 0.375 s
                // and the next move follows 0.75 s after this one.
                Buttons[Moves[currentMoveCount]].SetHighlight(true, currentMoveDelay/2);
                currentMoveCount += 1;
                yield return new WaitForSeconds(currentMoveDelay);
            }

            // Pads are dimmed and input is unlocked in separate short timers after the last step.
            StartCoroutine(Timer(0.01f, ClearButtons));
            StartCoroutine(Timer(0.01f, () => SetGameState(GameState.PlayerTurn)));
            // The decay applies from the next replay on: 0.75 → 0.7125 → about 0.677 s.
            currentMoveDelay *= 0.95f;
        }

        /// <summary>
        /// Unlike OnResetBoard, this sets State directly, so prompts, button interactivity and the
        /// start button are left as they are.
        /// </summary>
        public void BackButton()
        {
            ClearBoard();
            State = GameState.Startup;
            StopAllCoroutines();
        }
        private void GameOver()
        {
            // The failed round's move is already in Moves, so Count - 1 is the number of completed
            // rounds, e.g. failing a 5-move sequence reports 4.
            GameFinished(Moves.Count - 1, Moves.Count > TotalMovesCount);
            ClearBoard();
            SetGameState(GameState.End);
            currentMoveDelay = StartDelay;

            StartCoroutine(Timer(0.5f, PlayRoundOverSound));
        }

        private void SetHighscore()
        {
            if(Moves.Count > TotalMovesCount)
            {
                TotalMovesCount = Moves.Count - 1;
                PlayerPrefs.SetFloat(CurrentKey, (float)TotalMovesCount);
            }
        }

        private void PlayRoundOverSound()
        {
            Audio.PlayRoundOver();
        }

        /// <summary>
        /// Returns to the pre-game state with the start button visible. Stopping coroutines cancels
        /// any pending replay or turn change.
        /// </summary>
        public void OnResetBoard()
        {
            ClearBoard();
            SetGameState(GameState.Startup);
            StopAllCoroutines();
            StartButton.gameObject.SetActive(true);
        }

        private void ClearBoard()
        {
            PlayerMoves.Clear();
            Moves.Clear();
            Text.Reset();
        }

        private void ShowHighlights()
        {
            foreach (ButtonController btn in Buttons)
            {
                btn.SetHighlight(true, 1f);
            }
        }

        private void SetButtonsInteractable(bool val)
        {
            foreach (ButtonController btn in Buttons)
            {
                btn.SetInteractable(val);
            }
        }

        private void ShowWrongSelection()
        {
            foreach (ButtonController btn in Buttons)
            {
                btn.FlashColor(Color.red, 1f, false);
            }
        }

        /// <summary>
        /// The loop breaks after its first wait: wait time seconds, then invoke action once.
        /// </summary>
        IEnumerator Timer(float time, System.Action action)
        {

            while (true)
            {
                yield return new WaitForSeconds(time);
                break;
            }

            action();
        }

        private void ClearButtons()
        {
            foreach(ButtonController c in Buttons)
            {
                c.SetHighlight(false);
            }
        }
        
        /// <summary>
        /// Linear search by reference. Returns -1 when the button is not in the array.
        /// </summary>
        public int GetButtonValue(ButtonController button)
        {
            for(int i = 0; i < Buttons.Length; i++)
            {
                if(Buttons[i] == button)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

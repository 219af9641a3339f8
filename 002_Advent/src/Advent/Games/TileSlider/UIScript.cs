/*
 * Drives the tile slider's menus, timer, move counter, hint pictures and win screen around a
 * Controller. GameStart saves the chosen size, picture and help indices, sets
 * Controller.numberOfRows, and crops the chosen picture to a centred square texture for the
 * controller before starting it. The timer advances only while canTime is 0 and the controller
 * reports a first move. Two reusable DOTween sequences fade the overlay picture: one as a hint,
 * and one before the win screen appears.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Advent.Core;
using DG.Tweening;

namespace Advent.Games.TileSlider
{
    public class UIScript : MonoBehaviour
    {
        public Controller gameController;

        [Header("Timer")]
        public int canTime;
        public float time;
        public TextMeshProUGUI timerText;

        private int moves;

        [Header("Toggles")]
        private int boardDesiredSizeIndex;
        private int currentBoardSize;
        /// <summary>
        /// Indexed by boardDesiredSizeIndex to give Controller.numberOfRows.
        /// </summary>
        public int[] boardSizeArray;
        public Toggle[] sizeToggles;

        private int boardDesiredPicIndex;
        public Texture2D[] boardPicArray;
        public Toggle[] picToggles;

        /// <summary>
        /// 0 after choosing no help, 3 when both pictures are on, 1 with only the overlay on, and 2
        /// with only the side picture on.
        /// </summary>
        private int helpOptionsIndex;
        public Toggle noHelpToggle, overlayPicToggle, sidePicToggle;

        [Header("UI Components")]
        public TextMeshProUGUI moveCount;
        public TileSliderWinScript winScript;
        public GameObject winScreen, menuScreen, tempHelpButton;
        public ConfirmModal startBotScreen;
        public ConfirmModal resetModal, exitModal;

        [Header("Visible Pictures")]
        public SpriteRenderer overlayPicture;
        public SpriteRenderer sidePicture;
        
        //puzzle pic and help display
        private bool showHelpButton;

        private bool showSidePicture;

        /// <summary>
        /// Both sequences are built lazily and kept alive so Restart and Rewind can replay them
        /// each round.
        /// </summary>
        Sequence overlayPictureHintSequence;

        Sequence overlayPictureWinSequence;

        void Awake()
        {
            winScreen.SetActive(false);
            SetOverlayPictureAlpha(0f);
            sidePicture.color = new Color(255f, 255f, 255f, 0f);
            UpdateDisplayedRowCount();
            time = 00.0f;
            canTime = 1;
            // UpdateDisplayedRowCount has already loaded the saved index, so the matching toggle
            // is checked without firing its callback.
            sizeToggles[boardDesiredSizeIndex].SetIsOnWithoutNotify(true);
        }

        void Start()
        {
            GameStart();
        }

        private void UpdateDisplayedRowCount()
        {
            // A missing key gives 0. Indices 0, 1 and 2 map to 3, 4 and 5 rows; any other index
            // leaves currentBoardSize unchanged.
            boardDesiredSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex");

            if (boardDesiredSizeIndex == 0)
                currentBoardSize = 3;

            if (boardDesiredSizeIndex == 1)
                currentBoardSize = 4;

            if (boardDesiredSizeIndex == 2)
                currentBoardSize = 5;
        }

        public void StoreTileBoardSize()
        {
            PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
        }


        void Update()
        {
            //used in update to allow the time to stop when the game ends
            if (canTime == 0 && gameController.firstMoveMade)
            {
                time += Time.deltaTime;

                // For example, 75.4 seconds shows as "01:15".
                int min = Mathf.FloorToInt(time / 60);
                int sec = Mathf.FloorToInt(time % 60);
                timerText.text = string.Format("{00:00}:{1:00}", min, sec);
            }
        }

        public void GameStart()
        {
            // The current selections are persisted before they are read, so the next session
            // reloads them.
            PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
            PlayerPrefs.SetInt("TileBoardPicIndex", boardDesiredPicIndex);
            PlayerPrefs.SetInt("TileHelpOptionsIndex", helpOptionsIndex);

            //sets the number of rows and the current pic off the users selection
            Controller.numberOfRows = boardSizeArray[boardDesiredSizeIndex];

            Texture2D texture = boardPicArray[boardDesiredPicIndex];

            // Crops the largest centred square. For example, 1024x768 gives a side of 768, an x
            // offset of (1024 - 768) / 2 = 128, and a y offset of 0.
            int smallestDimension = Mathf.Min(texture.width, texture.height);

            Rect sourceTexture = new Rect((texture.width - smallestDimension) / 2,
                (texture.height - smallestDimension) / 2, smallestDimension, smallestDimension);

            // Hides the overlay and rewinds both sequences, so a hint or win fade from the
            // previous round does not carry over.
            SetOverlayPictureAlpha(0f);
            RewindOverlayPictureSequences();

            if (showSidePicture)
                sidePicture.color = new Color(255f, 255f, 255f, 255f);
            else
                sidePicture.color = new Color(255f, 255f, 255f, 0f);

            menuScreen.SetActive(false);

            Texture2D squareImage = new Texture2D(smallestDimension, smallestDimension);
            squareImage.SetPixels(texture.GetPixels((int) sourceTexture.x, (int) sourceTexture.y,
                (int) sourceTexture.width, (int) sourceTexture.height));
            // Apply uploads the copied pixels before the texture is handed to the controller.
            squareImage.Apply();
            gameController.texture = squareImage;

            //games state is set, respective information is generated, game starts

            time = 0.0f;
            int min = Mathf.FloorToInt(time / 60f);
            int sec = Mathf.FloorToInt(time % 60F);
            timerText.text = string.Format("{00:00}:{1:00}", min, sec);
            UpdateMoveCount(0);
            // The timer stays paused until StartTimer sets canTime back to 0.
            canTime = 1;
            gameController.StartGame();
        }

        public void ShowOptionsMenu()
        {
            menuScreen.SetActive(true);
            boardDesiredSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex", 0);
            Debug.Log("boardDesiredSizeIndex = " + boardDesiredSizeIndex);
            UpdateDisplayedRowCount();
            sizeToggles[boardDesiredSizeIndex].SetIsOnWithoutNotify(true);
        }

        public void CloseOptionsMenu()
        {
            Debug.Log("CloseOptionsMenu");
            //confirm there is least one piece is moved before continuing
            if (gameController.CheckPieceCount() < 1)
                return;
            menuScreen.SetActive(false);
        }

        //win and end methods
        public void GameWon()
        {
            // The win sequence waits 0.5 s, fades in over 1 s and waits 0.5 s more. Its OnComplete
            // then shows the win screen, about two seconds after the win.
            InitOverlayPictureSequences();
            overlayPictureWinSequence.Restart();
            // Stops the timer and passes the current moves and time to the win screen records.
            canTime++;
            winScript.SetWinScreen(moves, time);
        }

        public void GameWon_AutoSolved()
        {
            // A one-off fade with no completion callback, so the auto-solve path does not open the
            // win screen.
            Sequence sequence = DOTween.Sequence();

            sequence.AppendInterval(.5f);

            sequence.Append(overlayPicture.DOFade(.9f, 1));

            canTime++;
        }

        public void UpdateMoveCount(int moveCounter)
        {
            this.moveCount.text = moveCounter.ToString("00");
            // Cached for GameWon.
            moves = moveCounter;
        }

        public void SetBoardSize(int size)
        {
            boardDesiredSizeIndex = size;
            // Saved immediately, but the board only changes on the next GameStart.
            PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
        }

        public void SetBoardSizeWithConfirmationModal(int size)
        {
            // Choosing the current size does nothing. Confirming applies the size and restarts,
            // while cancelling only leaves the menu hidden.
            if (boardDesiredSizeIndex == size)
                return;
            menuScreen.SetActive(false);
            resetModal.SetupModal(
                () =>
                {
                    SetBoardSize(size);
                    GameStart();
                },
                () => { }
            );
            resetModal.showModal();
        }

        public void SetPuzzlePic(int pic)
        {
            boardDesiredPicIndex = pic;
        }

        //will update the options for hints to be shown or hidden
        public void NoHelpToggle() // if noHelpisOn
        {
            // Acts only when switched on. It clears both picture toggles and locks itself so it
            // cannot be unticked directly.
            if (noHelpToggle.isOn)
            {
                overlayPicToggle.isOn = false;
                sidePicToggle.isOn = false;
                noHelpToggle.interactable = false;
                overlayPicToggle.interactable = true;
                sidePicToggle.interactable = true;

                showHelpButton = false;
                showSidePicture = false;

                helpOptionsIndex = 0;
            }
        }

        public void OverlayPicToggle()
        {
            noHelpToggle.interactable = true;
            overlayPicToggle.interactable = true;
            sidePicToggle.interactable = true;

            if (overlayPicToggle.isOn)
            {
                showHelpButton = true;
                noHelpToggle.isOn = false;
                helpOptionsIndex = 3;
                // When the overlay is the only picture on, it is locked so at least one option
                // stays selected.
                if (!sidePicToggle.isOn)
                {
                    overlayPicToggle.interactable = false;
                    helpOptionsIndex = 1;
                }
            }
            else
            {
                showHelpButton = false;
                sidePicToggle.interactable = false;
                helpOptionsIndex = 2;
                if (!sidePicToggle.isOn)
                {
                    overlayPicToggle.interactable = false;
                    helpOptionsIndex = 1;
                }
            }
        }

        public void SidePicToggle()
        {
            noHelpToggle.interactable = true;
            overlayPicToggle.interactable = true;
            sidePicToggle.interactable = true;

            if (sidePicToggle.isOn)
            {
                showSidePicture = true;
                noHelpToggle.isOn = false;
                helpOptionsIndex = 3;
                // When the side picture is the only one on, it is locked for the same reason.
                if (!overlayPicToggle.isOn)
                {
                    sidePicToggle.interactable = false;
                    helpOptionsIndex = 2;
                }
            }
            else
            {
                showSidePicture = false;
                overlayPicToggle.interactable = false;
                helpOptionsIndex = 1;
            }
        }

        public void PlayAgain()
        {
            // Cancel an active solver when user starts a new game
            gameController.CancelAISolver();
            GameStart();
            // The game restarts before the reset modal is hidden.
            resetModal.hideModal();
        }

        private void InitOverlayPictureSequences()
        {
            if (overlayPictureHintSequence == null)
                overlayPictureHintSequence = GetOverlayPictureHintSequence();

            if (overlayPictureWinSequence == null)
                overlayPictureWinSequence = GetOverlayPictureWinSequence();
        }

        private Sequence GetOverlayPictureHintSequence()
        {
            Sequence overlayPictureHintSequence = DOTween.Sequence();

            // Without auto-kill the tween survives completion. The Rewind below returns it to the
            // start and pauses it until Restart.
            overlayPictureHintSequence.SetAutoKill(false);

            // The hint fades to 0.9 alpha over 1 s, holds for 1 s, then fades out over 1 s.
            overlayPictureHintSequence.Append(overlayPicture.DOFade(.9f, 1));

            overlayPictureHintSequence.AppendInterval(1f);

            overlayPictureHintSequence.Append(overlayPicture.DOFade(0f, 1));

            overlayPictureHintSequence.Rewind();

            return overlayPictureHintSequence;
        }

        private Sequence GetOverlayPictureWinSequence()
        {
            Sequence overlayPictureWinSequence = DOTween.Sequence();

            overlayPictureWinSequence.SetAutoKill(false);

            overlayPictureWinSequence.AppendInterval(.5f);

            overlayPictureWinSequence.Append(overlayPicture.DOFade(.9f, 1));

            overlayPictureWinSequence.AppendInterval(.5f);

            overlayPictureWinSequence.OnComplete(() =>
            {
                // The event is dispatched before the win screen is activated.
                EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new { });
                Debug.Log("Winner winner chicken dinner");
                winScreen.SetActive(true);
            });

            overlayPictureWinSequence.Rewind();

            return overlayPictureWinSequence;
        }

        private void RewindOverlayPictureSequences()
        {
            InitOverlayPictureSequences();

            overlayPictureHintSequence.Rewind();

            overlayPictureWinSequence.Rewind();
        }

        private void SetOverlayPictureAlpha(float alpha)
        {
            Color currentColor = overlayPicture.color;

            currentColor.a = alpha;

            overlayPicture.color = currentColor;
        }

        public void ActivateOverlayPicture()
        {
            // Each Tile.Move increments canMoveCounter and each finished move decrements it, so
            // hints are ignored while any tile is moving.
            if (Controller.canMoveCounter != 0)
                return;

            InitOverlayPictureSequences();

            // Resetting to white clears any tint, then alpha 0 makes the fade start from
            // invisible.
            overlayPicture.color = Color.white;

            SetOverlayPictureAlpha(0f);
            
            overlayPictureHintSequence.Restart();
        }

        public void StopTimer()
        {
            canTime++;
        }

        public void StartTimer()
        {
            canTime = 0;
        }

        public void ShowResetGameModal()
        {
            // Confirming restarts the game through GameStart, and cancelling does nothing.
            resetModal.SetupModal(GameStart, () => { });
            resetModal.showModal();
        }

        public void ShowExitGameModal()
        {
            exitModal.SetupModal(() =>
            {
                // Confirming leaves the scene for the last hub.
                SceneNavigator.GoToLastHub();
            }, () => { });
            exitModal.showModal();
        }        
    }
}

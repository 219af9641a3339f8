/*
 * Lets the player pick one of three Mahjong boards through three toggles. OpenPanel shows the
 * panel, blocks game input, attaches the toggle handlers and marks the toggle for the stored
 * choice. When no game is running, a pick is applied at once. During a game, the pick is parked in
 * a static field and a confirmation panel is shown; ConfirmBoardChange then applies it. Applying a
 * pick writes MahjongBoard.Selection, resets the board and closes the panel, which detaches the
 * handlers and unblocks input.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Advent.Games.Mahjong
{
    public class GameboardSelectionPanel : MonoBehaviour
    {
        public GameManager gameManager;
        public OnboardingManager onboardingManager;
        public GameObject selectionPanel;
        public GameObject ConfirmationPanel;
        public Button button1;
        public Button button2;
        public Button button3;
        public ToggleGroup tGroup;
        public Toggle FirstToggle;
        public Toggle SecondToggle;
        public Toggle ThirdToggle;
        public AudioClip toggleSFX;
        public UnityEvent onTogglePressed;
        /// <summary>
        /// Decides whether a pick needs confirmation. OpenPanel sets it, and ResetCurrentSelection
        /// sets it to true after the first onboarding run.
        /// </summary>
        bool gameRunning;
        /// <summary>
        /// Pending board index that waits for ConfirmBoardChange. It is static, so every instance
        /// of this panel shares it.
        /// </summary>
        static int tempselection = 0;
        public void OpenPanel(bool _gameRunning)
        {
            selectionPanel.SetActive(true);
            // Listeners are attached before SetSelection, but SetSelection changes toggles without
            // notifying, so opening the panel never counts as a pick.
            AddListeners();
            gameRunning = _gameRunning;
            // Input stays blocked until ClosePanel runs.
            gameManager.BlockInput = true;
            SetSelection(MahjongBoard.Selection);
        }
        void AddListeners()
        {
            // Clearing first keeps repeated opens from stacking duplicate handlers, which would
            // play the sound and reset the board more than once per click.
            RemoveListeners();
            // Each toggle gets two handlers, one for the board choice and one for onTogglePressed;
            // the choice handler acts only when the toggle turns on.
            FirstToggle.onValueChanged.AddListener((bool value) => {OpenBoardVerification(0, value); });
            // This handler runs on every value change, including a toggle turning off, unlike the
            // choice handler.
            FirstToggle.onValueChanged.AddListener((bool value) => { onTogglePressed.Invoke(); });
            SecondToggle.onValueChanged.AddListener((bool value) => OpenBoardVerification(1, value));
            SecondToggle.onValueChanged.AddListener((bool value) => { onTogglePressed.Invoke(); });
            ThirdToggle.onValueChanged.AddListener((bool value) => OpenBoardVerification(2, value));
            ThirdToggle.onValueChanged.AddListener((bool value) => { onTogglePressed.Invoke(); });
        }
        void RemoveListeners()
        {
            FirstToggle.onValueChanged.RemoveAllListeners();
            SecondToggle.onValueChanged.RemoveAllListeners();
            ThirdToggle.onValueChanged.RemoveAllListeners();
        }
        public void ClosePanel()
        {
            // Dropping the handlers means toggles changed while the panel is hidden do not trigger
            // a board choice.
            RemoveListeners();
            selectionPanel.SetActive(false);
            gameManager.BlockInput = false;
        }
        /// <summary>
        /// Matches the onValueChanged signature; only a toggle switching on counts as a pick.
        /// </summary>
        public void OpenBoardVerification(int i, bool value = false)
        {
            if (value)
            {
                // With one int argument, C# prefers the overload that needs no default parameter,
                // so this calls the single-argument version below rather than this method again.
                OpenBoardVerification(i);
            }
        }
        public void OpenBoardVerification(int i)
        {
            Debug.Log("Gamerunngin " + gameRunning);
            SFXPlayer.instance.PlaySFXInterruptable(toggleSFX, null);
            // Outside a game the choice applies immediately. During a game it goes through the
            // confirmation panel, so a running board is not wiped without asking.
            if(!gameRunning)
            {
                HandleBoardSelection(i);
            }
            else
            {
                if (selectionPanel != null)
                {
                    selectionPanel.SetActive(false);
                }
                if (onboardingManager != null)
                {
                    onboardingManager.CloseOnboarding();
                }
                // Kept until ConfirmBoardChange reads it. If the change is never confirmed,
                // MahjongBoard.Selection keeps the old value.
                GameboardSelectionPanel.tempselection = i;
                ConfirmationPanel.SetActive(true);
            }
        }
        public void ConfirmBoardChange()
        {
            // Uses whatever index OpenBoardVerification last stored, or 0 if none has been stored
            // yet.
            HandleBoardSelection(tempselection);
        }
        public void HandleBoardSelection(int i)
        {
            // The global choice is written before the board reset, so the stored value matches the
            // board that gets built.
            MahjongBoard.Selection = i;
            gameManager.ResetBoard(i);
            SetSelection(i);
            if (selectionPanel != null)
            {
                ClosePanel();
            }
        }
        /// <summary>
        /// Re-syncs the toggles to the committed MahjongBoard.Selection and re-attaches handlers,
        /// so a pick that was not confirmed no longer shows as chosen.
        /// </summary>
        public void ResetCurrentSelection()
        {
            if(!onboardingManager.IsFirstRun)
            {
                gameRunning = true;
            }
            AddListeners();
            SetSelection(MahjongBoard.Selection);
        }
        void SetSelection(int i)
        {
            // Only indexes 0 to 2 map to a toggle. Any other value leaves all toggles as they are.
            switch(i)
            {
                case 0:
                    FirstToggle.SetIsOnWithoutNotify(true);
                    break;
                case 1:
                    SecondToggle.SetIsOnWithoutNotify(true);
                    break;
                case 2:
                    ThirdToggle.SetIsOnWithoutNotify(true);
                    break;
            }
        }
    }
}

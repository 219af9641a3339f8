/*
 * Options panel with On/Off toggle pairs for the hint image and for snapping, both saved in
 * PlayerPrefs as 1 or 0. Start loads the saved values and syncs the toggles without firing their
 * listeners. A hint change takes effect at once through the ShowHintImage event. A snapping change
 * first shows a reset confirmation. Confirming saves the choice and reloads the active scene,
 * while denying reverts the toggles and reopens the options window.
 */
using System;
using Advent.Core;
using Templates.Games.Puzzle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Templates.Games.Puzzle.TemplatePuzzleEvents;

namespace WhimsicalPuzzle
{
    public class OptionsPopup : MonoBehaviour
    {
        public Toggle ShowHintOn;
        public Toggle ShowHintOff;
        public GameStateMachine game;
        public Toggle SnappableOn;
        public Toggle SnappableOff;
        /// <summary>
        /// Defaults are used when no key is saved: hints hidden, snapping on.
        /// </summary>
        private bool isVisable = false;
        private bool isSnappable = true;
        [SerializeField] private GameObject ModalWindow;
        [SerializeField] private GameObject overlay;
        [SerializeField] private ConfirmModal _resetModal;
        private string _snappablePrefsKey = "WHIMSICAL_PUZZLE_SNAPPABLE";
        private string _HintVisabelPrefsKey = "WHIMSICAL_PUZZLE_HINT";
        
        // Start is called before the first frame update
        void Start()
        {
            // The listeners ignore the toggle's own value: any change on an On toggle, even being
            // switched off, requests true, and any change on an Off toggle requests false.
            ShowHintOn.onValueChanged.AddListener((bool b) => OnHintSet(true));
            ShowHintOff.onValueChanged.AddListener((bool b) => OnHintSet(false));
            SnappableOn.onValueChanged.AddListener((bool b) => OnSetSnappable(true));
            SnappableOff.onValueChanged.AddListener((bool b) => OnSetSnappable(false));
            if (PlayerPrefs.HasKey(_snappablePrefsKey))
            {
                // Any stored value other than 1 reads as false.
                isSnappable = PlayerPrefs.GetInt(_snappablePrefsKey) == 1;
            }
            if (PlayerPrefs.HasKey(_HintVisabelPrefsKey))
            {
                isVisable = PlayerPrefs.GetInt(_HintVisabelPrefsKey) == 1;
            }
            // SetIsOnWithoutNotify is used inside these setters, so loading does not trigger the
            // change handlers or the reset modal.
            SetSnappableToggles(isSnappable);
            SetHintToggles(isVisable);
            
        }

        

        private void OnSetSnappable(bool b)
        {
            // The toggles show the new choice right away, but the value is saved only when the
            // modal is confirmed.
            SetSnappableToggles(b);
            ShowResetConfirmModal(b, () => {
                PlayerPrefs.SetInt(_snappablePrefsKey, b? 1 : 0);
                    // A non-async LoadScene completes on a later frame, so the lines after it
                    // still run in this call.
                    UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                    if(b == true && isSnappable == true)
                    {
                        SetSnappableToggles(true);
                        return;
                    }
                    if(b == false && isSnappable == false)
                    {
                        SetSnappableToggles(false);
                        return;
                    }
                    isSnappable = b;
                    PlayerPrefs.SetInt(_snappablePrefsKey, b? 1 : 0);
                    SetSnappableToggles(b);   
                }, () => {
                    ModalWindow.SetActive(true);
                    overlay.SetActive(true);
                    SetSnappableToggles(!b);
                });
        }

        private void OnHintSet(bool b)
        {
            Debug.Log("on hint set " + b);
            // The preference is saved before the unchanged-value checks, so it is written even
            // when nothing changes.
            PlayerPrefs.SetInt(_HintVisabelPrefsKey, b ? 1 : 0);
            if (b == true && isVisable == true)
            {
                SetHintToggles(true);
                return;
            }

            if (b == false && isVisable == false)
            {
                SetHintToggles(false);
                return;
            }
            isVisable = b;
            // The event is sent only on a real change, and game.PlayState must already be set by
            // StartGamePlayState.
            game.PlayState.EventManager.DispatchEvent(ShowHintImage, game.PlayState.GameTypeSelected);
            SetHintToggles(b);
           
        }

        /// <summary>
        /// Keeps the pair mutually exclusive without raising onValueChanged.
        /// </summary>
        private void SetHintToggles(bool isActive)
        {
            ShowHintOn.SetIsOnWithoutNotify(isActive);
            ShowHintOff.SetIsOnWithoutNotify(!isActive);

        }

        private void SetSnappableToggles(bool isActive)
        {
            SnappableOn.SetIsOnWithoutNotify(isActive);
            SnappableOff.SetIsOnWithoutNotify(!isActive);
        }

        public void ShowResetConfirmModal(bool b, Action OnConfirm, Action OnDeny)
        {
            // The options window and overlay stay hidden while the confirm modal is up.
            ModalWindow.SetActive(false);
            overlay.SetActive(false);
            _resetModal.SetupModal(OnConfirm, OnDeny);
            _resetModal.showModal();
        }

        private void OnDestroy() {
        }
    }
}

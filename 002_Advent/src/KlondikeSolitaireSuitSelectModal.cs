/*
 * Modal for choosing one- or three-card deals in Klondike. The chosen option is held locally, and
 * each press updates the radio sprites and fires onSelectOption. Confirm closes the modal and,
 * only when the choice differs from the static KlondikeSolitaireComponent index, saves it to
 * PlayerPrefs and reloads the active scene so the component's Awake picks the new game file. The
 * two presentation modes differ in message, close button, overlay behaviour and back button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Advent.Core;
using UnityEngine.Serialization;
using TMPro;

public class KlondikeSolitaireSuitSelectModal : MonoBehaviour
{
    public GameObject closeButton;
    public Button overlayButton;
    public RectTransform backButton;
    [SerializeField] private Sprite radioButtonActiveSprite;
    [SerializeField] private Sprite radioButtonInactiveSprite;

    public SuitButton[] suitButtons;
    public TMP_Text message;
    
    public Action onCloseModal;
    public Action onOpenModal;
    public Action onConfirmAndClose;
    public Action<int> onSelectOption;
    
    /// <summary>
    /// The option index follows the radio button order: 0 for one card, 1 for three.
    /// </summary>
    private int selectedOption = 0; //default suit of zero for klondike single card

    private void Awake()
    {
        //get player pref to set initial selected option
        KlondikeSolitaireComponent.SelectedKlondikeCardIndex = selectedOption = PlayerPrefs.GetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, 0);
        
        if (KlondikeSolitaireComponent.SelectedKlondikeCardIndex == 1)
        {
            Select3Cards();
        }
        else
        {
            Select1Card();
        }

        SetToGameOptionMode();
    }

    public void CloseModal()
    {
        gameObject.SetActive(false);
        onCloseModal?.Invoke();
        
        OverrideAutomaticallyAttachedCanvasGroup(false);

    }
    
    /// <summary>
    /// Mode that shows on first run
    /// </summary>
    public void OpenModalFirstRunMode()
    {
        OpenModal();
        // The mode is applied after opening, so it overrides whatever state the modal was left in.
        SetToFirstRunMode();
    }
    
    /// <summary>
    /// Mode that shows when the player wants to change the game options
    /// </summary>
    public void OpenModalGameOptionMode()
    {
        OpenModal();
        // Reselects the saved option, discarding any unconfirmed choice from an earlier opening.
        if (KlondikeSolitaireComponent.SelectedKlondikeCardIndex == 1)
        {
            Select3Cards();
        }
        else
        {
            Select1Card();
        }
        SetToGameOptionMode();
    }

    private void OpenModal()
    {
        gameObject.SetActive(true);
        onOpenModal?.Invoke();

        OverrideAutomaticallyAttachedCanvasGroup(true);
    }

    void OverrideAutomaticallyAttachedCanvasGroup(bool visible)
    {
        // When a CanvasGroup is attached, visibility also drives its alpha and whether it blocks
        // raycasts and is interactable. Without one, only the active state changes.
        if (TryGetComponent<CanvasGroup>(out var _gr))
        {
            _gr.alpha = visible ? 1 : 0;
            _gr.blocksRaycasts = _gr.interactable = visible;
        }
    }

    private void SetToFirstRunMode()
    {
        SetMessage("Select the number of cards to deal from the deck.");
        // No close button and a non-clickable overlay, so neither can dismiss the modal in this
        // mode.
        ShowCloseButton(false);
        if (backButton)
        {
            backButton.gameObject.SetActive(true);
        }
    }
    
    private void SetToGameOptionMode()
    {
        SetMessage("Changing the number of cards to deal will end your current game.\nYour progress will be lost.");
        ShowCloseButton(true);
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
    }
    
    public void Confirm()
    {
        CloseModal();
        onConfirmAndClose?.Invoke();

        // An unchanged choice just closes. A change is saved and the scene reloaded, which
        // abandons the current game as the option-mode message warns.
        if (selectedOption != KlondikeSolitaireComponent.SelectedKlondikeCardIndex)
        {
            KlondikeSolitaireComponent.SelectedKlondikeCardIndex = selectedOption;
            PlayerPrefs.SetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, selectedOption);

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            // LoadScene takes effect on the next frame, so this static flag is already set when
            // the new scene starts.
            SolitaireComponent.PlayNewGameSound = true;
        }
    }

    public void Select1Card()
    {
        PressedRadioButton(0);
    }
    
    public void Select3Cards()
    {
        PressedRadioButton(1);
    }

    void PressedRadioButton(int value)
    {
        selectedOption = value;
        ShowSelectedSuitButton(value);
        
        onSelectOption?.Invoke(value);
    }

    public void ShowSelectedSuitButton(int value)
    {
        // Only the button at the given index gets the active sprite; an index outside the array
        // leaves every button inactive.
        for (int i = 0; i < suitButtons.Length; i++)
        {
            if (i == value)
            {
                suitButtons[i].radioButton.sprite = radioButtonActiveSprite;
            }

            else
            {
                suitButtons[i].radioButton.sprite = radioButtonInactiveSprite;
            }
        }
    }
    
    public void SetMessage(string text)
    {
        if (message != null)
        {
            message.text = text;
        }
    }

    public void ShowCloseButton(bool active)
    {
        if (closeButton != null)
        {
            closeButton.SetActive(active);
        }
        
        if (overlayButton != null)
        {
            // Listeners are cleared first so repeated calls never stack duplicate CloseModal
            // handlers on the overlay.
            overlayButton.onClick.RemoveAllListeners();
            if (active)
            {
                overlayButton.onClick.AddListener(CloseModal);
            }

            overlayButton.interactable = active;
        }
    }
    
    [Serializable]
    public class SuitButton
    {
        public GameObject button;
        public Image radioButton;
    }
}

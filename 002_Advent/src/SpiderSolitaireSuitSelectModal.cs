/*
 * Lets the player pick one of three suit options (indexes 0, 1 and 2 from Select1Suit, Select2Suit
 * and Select4Suit), shows the pick with radio sprites, and on Confirm saves it to PlayerPrefs and
 * a static index, then reloads the active scene. Awake copies the saved preference into both the
 * pending selectedOption and SpiderSolitaireComponent.SelectedSpiderSuitIndex. Confirm reloads
 * only when those two differ. The two open modes change the message and whether the close button
 * and overlay can dismiss the modal.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

public class SpiderSolitaireSuitSelectModal : MonoBehaviour
{
    [Serializable]
    public class SuitButton
    {
        public GameObject button;
        public Image radioButton;
    }

    public GameObject closeButton;

    public Button overlayButton;
    public SuitButton[] suitButtons;

    public TMP_Text message;

    [SerializeField]
    private Sprite radioButtonActiveSprite;

    [SerializeField]
    private Sprite radioButtonInactiveSprite;

    public Action onCloseModal;
    public Action onOpenModal;
    public Action onConfirmAndClose;

    public Action<int> onSelectOption;

    /// <summary>
    /// Pending choice, which is compared with the static index on Confirm.
    /// </summary>
    private int selectedOption;

    void Awake() {
        // save initial settings as local variable
        selectedOption = PlayerPrefs.GetInt("PreferredSpiderSuit", 0);
        // Writing the static index here means a confirm with no new pick finds no difference and
        // does not reload.
        SpiderSolitaireComponent.SelectedSpiderSuitIndex = selectedOption;

        switch (SpiderSolitaireComponent.SelectedSpiderSuitIndex) {
            case 0:
                Select1Suit();
                break;
            case 1:
                Select2Suit();
                break;
            case 2:
                Select4Suit();
                break;
            // A saved value outside 0 to 2 sets selectedOption to 0 while the static index keeps
            // the stored value, so Confirm then sees a difference, saves 0 and reloads.
            default:
                Select1Suit();
                break;
        }

        // Awake leaves the modal in game-option mode; OpenModalFirstRunMode switches the mode
        // after opening.
        SetToGameOptionMode();
    }

    public void CloseModal() {
        gameObject.SetActive(false);
        onCloseModal?.Invoke();
    }

    public void OpenModalFirstRunMode() {
        OpenModal();
        SetToFirstRunMode();
    }

    public void OpenModalGameOptionMode() {
        OpenModal();
        SetToGameOptionMode();
    }

    private void OpenModal() {
        gameObject.SetActive(true);
        onOpenModal?.Invoke();
    }

    private void SetToFirstRunMode() {
        SetMessage("Select the number of suits you want to play with.");
        ShowCloseButton(false);
    }

    private void SetToGameOptionMode() {
        SetMessage("Changing games will end your current game.\nYour progress will be lost.");
        ShowCloseButton(true);
    }

    public void Confirm() {
        // CloseModal runs first, so onCloseModal fires before onConfirmAndClose and before any
        // scene reload.
        CloseModal();
        onConfirmAndClose?.Invoke();

        // update user preference and restart scene
        if (selectedOption != SpiderSolitaireComponent.SelectedSpiderSuitIndex) {

            // save scene number to static class and prefs
            SpiderSolitaireComponent.SelectedSpiderSuitIndex = selectedOption;
            PlayerPrefs.SetInt("PreferredSpiderSuit", selectedOption);

            // restart with new suit
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            // LoadScene takes effect after the current frame, so this static flag is already set
            // when the new scene starts.
            SolitaireComponent.PlayNewGameSound = true;
        } 
    }

    public void Select1Suit() {
        PressedRadioButton(0);
    }

    public void Select2Suit() {
        PressedRadioButton(1);
    }

    public void Select4Suit() {
        PressedRadioButton(2);
    }

    // update selectedOption variable and invoke visual update
    private void PressedRadioButton(int value)
    {
        selectedOption = value;
        ShowSelectedSuitButton(value);
        onSelectOption?.Invoke(selectedOption);
    }

    public void ShowSelectedSuitButton(int value)
    {
        // Button order must match the option indexes; a value outside the array leaves every
        // button inactive.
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
            // Clearing listeners first stops repeated opens from stacking more than one CloseModal
            // handler.
            overlayButton.onClick.RemoveAllListeners();

            if (active)
            {
                // add the listener
                overlayButton.onClick.AddListener(CloseModal);
            }

            // also a button component param set to make sure this isn't clickable if theres no close button
            overlayButton.interactable = active;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Script used for popup windows with one button and one message. Extends PopupWindow.
/// </summary>
public class ModalPopupWindow : PopupWindow
{
    /// <summary>
    /// Button for the popup window.
    /// </summary>
    public Button button;
    /// <summary>
    /// Text for the button.
    /// </summary>
    public TextMeshProUGUI buttonText;

    /// <summary>
    /// Sets the text of the button.
    /// </summary>
    /// <param name="text">The text the button should show.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalPopupWindow SetButtonText(string text)
    {
        this.buttonText.text = text;
        return this;
    }

    /// <summary>
    /// Adds a listener to the button of the ModalPopupWindow.
    /// </summary>
    /// <param name="action">The action to apply to the button.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalPopupWindow SetButtonAction(UnityAction action)
    {
        // Only runtime listeners are removed; listeners set in the inspector stay. Close is added
        // before the caller's action, so an action that reopens this window leaves it open.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => Close());
        button.onClick.AddListener(action);
        return this;
    }

    public ModalPopupWindow Reset()
    {
        // This Reset hides the base one. A call through a PopupWindow reference runs only the
        // base, which clears just the message.
        base.Reset();
        SetButtonText("Ok");
        SetButtonAction(() =>{});
        return this;
    }

    public ModalPopupWindow OpenSimpleWindow(string message, string buttonText)
    {
        // Reset first, so a previous button action cannot fire on this window.
        Reset().SetButtonText(buttonText).SetMessage(message).Open();
        return this;
    }
}

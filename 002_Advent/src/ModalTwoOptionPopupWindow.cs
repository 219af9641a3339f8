using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Script used for popup windows with two buttons and one message. Extends PopupWindow.
/// </summary>
public class ModalTwoOptionPopupWindow : PopupWindow
{
    /// <summary>
    /// Left button for the popup window.
    /// </summary>
    public Button leftButton;
    /// <summary>
    /// Text for the left button.
    /// </summary>
    public TextMeshProUGUI leftButtonText;

    /// <summary>
    /// Right button for the popup window.
    /// </summary>
    public Button rightButton;
    /// <summary>
    /// Text for the right button.
    /// </summary>
    public TextMeshProUGUI rightButtonText;

    /// <summary>
    /// Sets the text of the left button.
    /// </summary>
    /// <param name="text">The text the button should show.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalTwoOptionPopupWindow SetLeftButtonText(string text)
    {
        this.leftButtonText.text = text;
        return this;
    }

    /// <summary>
    /// Sets the text of the right button.
    /// </summary>
    /// <param name="text">The text the button should show.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalTwoOptionPopupWindow SetRightButtonText(string text)
    {
        this.rightButtonText.text = text;
        return this;
    }

    /// <summary>
    /// Adds a listener to the button of the ModalPopupWindow.
    /// </summary>
    /// <param name="action">The action to apply to the left button.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalTwoOptionPopupWindow SetLeftButtonAction(UnityAction action)
    {
        // Same rule as the single-button window: old runtime listeners go first, then Close runs
        // before the action.
        leftButton.onClick.RemoveAllListeners();
        leftButton.onClick.AddListener(() => Close());
        leftButton.onClick.AddListener(action);
        return this;
    }

    /// <summary>
    /// Adds a listener to the button of the ModalPopupWindow.
    /// </summary>
    /// <param name="action">The action to apply to the right button.</param>
    /// <returns>The ModalPopupWindow this function was called on.</returns>
    public ModalTwoOptionPopupWindow SetRightButtonAction(UnityAction action)
    {
        // Both buttons close the window, so either choice dismisses it before its own action runs.
        rightButton.onClick.RemoveAllListeners();
        rightButton.onClick.AddListener(() => Close());
        rightButton.onClick.AddListener(action);
        return this;
    }

    public ModalTwoOptionPopupWindow Reset()
    {
        // Clears the message, then puts both buttons back to "Ok" with no-op actions. Callers must
        // set each side they need.
        base.Reset();
        SetLeftButtonText("Ok");
        SetLeftButtonAction(() => { });
        
        SetRightButtonText("Ok");
        SetRightButtonAction(() => { });
        return this;
    }
}

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Class used for popup windows in game.
/// </summary>
public abstract class PopupWindow : MonoBehaviour
{
    /// <summary>
    /// Payload passed to the global handler, naming which window opened or closed.
    /// </summary>
    public class GlobalPopupWindowEvent
    {
        public PopupWindow popupWindow;
    }

    /// <summary>
    /// The RectTransform component of the popup window.
    /// </summary>
    public RectTransform window;
    /// <summary>
    /// The message text for the popup window.
    /// </summary>
    public TextMeshProUGUI message;

    /// <summary>
    /// Opens the popup window.
    /// </summary>
    /// <returns>The PopupWindow this function was called on.</returns>
    public PopupWindow Open()
    {
        window.gameObject.SetActive(true);
        // Registering the window makes the shared background visible. Every Open must be paired
        // with a Close, or the background stays up.
        GlobalPopUpWindows.instance.PopUpWindowOpened(new GlobalPopupWindowEvent() { popupWindow = this });
        return this;
    }

    /// <summary>
    /// Closes the popup window.
    /// </summary>
    /// <returns>The PopupWindow this function was called on.</returns>
    public PopupWindow Close()
    {
        window.gameObject.SetActive(false);
        // Deregisters the window. The background hides once no windows remain.
        GlobalPopUpWindows.instance.PopUpWindowClosed(new GlobalPopupWindowEvent() { popupWindow = this});
        return this;
    }

    /// <summary>
    /// Sets the text of the message.
    /// </summary>
    /// <param name="text">The text the popup should show.</param>
    /// <returns>The PopupWindow this function was called on.</returns>
    public PopupWindow SetMessage(string text)
    {
        this.message.text = text;
        return this;
    }

    /// <summary>
    /// Resets the popup. Used for reusing the same popup for multiple actions.
    /// </summary>
    /// <returns>The PopupWindow this function was called on.</returns>
    public PopupWindow Reset()
    {
        // Base reset only empties the message. Subclasses add their own fields.
        SetMessage("");
        return this;
    }
}

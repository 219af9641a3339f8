using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Script used for popup windows with a progress bar, with a message and a status message. Extends PopupWindow.
/// </summary>
public class ProgressPopupWindow : PopupWindow
{
    /// <summary>
    /// The bar to indicate the completion of a process.
    /// </summary>
    public Image progressBar;
    /// <summary>
    /// The text element that displays status information about the process for this popup, such as percentage complete.
    /// </summary>
    public TextMeshProUGUI statusMessage;

    /// <summary>
    /// Sets the fill amount for the progress bar image.
    /// </summary>
    /// <param name="normalizedProgress">A normalized float value, representing the fill amount of the progress bar. Should be a value between 0 and 1.</param>
    /// <returns>The ProgressPopupWindow this function was called on.</returns>
    public ProgressPopupWindow SetProgress(float normalizedProgress)
    {
        // Values outside 0–1 are clamped, so the bar never overfills or goes negative.
        progressBar.fillAmount = Mathf.Clamp01(normalizedProgress);
        return this;
    }

    /// <summary>
    /// Sets the text value for the Status message.
    /// </summary>
    /// <param name="text">The text the status message should show.</param>
    /// <returns>The ProgressPopupWindow this function was called on.</returns>
    public ProgressPopupWindow SetStatusMessage(string text)
    {
        this.statusMessage.text = text;
        return this;
    }

    /// <summary>
    /// Hides the base Reset. It also zeroes the bar and clears the status text.
    /// </summary>
    public ProgressPopupWindow Reset()
    {
        base.Reset();
        SetProgress(0);
        SetStatusMessage("");
        return this;
    }
}

/*
 * Switches a password field between masked and plain text, with the label naming the next action.
 */
using TMPro;
using UnityEngine;

public class PasswordToggle : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private TextMeshProUGUI label;

    /// <summary>
    /// Re-masks each time the object is enabled.
    /// </summary>
    public void OnEnable()
    {
        inputField.contentType = TMP_InputField.ContentType.Password;
        label.text = "Show";
        inputField.ForceLabelUpdate();
    }

    public void TogglePasswordVisibility()
    {
        if (inputField.contentType == TMP_InputField.ContentType.Password)
        {
            inputField.contentType = TMP_InputField.ContentType.Standard;
            label.text = "Hide";
        }
        else
        {
            inputField.contentType = TMP_InputField.ContentType.Password;
            label.text = "Show";
        }
        
        // Needed so the displayed text is redrawn with the new content type.
        inputField.ForceLabelUpdate();
    }
}

/*
 * Drives one reusable confirm/decline dialog shown over an overlay. Callers call SetupModal for
 * texts, the optional input field and button actions, optionally SetupDropDownField, then
 * ShowModal, since setup shows nothing. Both buttons hide the modal after the caller's action.
 * Hiding also switches off the input field and dropdown, so each showing must turn on what it
 * needs again.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class HelicopterEditorModal : MonoBehaviour
{
    public GameObject overlay;
    public GameObject modal;
    public TMP_Text titleField;
    public TMP_Text subtitleField;
    public TMP_InputField inputField;
    public TMP_Dropdown dropDownField;
    public Button confirmButton;
    public TMP_Text confirmButtonText;
    public Button declineButton;
    public TMP_Text declineButtonText;

    private void Awake()
    {
        HideModal();
    }

    public void SetupModal(string title, string subtitle, UnityAction confirmAction = null, UnityAction declineAction = null, bool showInputField = false, string confirmText = "Yes", string declineText = "No")
    {
        titleField.text = title;
        // The subtitle also becomes the input field's placeholder text.
        subtitleField.text = ((TMP_Text)inputField.placeholder).text = subtitle;
        confirmButtonText.text = confirmText;
        declineButtonText.text = declineText;

        inputField.gameObject.SetActive(showInputField);
        inputField.text = string.Empty;

        // Earlier listeners are removed so a previous use's actions don't fire; HideModal is added
        // after the caller's action, so that action can still read inputField.text.
        confirmButton.onClick.RemoveAllListeners();
        if (confirmAction != null)
        {
            confirmButton.onClick.AddListener(confirmAction);
        }
        confirmButton.onClick.AddListener(HideModal);

        declineButton.onClick.RemoveAllListeners();
        if (declineAction != null)
        {
            declineButton.onClick.AddListener(declineAction);
        }
        declineButton.onClick.AddListener(HideModal);
    }

    public void SetupDropDownField(List<string> options)
    {
        dropDownField.ClearOptions();
        dropDownField.AddOptions(options);
        // Listeners are cleared but none added; callers subscribe after this call.
        dropDownField.onValueChanged.RemoveAllListeners();
        dropDownField.gameObject.SetActive(true);
    }

    public void ShowModal()
    {
        overlay.SetActive(true);
        modal.SetActive(true);
    }

    public void HideModal()
    {
        overlay.SetActive(false);
        modal.SetActive(false);

        inputField.gameObject.SetActive(false);
        dropDownField.gameObject.SetActive(false);
    }
}

/*
 * Runs a confirm-then-delete dialog for the logged-in account. The typed email is checked against
 * the "LoggedInEmail" PlayerPrefs value to gate the delete button. A click locks the inputs and
 * awaits UserService.DeleteAccount. Success shows a message, waits two seconds, logs out through
 * SettingsManager, destroys this dialog and hides the settings menu. Failure swaps the form for an
 * error message and an Okay button that only closes the dialog.
 */
using System.Collections;
using Advent.API;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AccountDeletion : MonoBehaviour
{
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button okayButton;
    [SerializeField] private TMP_InputField emailField;
    [SerializeField] private GameObject emailInputParent;
    [SerializeField] private GameObject successText;
    [SerializeField] private GameObject failureText;

    private bool EnteredEmailMatchesLoggedInEmail =>
        PlayerPrefs.GetString("LoggedInEmail") == emailField.text;

    private void Start()
    {
        cancelButton.onClick.AddListener(OnCancelClicked);
        okayButton.onClick.AddListener(OnOkayClicked);
        // Runs only when editing ends, not per keystroke, so the button state follows the last
        // committed text.
        emailField.onEndEdit.AddListener((_)=>EnableDeleteButtonIfEmailMatches());

        // With no OAuth token no click listener is attached, so even if the email check later
        // makes the button interactable, clicking it sends no request.
        if (!string.IsNullOrEmpty(AGIApiManager.Instance.GetOAuthToken()))
        {
            deleteButton.onClick.AddListener(OnDeleteButtonClicked);
        }
        else
        {
            deleteButton.interactable = false;
        }
    }

    private void EnableDeleteButtonIfEmailMatches()
    {
        deleteButton.interactable = EnteredEmailMatchesLoggedInEmail;
    }

    private void OnDeleteButtonClicked()
    {
        // All three inputs are locked before the request starts so a second click cannot send a
        // second deletion while the first is awaited.
        deleteButton.interactable = false;
        cancelButton.interactable = false;
        emailField.interactable = false;
        SendAccountDeletionRequest();
    }

    /// <summary>
    /// Continues on the main thread after the await; any response that is not IsSuccess, whatever
    /// its cause, lands in the same failure state.
    /// </summary>
    private async void SendAccountDeletionRequest()
    {
        var response = await AGIApiManager.Instance.UserService.DeleteAccount();
        if (response.IsSuccess)
        {
            OnSuccesfulDelete();
        }
        else
        {
            DisplayFailureState();
        }
    }

    private void DisplayFailureState()
    {
        emailInputParent.SetActive(false);
        failureText.SetActive(true);

        deleteButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        okayButton.gameObject.SetActive(true);
    }

    private void OnSuccesfulDelete()
    {
        StartCoroutine(DisplaySuccessTextAndLogoutAfterDelay());
    }

    private void DisplaySuccessState()
    {
        emailInputParent.SetActive(false);
        successText.SetActive(true);

        deleteButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        okayButton.gameObject.SetActive(true);
        // Okay is shown but locked so the dialog cannot be closed during the two-second wait,
        // which would stop this coroutine and skip the logout.
        okayButton.interactable = false;
    }

    private IEnumerator DisplaySuccessTextAndLogoutAfterDelay()
    {
        DisplaySuccessState();
        yield return new WaitForSeconds(2f);
        GoToLoginScene();
        // Destroy is deferred to the end of the frame, so the next line still runs after
        // CloseModal.
        CloseModal();
        SettingsManager.instance.HideSettingsMenu();
    }

    private void OnCancelClicked()
    {
        CloseModal();
    }

    private void CloseModal()
    {
        Destroy(gameObject);
    }

    private void OnOkayClicked()
    {
        CloseModal();
    }

    public void GoToLoginScene()
    {
        SettingsManager.instance.LogoutWithoutHidingSettingsMenu(new object());
    }
}

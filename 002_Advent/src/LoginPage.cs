/*
 * Base for the login screens: subclasses supply OnSubmitClicked and may override validation, field
 * toggling and error display, while this class wires the submit button and shows or hides the page
 * through its CanvasGroup. ToggleFields doubles as a busy state, swapping the button text for its
 * animated version while input is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class LoginPage : MonoBehaviour
{
    [Header("General UI Elements")]
    [SerializeField] protected CanvasGroup canvasGroup;
    
    [SerializeField] protected Button submitButton;
    [SerializeField] protected GameObject submitButtonNormalText;
    [SerializeField] protected GameObject submitButtonAnimatedText;
    
    [SerializeField] protected LoginUIErrorMessage generalError;

    protected abstract void OnSubmitClicked();
    
    /// <summary>
    /// Subclasses overriding Start must call base.Start or the submit button is never wired.
    /// </summary>
    protected virtual void Start()
    {
        if (submitButton != null)
            submitButton.onClick.AddListener(OnSubmitClicked);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        ClearError();
        ToggleFields(true);
    }

    /// <summary>
    /// Leaves the GameObject active; hiding is done only through the CanvasGroup.
    /// </summary>
    public virtual void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        ToggleFields(false);
    }

    public virtual void ToggleFields(bool active)
    {
        if (submitButton) submitButton.interactable = active;
        
        if (submitButtonNormalText) submitButtonNormalText.SetActive(active);
        if (submitButtonAnimatedText) submitButtonAnimatedText.SetActive(!active);
    }

    public virtual void OnLoginError(LoginErrorMessageEvent e)
    {
        if (generalError != null)
            generalError.SetMessageAndDisplay(e.message);
        ToggleFields(true);
    }

    public virtual void ClearError()
    {
        if (generalError)
            generalError.Hide();
    }
    
    protected virtual bool ValidateInput()
    {
        return true;
    }
}

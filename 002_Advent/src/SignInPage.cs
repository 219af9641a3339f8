/*
 * An email and password sign-in page that resets its inputs and spacing on Show and validates
 * input on submit. It then passes the credentials to the assigned manager's ILoginable.Login with
 * the form locked. ToggleFields locks or unlocks the inputs, third-party buttons, register button,
 * login button tint and guest option together. Spacer heights are adjusted so the layout shifts
 * when field errors or a login error appear.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using TMPro;

public class SignInPage : LoginPage
{
    /// <summary>
    /// Assigned as a MonoBehaviour and cast to ILoginable on submit; if the cast fails, Login is
    /// not called.
    /// </summary>
    [SerializeField] private MonoBehaviour manager;

    [Header("Email Input")]
    [SerializeField] private LoginInput emailTextInput;
    [SerializeField] private LayoutElement emailSpacer;
    
    [Header("Password Input")]
    [SerializeField] private LoginInput passwordTextInput;
    [SerializeField] private LayoutElement passwordSpacer;

    [Header("Other")]
    [SerializeField] private LayoutElement loginSpacer;
    [SerializeField] private CanvasGroup thirdPartyLogin;
    [SerializeField] private LayoutElement registerSpacer;
    [SerializeField] private Button registerAccountButton;

    [Header("Mobile Only")]
    [SerializeField] private GameObject continueAsGuest;

    /// <summary>
    /// Taken from submitButton in Show, so it is null until Show has run; ToggleFields checks it
    /// before use.
    /// </summary>
    private Image loginButtonImage;
    
    private Color clear = new Color(0, 0, 0, 0);
    
    public override void Show()
    {
        base.Show();
        emailTextInput.Clear();
        passwordTextInput.Clear();

        // Default gaps; ValidateInput and OnLoginError change them when messages are shown.
        emailSpacer.minHeight = 30;
        passwordSpacer.minHeight = 10;
        loginSpacer.minHeight = 116;

        loginButtonImage = submitButton.GetComponent<Image>();
        if (DeviceUtils.isMobileDevice())
        {
            continueAsGuest.SetActive(true);
            registerSpacer.minHeight = 50;
        }
        else
        {
            continueAsGuest.SetActive(false);
            registerSpacer.minHeight = 60;
        }
    }

    protected override void OnSubmitClicked()
    {
        ClearError();
        // Restores the default login gap that OnLoginError shrinks to 50.
        loginSpacer.minHeight = 116;
        //check username and password, then submit
        if (!ValidateInput())
            return;
        
        ToggleFields(false);
        (manager as ILoginable)?.Login(emailTextInput.InputField.text, passwordTextInput.InputField.text);
    }

    public override void ToggleFields(bool active)
    {
        base.ToggleFields(active);

        // Toggle fields on/off
        if (active)
        {
            emailTextInput.Enable();
            passwordTextInput.Enable();
        }
        else
        {
            emailTextInput.Disable();
            passwordTextInput.Disable();
        }
        
        // Toggle buttons on/off
        if (thirdPartyLogin)
        {
            thirdPartyLogin.interactable = active;
            // Disabled elements are shown at half opacity rather than hidden.
            thirdPartyLogin.alpha = active ? 1 : 0.5f;
        }

        if (registerAccountButton)
        {
            registerAccountButton.interactable = active;
            registerAccountButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;
        }

        if (loginButtonImage)
        {
            // The login button image turns fully transparent while the form is disabled.
            loginButtonImage.color = active ? Color.white : clear;
        }
        
        if (continueAsGuest)
        {
            continueAsGuest.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;
            continueAsGuest.GetOrAddComponent<CanvasGroup>().interactable = active;
        }
    }

    protected override bool ValidateInput()
    {
        // Every check runs even after a failure, so all field errors appear at once. Spacing is
        // reset first so a previous error's layout does not carry over.
        bool isValid = true;
        emailSpacer.minHeight = 30;
        passwordSpacer.minHeight = 10;
        
        // Email
        if (string.IsNullOrWhiteSpace(emailTextInput.InputField.text))
        {
            emailTextInput.ShowError("Email is required");
            emailSpacer.minHeight = 10;
            isValid = false;
        }

        // This also runs on an empty email, which fails the pattern, so ShowError is called again
        // with the format message after the required message.
        if (!isValidEmailRegEx(emailTextInput.InputField.text))
        {
            emailTextInput.ShowError("Enter a valid email");
            emailSpacer.minHeight = 10;
            isValid = false;
        }
        
        if (string.IsNullOrWhiteSpace(passwordTextInput.InputField.text))
        {
            passwordTextInput.ShowError("Password is required");
            passwordSpacer.minHeight = 18;
            isValid = false;
        }

        return isValid;
    }
    
    public static bool isValidEmailRegEx(string inputEmail)
    {
        // Keep it simple
        string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" + @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
        Regex re = new Regex(strRegex);
        
        if (re.IsMatch(inputEmail))
            return true;
        else
            return false;
    }

    public void OpenForgotPasswordLink()
    {
        Application.OpenURL(LoginConfig.adventForgotPasswordLink);
    }

    public void OpenLearnMoreLink()
    {
        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }

    public override void OnLoginError(LoginErrorMessageEvent e)
    {
        base.OnLoginError(e);
        // A login error shrinks the login gap to 50; the next submit restores it to 116.
        loginSpacer.minHeight = 50;
    }
}

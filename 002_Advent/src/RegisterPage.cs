/*
 * Registration form: Show clears every field, OnSubmitClicked validates and hands the values to a
 * manager cast to IRegisterable, and OnLoginError routes the sentinel messages from LoginManager
 * to the matching field. While a request runs, ToggleFields disables the inputs and both toggles,
 * and any error event turns them back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterPage : LoginPage
{
    [Header("Registration Page Elements")]
    [SerializeField] private MonoBehaviour manager;
    [SerializeField] private LoginInput firstNameTextInput;
    [SerializeField] private LoginInput lastNameTextInput;
    [SerializeField] private LoginInput emailTextInput;
    [SerializeField] private LoginInput passwordTextInput;
    [SerializeField] private LoginCountryDropdown countryDropdown;
    [SerializeField] private LoginToggle privacyAndTermsToggle;
    [SerializeField] private LoginToggle newsletterToggle;
    [SerializeField] private LayoutElement firstNameCountrySpacer;

    public override void Show()
    {
        base.Show();
		
        firstNameTextInput.Clear();
        lastNameTextInput.Clear();
        emailTextInput.Clear();
        passwordTextInput.Clear();
        countryDropdown.Clear();
        // Only the privacy toggle is reset; the newsletter toggle keeps its state.
        privacyAndTermsToggle.Reset();
        
        // Spacer is 20 when no name error shows and drops to 10 when one does or on submit.
        firstNameCountrySpacer.minHeight = 20;
    }

    public override void OnLoginError(LoginErrorMessageEvent e)
    {
        // Matches the exact strings JanusErrorHandler produces for "Invalid" errors; any other
        // text goes to the general error.
        if (e.message == "BadPassword")
        {
            passwordTextInput.ShowError("Password must be at least 8 characters including at least one capital letter and one number.");
        }
        else if (e.message == "BadEmail")
        {
            emailTextInput.ShowError("Please enter a valid email address.");
        }
        else
        {
            if (generalError != null)
                generalError.SetMessageAndDisplay(e.message);
        }
        
        ToggleFields(true);
    }

    protected override void OnSubmitClicked()
    {
        // Invalid input stops before the fields are disabled, leaving the form editable.
        if(!ValidateInput()) return;
        
        ToggleFields(false);
        ClearError();

        firstNameCountrySpacer.minHeight = 10;
        
        // as yields null if the assigned component doesn't implement IRegisterable, in which case
        // nothing is sent.
        var registerManager = manager as IRegisterable;
        
        if (registerManager != null)
        {
            // Country is sent as the selected option's display text.
            registerManager.Register(
                firstNameTextInput.InputField.text,
                lastNameTextInput.InputField.text, 
                emailTextInput.InputField.text,
                passwordTextInput.InputField.text,
                privacyAndTermsToggle.Toggle.isOn,
                newsletterToggle.Toggle.isOn,
                countryDropdown.Dropdown.options[countryDropdown.Dropdown.value].text
            );
        }
    }

    public override void ToggleFields(bool active)
    {
        base.ToggleFields(active);
        
        if (active)
        {
            firstNameTextInput.Enable();
            lastNameTextInput.Enable();
            emailTextInput.Enable();
            passwordTextInput.Enable();
        }
        else
        {
            firstNameTextInput.Disable();
            lastNameTextInput.Disable();
            emailTextInput.Disable();
            passwordTextInput.Disable();
        }

        // GetOrAddComponent adds a CanvasGroup on first use; the toggles are dimmed to half alpha
        // while disabled.
        var privacyCanvasGroup = privacyAndTermsToggle.gameObject.GetOrAddComponent<CanvasGroup>();
        privacyCanvasGroup.interactable = active;
        privacyCanvasGroup.alpha = active ? 1 : 0.5f;
            
        var newsletterCanvasGroup = newsletterToggle.gameObject.GetOrAddComponent<CanvasGroup>();
        newsletterCanvasGroup.interactable = active;
        newsletterCanvasGroup.alpha = active ? 1 : 0.5f;
    }

    /// <summary>
    /// Checks every field rather than stopping at the first failure, so all errors show at once;
    /// whitespace-only text counts as empty.
    /// </summary>
    protected override bool ValidateInput()
    {
        bool valid = true;
        
        if (string.IsNullOrWhiteSpace(firstNameTextInput.InputField.text))
        {
            firstNameTextInput.ShowError("First name is required");
            firstNameCountrySpacer.minHeight = 10;
            valid = false;
        }
        
        if (string.IsNullOrWhiteSpace(lastNameTextInput.InputField.text))
        {
            lastNameTextInput.ShowError("Last name is required");
            firstNameCountrySpacer.minHeight = 10;
            valid = false;
        }
        
        if (string.IsNullOrWhiteSpace(emailTextInput.InputField.text))
        {
            emailTextInput.ShowError("Email is required");
            valid = false;
        }
        
        if (string.IsNullOrWhiteSpace(passwordTextInput.InputField.text))
        {
            passwordTextInput.ShowError("Password is required");
            valid = false;
        }
        
        // "---" is treated as the unselected placeholder option.
        if (countryDropdown.Dropdown.options[countryDropdown.Dropdown.value].text == "---")
        {
            countryDropdown.ShowError("Country is required");
            valid = false;
        }

        if (!privacyAndTermsToggle.Toggle.isOn)
        {
            privacyAndTermsToggle.DisplayError();
            valid = false;
        }
		
        return valid;
    }
}

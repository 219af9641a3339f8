/*
 * Drives sign-in for the calendar: on Start it chooses between auto-advance, a stored deep-link
 * token, an existing OAuth token or the standard sign-in flow, and its public methods handle email
 * login, registration, gift activation and purchase callbacks. Network calls go through
 * AGIApiManager services, and every failed API result is passed to JanusErrorHandler, which turns
 * the error type into a message event. Successful logins always continue into
 * CheckOwnedDigitalGifts, whose result in OwnedDGCheck either unlocks and advances through
 * AccessControl or sends the purgatory event. UI is never touched directly; it reacts through
 * EventManager to the string keys declared at the top, and state that must outlive the scene is
 * kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Advent.API;
using Advent.API.Models;
using Advent.Core;
using Advent.IAP;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Implements these interfaces so pages can reach it through an interface cast, as RegisterPage
/// does with IRegisterable.
/// </summary>
public class LoginManager : MonoBehaviour, ILoginable, IRegisterable, IActivatable, ICheckGifts
{
    /// <summary>
    /// Event keys shared with LoginUIManager and PurgatoryPage; dispatchers and listeners read the
    /// same fields, so changing a value here changes both sides at once.
    /// </summary>
    public static string LOGIN_DISPLAY_ERROR_KEY = "DisplayLoginError";
    public static string LOGIN_STANDARD_FLOW_KEY = "GoToStandardLogin";
    public static string LOGIN_STARTED_KEY = "LoginStarted";
    public static string LOGIN_GO_TO_PURGATORY_KEY = "LoginPurgatory";
    
    /// <summary>
    /// Re-evaluated on every read rather than cached.
    /// </summary>
    private bool isMobile => DeviceUtils.isMobileDevice();

    void Start()
    {
       
        // Short-circuits: right after a logout the auto-advance check is skipped, so a still-set
        // unlock or AnonUser flag can't send the user straight back in.
        if (!AccessControl.JustLoggedOut && AccessCheckAdvance()) return;
        
        // A token left by BootstrapDeepLinkHandler takes priority over any stored session.
        var deepLinkToken = PlayerPrefs.GetString(BootstrapDeepLinkHandler.DeepLinkTokenKey, string.Empty);
        if (!string.IsNullOrEmpty(deepLinkToken))
        {
            // Deleted before use so the token is consumed once; a later Start won't log in with it
            // again.
            PlayerPrefs.DeleteKey(BootstrapDeepLinkHandler.DeepLinkTokenKey);
            LoginWithOauthToken(deepLinkToken);
            return;
        }
        
        // An existing token skips the sign-in page: desktop sends the purgatory event, which
        // LoginUIManager answers with the activation page, while mobile advances directly.
        if (AGIApiManager.Instance.UserService.hasOAuthToken())
        {
            if (!DeviceUtils.isMobileDevice())
            {
                EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY);
            }
            else
            {
                AccessControl.AdvanceAfterValidation();
            }
           
        }
        else
        {
            EventManager.instance.DispatchEvent(LOGIN_STANDARD_FLOW_KEY);
        }
    }

    /// <summary>
    /// Returns true and advances when no login is needed. By precedence the condition reads
    /// Unlocked || (AnonUser != 0 &amp;&amp; isMobile): the unlock flag works on any device, the
    /// anonymous flag only on mobile. Example: desktop with AnonUser 1 and no unlock returns false.
    /// </summary>
    bool AccessCheckAdvance()
    {
        if (AccessControl.FullCalendarExperienceUnlocked() || PlayerPrefs.GetInt("AnonUser") != 0 && isMobile)
        {
            if (PlayerPrefs.GetInt("AnonUser") != 0)
            {
                // Fires only for anonymous entry, not for an unlocked account.
                EventManager.instance.DispatchEvent("onAnonUserEntered", new object());
            }
            AccessControl.AdvanceAfterValidation();
            AccessControl.JustLoggedOut = false;
            return true;
        }
        return false;
	}

    /// <summary>
    /// Sets the anonymous flag first so AccessCheckAdvance sees it; on desktop without an unlock
    /// the check returns false, though the flag stays set in PlayerPrefs.
    /// </summary>
    public void PlayWithoutJoining()
    {
        PlayerPrefs.SetInt("AnonUser", 1);
        AccessCheckAdvance();
    }
	
    /// <summary>
    /// async void, so callers can't await it; progress is reported only through events, starting
    /// with LOGIN_STARTED_KEY.
    /// </summary>
    public async void Login(string email, string password)
    {
        EventManager.instance.DispatchEvent(LOGIN_STARTED_KEY);
        var result = await AGIApiManager.Instance.AuthService.AuthenticateUser(email, password);
        if (result.IsSuccess)
        {
            // Email and JustLoggedOut change only after authentication succeeds, so a failed
            // attempt leaves the previous values in place.
            PlayerPrefs.SetString("LoggedInEmail", email);
            AccessControl.JustLoggedOut = false;
            // Saves the new access token on the API manager before the user-info request that
            // follows.
            AGIApiManager.Instance.SetOAuthToken(result.Data.access_token);
            var userresult = await AGIApiManager.Instance.UserService.GetUserInfo();
            if (userresult.IsSuccess)
            {
                // CheckOwnedDigitalGifts is async void and isn't awaited, so onLoginSuccessful may
                // be dispatched before the gift check routes the user onward.
                CheckOwnedDigitalGifts();
                EventManager.instance.DispatchEvent("onLoginSuccessful");
            }
            else
            {
                JanusErrorHandler(userresult.ErrorType, userresult.ErrorMessage);
            }
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

    /// <summary>
    /// Applies the token directly, with no AuthenticateUser step, so GetUserInfo is the only check
    /// that it is usable.
    /// </summary>
    public async void LoginWithOauthToken(string token)
    {
        AGIApiManager.Instance.SetOAuthToken(token);
        AccessControl.JustLoggedOut = false;
        
        var result = await AGIApiManager.Instance.UserService.GetUserInfo();
        if (result.IsSuccess)
        {
            CheckOwnedDigitalGifts();
            EventManager.instance.DispatchEvent("onLoginSuccessful");
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

    /// <summary>
    /// The newsletter choice goes only into the permissions JSON; acceptedTerms and country are
    /// passed as plain arguments. On success it logs in with the same email and password, so
    /// registration ends in the normal login path, including the gift check.
    /// </summary>
    public async void Register(string firstName, string lastName, string email, string password, bool acceptedTerms, bool subscribedToNewsletter, string country = "")
    {
        var multipartForm = new List<IMultipartFormSection>();

        multipartForm.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON(subscribedToNewsletter)));

        var result = await AGIApiManager.Instance.AuthService.RegisterUser(email, password, firstName, lastName, acceptedTerms, country, multipartForm);
        if (result.IsSuccess)
        {
            Login(email, password);
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

    /// <summary>
    /// Null credential fields become empty strings; country is fixed to "0" and both consent flags
    /// to true, so BuildPermissionsJSON always yields the "C" result here.
    /// </summary>
    public async void RegisterWithApple(UserRegistrationCredentials credentials)
    {

        string email = "";

        if (credentials.email != null)
        {
            email = credentials.email;
        }
        
        var password = credentials.password ?? "";
        var firstName = credentials.firstName ?? "";
        var lastName = credentials.lastName ?? "";
        var country = "0";
        
        //provider is Apple or other
        var provider = credentials.provider ?? "";
        //this is the user ID set by Apple
        var providerId = credentials.providerId ?? "";

        bool acceptedTerms = true;
        bool subscribedToNewsletter = true;
        
        // JsonUtility writes the public fields by name, e.g.
        // {"platform":"<provider>","account_id":"<providerId>"}.
        var affiliated_account = JsonUtility.ToJson(new AffiliatedAccount { platform = provider, account_id = providerId });
        
        var multipartForm = new List<IMultipartFormSection>();
        multipartForm.Add(new MultipartFormDataSection("provider", provider));
        multipartForm.Add(new MultipartFormDataSection("providerId", providerId));
        multipartForm.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON(acceptedTerms)));
        multipartForm.Add(new MultipartFormDataSection("affiliated_account", affiliated_account));
        
        var result = await AGIApiManager.Instance.AuthService.RegisterUser(email, password, firstName, lastName, subscribedToNewsletter, country, multipartForm);
        
        if (result.IsSuccess)
        {
            // Logs in with the email and password sent at registration, which are empty strings
            // when the credentials carried none.
            Login(email, password);
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

    /// <summary>
    /// On success re-reads the gift list with checkingAgain false, so a redeemed code unlocks and
    /// advances and anything else leads to the purgatory event.
    /// </summary>
    public async void ActivateAsync(string code)
    {
        var result = await AGIApiManager.Instance.UserService.ActivateGift(code);
        if (result.IsSuccess)
        {
            CheckOwnedDigitalGifts();
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

    /// <summary>
    /// checkingAgain only changes what happens when nothing is redeemed: an error message instead
    /// of the purgatory event.
    /// </summary>
    public async void CheckOwnedDigitalGifts(bool checkingAgain = false)
    {
        var result = await AGIApiManager.Instance.UserService.GetGiftActivations();
        if (result.IsSuccess)
        {
            OwnedDGCheck(result.Data, checkingAgain);
        }
        else
        {
            JanusErrorHandler(result.ErrorType, result.ErrorMessage);
        }
    }

	/// <summary>
	/// Scans the gift list for an acceptable product code (created) and, among those, an acceptable
	/// status (redeemed). Example: [{code accepted, status not accepted}, {code accepted, status
	/// accepted}] sets created on the first entry and redeemed on the second, then stops.
	/// </summary>
	public void OwnedDGCheck(GetGiftActivationsResponse gifts, bool checkingAgain = false)
    {
        bool redeemed = false;
        bool created = false;

        for (int i = 0; i < gifts.owned_digital_gifts.Count; i++)
        {
            if (LoginConfig.AcceptableProductCodes.Contains(gifts.owned_digital_gifts[i].item_id))
            {
                created = true;

                if (LoginConfig.AcceptableRedeemWords.Contains(gifts.owned_digital_gifts[i].status))
                {
                    redeemed = true;
                    // Once a redeemed gift is found neither flag can change, so the loop stops.
                    break;
                }
            }
        }

        if(checkingAgain)
        {
            CheckAgainHandler(redeemed, created);
            return;
        }

        // Redeemed unlocks the full experience before advancing; both other outcomes send the
        // purgatory event.
        if (redeemed)
        {
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.AdvanceAfterValidation();
        }
        else if (created)
        {
            EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY);
        }
        else
        {
            EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY);
        }
    }

    /// <summary>
    /// A redeemed gift still unlocks and advances; otherwise the same error text is shown whether
    /// or not a matching gift exists.
    /// </summary>
    void CheckAgainHandler(bool redeemed, bool created)
    {
        if (redeemed)
        {
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.AdvanceAfterValidation();
        }
        else if (created)
        {
            var errorMessage = "We have no record of an Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@calendar.example for assistance.";
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(errorMessage));
        }
        else
        {
            var errorMessage = "We have no record of an Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@calendar.example for assistance.";
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(errorMessage));
        }
    }
	
    /// <summary>
    /// Turns an API error type into a user message and dispatches it under LOGIN_DISPLAY_ERROR_KEY
    /// for the current page; unknown types get the generic text.
    /// </summary>
    void JanusErrorHandler(string errorType, string errorMessage)
    {
        Debug.Log("[LoginManager] JanusErrorHandler() | Error Type: " + errorType + " | Message: " + errorMessage);

        var messageText = "";

        switch (errorType)
        {
            case "HTTPForbidden":
                messageText = "Incorrect email or password. Please try again.";
                break;
            case "CustomerAlreadyRegistered":
                messageText = "There is already a membership registered with this email address.";
                break;
            // For "Invalid", the message is replaced by the sentinels "BadEmail" or "BadPassword",
            // which RegisterPage.OnLoginError maps to field errors. Contains is case-sensitive and
            // "email" is tested first, so a message mentioning both yields BadEmail.
            case "Invalid":
                messageText = "Some required information is either missing or invalid. Please try again.";
                if (errorMessage.Contains("email"))
                {
                    messageText = "BadEmail";
                }
                else if (errorMessage.Contains("Password"))
                {
                    messageText = "BadPassword";
                }
                break;
            case "AlreadyRedeemed":
                messageText = "This activation code has already been activated under a different email address.";
                break;
            case "AlreadyOwned":
                messageText = "This activation code has already been activated for your email address.";
                break;
            case "InvalidActivationKey":
                messageText = "Sorry, the code you entered is not valid. Please try a different activation code.";
                break;
            default:
                messageText = "Sorry, an error occurred. Please try again and if the problem persists, please email help@calendar.example";
                break;
        }

        if (!string.IsNullOrEmpty(messageText))
        {
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(messageText));
        }
    }
    
    /// <summary>
    /// Builds the permissions form value. C# field names can't contain a hyphen, so preDASHchecked
    /// is renamed by replacing "DASH" with "-", then the object is wrapped in brackets:
    /// {"permission_number":2000,...,"preDASHchecked":1,...} becomes
    /// [{"permission_number":2000,...,"pre-checked":1,...}].
    /// </summary>
    string BuildPermissionsJSON(bool newsletter)
    {
        var permissions = new LoginPermissions()
        {
            permission_number = 2000,
            result = (newsletter) ? "C" : "U",
            preDASHchecked = 1,
            page_number = 4000,
            page_question_status_number = 5030,
            source = "jl556"
        };
        string tempResult = JsonUtility.ToJson(permissions);
        // Replaces every "DASH" in the whole string, so a value containing it would change too.
        tempResult = tempResult.Replace("DASH", "-");
        tempResult = tempResult.Insert(0, "[");
        tempResult = tempResult.Insert(tempResult.Length, "]");

        return tempResult;
    }

    /// <summary>
    /// Unlocks and advances with no account or gift check.
    /// </summary>
    public void DebugProgress()
    {
        AccessControl.SetFullCalendarExperienceUnlock();
        AccessControl.AdvanceAfterValidation();
    }

	/// <summary>
	/// Advances without setting the full-unlock flag; the product argument is not read.
	/// </summary>
	public void IAPSuccess(UnityEngine.Purchasing.Product product)
    {
        AccessControl.AdvanceAfterValidation();
    }

	/// <summary>
	/// Advances only when the restore succeeded and IAP reports the calendar as purchased;
	/// otherwise nothing is dispatched.
	/// </summary>
	public void OnRestorePurchasesFinished(bool successful)
    {
        if (successful && IAP.Instance.AdventIsPurchased)
        {
            AccessControl.AdvanceAfterValidation();
        }
    }
    
}

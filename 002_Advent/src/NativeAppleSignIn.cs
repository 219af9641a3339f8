/*
 * Implements native Sign in with Apple through the AppleAuth library and passes the result to
 * LoginManager. When LoginConfig.useNativeAppleLogin is on at Start and the platform is supported,
 * the sign-in button is wired up. A press checks any stored Apple user id with the
 * credential-state API: if still authorized, it logs in with the stored identity token, otherwise
 * it starts a fresh Apple login. A fresh login stores the user id and identity token in
 * PlayerPrefs. It then registers the user when Apple supplies an email, or logs in with the email
 * read from the token when it does not.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using AppleAuth.Extensions;
using System.Text;
using Advent.Core;

/// <summary>
/// Receives the JSON payload of an Apple identity token; JsonUtility fills fields by name, so they
/// must match the claim names. Only email is read here.
/// </summary>
[Serializable]
public class AppleIdTokenPayload
{
    public string iss; // Issuer
    public string sub; // Subject (Apple ID)
    public string aud; // Audience (App ID)
    public long exp;   // Expiration timestamp
    public long iat;   // Issued at timestamp
    public string nonce;
    public string email; // Apple ID email (if requested)
    public bool email_verified;
}

public class NativeAppleSignIn : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys: the stored Apple user id decides between a credential-state check and a
    /// fresh login, and the identity token under AppleIdentiyKey is reused for later logins.
    /// </summary>
    private const string AppleUserIdKey = "AppleUserId";
    private const string AppleIdentiyKey = "AppleIdentity";
    
    public LoginManager loginManager;
    
    /// <summary>
    /// Stays null until Setup succeeds on a supported platform; the button listener is only added
    /// after it is created.
    /// </summary>
    private IAppleAuthManager _appleAuthManager;
    
    public Button signInButton;
    
    private void Start()
    {
        // The flag is read once here, so changing it later neither wires nor unwires this
        // component.
        if(LoginConfig.useNativeAppleLogin)
            Setup();
    }

    private void Update()
    {
        // Drives the manager every frame so its pending callbacks are delivered.
        _appleAuthManager?.Update();
    }

    private void Setup()
    {
        if (AppleAuthManager.IsCurrentPlatformSupported)
        {
            Debug.Log("[Apple Sign In] Using Native Apple Login");
            
            var deserializer = new PayloadDeserializer();
            _appleAuthManager = new AppleAuthManager(deserializer);
            _appleAuthManager.SetCredentialsRevokedCallback(result =>
            {
                Debug.Log("[Apple Sign In] Received revoked callback " + result);
                // A revoked credential clears both stored keys, so the next press starts a new
                // login.
                PlayerPrefs.DeleteKey(AppleUserIdKey);
                PlayerPrefs.DeleteKey(AppleIdentiyKey);
            });
        }
        else
        {
            Debug.LogWarning("[Apple Sign In] Unsupported platform.");
            return;
        }
        
        // Reached only on supported platforms, because the early return above skips adding the
        // listener.
        signInButton.onClick.AddListener(() =>
        {
            OnSignInWithApplePressed();
        });
    }

    private void OnSignInWithApplePressed()
    {
        if(PlayerPrefs.HasKey(AppleUserIdKey))
        {
            string storedAppleUserId = PlayerPrefs.GetString(AppleUserIdKey);
            AttemptLoginWithCredentials(storedAppleUserId);
        }
        else
        {
            AttemptNewLogin();
        }
    }
    
    private void AttemptNewLogin()
    {
        var loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);

        _appleAuthManager.LoginWithAppleId(
            loginArgs,
            credential => {
                // The user id is saved before processing, so the next press takes the
                // stored-credential path.
                PlayerPrefs.SetString(AppleUserIdKey, credential.User);
                ProcessAppleCredential(credential);
            },
            error =>
            {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning($"[Apple Sign In] Sign in with Apple failed {authorizationErrorCode} {error.ToString()}");
                EventManager.instance.DispatchEvent(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sign in with Apple failed."));
            });
    }

    private void LoginWithStoredCredentials()
    {
        string identityToken = PlayerPrefs.GetString(AppleIdentiyKey, string.Empty);
        // The email comes from the stored token's payload; if the token or the email is missing,
        // it falls back to a fresh Apple login.
        string id = string.IsNullOrEmpty(identityToken) ? null : DecodeEmailFromIdentityToken(identityToken);
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(identityToken))
        {
            Debug.LogWarning($"[Apple Sign In] Stored credentials not found.");
            AttemptNewLogin();
            return;
        }
        
        Debug.LogWarning($"[Apple Sign In] Signing in with stored credentials.. | email: {id}");
        loginManager.Login(id, identityToken);
    }

    private string DecodeEmailFromIdentityToken(string identityToken)
    {
        // Expects a JWT of dot-separated segments, where the second segment is the
        // Base64URL-encoded JSON payload.
        string[] parts = identityToken.Split('.');
        string payload = parts[1];
        
        string jsonData = Base64UrlDecode(payload);
        AppleIdTokenPayload decodedPayload = JsonUtility.FromJson<AppleIdTokenPayload>(jsonData);
        return decodedPayload.email;
    }
    
    /// <summary>
    /// Converts Base64URL to standard Base64 by mapping '-' and '_' back to '+' and '/' and
    /// restoring the '=' padding that the URL form drops. It then decodes the bytes as UTF-8.
    /// </summary>
    public static string Base64UrlDecode(string base64UrlString)
    {
        // Replace Base64URL characters
        string base64 = base64UrlString.Replace('-', '+').Replace('_', '/');
        
        // Add padding if necessary
        switch (base64.Length % 4)
        {
            // A remainder of 2 needs two pad characters and a remainder of 3 needs one; e.g. "YWI"
            // (length 3) becomes "YWI=", which decodes to "ab".
            case 2:
                base64 += "==";
                break;
            case 3:
                base64 += "=";
                break;
        }
        
        // Convert to byte array and then to string
        byte[] data = Convert.FromBase64String(base64);
        return Encoding.UTF8.GetString(data);
    }

    private void AttemptLoginWithCredentials(string appleUserId)
    {
        _appleAuthManager.GetCredentialState(
            appleUserId,
            state => {
                // Authorized reuses the stored token; Revoked and NotFound drop the stored id and
                // ask Apple again. Any other state takes no action.
                switch (state)
                {
                    case CredentialState.Authorized:
                        LoginWithStoredCredentials();
                        break;
                    case CredentialState.Revoked:
                    case CredentialState.NotFound:
                        PlayerPrefs.DeleteKey(AppleUserIdKey);
                        AttemptNewLogin();
                        break;
                }
            },
            error => {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning($"[Apple Sign In] Error while trying to get credential state {authorizationErrorCode} {error.ToString()}");
                EventManager.instance.DispatchEvent(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sign in with Apple failed."));
            });
    }
    
    public void ProcessAppleCredential (ICredential receivedCredential)
	{
		var id = receivedCredential?.User;

		if (receivedCredential == null)
		{
			Debug.LogWarning($"[Apple Sign In] NO CREDENTIALS RECEIVED\nProbably credential status for {id}was Authorized");
			return;
		}
		
		var appleIdCredential = receivedCredential as IAppleIDCredential;
		var passwordCredential = receivedCredential as IPasswordCredential;

		if (appleIdCredential != null)
		{
			if (loginManager != null)
			{
				// Set when Apple sends no email, which the code treats as a sign that the user
				// registered earlier.
				bool registeredAlready = false;
				
				var userData = new UserRegistrationCredentials();
				
				// Full name (might be null on repeated sign-ins from the same application)
				if (appleIdCredential.FullName != null)
				{
					userData.firstName = appleIdCredential.FullName.GivenName;
					userData.lastName = appleIdCredential.FullName.FamilyName;
					Debug.Log($"[Apple Sign In] Full name: {appleIdCredential.FullName.ToLocalizedString()}");
				}

				// Email (if requested and allowed by user before)
				if (!string.IsNullOrEmpty(appleIdCredential.Email))
				{
					userData.email = appleIdCredential.Email;
				}
				else
				{
					Debug.Log("[Apple Sign In] Didn't receive email from Apple, user must already be registered.");
					registeredAlready = true;
				}

				if (appleIdCredential.IdentityToken != null)
				{
					string identityToken = Encoding.UTF8.GetString(appleIdCredential.IdentityToken, 0, appleIdCredential.IdentityToken.Length);
					// The identity token doubles as the password and is also saved for later
					// stored-credential logins.
					userData.password = identityToken;
					PlayerPrefs.SetString(AppleIdentiyKey, identityToken);
				}
				// Fields Apple does not provide are sent as empty strings; birthday stays null.
				userData.zipCode = "";
                userData.country = "";
				userData.permissions = "";
				userData.provider = "Apple";
				if(appleIdCredential.User != null)
				{
					userData.providerId = appleIdCredential.User;
					Debug.Log($"[Apple Sign In] Provider id: {userData.providerId}");
				}
				if (registeredAlready)
				{
					// The email is read from the identity token that was placed in password above.
					string email = DecodeEmailFromIdentityToken(userData.password);
					loginManager.Login(email, userData.password);
				}
				else
				{
					loginManager.RegisterWithApple(userData);
				}
			}
		}
		// Sign in using an existing iCloud Keychain credential (received username & password, eg. iOS 12 flow)
		else if (passwordCredential != null)
		{
			var userName = passwordCredential.User;
			var password = passwordCredential.Password;

			var sb = new StringBuilder();
			sb.AppendLine($"USERNAME/PASSWORD RECEIVED");
			sb.AppendLine("<b>Username:</b> " + userName);
			sb.AppendLine("<b>Password:</b> " + password);
		}
	}
}

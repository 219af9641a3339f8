/*
 * Opens the browser sign-in page for its provider by formatting
 * LoginConfig.ThirdPartySignInRequest with the provider's enum name and the API client ID. For
 * Apple, it adds no listener when native login is enabled.
 */
using Advent.API;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ThirdPartySignInButton : MonoBehaviour
{
    [SerializeField] private SignInProvider provider; 
    [SerializeField] private Button loginButton;
    

    void Awake()
    {
        // Checked once in Awake, so later changes to the flag do not add the listener.
        if (provider == SignInProvider.Apple && LoginConfig.useNativeAppleLogin)
        {
            return;
        }
        loginButton.onClick.AddListener(OpenLoginPage);
    }

    void OpenLoginPage()
    {
        Application.OpenURL(string.Format(LoginConfig.ThirdPartySignInRequest, provider,
            AGIApiManager.Instance.ClientID));
    }
}

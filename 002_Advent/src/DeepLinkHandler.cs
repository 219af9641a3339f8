/*
 * Listens for deep links at launch and at runtime, and pulls the "response" token and "provider"
 * from the query. It broadcasts them through DeepLinkHandlerEvent.OnDeepLinkReceived and, when a
 * LoginManager is assigned, logs in with the token. The last token is kept in a static property,
 * so the same token arriving again is dropped, even through another instance or a second launch
 * source.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using UnityEngine;
using System.Web;
using Advent.Core;

public class DeepLinkHandler : MonoBehaviour
{
    public static string LastDeepLink { get; private set; }
    public static string LastToken { get; private set; }
    public static string LastProvider { get; private set; }
    
    public LoginManager loginManager;
	
    void Awake()
    {
        // Listen for deep links at runtime
        Application.deepLinkActivated += OnDeepLinkActivated;

        // The launch URL is handled before command-line arguments, so if both carry the same
        // token, the argument copy is dropped by the duplicate check.
        if (!string.IsNullOrEmpty(Application.absoluteURL))
        {
            OnDeepLinkActivated(Application.absoluteURL);
        }
        
        // If the app was launched with a deep link, process it on startup
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].StartsWith(LoginConfig.deepLinkUrl))
            {
                OnDeepLinkActivated(args[i]);
            }
        }
    }

    void OnDestroy()
    {
        Application.deepLinkActivated -= OnDeepLinkActivated;
    }

    private void OnDeepLinkActivated(string url)
    {
        // Only the part before '?' is logged, which keeps the token out of the log.
        Debug.Log("[DeepLinkHandler] Deep link: " + url.Split('?')[0]);
        LastDeepLink = url;

        try
        {
            // A malformed or relative url makes new Uri throw; the catch below logs it after
            // LastDeepLink is already set.
            NameValueCollection query = HttpUtility.ParseQueryString(new Uri(url).Query);

            if (query.AllKeys.Contains("debugEnable") && query.Get("debugEnable") == "true")
            {
                // Enable debug mode
                PlayerPrefs.SetInt("DebugEnabledKey", 1);
            }
            
            if (query.AllKeys.Contains("response"))
            {
                string response = query.Get("response").Replace(' ', '+');
                // The comparison uses the token after spaces are restored to '+', so a repeat
                // whose '+' arrived as a space still counts as the same token.
                if(LastToken == response)
                {
                    Debug.LogWarning("Already processed this response. Ignoring deep link.");
                    return;
                }
                
                LastToken = query.Get("response").Replace(' ', '+');
                LastProvider = query.Get("provider");
                Debug.Log("[DeepLinkHandler] Token received");
                Debug.Log($"[DeepLinkHandler] Provider: {LastProvider}");
                
                DeepLinkHandlerEvent.OnDeepLinkReceived?.Invoke(url, LastToken, LastProvider);
                if (loginManager != null)
                {
                    loginManager.LoginWithOauthToken(LastToken);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[DeepLinkHandler] Parse error: " + e);
        }
    }
}

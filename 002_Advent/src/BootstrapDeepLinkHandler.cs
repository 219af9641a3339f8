/*
 * Captures deep links from launch arguments, the launch URL and later runtime activations, then
 * parses their query string. Any "response" token is saved to PlayerPrefs so the splash screen can
 * route on it. The parsed values are kept in static properties and broadcast through
 * DeepLinkHandlerEvent.OnDeepLinkReceived.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using UnityEngine;

public class BootstrapDeepLinkHandler : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that DeeplinkSplashScreen checks to choose the next scene.
    /// </summary>
    public static string DeepLinkTokenKey = "DeepLinkToken";
    
    public static string LastDeepLink { get; private set; }
    public static string LastToken { get; private set; }
    public static string LastProvider { get; private set; }
    
    void Awake()
    {
        Application.deepLinkActivated += OnDeepLinkActivated;
        
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            // Only arguments that start with LoginConfig.deepLinkUrl are treated as links; all
            // others are ignored.
            if (args[i].StartsWith(LoginConfig.deepLinkUrl))
            {
                OnDeepLinkActivated(args[i]);
            }
        }

        if (!string.IsNullOrEmpty(Application.absoluteURL))
        {
            OnDeepLinkActivated(Application.absoluteURL);
        }
    }

    void OnDestroy()
    {
        Application.deepLinkActivated -= OnDeepLinkActivated;
    }

    private void OnDeepLinkActivated(string url)
    {
        LastDeepLink = url;

        try
        {
            // new Uri throws on malformed or relative input; the catch below logs it, and
            // LastDeepLink still holds the raw url.
            NameValueCollection query = HttpUtility.ParseQueryString(new Uri(url).Query);

            if (query.AllKeys.Contains("debugEnable") && query.Get("debugEnable") == "true")
            {
                // Enable debug mode
                PlayerPrefs.SetInt("DebugEnabledKey", 1);
            }
            
            if (query.AllKeys.Contains("response"))
            {
                // ParseQueryString decodes '+' as a space, so spaces are turned back into '+';
                // e.g. "ab+cd" parses to "ab cd" and is restored to "ab+cd".
                LastToken = query.Get("response").Replace(' ', '+');
                LastProvider = query.Get("provider");
                DeepLinkHandlerEvent.OnDeepLinkReceived?.Invoke(url, LastToken, LastProvider);
                
                PlayerPrefs.SetString(DeepLinkTokenKey, LastToken);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[DeepLinkHandler] Parse error: " + e);
        }
    }
}

using System;

/// <summary>
/// Raised by the deep-link handlers when a link carrying a sign-in response arrives: the full
/// URL, the token and the provider named in it.
/// </summary>
public static class DeepLinkHandlerEvent
{
    public static Action<string, string, string> OnDeepLinkReceived;
}

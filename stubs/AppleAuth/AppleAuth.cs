// Stand-in for the Sign in with Apple plugin (AppleAuth): Apple sign-in is not available here. The platform reports
// unsupported, and a manager made anyway answers every request through its error callback (AuthorizationErrorCode.Unknown).
using System;
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth.Enums
{
    [Flags]
    public enum LoginOptions { IncludeFullName = 1 << 0, IncludeEmail = 1 << 1 }
    public enum CredentialState { Revoked = 0, Authorized = 1, NotFound = 2 }
    public enum AuthorizationErrorCode { Unknown = 1000 }
}

namespace AppleAuth.Interfaces
{
    public interface IAppleError
    {
        int Code { get; }
    }
    public interface IPersonName
    {
        string GivenName { get; }
        string FamilyName { get; }
    }
    public interface ICredential
    {
        string User { get; }
    }
    public interface IAppleIDCredential : ICredential
    {
        byte[] IdentityToken { get; }
        string Email { get; }
        IPersonName FullName { get; }
    }
    public interface IPasswordCredential : ICredential
    {
        string Password { get; }
    }
    public interface IPayloadDeserializer { }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer : IPayloadDeserializer { }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error)
            => Enum.IsDefined(typeof(AuthorizationErrorCode), error.Code) ? (AuthorizationErrorCode)error.Code : AuthorizationErrorCode.Unknown;
    }
    public static class PersonNameExtensions
    {
        public static string ToLocalizedString(this IPersonName name) => (name.GivenName + " " + name.FamilyName).Trim();
    }
}

namespace AppleAuth
{
    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;
        public AppleAuthLoginArgs(LoginOptions options) { Options = options; }
    }

    public interface IAppleAuthManager
    {
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);
        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);
        void Update();
    }

    public class AppleAuthManager : IAppleAuthManager
    {
        sealed class UnsupportedError : IAppleError
        {
            public int Code => (int)AuthorizationErrorCode.Unknown;
            public override string ToString() => "Sign in with Apple is not supported on this platform.";
        }

        public static bool IsCurrentPlatformSupported => false;

        public AppleAuthManager(IPayloadDeserializer payloadDeserializer) { }

        /// <summary>
        /// The error callback runs at once, inside the call, in this stub; the plugin answers
        /// later, when its Update delivers the native result.
        /// </summary>
        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
            => errorCallback?.Invoke(new UnsupportedError());
        public void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback)
            => errorCallback?.Invoke(new UnsupportedError());
        /// <summary>
        /// This stub ignores the callback and does nothing on Update; the plugin keeps the callback
        /// and runs it when the credentials are revoked, and its Update delivers queued native
        /// callbacks on the main thread.
        /// </summary>
        public void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback) { }
        public void Update() { }
    }
}

/*
 * Runs the account API client against an AccountServer started for each test instance. The
 * constructor registers one account and builds an AGIApiManager aimed at server.Url. Each call
 * returns a Task that Wait pumps by stepping StandIn frames until it completes. Sign-in repeats
 * the login sequence: authenticate, SetOAuthToken, then GetUserInfo. Assertions compare the
 * ErrorType strings, which either come from the server or are produced by the client itself, such
 * as NotLoggedInError, and check the saved token in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Advent.API;
using Advent.API.Models;
using Advent.Core;
using JanusServer;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Advent.Tests.API
{
    /// <summary>The account API client against the in-process stand-in server, called as the login, IAP and settings code calls it.</summary>
    public class AccountApiTests : EngineTest
    {
        /// <summary>
        /// The credentials of the account registered in the constructor.
        /// </summary>
        const string Email = "ann@example.com", Password = "snowfall-24";
        /// <summary>
        /// Each test gets its own server with its own accounts and purchases, and Dispose shuts it
        /// down.
        /// </summary>
        readonly AccountServer server = new AccountServer();
        AGIApiManager api;

        public AccountApiTests()
        {
            server.AddAccount(Email, Password);
            StartApi();
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        // The login scene's manager, pointed at the stand-in; one frame sets the loop's context for the awaits.
        void StartApi()
        {
            // BaseURL is set in the setup so that every service call goes to this test's server.
            api = Make<AGIApiManager>(setup: m => m.BaseURL = server.Url);
            StandIn.Step();
        }

        static T Wait<T>(Task<T> task)
        {
            // Until keeps evaluating the condition; the 1 ms sleep gives the server thread time to
            // answer. If Until gives up, the assertion fails before Result could block.
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return task.IsCompleted; }), "the call did not finish");
            return task.Result;
        }

        // LoginManager.Login: authenticate, hand the token over, fetch the user.
        Result<UserResponse> SignIn()
        {
            var login = Wait(api.AuthService.AuthenticateUser(Email, Password));
            Assert.True(login.IsSuccess, login.ErrorType);
            // The token must be handed over before GetUserInfo, which otherwise fails on the
            // client side.
            api.SetOAuthToken(login.Data.access_token);
            return Wait(api.UserService.GetUserInfo());
        }

        [Fact]
        public void SignInSavesTheTokenAndFetchesTheUserWithIt()
        {
            var user = SignIn();

            Assert.True(user.IsSuccess, user.ErrorType);
            // The token is saved in PlayerPrefs under AUTH_KEY, whose value is fixed as
            // "oAuthToken".
            Assert.Equal(api.GetOAuthToken(), PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
            Assert.Equal("oAuthToken", AGIApiManager.AUTH_KEY);
            Assert.NotEqual(0, user.Data.item.id);
            // The redemption link is built from the server URL and the fetched user id.
            Assert.Equal(server.Url + "/simple/user/" + user.Data.item.id + "/redemption", api.UserService.UserRels["redemption"]);
        }

        [Fact]
        public void SignInErrorsPassTheServersTypeAndSaveNothing()
        {
            var wrong = Wait(api.AuthService.AuthenticateUser(Email, "not-it"));
            var unknown = Wait(api.AuthService.AuthenticateUser("nobody@example.com", Password));

            // A wrong password and an unknown email get the same server error type, so neither
            // reveals which part was wrong.
            Assert.Equal("HTTPForbidden", wrong.ErrorType);
            Assert.Equal("HTTPForbidden", unknown.ErrorType);
            Assert.False(PlayerPrefs.HasKey(AGIApiManager.AUTH_KEY));
            Assert.False(api.UserService.hasOAuthToken());
        }

        [Fact]
        public void RegisterCreatesAnAccountThatCanSignInOnce()
        {
            // Only the first registration sends a country and an extra form section; the later
            // calls use the defaults.
            var extra = new List<IMultipartFormSection> { new MultipartFormDataSection("permissions", "[]") };
            var created = Wait(api.AuthService.RegisterUser("bo@example.com", "longenough", "Bo", "Lind", true, "FR", extra));
            var again = Wait(api.AuthService.RegisterUser("bo@example.com", "longenough", "Bo", "Lind", true));
            var badEmail = Wait(api.AuthService.RegisterUser("bo-at-example", "longenough", "Bo", "Lind", true));
            var badPassword = Wait(api.AuthService.RegisterUser("cy@example.com", "short", "Cy", "Lind", true));

            Assert.True(created.IsSuccess, created.ErrorType);
            Assert.Contains("\"id\"", created.Data);
            Assert.True(Wait(api.AuthService.AuthenticateUser("bo@example.com", "longenough")).IsSuccess);
            // Registering the same email a second time is refused with CustomerAlreadyRegistered.
            Assert.Equal("CustomerAlreadyRegistered", again.ErrorType);
            // Validation failures share the type "Invalid", and the message names the field at
            // fault.
            Assert.Equal(("Invalid", true), (badEmail.ErrorType, badEmail.ErrorMessage.Contains("email")));
            Assert.Equal(("Invalid", true), (badPassword.ErrorType, badPassword.ErrorMessage.Contains("Password")));
        }

        [Fact]
        public void GiftListIsEmptyAndEveryActivationIsRefused()
        {
            SignIn();

            var gifts = Wait(api.UserService.GetGiftActivations());
            var byCode = Wait(api.UserService.ActivateGift("ABCD-1234"));
            var byPurchase = Wait(api.UserService.ActivateGift("1", "GPA.0001", "advent"));

            Assert.True(gifts.IsSuccess, gifts.ErrorType);
            // The signed-in account owns no gifts, and both the code form and the purchase form of
            // activation are refused.
            Assert.Empty(gifts.Data.owned_digital_gifts);
            Assert.Equal("InvalidActivationKey", byCode.ErrorType);
            Assert.Equal("InvalidActivationKey", byPurchase.ErrorType);
        }

        [Fact]
        public void AnotherAccountsTokenOnTheSameServiceReachesThatAccountsGifts()
        {
            SignIn();
            server.AddAccount("bo@example.com", "longenough");
            var bo = Wait(api.AuthService.AuthenticateUser("bo@example.com", "longenough"));
            // Changing the token on the same manager switches the account that later calls act
            // for.
            api.SetOAuthToken(bo.Data.access_token);

            var gifts = Wait(api.UserService.GetGiftActivations());

            Assert.True(gifts.IsSuccess, gifts.ErrorType);
            Assert.Empty(gifts.Data.owned_digital_gifts);
        }

        [Fact]
        public void PurchasePostGivesTheLineItemLocation()
        {
            SignIn();
            var form = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("price", "0.00"),
                new MultipartFormDataSection("currency", "EUR"),
                new MultipartFormDataSection("product_number", "3564812")
            };

            var posted = Wait(api.UserService.PostPurchase(form));

            Assert.True(posted.IsSuccess, posted.ErrorType);
            // The first purchase on a fresh server gets purchase 1 and line item 1 in the Location
            // header.
            Assert.EndsWith("/purchases/1?line_item_id=1", posted.Headers.Location);
            // The server records the posted form fields, so they can be checked against what was
            // sent.
            Assert.Equal("3564812", server.Purchases[0]["product_number"]);
            Assert.Equal("EUR", server.Purchases[0]["currency"]);
        }

        [Fact]
        public void DeleteAccountEndsTheAccountAndItsToken()
        {
            SignIn();

            var deleted = Wait(api.UserService.DeleteAccount());

            Assert.True(deleted.IsSuccess, deleted.ErrorType);
            // After deletion, the old token is rejected as unauthorised and the old credentials as
            // forbidden.
            Assert.Equal("HTTPUnauthorized", Wait(api.UserService.GetUserInfo()).ErrorType);
            Assert.Equal("HTTPForbidden", Wait(api.AuthService.AuthenticateUser(Email, Password)).ErrorType);
        }

        [Fact]
        public void SavedTokenIsReloadedAtTheNextStart()
        {
            SignIn();
            string token = api.GetOAuthToken();
            // PlayerPrefs.Save is needed so the token survives the StandIn.Reset below, which
            // stands for the next app start.
            PlayerPrefs.Save();

            StandIn.Reset();
            // The new manager reads the saved token at start, so calls work with no new sign-in.
            StartApi();

            Assert.Equal(token, api.GetOAuthToken());
            Assert.True(api.UserService.hasOAuthToken());
            Assert.True(Wait(api.UserService.GetGiftActivations()).IsSuccess);
        }

        [Fact]
        public void LogoutClearsTheTokenEverywhere()
        {
            SignIn();

            api.Logout();

            // Logout empties the token, removes the saved key, and later calls fail on the client
            // side.
            Assert.Equal("", api.GetOAuthToken());
            Assert.False(PlayerPrefs.HasKey(AGIApiManager.AUTH_KEY));
            Assert.Equal("NotLoggedInError", Wait(api.UserService.GetGiftActivations()).ErrorType);

            // The settings menu's logout (AccessControl) clears the same saved token.
            SignIn();
            AccessControl.Logout();
            // After AccessControl.Logout, the saved token reads back as empty.
            Assert.Equal("", PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
        }

        [Fact]
        public void CallsWithoutATokenFailOnTheClientSide()
        {
            Assert.Equal("NotLoggedInError", Wait(api.UserService.GetUserInfo()).ErrorType);
            Assert.Equal("NotLoggedInError", Wait(api.UserService.PostPurchase(new List<IMultipartFormSection>())).ErrorType);
            // The server has no purchase recorded, so the request without a token was never sent.
            Assert.Empty(server.Purchases);
        }
    }
}

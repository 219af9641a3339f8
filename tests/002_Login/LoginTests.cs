/*
 * Builds the login screen as its scene holds it, with an AGIApiManager pointed at an AccountServer
 * that holds one registered account. It then drives the screen as a user would: typing into
 * fields, pressing submit, following deep links and pressing keys. Scene wires every page, field
 * and error label while the root is inactive and only then activates it, so components start with
 * their references set. Helpers read back what is shown through the same private fields. Server
 * replies arrive asynchronously, so tests poll with Wait, and Device picks desktop or handheld
 * behaviour before the scene is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Advent.API;
using Advent.Core;
using JanusServer;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Login
{
    /// <summary>The login screen as its scene holds it (API manager, LoginManager, LoginUIManager and its pages) against the stand-in account server.</summary>
    public class LoginTests : EngineTest
    {
        /// <summary>
        /// The one account the server knows. SignIn uses these by default, and WebToken signs in
        /// with them directly.
        /// </summary>
        const string Email = "ann@example.com", Password = "Snowfall24";
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test gets its own
        /// server holding only this account and whatever the test registers.
        /// </summary>
        readonly AccountServer server = new AccountServer();
        AGIApiManager api;
        LoginManager manager;
        LoginUIManager ui;
        SignInPage signIn;
        RegisterPage register;
        ActivatePage activate;
        PurgatoryPage buy;

        public LoginTests() => server.AddAccount(Email, Password);

        /// <summary>
        /// Stops this test's server, then lets the base class finish its own cleanup.
        /// </summary>
        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        // ---------------------------------------------------------------- the scene
        static LoginUIErrorMessage ErrorMessage(Transform parent)
        {
            // The label is created inactive, wired through Set and only then activated, so the
            // component finds its text and layout element when Unity first enables it.
            var go = Child(parent, "error", false);
            var e = go.AddComponent<LoginUIErrorMessage>();
            Set(e, "text", Child(go.transform, "text").AddComponent<TextMeshProUGUI>());
            Set(e, "errorLayoutElement", go.AddComponent<LayoutElement>());
            go.SetActive(true);
            return e;
        }

        /// <summary>
        /// Builds a LoginInput the same way: input field, background image and an error section
        /// with its text, all wired before activation. FieldError later reads the section's active
        /// state and text.
        /// </summary>
        static LoginInput Field(Transform parent, string name)
        {
            var go = Child(parent, name, false);
            var input = go.AddComponent<LoginInput>();
            Set(input, "inputField", Child(go.transform, "field").AddComponent<TMP_InputField>());
            Set(input, "inputFieldImage", go.AddComponent<Image>());
            var error = Child(go.transform, "error");
            error.AddComponent<LayoutElement>();
            Set(input, "errorSection", error);
            Set(input, "errorText", Child(error.transform, "text").AddComponent<TextMeshProUGUI>());
            go.SetActive(true);
            return input;
        }

        /// <summary>
        /// A LoginToggle with its own error message, which the register test expects to appear
        /// while the terms toggle is off.
        /// </summary>
        static LoginToggle Toggle(Transform parent, string name)
        {
            var go = Child(parent, name, false);
            var t = go.AddComponent<LoginToggle>();
            Set(t, "toggle", go.AddComponent<UnityEngine.UI.Toggle>());
            Set(t, "toggleBackground", Child(go.transform, "bg").AddComponent<Image>());
            Set(t, "errorMessage", ErrorMessage(go.transform));
            go.SetActive(true);
            return t;
        }

        /// <summary>
        /// Creates one page of type T under the inactive root with the parts every LoginPage uses:
        /// canvas group, submit button and general error label. fields adds the page's own parts
        /// before the page is activated.
        /// </summary>
        static T Page<T>(Transform parent, LoginManager manager, Action<T, Transform> fields) where T : LoginPage
        {
            var go = Child(parent, typeof(T).Name, false);
            var page = go.AddComponent<T>();
            Set(page, "canvasGroup", go.AddComponent<CanvasGroup>());
            Set(page, "submitButton", Child(go.transform, "submit").AddComponent<Button>());
            Set(page, "generalError", ErrorMessage(go.transform));
            // The purchase page is given no manager reference here; every other page is.
            if (!(page is PurgatoryPage)) Set(page, "manager", manager);
            fields(page, go.transform);
            go.SetActive(true);
            return page;
        }

        static LayoutElement Spacer(Transform parent, string name) => Child(parent, name).AddComponent<LayoutElement>();

        /// <summary>Builds the login screen; `more` adds what a test's scene also holds before it starts.</summary>
        void Scene(Action<GameObject> more = null)
        {
            // Points the API manager at this test's server, so the login flow's requests go there.
            api = Make<AGIApiManager>(setup: m => m.BaseURL = server.Url);
            var root = new GameObject("LoginCanvas");
            // Kept inactive until the pages, the UI manager and any extras from more are wired.
            // Activating it afterwards starts every component with its references already set.
            root.SetActive(false);
            manager = root.AddComponent<LoginManager>();
            signIn = Page<SignInPage>(root.transform, manager, (p, t) =>
            {
                Set(p, "emailTextInput", Field(t, "email"));
                Set(p, "passwordTextInput", Field(t, "password"));
                foreach (var s in new[] { "emailSpacer", "passwordSpacer", "loginSpacer", "registerSpacer" }) Set(p, s, Spacer(t, s));
                Set(p, "continueAsGuest", Child(t, "guest"));
            });
            register = Page<RegisterPage>(root.transform, manager, (p, t) =>
            {
                foreach (var f in new[] { "firstNameTextInput", "lastNameTextInput", "emailTextInput", "passwordTextInput" }) Set(p, f, Field(t, f));
                var country = Child(t, "country", false);
                var dropdown = country.AddComponent<LoginCountryDropdown>();
                Set(dropdown, "dropdown", country.AddComponent<TMP_Dropdown>());
                var error = Child(country.transform, "error");
                error.AddComponent<LayoutElement>();
                Set(dropdown, "errorSection", error);
                Set(dropdown, "errorText", Child(error.transform, "text").AddComponent<TextMeshProUGUI>());
                country.SetActive(true);
                Set(p, "countryDropdown", dropdown);
                Set(p, "privacyAndTermsToggle", Toggle(t, "terms"));
                Set(p, "newsletterToggle", Toggle(t, "newsletter"));
                Set(p, "firstNameCountrySpacer", Spacer(t, "spacer"));
            });
            activate = Page<ActivatePage>(root.transform, manager, (p, t) =>
            {
                Set(p, "codeTextInput", Field(t, "code"));
                Set(p, "mobileContinueButton", Child(t, "continue").AddComponent<Button>());
            });
            buy = Page<PurgatoryPage>(root.transform, manager, (p, t) =>
            {
                foreach (var b in new[] { "desktopBuyButton", "mobileBuyButton", "restorePurchaseButton" }) Set(p, b, Child(t, b));
            });
            ui = root.AddComponent<LoginUIManager>();
            // Five slots take four pages. The desktop and mobile buy slots both get the same
            // purchase page, and the prefix of each slot name chooses the page.
            foreach (var slot in new[] { "signOnPageDesktop", "registerPageDesktop", "activationPageDesktop", "buyPageDesktop", "buyPageMobile" })
                Set(ui, slot, slot.StartsWith("sign") ? signIn : slot.StartsWith("reg") ? register : slot.StartsWith("act") ? (LoginPage)activate : buy);
            more?.Invoke(root);
            root.SetActive(true);
            // One step lets the components run their first frame before the test acts.
            StandIn.Step();
        }

        // ---------------------------------------------------------------- what a user does
        static bool Shown(LoginPage page) => Get<CanvasGroup>(page, "canvasGroup").alpha == 1 && page.gameObject.activeSelf;
        /// <summary>
        /// Reaches a page's LoginInput by its private field name, the same names used when the
        /// scene was wired.
        /// </summary>
        static LoginInput Input(LoginPage page, string field) => Get<LoginInput>(page, field);
        static void Type(LoginPage page, string field, string text) => Input(page, field).InputField.text = text;
        /// <summary>
        /// Returns the field's error text only while its error section is active, otherwise null,
        /// so a hidden leftover message never counts as shown.
        /// </summary>
        static string FieldError(LoginPage page, string field) => Get<GameObject>(Input(page, field), "errorSection").activeSelf ? Get<TextMeshProUGUI>(Input(page, field), "errorText").text : null;
        static void Submit(LoginPage page) => Get<Button>(page, "submitButton").onClick.Invoke();
        /// <summary>
        /// Same rule for the page-wide error label: null while it is hidden.
        /// </summary>
        static string PageError(LoginPage page)
        {
            var e = Get<LoginUIErrorMessage>(page, "generalError");
            return e.gameObject.activeSelf ? Get<TextMeshProUGUI>(e, "text").text : null;
        }
        /// <summary>
        /// Polls the condition with a one-millisecond sleep between checks, giving server replies
        /// time to arrive. The test fails with a message if StandIn.Until gives up at its limit of
        /// 3000.
        /// </summary>
        static void Wait(Func<bool> condition) => Assert.True(StandIn.Until(() => { Thread.Sleep(1); return condition(); }, 3000), "the login flow did not get there");
        static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Opens the sign-in page first, so this works from whatever page the test has reached.
        /// </summary>
        void SignIn(string email = Email, string password = Password)
        {
            ui.ShowSignInPage();
            Type(signIn, "emailTextInput", email);
            Type(signIn, "passwordTextInput", password);
            Submit(signIn);
        }

        /// <summary>A token of the account as the web sign-in hands it back; null when the server refuses the credentials.</summary>
        string WebToken()
        {
            // Gets a token straight from the server, as the web sign-in would, by posting a
            // multipart form with username and password to its OAuth path.
            using var http = new HttpClient();
            var form = new MultipartFormDataContent { { new StringContent(Email), "\"username\"" }, { new StringContent(Password), "\"password\"" } };
            var answer = http.PostAsync(server.Url + "/simple/oauth", form).Result;
            // Reads access_token from the JSON body. Any non-success status gives null, which the
            // deletion test uses to show the account no longer signs in.
            return answer.IsSuccessStatusCode ? (string)JObject.Parse(answer.Content.ReadAsStringAsync().Result)["access_token"] : null;
        }

        // ---------------------------------------------------------------- sign in
        [Fact]
        public void SignInSavesTheToken_WithNoGiftTheDesktopLandsOnTheActivationPage()
        {
            // On desktop the guest option stays hidden. Signing in to an account with no gift ends
            // on the activation page while the scene stays Boot.
            Device("Desktop");
            Scene();
            Assert.True(Shown(signIn));
            Assert.False(Get<GameObject>(signIn, "continueAsGuest").activeSelf);

            SignIn();
            Wait(() => Shown(activate));

            // The token is held by the manager and saved in PlayerPrefs under AUTH_KEY, along with
            // the signed-in email.
            Assert.NotEmpty(api.GetOAuthToken());
            Assert.Equal(api.GetOAuthToken(), PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
            Assert.Equal(Email, PlayerPrefs.GetString("LoggedInEmail"));
            Assert.False(Get<Button>(activate, "mobileContinueButton").gameObject.activeSelf);
            // Five more frames pass without the calendar unlocking or the scene changing.
            StandIn.Frames(5);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal("Boot", ActiveScene);
        }

        /// <summary>
        /// No Device call here, so the scene runs as the phone. Its activation page shows a
        /// continue button that leads to MainScene without unlocking anything.
        /// </summary>
        [Fact]
        public void OnThePhoneSignInAlsoStopsAtActivation_ItsContinueButtonGoesOnToTheMainScene()
        {
            Scene();
            SignIn();
            Wait(() => Shown(activate));

            Get<Button>(activate, "mobileContinueButton").onClick.Invoke();
            StandIn.Step();
            Assert.Equal("MainScene", ActiveScene);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
        }

        /// <summary>
        /// A token already in PlayerPrefs skips the sign-in page. The handheld goes straight on to
        /// MainScene, while the desktop stays in Boot on the activation page.
        /// </summary>
        [Theory]
        [InlineData("Desktop", "Boot")]
        [InlineData("Handheld", "MainScene")]
        public void AStoredTokenSkipsSignIn_TheDesktopStillAsksForActivation(string device, string scene)
        {
            Device(device);
            PlayerPrefs.SetString(AGIApiManager.AUTH_KEY, "saved-token");
            Scene();
            StandIn.Step();

            Assert.Equal(scene, ActiveScene);
            Assert.Equal(device == "Desktop", Shown(activate));
            Assert.False(Shown(signIn));
        }

        /// <summary>
        /// Input is checked before anything is sent: a malformed email and an empty password get
        /// field errors, and LOGIN_STARTED_KEY never fires.
        /// </summary>
        [Fact]
        public void SignInErrors_BadInputIsNeverSent_AWrongPasswordShowsTheRefusal()
        {
            Device("Desktop");
            Scene();
            int started = 0;
            EventManager.instance.AddEventListener(LoginManager.LOGIN_STARTED_KEY, _ => started++);

            SignIn("ann@example", "");
            Assert.Equal("Enter a valid email", FieldError(signIn, "emailTextInput"));
            Assert.Equal("Password is required", FieldError(signIn, "passwordTextInput"));
            Assert.Equal(0, started);

            // A well-formed but wrong password is sent once, so started becomes 1. The submit
            // button stays disabled until the refusal comes back and shows on the page.
            SignIn(Email, "not-the-one");
            Assert.False(Get<Button>(signIn, "submitButton").interactable);
            Wait(() => PageError(signIn) != null);
            Assert.Equal("Incorrect email or password. Please try again.", PageError(signIn));
            Assert.True(Get<Button>(signIn, "submitButton").interactable);
            Assert.Equal(1, started);
            // A refused sign-in leaves no token saved.
            Assert.False(PlayerPrefs.HasKey(AGIApiManager.AUTH_KEY));
            Assert.False(Shown(activate));
        }

        /// <summary>
        /// The page's generalError reference is cleared before activation. A refusal must still
        /// re-enable the submit button so the user can try again.
        /// </summary>
        [Fact]
        public void APageWithoutAGeneralErrorLabelStillLetsTheUserRetryAfterARefusal()
        {
            Device("Desktop");
            Scene(root => Set(signIn, "generalError", null));

            SignIn(Email, "not-the-one");
            Assert.False(Get<Button>(signIn, "submitButton").interactable);
            Wait(() => Get<Button>(signIn, "submitButton").interactable);
            Assert.False(Shown(activate));
        }

        // ---------------------------------------------------------------- register
        [Fact]
        public void RegisterSendsCountryAndPermissionsThenSignsIn()
        {
            // A full registration: names, a new email, a long enough password, France from the
            // country list and both toggles on. The new account is then signed in and lands on
            // activation.
            Device("Desktop");
            Scene();
            ui.ShowRegisterPage();
            Type(register, "firstNameTextInput", "Bo");
            Type(register, "lastNameTextInput", "Lind");
            Type(register, "emailTextInput", "bo@example.com");
            Type(register, "passwordTextInput", "Longenough1");
            var countries = Get<LoginCountryDropdown>(register, "countryDropdown").Dropdown;
            // The first option is the placeholder, so a real country sits at a later index.
            Assert.Equal("---", countries.options[0].text);
            countries.value = countries.options.FindIndex(o => o.text == "France");
            Get<LoginToggle>(register, "privacyAndTermsToggle").Toggle.isOn = true;
            Get<LoginToggle>(register, "newsletterToggle").Toggle.isOn = true;

            Submit(register);
            Wait(() => Shown(activate));

            // Exactly one registration reaches the server, and the country is sent as JSON under
            // billing_address.
            var form = Assert.Single(server.Registrations);
            Assert.Equal("true", form["policy"]);
            Assert.Equal("{\"country\":\"France\"}", form["billing_address"]);
            // DeepEquals compares the permissions as JSON values, so key order and spacing in the
            // sent form make no difference.
            Assert.True(JToken.DeepEquals(JToken.Parse("[{\"permission_number\":2000,\"result\":\"C\",\"pre-checked\":1,\"page_number\":4000,\"page_question_status_number\":5030,\"source\":\"jl556\"}]"), JToken.Parse(form["permissions"])), form["permissions"]);
            Assert.Equal("bo@example.com", PlayerPrefs.GetString("LoggedInEmail"));
            Assert.Equal(api.GetOAuthToken(), PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
        }

        [Fact]
        public void RegisterErrors_MissingFieldsAreNotSent_UsedEmailAndShortPasswordShowTheirMessages()
        {
            // Runs as the phone. The empty form is checked locally, and nothing is sent.
            Scene();
            ui.ShowRegisterPage();
            Submit(register);
            Assert.Equal("First name is required", FieldError(register, "firstNameTextInput"));
            Assert.Equal("Email is required", FieldError(register, "emailTextInput"));
            Assert.True(Get<GameObject>(Get<LoginCountryDropdown>(register, "countryDropdown"), "errorSection").activeSelf);
            Assert.True(Get<LoginUIErrorMessage>(Get<LoginToggle>(register, "privacyAndTermsToggle"), "errorMessage").gameObject.activeSelf);
            Assert.Empty(server.Registrations);

            Type(register, "firstNameTextInput", "Ann");
            Type(register, "lastNameTextInput", "Berg");
            Type(register, "emailTextInput", Email);
            Type(register, "passwordTextInput", "Longenough1");
            // Index 3 is past the placeholder at index 0, so a country counts as chosen.
            Get<LoginCountryDropdown>(register, "countryDropdown").Dropdown.value = 3;
            Get<LoginToggle>(register, "privacyAndTermsToggle").Toggle.isOn = true;
            Submit(register);
            Wait(() => PageError(register) != null);
            // The account's own email is already registered, so the server refuses and its message
            // shows on the page.
            Assert.Equal("There is already a membership registered with this email address.", PageError(register));

            Type(register, "emailTextInput", "cy@example.com");
            Type(register, "passwordTextInput", "short");
            Submit(register);
            // Waits until the password error is something other than the required-field message,
            // then expects the length rule. The count of 2 shows both filled submits reached the
            // server.
            Wait(() => FieldError(register, "passwordTextInput") != "Password is required");
            Assert.StartsWith("Password must be at least 8 characters", FieldError(register, "passwordTextInput"));
            Assert.Equal(2, server.Registrations.Count);
            Assert.False(Shown(activate));
        }

        // ---------------------------------------------------------------- activation, anonymous play
        [Fact]
        public void ActivationCodeIsRefusedWithItsMessageAndUnlocksNothing()
        {
            // After sign-in, an empty code is refused locally. A code the server rejects shows its
            // message and re-enables submit.
            Device("Desktop");
            Scene();
            SignIn();
            Wait(() => Shown(activate));

            Submit(activate);
            Assert.Equal("Activation code is required", FieldError(activate, "codeTextInput"));

            Type(activate, "codeTextInput", "ABCD-1234");
            Submit(activate);
            Wait(() => PageError(activate) != null);
            Assert.Equal("Sorry, the code you entered is not valid. Please try a different activation code.", PageError(activate));
            Assert.True(Get<Button>(activate, "submitButton").interactable);
            // A refused code unlocks nothing and leaves the scene in Boot, even after five more
            // frames.
            StandIn.Frames(5);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal("Boot", ActiveScene);
        }

        /// <summary>
        /// On both devices PlayWithoutJoining records AnonUser and hides account UI. Only the
        /// handheld raises onAnonUserEntered and moves to MainScene.
        /// </summary>
        [Theory]
        [InlineData("Handheld", "MainScene")]
        [InlineData("Desktop", "Boot")]
        public void PlayWithoutAnAccountAdvancesOnlyOnThePhone_AndHidesAccountUi(string device, string scene)
        {
            Device(device);
            Scene();
            int anon = 0;
            EventManager.instance.AddEventListener("onAnonUserEntered", _ => anon++);

            manager.PlayWithoutJoining();
            StandIn.Step();

            Assert.Equal(scene, ActiveScene);
            Assert.Equal(device == "Handheld" ? 1 : 0, anon);
            Assert.Equal(1, PlayerPrefs.GetInt("AnonUser"));
            // A HideForAnon created after the flag is set turns its CanvasGroup alpha to 0.
            Assert.Equal(0f, Make<HideForAnon>().GetComponent<CanvasGroup>().alpha);
        }

        // ---------------------------------------------------------------- web sign-in by deep link
        [Fact]
        public void WebSignIn_TheButtonOpensTheProvidersPage_ItsDeepLinkTokenSignsIn()
        {
            // Covers both halves of web sign-in: the provider button opens the provider's page in
            // the browser, and the deep link sent back signs the user in.
            Device("Desktop");
            Button apple = null;
            Scene(root =>
            {
                root.AddComponent<DeepLinkHandler>().loginManager = root.GetComponent<LoginManager>();
                var go = Child(root.transform, "apple", false);
                Set(go.AddComponent<ThirdPartySignInButton>(), "loginButton", apple = go.AddComponent<Button>());
                go.SetActive(true);
            });
            apple.onClick.Invoke();
            // Switching the API environment to STAGE changes only the host of the opened page; the
            // query string stays the same.
            Set(api, "currentEnvironment", AGIEnvironment.STAGE);
            apple.onClick.Invoke();
            Assert.Equal(new[] { "https://www.cardshop.example/auth/advent/signin?provider=Apple&source=jl556&advent=lakedistrict",
                "https://stage.cardshop.example/auth/advent/signin?provider=Apple&source=jl556&advent=lakedistrict" }, StandIn.OpenedUrls);

            var received = new List<(string, string)>();
            // A static hook that sees every deep link. The finally block clears it so later tests
            // are not affected.
            DeepLinkHandlerEvent.OnDeepLinkReceived = (url, token, provider) => received.Add((token, provider));
            try
            {
                // A link whose response is not a usable token shows the general error on the
                // sign-in page.
                Application.ActivateDeepLink("lakedistrictadventcalendar://?response=expired&provider=Apple");
                Wait(() => PageError(signIn) != null);
                Assert.Equal("Sorry, an error occurred. Please try again and if the problem persists, please email help@calendar.example", PageError(signIn));

                string token = WebToken();
                // A real token from WebToken signs in. debugEnable=true also sets DebugEnabledKey
                // to 1, and the token itself must never reach the log.
                Application.ActivateDeepLink($"lakedistrictadventcalendar://?response={token}&provider=Apple&debugEnable=true");
                Wait(() => Shown(activate));
                Assert.Equal(token, api.GetOAuthToken());
                Assert.Equal(new[] { ("expired", "Apple"), (token, "Apple") }, received);
                Assert.Equal(1, PlayerPrefs.GetInt("DebugEnabledKey"));
                Assert.DoesNotContain(StandIn.Log, l => l.Contains(token));
            }
            finally { DeepLinkHandlerEvent.OnDeepLinkReceived = null; }
        }

        [Fact]
        public void ALinkThatStartsTheAppIsKeptUntilTheLoginScreenSignsInWithIt()
        {
            // With no pending link, the splash screen moves on to UpdateScene after about two
            // seconds.
            Device("Desktop");
            Make<DeeplinkSplashScreen>();
            StandIn.Seconds(2.1f);
            Assert.Equal("UpdateScene", ActiveScene);

            Make<BootstrapDeepLinkHandler>();
            string token = WebToken();
            // A link arriving during start-up is parked in PlayerPrefs under DeepLinkTokenKey, and
            // the next splash screen goes to LoginScreen instead.
            Application.ActivateDeepLink($"lakedistrictadventcalendar://?response={token}&provider=Google");
            Assert.Equal(token, PlayerPrefs.GetString(BootstrapDeepLinkHandler.DeepLinkTokenKey));
            Make<DeeplinkSplashScreen>();
            StandIn.Seconds(2.1f);
            Assert.Equal("LoginScreen", ActiveScene);

            // Building the login screen takes the parked token, deletes the key so it is used only
            // once, and signs in with it.
            Scene();
            Assert.False(PlayerPrefs.HasKey(BootstrapDeepLinkHandler.DeepLinkTokenKey));
            Wait(() => Shown(activate));
            Assert.Equal(token, api.GetOAuthToken());
        }

        // ---------------------------------------------------------------- logout, account deletion
        SettingsManager Settings() => Make<SettingsManager>("SettingsManager", m =>
        {
            // Both menu slots get the same prefab, so ShowSettingsMenu works on either device.
            m.overlay = Child(m.transform, "overlay");
            m.mobileSettingsMenu = m.desktopSettingsMenu = StandIn.Prefab("Menu");
        });

        /// <summary>
        /// Each in-page logout is tried after a fresh sign-in and must bring back the sign-in page,
        /// clearing the token in memory and in PlayerPrefs. The settings logout then leaves for
        /// LoginScreen, closes the overlay and sets JustLoggedOut.
        /// </summary>
        [Fact]
        public void LogoutFromTheActivationPageTheLoginUiAndTheSettingsEndsTheSession()
        {
            Device("Desktop");
            Scene();
            Make<LogoutHelper>();
            StandIn.Step();

            foreach (Action logout in new Action[] { buy.LogoutFromPurgatory, ui.LogoutAndReturnToSignIn })
            {
                SignIn();
                Wait(() => Shown(activate));
                logout();
                Assert.True(Shown(signIn));
                Assert.False(Shown(activate));
                Assert.Equal("", api.GetOAuthToken());
                Assert.Equal("", PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
            }

            SignIn();
            Wait(() => Shown(activate));
            var settings = Settings();
            settings.ShowSettingsMenu();
            Make<SettingsLogoutButton>().Logout();
            StandIn.Step();
            Assert.Equal("LoginScreen", ActiveScene);
            Assert.False(settings.overlay.activeSelf);
            Assert.Equal("", api.GetOAuthToken());
            Assert.True(AccessControl.JustLoggedOut);
        }

        /// <summary>
        /// Builds the deletion modal: three buttons, the email field and its parent, and success
        /// and failure texts that start hidden.
        /// </summary>
        AccountDeletion DeletionModal() => Make<AccountDeletion>(setup: d =>
        {
            foreach (var b in new[] { "deleteButton", "cancelButton", "okayButton" }) Set(d, b, Child(d.transform, b).AddComponent<Button>());
            Set(d, "emailField", Child(d.transform, "email").AddComponent<TMP_InputField>());
            Set(d, "emailInputParent", Child(d.transform, "emailParent"));
            Set(d, "successText", Child(d.transform, "success", false));
            Set(d, "failureText", Child(d.transform, "failure", false));
        });

        /// <summary>
        /// Sets the email between activating and deactivating the field, as a user's edit would, so
        /// the modal sees the finished text.
        /// </summary>
        static void Enter(AccountDeletion modal, string email)
        {
            var field = Get<TMP_InputField>(modal, "emailField");
            field.ActivateInputField();
            field.text = email;
            field.DeactivateInputField();
        }

        [Fact]
        public void DeleteAccountAfterTypingTheSignedInEmail_AFailedDeleteSaysSo()
        {
            Scene();
            SignIn();
            Wait(() => Shown(activate));
            var settings = Settings();
            string token = api.GetOAuthToken();

            // With an expired token the delete request fails and the failure text shows. Okay then
            // destroys the modal, which Unity's == reports as null.
            api.SetOAuthToken("expired");
            var failing = DeletionModal();
            StandIn.Step();
            Enter(failing, Email);
            Get<Button>(failing, "deleteButton").onClick.Invoke();
            Wait(() => Get<GameObject>(failing, "failureText").activeSelf);
            Get<Button>(failing, "okayButton").onClick.Invoke();
            StandIn.Step();
            Assert.True(failing == null);

            api.SetOAuthToken(token);
            var modal = DeletionModal();
            StandIn.Step();
            var delete = Get<Button>(modal, "deleteButton");
            // Delete stays disabled until the typed email matches the signed-in one.
            Enter(modal, "someone@example.com");
            Assert.False(delete.interactable);
            Enter(modal, Email);
            Assert.True(delete.interactable);
            delete.onClick.Invoke();
            Wait(() => Get<GameObject>(modal, "successText").activeSelf);
            // 2.1 s after the success text, the modal is gone, the app is in Update_Mobile, the
            // settings overlay is closed and the saved email is removed.
            StandIn.Seconds(2.1f);

            Assert.True(modal == null);
            Assert.Equal("Update_Mobile", ActiveScene);
            Assert.False(settings.overlay.activeSelf);
            Assert.False(PlayerPrefs.HasKey("LoggedInEmail"));
            // WebToken returning null shows the server no longer accepts this account's
            // credentials.
            Assert.Null(WebToken());
        }

        [Fact]
        public void ASecondClickOnDeleteSendsNothingMore_OnlyTheSuccessShows()
        {
            Scene();
            SignIn();
            Wait(() => Shown(activate));
            Settings();
            var modal = DeletionModal();
            StandIn.Step();
            Enter(modal, Email);
            var delete = Get<Button>(modal, "deleteButton");
            var failure = Get<GameObject>(modal, "failureText");
            // Two clicks in a row, before any reply can arrive.
            delete.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            delete.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));

            bool failed = false;
            // failed |= remembers a failure seen at any poll, even if the modal is destroyed a
            // moment later. The loop ends once the modal is gone.
            Wait(() => (failed |= failure.activeSelf) || modal == null);
            Assert.False(failed);
            Assert.Null(WebToken());
        }

        // ---------------------------------------------------------------- app shields, Apple, keyboard
        [Theory]
        [InlineData("Desktop", "{\"maintenanceInProgress\":true,\"minimumDesktopVersionRequired\":\"9.0\"}", "maintenance")]
        [InlineData("Desktop", "{\"minimumDesktopVersionRequired\":\"1.0.1\"}", "update")]
        [InlineData("Handheld", "{\"minimumAndroidVersionRequired\":\"2.0\"}", "update")]
        [InlineData("Handheld", "{\"minimumiOSVersionRequired\":\"9.0\",\"minimumDesktopVersionRequired\":\"9.0\"}", "login")]
        [InlineData("Desktop", null, "login")]
        public void AppShieldsApplyTheServedSettings_MaintenanceOrUpdateBlocksTheLogin(string device, string json, string expected)
        {
            // Each row serves a settings file, or none, from a local file server, points
            // ADVENT_APPSHIELDS_URL at it, and states whether that device must end on maintenance,
            // update or login.
            Device(device);
            using var files = new Updater.FileServer();
            if (json != null) files.Add("app-shields/settings.json", json);
            // Environment variables are process-wide, so the finally block clears this one after
            // the test.
            Environment.SetEnvironmentVariable("ADVENT_APPSHIELDS_URL", files.Url + "app-shields/settings.json");
            try
            {
                GameObject maintenance = null, update = null;
                Button button = null;
                Scene(root =>
                {
                    var go = Child(root.transform, "shields", false);
                    var shields = go.AddComponent<AppShields>();
                    Set(shields, "loginManager", root.GetComponent<LoginManager>());
                    Set(shields, "maintenanceShield", maintenance = Child(go.transform, "maintenance"));
                    Set(shields, "updateShield", update = Child(go.transform, "update"));
                    Set(shields, "updateButton", button = Child(update.transform, "button").AddComponent<Button>());
                    go.SetActive(true);
                });
                // Waits for any of the three outcomes, then lets three frames pass so no later
                // change is missed.
                Wait(() => maintenance.activeSelf || update.activeSelf || manager.enabled);
                StandIn.Frames(3);

                // The settings file is requested exactly once, whether or not the server holds it.
                Assert.Equal(new[] { "app-shields/settings.json" }, files.Requests);
                Assert.Equal(expected == "maintenance", maintenance.activeSelf);
                Assert.Equal(expected == "update", update.activeSelf);
                Assert.Equal(expected == "login", manager.enabled && Shown(signIn));
                // The shields' parent canvas group is fully visible for maintenance and update,
                // and hidden when login goes ahead.
                Assert.Equal(expected == "login" ? 0f : 1f, maintenance.transform.parent.GetComponent<CanvasGroup>().alpha);
                // The update button is shown only on the handheld, and only there does pressing it
                // open a store page.
                Assert.Equal(expected == "update" && device == "Handheld", button.gameObject.activeInHierarchy);
                if (expected == "update") button.onClick.Invoke();
                Assert.Equal(expected == "update" && device == "Handheld" ? new[] { "https://play.google.com/store/apps/details?id=com.alverio.advent.lakedistrict2026" } : new string[0], StandIn.OpenedUrls);
            }
            finally { Environment.SetEnvironmentVariable("ADVENT_APPSHIELDS_URL", null); }
        }

        [Fact]
        public void NativeAppleSignInIsUnavailable_ChosenAnywayTheAppleButtonDoesNothing()
        {
            // Picking option 1, Native, in the auth dropdown turns on useNativeAppleLogin.
            var dropdown = Make<TMP_Dropdown>();
            dropdown.AddOptions(new List<string> { "Web", "Native" });
            dropdown.value = 1;
            Make<AuthSwitcher>().OnDropdownChanged(dropdown);
            Assert.True(LoginConfig.useNativeAppleLogin);

            Button web = null, native = null;
            Scene(root =>
            {
                var go = Child(root.transform, "apple", false);
                Set(go.AddComponent<ThirdPartySignInButton>(), "loginButton", web = go.AddComponent<Button>());
                var apple = go.AddComponent<NativeAppleSignIn>();
                apple.loginManager = root.GetComponent<LoginManager>();
                apple.signInButton = native = Child(go.transform, "native").AddComponent<Button>();
                go.SetActive(true);
            });
            // With native login on, the web button opens no page and the native button only logs
            // that the platform is unsupported. The sign-in page stays up with no error.
            web.onClick.Invoke();
            native.onClick.Invoke();
            StandIn.Frames(3);

            Assert.Contains(StandIn.Log, l => l.Contains("[Apple Sign In] Unsupported platform."));
            Assert.Empty(StandIn.OpenedUrls);
            Assert.True(Shown(signIn));
            Assert.Null(PageError(signIn));
        }

        /// <summary>
        /// Holds the key down for one step and releases it on the next, so the press is seen as one
        /// down and one up.
        /// </summary>
        static void Press(KeyCode key)
        {
            UnityEngine.Input.SetKey(key, true);
            StandIn.Step();
            UnityEngine.Input.SetKey(key, false);
            StandIn.Step();
        }

        [Fact]
        public void TabWalksTheFields_EnterSubmitsTheSignIn()
        {
            Device("Desktop");
            MenuTabbingSelect tabbing = null;
            Scene(root =>
            {
                root.AddComponent<UnityEngine.EventSystems.EventSystem>();
                tabbing = root.AddComponent<MenuTabbingSelect>();
            });
            var email = Input(signIn, "emailTextInput");
            var password = Input(signIn, "passwordTextInput");
            // Tab order follows this list: email, password, then back to email.
            tabbing.selectableUIObjects = new List<GameObject> { email.gameObject, password.gameObject };
            tabbing.enterButton = Get<Button>(signIn, "submitButton");
            // allowEnterButton lets Return press the submit button, which starts a normal sign-in
            // with the typed credentials.
            tabbing.allowEnterButton = true;

            var selected = new List<GameObject>();
            for (int i = 0; i < 3; i++) { Press(KeyCode.Tab); selected.Add(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject); }
            Assert.Equal(new[] { email.gameObject, password.gameObject, email.gameObject }, selected);

            email.InputField.text = Email;
            password.InputField.text = Password;
            Press(KeyCode.Return);
            Wait(() => Shown(activate));
        }
    }
}

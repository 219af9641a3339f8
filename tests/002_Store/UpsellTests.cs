/*
 * Tests the upsell modal that a locked phone player opens: which button group shows for signed-in
 * and anonymous players, code activation, checking the account again, logout, the learn-more link
 * and buying from the modal. UpsellPrefab builds the modal and its activation page as a prefab,
 * wiring private fields with Set. OpenUpsell gives that prefab to a MobileUpsellButton, clicks it
 * and returns the UpsellManager that appears. Each test calls MakeStore, and SignIn where it needs
 * a signed-in player, before opening the modal.
 */
using System.Linq;
using System.Threading;
using Advent.API;
using Advent.Core;
using Advent.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Store
{
    /// <summary>The upsell modal a locked phone player opens from the scene's upsell button.</summary>
    public partial class StoreTests
    {
        // The upsell prefab: the modal (UpsellManager, its button groups and buy button) and the activation page beside it.
        GameObject UpsellPrefab() => StandIn.Prefab("Upsell Canvas", root =>
        {
            // The activation page is built first, and its manager is set once the modal exists, so
            // the page and the modal refer to each other.
            var activate = Child(root.transform, "Activate Modal");
            var page = activate.AddComponent<ActivatePage>();
            var error = Child(activate.transform, "Error").AddComponent<LoginUIErrorMessage>();
            Set(error, "text", Child(error.transform, "Text").AddComponent<TextMeshProUGUI>());
            Set(error, "errorLayoutElement", error.gameObject.AddComponent<LayoutElement>());
            var code = Child(activate.transform, "Code").AddComponent<LoginInput>();
            Set(code, "inputField", code.gameObject.AddComponent<TMP_InputField>());
            Set(code, "inputFieldImage", code.gameObject.AddComponent<Image>());
            Set(code, "errorSection", Child(code.transform, "Code Error"));
            Set(code, "errorText", Child(code.transform, "Code Error Text").AddComponent<TextMeshProUGUI>());
            Set(page, "canvasGroup", activate.AddComponent<CanvasGroup>());
            Set(page, "submitButton", Child(activate.transform, "Submit").AddComponent<Button>());
            Set(page, "generalError", error);
            Set(page, "codeTextInput", code);

            var modal = Child(root.transform, "Upsell Modal");
            var upsell = modal.AddComponent<UpsellManager>();
            Set(page, "manager", upsell);
            Set(upsell, "activateModal", activate);
            upsell.LoggedInButtons = Child(modal.transform, "Logged In");
            upsell.AnonButtons = Child(modal.transform, "Anonymous");
            // Created inactive. CheckAgainMobile shows it when the account check finds nothing or
            // fails.
            upsell.MobileCheckAgainFailure = Child(modal.transform, "Check Again Failure", false);
            // The check-again button sits under the signed-in group and the buy button under the
            // anonymous group, so each one shows only with its group.
            upsell.CheckAgainMobileButton = Child(upsell.LoggedInButtons.transform, "Check Again").AddComponent<Button>();
            upsell.CheckAgainMobileButtonText = Child(upsell.CheckAgainMobileButton.transform, "Text").AddComponent<TextMeshProUGUI>();
            var buy = Child(upsell.AnonButtons.transform, "Buy").AddComponent<BuyAdventUnlockButton>();
            buy.gameObject.AddComponent<Button>();
            Set(buy, "buttonLabel", Child(buy.transform, "Label").AddComponent<TextMeshProUGUI>());
        });

        UpsellManager OpenUpsell()
        {
            // The prefab is set in setup, before the button starts. After one frame the button
            // must be active; the last test shows it hides itself once the calendar is unlocked.
            var button = Make<MobileUpsellButton>(setup: b => b.UpsellPrefab = UpsellPrefab());
            StandIn.Step();
            Assert.True(button.gameObject.activeSelf);
            button.onClick();
            StandIn.Step();
            // The click creates a new modal from the prefab, so it is looked up in the scene.
            return UnityEngine.Object.FindFirstObjectByType<UpsellManager>();
        }

        [Fact]
        public void UpsellForASignedInPlayer_ActivationRefused_CheckAgainFindsNothing_LogoutGoesToLogin()
        {
            MakeStore();
            SignIn();
            var upsell = OpenUpsell();
            Assert.True(upsell.LoggedInButtons.activeSelf);
            Assert.False(upsell.AnonButtons.activeSelf);

            upsell.ShowActivateModal();
            StandIn.Step();
            var page = UnityEngine.Object.FindFirstObjectByType<ActivatePage>();
            // The code is typed into the input and submitted through the button, as a player
            // would. The server refuses it, and the test waits for the error message to appear.
            Get<LoginInput>(page, "codeTextInput").InputField.text = "ABCD-1234";
            Get<Button>(page, "submitButton").onClick.Invoke();
            var error = Get<LoginUIErrorMessage>(page, "generalError");
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return error.gameObject.activeSelf; }, 2000));
            Assert.StartsWith("Sorry, the code you entered is not valid", error.GetComponentInChildren<TextMeshProUGUI>().text);

            upsell.ShowUpsellModal();
            // While the check runs, the button reads "Checking..." and is disabled. When the
            // failure panel appears, the text and the button are restored.
            upsell.CheckAgainMobile();
            Assert.Equal(("Checking...", false), (upsell.CheckAgainMobileButtonText.text, upsell.CheckAgainMobileButton.interactable));
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return upsell.MobileCheckAgainFailure.activeSelf; }, 2000));
            Assert.Equal(("Check my account", true), (upsell.CheckAgainMobileButtonText.text, upsell.CheckAgainMobileButton.interactable));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());

            // Logout empties the stored auth token, sets AnonUser to 1 and loads LoginScreen after
            // a frame.
            upsell.LogoutButton();
            StandIn.Step();
            Assert.Equal("LoginScreen", SceneManager.GetActiveScene().name);
            Assert.Equal(1, PlayerPrefs.GetInt("AnonUser"));
            Assert.Equal("", PlayerPrefs.GetString(AGIApiManager.AUTH_KEY));
        }

        [Fact]
        public void CheckingTheAccountWithTheServerDownShowsTheFailureAndFreesTheButton()
        {
            MakeStore();
            SignIn();
            var upsell = OpenUpsell();
            // The server is shut after the modal is open, so only the account check finds it down.
            // The button must still be freed, and the page's error mentions the internet
            // connection.
            server.Dispose();

            upsell.CheckAgainMobile();
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return upsell.CheckAgainMobileButton.interactable; }, 2000));
            Assert.Equal(("Check my account", true), (upsell.CheckAgainMobileButtonText.text, upsell.MobileCheckAgainFailure.activeSelf));
            // The activation page is inactive at this point, so each lookup includes inactive
            // objects.
            Assert.Contains("internet connection", Object.FindFirstObjectByType<ActivatePage>(FindObjectsInactive.Include).GetComponentInChildren<LoginUIErrorMessage>(true).GetComponentInChildren<TextMeshProUGUI>(true).text);
        }

        [Fact]
        public void UpsellForAnAnonymousPlayer_LearnMoreOpensTheLink_BuyingClosesIt_UnlockedScenesHaveNoButton()
        {
            StandInStore.appStore = AppStore.AppleAppStore;
            MakeStore();
            var upsell = OpenUpsell();
            Assert.True(upsell.AnonButtons.activeSelf);
            Assert.False(upsell.LoggedInButtons.activeSelf);

            // The opened link is read back from StandIn.OpenedUrls.
            upsell.OpenLearnMoreLink();
            Assert.Equal(LoginConfig.adventLearnMoreLink, StandIn.OpenedUrls.Last());

            var buy = upsell.GetComponentInChildren<BuyAdventUnlockButton>();
            Assert.Equal("Buy now for $4.99", buy.GetComponentInChildren<TextMeshProUGUI>().text);
            // A paid purchase from the modal's buy button unlocks the calendar and destroys the
            // modal, which Unity's == then reports as null.
            StandInStore.PayNextPurchase("1000000124", "{}", "signed-transaction");
            buy.GetComponent<Button>().onClick.Invoke();
            StandIn.Step();
            Assert.True(upsell == null);
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());

            // A new upsell button made while the calendar is unlocked hides itself within a frame.
            var next = Make<MobileUpsellButton>();
            StandIn.Step();
            Assert.False(next.gameObject.activeSelf);
        }
    }
}

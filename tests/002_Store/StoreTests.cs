/*
 * Exercises the phone store flow: buying, receipt validation, posting purchases to the account
 * server, activation, restore, and the modal that reports each outcome. The constructor registers
 * an account on a local AccountServer and points AGIApiManager at it. Tests that need a signed-in
 * player call SignIn, then MakeStore builds the purchase-flow modal and the IAP object that drives
 * it. StandInStore decides what the next purchase returns. Results are read back from the modal's
 * children, AccessControl, PlayerPrefs and the server's recorded requests.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Advent.API;
using Advent.Core;
using Advent.IAP;
using JanusServer;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Store
{
    /// <summary>The phone build's store object (IAP, IAPStore, ReceiptSync) against the stand-in store and account server.</summary>
    public partial class StoreTests : EngineTest
    {
        /// <summary>
        /// The account registered on the server in the constructor; SignIn logs in with it.
        /// </summary>
        const string Email = "ann@example.com", Password = "snowfall-24";
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own server, its
        /// own account and empty request logs.
        /// </summary>
        protected readonly AccountServer server = new AccountServer();
        protected AGIApiManager api;
        protected IAP.IAP iap;
        protected GameObject flow, wait, proceed, closeAfterFail;
        protected TextMeshProUGUI subheader;

        public StoreTests()
        {
            server.AddAccount(Email, Password);
            // BaseURL is set in setup, before the manager starts, so its calls go to the local
            // server. The step then lets it finish starting.
            api = Make<AGIApiManager>(setup: m => m.BaseURL = server.Url);
            StandIn.Step();
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Blocks on an async call while frames keep running. Until steps until the task completes
        /// or it gives up, and the 1 ms sleep leaves time for the server's thread. If the task
        /// never completes, the assert fails with a message instead of blocking on Result.
        /// </summary>
        protected static T Wait<T>(Task<T> task)
        {
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return task.IsCompleted; }), "the call did not finish");
            return task.Result;
        }

        // As LoginManager.Login does: the token goes to the API manager.
        protected void SignIn()
        {
            var login = Wait(api.AuthService.AuthenticateUser(Email, Password));
            api.SetOAuthToken(login.Data.access_token);
        }

        // The persistent store object with its purchase-flow modal; one frame lets the store fetch its product.
        protected void MakeStore()
        {
            flow = new GameObject("IAP Flow");
            // The modal starts inactive, so the tests can tell that the store opened it.
            flow.SetActive(false);
            wait = Child(flow.transform, "Please Wait");
            proceed = Child(flow.transform, "Continue");
            closeAfterFail = Child(flow.transform, "Close");
            subheader = Child(flow.transform, "Subheader").AddComponent<TextMeshProUGUI>();
            // The references are set in setup, before the component starts; the private ones go in
            // by reflection through Set.
            iap = Make<IAP.IAP>(setup: i =>
            {
                i.gameObject.AddComponent<ReceiptSync>();
                i.IAPFlowParent = flow;
                Set(i, "pleaseWaitText", wait);
                Set(i, "continueButton", proceed);
                Set(i, "closeAfterFailButton", closeAfterFail);
                Set(i, "subheader", subheader);
            });
            StandIn.Step();
        }

        [Fact]
        public void BuyingOnThePhoneIsUnpaidByDefault_FailureShownAndTrackedNothingUnlocked()
        {
            Make<Analytics.Analytics>();
            MakeStore();
            var label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
            var buy = Make<BuyAdventUnlockButton>(setup: b => { b.gameObject.AddComponent<Button>(); Set(b, "buttonLabel", label); });
            StandIn.Step();
            // The label is filled from the product fetched during MakeStore's frame.
            Assert.Equal("Buy now for $4.99", label.text);

            buy.GetComponent<Button>().onClick.Invoke();
            // The click opens the modal in its waiting state at once; the outcome only arrives
            // after a frame.
            Assert.True(flow.activeSelf && wait.activeSelf);
            StandIn.Step();

            // With no payment queued, the purchase fails. The failure text and the Close button
            // show, nothing unlocks, and a PurchaseFailed event names the product.
            Assert.Equal("Purchase failed, please try again.", subheader.text);
            Assert.True(closeAfterFail.activeSelf);
            Assert.False(proceed.activeSelf || wait.activeSelf);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.False(iap.AdventIsPurchased);
            var failed = DreamTeamMobile.GoogleAnalytics.Instance.Events.Single(e => e.name == "PurchaseFailed");
            Assert.Equal(IAPStore.adventProductId, failed.parameters["product_id"]);
        }

        [Fact]
        public void PaidPurchaseUnlocks_HidesInSceneUpsell_ContinueAdvancesToTheMainScene()
        {
            // With the Apple store selected and no sign-in, a paid purchase unlocks the calendar.
            // The Google Play test below shows that an unvalidated order there does not.
            StandInStore.appStore = AppStore.AppleAppStore;
            MakeStore();
            var item = new GameObject("Upsell Sign");
            Make<IAPSceneListener>(setup: l => l.UpsellSceneItems.Add(item));
            StandIn.Step();

            // The first argument later comes back as the activation key and the third as
            // appstore_signature, as the posting test below asserts.
            StandInStore.PayNextPurchase("1000000123", "{}", "signed-transaction");
            iap.Purchase(IAPStore.adventProductId);
            StandIn.Step();

            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal(1, PlayerPrefs.GetInt(AccessControl.DEVICE_SUCCESSFULLY_PURCHASED_KEY));
            Assert.Equal("Advent Calendar Purchased!", subheader.text);
            Assert.True(proceed.activeSelf);
            Assert.False(wait.activeSelf || closeAfterFail.activeSelf);
            Assert.False(item.activeSelf);
            Assert.True(iap.AdventIsPurchased);

            // Continue loads MainScene, which is active after one frame.
            iap.OnContinueClicked();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GooglePlayReceiptsAreValidated_AnUnvalidatedPaidOrderUnlocksNothing()
        {
            SignIn();
            MakeStore();
            // A paid Google Play order with this receipt is not validated. After three frames
            // nothing is unlocked, the success text is absent and no purchase has reached the
            // server.
            StandInStore.PayNextPurchase("GPA.0000-0001", "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.0000-0001\",\"Payload\":\"{}\"}");

            iap.Purchase(IAPStore.adventProductId);
            StandIn.Frames(3);

            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.NotEqual("Advent Calendar Purchased!", subheader.text);
            Assert.Empty(server.Purchases);
        }

        [Fact]
        public void PurchaseIsPostedToTheAccount_ActivationCarriesTheLineItemAndIsRefused()
        {
            StandInStore.appStore = AppStore.AppleAppStore;
            SignIn();
            MakeStore();
            StandInStore.PayNextPurchase("1000000123", "{}", "signed-transaction");

            iap.Purchase(IAPStore.adventProductId);
            // Waits for the activation request, the last server call in the chain, sleeping 1 ms
            // per pass so the server thread can answer.
            Assert.True(StandIn.Until(() => { Thread.Sleep(1); return server.Activations.Count > 0; }, 2000));

            var posted = server.Purchases.Single();
            Assert.Equal(("4.99", "USD", "3564812", "signed-transaction"),
                (posted["price"], posted["currency"], posted["product_number"], posted["appstore_signature"]));
            // With the Apple store the purchase carries the signature and no receipt field.
            Assert.False(posted.ContainsKey("appstore_receipt"));
            // The server's Location is ".../purchases/1?line_item_id=1": the id is the first query parameter.
            var activation = server.Activations.Single();
            Assert.Equal(("1000000123", "1", IAPStore.adventProductId),
                (activation["activation_key"], activation["line_item_id"], activation["playfab_item_id"]));
            // The calendar unlocks even though the server refuses the activation, so the unlock
            // does not depend on it.
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void LineItemIdIsReadFromAnyQueryPosition_AMalformedOrMissingLocationGivesNone()
        {
            var sync = Make<ReceiptSync>();
            // ParseLocationForLineItemId is private and is reached by reflection through Call.
            string Parse(string url) => (string)Call(sync, "ParseLocationForLineItemId", new object[] { url });

            // The value is found whether line_item_id comes first in the query or after a
            // valueless parameter such as gift. A query without the key, and a null argument, both
            // give an empty string, not null.
            Assert.Equal("7", Parse("http://127.0.0.1/simple/user/1/purchases/7?line_item_id=7"));
            Assert.Equal("8", Parse("http://127.0.0.1/p?gift&line_item_id=8"));
            Assert.Equal("", Parse("http://127.0.0.1/p?order=3"));
            Assert.Equal("", Parse(null));
        }

        [Fact]
        public void RestoreFindsNothingOnAnEmptyAccount_AndUnlocksWhenTheStoreAccountOwnsTheCalendar()
        {
            MakeStore();
            var restore = Make<RestoreButton>();

            // Restore shows the wait indicator at once. With an empty store account, the frame
            // ends with "No purchases found." and nothing unlocked.
            restore.Restore();
            Assert.True(wait.activeSelf);
            StandIn.Step();
            Assert.Equal("No purchases found.", subheader.text);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());

            // Once the store account owns the product, the same Restore unlocks the calendar and
            // shows Continue.
            StandInStore.AddOwnedPurchase(IAPStore.adventProductId, "1000000042", "{}");
            restore.Restore();
            StandIn.Step();
            Assert.Equal("Purchases restored successfully!", subheader.text);
            Assert.True(proceed.activeSelf);
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void BuyingWhenAlreadyUnlockedShowsThePurchasedViewWithoutAskingTheStore()
        {
            MakeStore();
            // No payment is queued, and an unpaid purchase fails by default, so the success view
            // below can only come from the existing unlock.
            AccessControl.SetFullCalendarExperienceUnlock();

            iap.Purchase(IAPStore.adventProductId);
            StandIn.Step();

            Assert.True(flow.activeSelf);
            Assert.Equal("Advent Calendar Purchased!", subheader.text);
            Assert.True(proceed.activeSelf);
        }
    }
}

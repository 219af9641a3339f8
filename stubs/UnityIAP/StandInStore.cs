// Stand-in only (no such type in Unity IAP): the store's side of the stand-in, which only tests drive. By default the
// store answers unpaid: a purchase fails and the store account owns nothing. A test's own call can pay for the next
// purchase or put a purchase on the account. appStore is the store StandardPurchasingModule reports (from the platform:
// Google Play on the Android handheld, none on desktop); a test may set another.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        static AppStore? store;
        static OrderInfo nextPayment;
        static readonly List<(string productId, OrderInfo info)> account = new List<(string, OrderInfo)>();

        static StandInStore()
        {
            StandIn.OnReset += () => { store = null; nextPayment = null; account.Clear(); };
        }

        public static AppStore appStore
        {
            get => store ?? (Application.platform == RuntimePlatform.Android ? AppStore.GooglePlay
                : Application.platform == RuntimePlatform.IPhonePlayer ? AppStore.AppleAppStore : AppStore.NotSpecified);
            set => store = value;
        }

        /// <summary>Test only: the next purchase is paid, with this transaction id, Unity receipt and (App Store) signed transaction.</summary>
        public static void PayNextPurchase(string transactionId, string receipt, string appleJws = null) =>
            nextPayment = new OrderInfo(transactionId, receipt, appleJws);

        /// <summary>Test only: the store account owns a purchase of the product (found by a restore).</summary>
        public static void AddOwnedPurchase(string productId, string transactionId, string receipt, string appleJws = null) =>
            account.Add((productId, new OrderInfo(transactionId, receipt, appleJws)));

        internal static OrderInfo TakePayment()
        {
            var paid = nextPayment;
            nextPayment = null;
            return paid;
        }

        internal static IEnumerable<ConfirmedOrder> OwnedOrders() =>
            account.Select(o => new ConfirmedOrder(new Cart(Catalogue(new ProductDefinition(o.productId, ProductType.Consumable))), o.info)).ToList();

        /// <summary>Every product the stand-in store sells has the same price.</summary>
        internal static Product Catalogue(ProductDefinition definition) => new Product(definition, new ProductMetadata("$4.99", 4.99m, "USD"));
    }
}

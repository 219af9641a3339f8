// Stand-in for Unity IAP 5's StoreController and UnityIAPServices: connects at once and answers on the frame loop
// (next Step) as the store would. It answers unpaid: a purchase fails (PaymentDeclined) unless a test's own call
// (StandInStore.PayNextPurchase) paid for it; a restore finds only what a test put on the store account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Purchasing
{
    public static class UnityIAPServices
    {
        static StoreController controller;
        static UnityIAPServices() { StandIn.OnReset += () => controller = null; }

        /// <summary>The app's one store controller.</summary>
        public static StoreController StoreController() => controller ??= new StoreController();
    }

    public class StoreController
    {
        public event Action<PendingOrder> OnPurchasePending;
        public event Action<Order> OnPurchaseConfirmed;
        public event Action<FailedOrder> OnPurchaseFailed;
        public event Action<StoreConnectionFailureDescription> OnStoreDisconnected;
        public event Action<List<Product>> OnProductsFetched;
        public event Action<ProductFetchFailed> OnProductsFetchFailed;
        public event Action<Orders> OnPurchasesFetched;

        readonly List<Product> products = new List<Product>();
        readonly List<Order> purchases = new List<Order>();

        internal StoreController() { }

        public Task Connect() => Task.CompletedTask;

        public void FetchProducts(List<ProductDefinition> definitions)
        {
            var fetched = definitions.Select(StandInStore.Catalogue).ToList();
            Later(() =>
            {
                products.RemoveAll(p => fetched.Any(f => f.definition.id == p.definition.id));
                products.AddRange(fetched);
                OnProductsFetched?.Invoke(fetched);
            });
        }

        public Product GetProductById(string productId) => products.FirstOrDefault(p => p.definition.id == productId);

        public void PurchaseProduct(string productId)
        {
            var product = GetProductById(productId) ?? StandInStore.Catalogue(new ProductDefinition(productId, ProductType.Consumable));
            var cart = new Cart(product);
            var payment = StandInStore.TakePayment();
            if (payment == null)
                Later(() => OnPurchaseFailed?.Invoke(new FailedOrder(cart, new OrderInfo(null, null, null), PurchaseFailureReason.PaymentDeclined, "Stand-in store: not paid.")));
            else
                Later(() => OnPurchasePending?.Invoke(new PendingOrder(cart, payment)));
        }

        public void ConfirmPurchase(PendingOrder order)
        {
            var confirmed = new ConfirmedOrder(order.CartOrdered, order.Info);
            purchases.Add(confirmed);
            Later(() => OnPurchaseConfirmed?.Invoke(confirmed));
        }

        public IReadOnlyList<Order> GetPurchases() => purchases;

        /// <summary>The store answers the restore, then hands over the purchases on the store account.</summary>
        public void RestoreTransactions(Action<bool, string> callback)
        {
            Later(() =>
            {
                callback?.Invoke(true, null);
                foreach (var owned in StandInStore.OwnedOrders())
                    if (!purchases.Any(p => p.Info.TransactionID == owned.Info.TransactionID)) purchases.Add(owned);
                OnPurchasesFetched?.Invoke(new Orders(purchases.OfType<ConfirmedOrder>().ToList(), new List<PendingOrder>()));
            });
        }

        static void Later(Action answer) => StandIn.Context.Post(_ => answer(), null);
    }
}

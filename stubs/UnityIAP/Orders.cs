// Stand-in for Unity IAP 5's orders (UnityEngine.Purchasing): a cart of products and the store's order info, pending,
// confirmed or failed, and the fetched purchases.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, ValidationFailure, Unknown
    }

    public class CartItem
    {
        public CartItem(Product product) { Product = product; }
        public Product Product { get; }
    }

    public interface ICart
    {
        IReadOnlyList<CartItem> Items();
    }

    public interface IAppleOrderInfo
    {
        string jwsRepresentation { get; }
    }

    public interface IOrderInfo
    {
        string Receipt { get; }
        string TransactionID { get; }
        IAppleOrderInfo Apple { get; }
    }

    internal sealed class Cart : ICart
    {
        readonly List<CartItem> items = new List<CartItem>();
        internal Cart(Product product) { items.Add(new CartItem(product)); }
        public IReadOnlyList<CartItem> Items() => items;
    }

    internal sealed class OrderInfo : IOrderInfo, IAppleOrderInfo
    {
        internal OrderInfo(string transactionId, string receipt, string jws) { TransactionID = transactionId; Receipt = receipt; jwsRepresentation = jws; }
        public string Receipt { get; }
        public string TransactionID { get; }
        public string jwsRepresentation { get; }
        // Only an App Store order carries Apple info.
        public IAppleOrderInfo Apple => jwsRepresentation == null ? null : this;
    }

    public abstract class Order
    {
        protected Order(ICart cart, IOrderInfo info) { CartOrdered = cart; Info = info; }
        public ICart CartOrdered { get; }
        public IOrderInfo Info { get; }
    }

    public class PendingOrder : Order
    {
        public PendingOrder(ICart cart, IOrderInfo info) : base(cart, info) { }
    }

    public class ConfirmedOrder : Order
    {
        public ConfirmedOrder(ICart cart, IOrderInfo info) : base(cart, info) { }
    }

    public class FailedOrder : Order
    {
        public FailedOrder(ICart cart, IOrderInfo info, PurchaseFailureReason reason, string details) : base(cart, info) { FailureReason = reason; Details = details; }
        public PurchaseFailureReason FailureReason { get; }
        public string Details { get; }
    }

    /// <summary>The purchases the store reported when they were fetched.</summary>
    public class Orders
    {
        public Orders(IReadOnlyList<ConfirmedOrder> confirmed, IReadOnlyList<PendingOrder> pending) { ConfirmedOrders = confirmed; PendingOrders = pending; }
        public IReadOnlyList<ConfirmedOrder> ConfirmedOrders { get; }
        public IReadOnlyList<PendingOrder> PendingOrders { get; }
    }
}

/*
 * Wraps the Unity IAP store controller for the single Advent product and turns its callbacks into
 * C# events for the rest of the game. The constructor starts an asynchronous connect. After it,
 * the product is fetched, a receipt validator is built on Google Play, and IAPInitializedEvent is
 * dispatched through EventManager. Pending purchases pass through IsPurchaseValid before the
 * success event fires and the order is confirmed, while failed purchases are split into cases
 * treated as success and real failures. Restores report through restoreTransactionsFinishedEvent,
 * and the IsInitialized flag gates the query methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Advent.Core;

public class IAPStore
{
    public static string adventProductId = "com.examplecards.advent.lakedistrict2026.general.products.3564812";



    private StoreController m_StoreController;
    private CrossPlatformValidator m_Validator;
    private bool initialized = false;
    /// <summary>
    /// Set when a restore call reports success; the finished event then waits for the next
    /// purchases fetch, which clears this flag.
    /// </summary>
    private bool isRestorePurchasesSuccessful = false;

    public static string IAPInitializedEvent = "IAP.Initialized";

    //events
    public bool IsInitialized { get { return initialized; } }
    public event Action<Product, Order> purchaseSucceededEvent;
    public event Action<Product, Order> receiptValidationPurchaseEvent;
    public event Action restoreTransactionsStartedEvent;
    public event Action<bool> restoreTransactionsFinishedEvent;
    public event Action<string> purchaseFailedEvent;



    /// <summary>
    /// Returns false before initialization. Afterwards it scans the controller's purchases and
    /// counts only ConfirmedOrder entries whose first cart item has the given product id.
    /// </summary>
    public bool ProductWasPurchased(string productId)
    {
        if (!IsInitialized)
            return false;

        return m_StoreController.GetPurchases()
            .OfType<ConfirmedOrder>()
            .Any((order) =>
            {
                Product p = GetFirstProductInOrder(order);
                return p != null && p.definition.id == productId;
            });
    }

    private static bool IsGooglePlayStoreSelected()
    {
        return StandardPurchasingModule.Instance().appStore == AppStore.GooglePlay;
    }



    /// <summary>
    /// InitializeIAP is async void, so the caller gets this object back before IsInitialized turns
    /// true and must wait for IAPInitializedEvent or poll IsInitialized.
    /// </summary>
    public IAPStore()
    {
        InitializeIAP();
    }

    private async void InitializeIAP()
    {
        m_StoreController = UnityIAPServices.StoreController();

        // Purchase and disconnect handlers are attached before Connect is awaited, so callbacks
        // raised while connecting still reach this class.
        m_StoreController.OnPurchasePending += OnPurchasePending;
        m_StoreController.OnPurchaseConfirmed += OnPurchaseConfirmed;
        m_StoreController.OnPurchaseFailed += OnPurchaseFailed;
        m_StoreController.OnStoreDisconnected += OnStoreDisconnected;

        await m_StoreController.Connect();

        m_StoreController.OnProductsFetchFailed += OnProductsFetchedFailed;
        m_StoreController.OnProductsFetched += OnProductsFetched;

        m_StoreController.OnPurchasesFetched += OnPurchasesFetched;

        // FetchProducts is not awaited, so initialized becomes true and the event is dispatched
        // while the product fetch may still be running.
        FetchProducts();

        InitializeValidator();
        initialized = true;
        EventManager.instance.DispatchEvent(IAPInitializedEvent);
    }

    private void FetchProducts()
    {
        List<ProductDefinition> products = new List<ProductDefinition> {
            new ProductDefinition(adventProductId, ProductType.Consumable)
            };
        m_StoreController.FetchProducts(products);
    }

    private void InitializeValidator()
    {
        if (IsGooglePlayStoreSelected()) //we only do receipt validation on GooglePlay
        {
            // Built at most once; on other stores m_Validator stays null and IsPurchaseValid takes
            // its other branch.
            if (m_Validator == null)
            {
                m_Validator = new CrossPlatformValidator(GooglePlayTangle.Data(), Application.identifier);
            }
        }
    }



    //buy
    public void StartPurchase(string product)
    {
        m_StoreController.PurchaseProduct(product);
    }

    private static void LogReceipts(IEnumerable<IPurchaseReceipt> receipts)
    {
        foreach (var receipt in receipts)
        {
            LogReceipt(receipt);
        }
    }

    private static void LogReceipt(IPurchaseReceipt receipt)
	{
    }

    private void OnPurchasePending(PendingOrder order)
    {
        // An order whose product cannot be resolved is returned from here without being confirmed.
        Product product = GetFirstProductInOrder(order);
        if (product == null)
        {
            return;
        }

        // A valid order for the Advent id raises the success event and is then confirmed. An
        // invalid order is confirmed with no event, which closes the transaction quietly. A valid
        // order for any other id is neither reported nor confirmed.
        if (IsPurchaseValid(order))
        {
            if (product.definition.id == adventProductId)
            {
                purchaseSucceededEvent(product, order);
                m_StoreController.ConfirmPurchase(order);
            }
        }
        else
        {
            m_StoreController.ConfirmPurchase(order);
        }

    }
    private bool IsPurchaseValid(Order order)
    {
        // Only an IAPSecurityException makes a purchase invalid. On Google Play that exception
        // comes from Validate on the receipt; the other branch reads the Apple JWS representation
        // but does not validate it, so it returns true unless that exception is thrown.
        if (IsGooglePlayStoreSelected())
        {
            try
            {
                var result = m_Validator.Validate(order.Info.Receipt);

                var product = GetFirstProductInOrder(order);
                receiptValidationPurchaseEvent?.Invoke(product, order);

                LogReceipts(result);
            }
            catch (IAPSecurityException)
            {
                return false;
            }
        }
        else
        {
            try
            {
                var result = order.Info.Apple?.jwsRepresentation;

                var product = GetFirstProductInOrder(order);
                receiptValidationPurchaseEvent?.Invoke(product, order);
            }
            catch (IAPSecurityException)
            {
                return false;
            }
        }
        return true;
    }

    private Product GetFirstProductInOrder(Order order) //helper function
    {
        // First throws on an empty cart; the null-conditional only covers a null first item.
        return order.CartOrdered.Items().First()?.Product;
    }
    private void OnPurchaseConfirmed(Order order)
    {
        // Dispatches on the runtime type; orders that are neither ConfirmedOrder nor FailedOrder
        // are ignored.
        switch (order)
        {
            case ConfirmedOrder confirmedOrder:
                OnPurchaseConfirmed(confirmedOrder);
                break;
            case FailedOrder failedOrder:
                OnPurchaseConfirmationFailed(failedOrder);
                break;
        }
    }

    private void OnPurchaseConfirmed(ConfirmedOrder order)
    {
        Product product = GetFirstProductInOrder(order);
    }

    private void OnPurchaseConfirmationFailed(FailedOrder order)
    {
        Product product = GetFirstProductInOrder(order);
    }


    private void OnPurchaseFailed(FailedOrder order)
    {
        Product product = GetFirstProductInOrder(order);
        // A purchase already pending or a duplicate transaction is reported as success, so
        // listeners react just as they would to a fresh purchase.
        if(order.FailureReason == PurchaseFailureReason.ExistingPurchasePending ||
           order.FailureReason == PurchaseFailureReason.DuplicateTransaction)
        {
            purchaseSucceededEvent?.Invoke(product, order);
        }
        else
        {
            // Any other reason raises purchaseFailedEvent with the product id rather than the
            // failure reason.
            purchaseFailedEvent(GetFirstProductInOrder(order).definition.id); //kind of backwards
        }

    }
    
    private void OnPurchasesFetched(Orders orders)
    {
        // Success is reported here, after the store has delivered fetched purchases, rather than
        // straight from the restore callback.
        if (isRestorePurchasesSuccessful)
        {
            isRestorePurchasesSuccessful = false;
            OnTransactionsRestored(true, "success");
        }
    }



    /// <summary>
    /// Raises started and then finished(false) at once, without contacting the store.
    /// </summary>
    public void RestoreTransactions()
    {
        restoreTransactionsStartedEvent?.Invoke();
        restoreTransactionsFinishedEvent?.Invoke(false); //on these platforms no restore purchases required
    }
    /// <summary>
    /// Started fires immediately. A failure reports false straight away, while a success only sets
    /// the flag and waits for OnPurchasesFetched.
    /// </summary>
    public void RestorePurchases()
    {
        restoreTransactionsStartedEvent?.Invoke();
        m_StoreController.RestoreTransactions((success, error) =>
        {
            if (success)
            {
                isRestorePurchasesSuccessful = true;
            }
            else
            {
                OnTransactionsRestored(false, error);
            }
        });
    }

    //Restore purchase
    private void OnTransactionsRestored(bool success, string msg)
    {
        // Only the success flag reaches listeners; the message is not passed on.
        restoreTransactionsFinishedEvent?.Invoke(success);
    }

    private void OnStoreDisconnected(StoreConnectionFailureDescription description)
    {
        // Only InitializeIAP sets this back to true. After a disconnect, ProductWasPurchased
        // returns false and GetLocalPriceOfIAP returns an empty string.
        initialized = false;
    }

    private void OnProductsFetched(List<Product> products)
    {
    }

    private void OnProductsFetchedFailed(ProductFetchFailed failure) //no connection. 
    {
    }

    public string GetPlayerCurrencyISO()
    {
        var product = m_StoreController.GetProductById(adventProductId);
        return product.metadata.isoCurrencyCode;
    }

    public string GetLocalPriceOfIAP(string productID)
    {
        // Each guard returns an empty string instead of a price: when there is no controller yet,
        // when the store is not initialized, or when the controller does not know the id.
        if (m_StoreController == null) { return string.Empty; }

        if (!IsInitialized) { return string.Empty; }

        var product = m_StoreController.GetProductById(productID);

        if (product == null) { return string.Empty; }

        return product.metadata.localizedPriceString;
    }

    public void Dispose()
    {
        // Returns early if called before the controller exists; otherwise it detaches every
        // handler that InitializeIAP added.
        if (m_StoreController == null)
        {
            return;
        }

        m_StoreController.OnPurchasePending -= OnPurchasePending;
        m_StoreController.OnPurchaseConfirmed -= OnPurchaseConfirmed;
        m_StoreController.OnPurchaseFailed -= OnPurchaseFailed;
        m_StoreController.OnStoreDisconnected -= OnStoreDisconnected;
        m_StoreController.OnProductsFetched -= OnProductsFetched;
        m_StoreController.OnProductsFetchFailed -= OnProductsFetchedFailed;
        m_StoreController.OnPurchasesFetched -= OnPurchasesFetched;
    }

}

/*
 * Runs in-app purchase and restore flows on mobile devices and shows their results in a modal. A
 * single instance survives scene loads. It creates an IAPStore, subscribes to its events, and
 * reacts by unlocking access through AccessControl, syncing receipts through the ReceiptSync
 * component on the same object, and switching the modal's text and buttons. purchaseFlowStarted
 * records that a purchase or restore was started here. The wait and continue views show only while
 * it is set, and the continue view clears it so it appears once per flow.
 */
using System;
using System.Collections.Generic;
using Advent.API.Models.Args;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing.Security;
using UnityEngine.Scripting;
using Advent.API;
using Advent.Core;
using Advent.API.Models;
using UnityEngine.Purchasing;
using TMPro;

namespace Advent.IAP
{
    public class IAP : MonoBehaviour
    {
        #region Modals
        /// <summary>
        /// Set by the first instance to wake on a mobile device. It stays null on other devices
        /// because Awake destroys the object before setup.
        /// </summary>
        private static IAP _instance;
        public static IAP Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool AdventIsPurchased
        {
            get
            {
                // Asks the store on each read, so it requires Initialize to have created iapStore.
                return iapStore.ProductWasPurchased(IAPStore.adventProductId);
            }
        }

        public GameObject IAPFlowParent;

        [SerializeField]
        private GameObject pleaseWaitText;

        [SerializeField]
        private GameObject continueButton;

        [SerializeField]
        private GameObject closeAfterFailButton;

        [SerializeField]
        private TMP_Text subheader;
        #endregion

        #region Implementation
        private ReceiptSync sync;
        public IAPStore iapStore;
        private bool purchaseFlowStarted;

        void Awake()
        {
            // On non-mobile devices the whole object is removed, so no store is created.
            if (!DeviceUtils.isMobileDevice())
            {
                Destroy(gameObject);
                return;
            }

            SingletonSetup();
        }

        void OnDestroy()
        {
            // iapStore is null on a destroyed duplicate or a non-mobile object, since neither ran
            // Initialize.
            if (iapStore != null)
            {
                iapStore.Dispose();
                iapStore.purchaseSucceededEvent -= OnPurchaseSucceeded;
                iapStore.purchaseFailedEvent -= OnPurchaseFailed;
                iapStore.restoreTransactionsStartedEvent -= OnRestorePurchasesStarted;
                iapStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
                iapStore.receiptValidationPurchaseEvent -= OnReceiptValidation;
            }
        }

        void Initialize()
        {
            // ReceiptSync must sit on the same GameObject, because receipt syncing goes through
            // this reference.
            sync = GetComponent<ReceiptSync>();
            iapStore = new IAPStore();
            iapStore.restoreTransactionsStartedEvent += OnRestorePurchasesStarted; //ensure a waiting modal shows on restore
            iapStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            iapStore.purchaseSucceededEvent += OnPurchaseSucceeded;
            iapStore.purchaseFailedEvent += OnPurchaseFailed;
            iapStore.receiptValidationPurchaseEvent += OnReceiptValidation;
        }

        /// <summary>
        /// Sends the receipt to the server and records the unlock locally. It shows the continue
        /// view only if a flow is in progress.
        /// </summary>
        public void OnReceiptValidation(Product product, Order order)
        {
            SyncReceiptWithJanus(product, order);
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.SetLocalDeviceSuccessfullyPurchased();
            ShowContinueToAdventView();
        }

        void SingletonSetup()
        {
            // A second instance destroys itself, so only the first keeps the store and its event
            // handlers.
            if (_instance != null && _instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(this.gameObject);

            Initialize();
        }

        #region Restore Flow

        public void RestorePurchases()
        {
            // Set before the store call so the started event, which shows the wait view, passes
            // the flag check.
            purchaseFlowStarted = true;
            iapStore.RestorePurchases();
        }

        void OnRestorePurchasesStarted()
        {
            ShowPleaseWaitView();
        }

        public void OnRestorePurchasesFinished(bool successful)
        {
            // Cleared first, so a restore never reaches the flag-gated views. The restore views
            // below show regardless of the flag.
            purchaseFlowStarted = false;

            if (successful)
            {
                // A successful restore still unlocks only if the Advent product is among the
                // restored purchases.
                if (AdventIsPurchased)
                {
                    AccessControl.SetFullCalendarExperienceUnlock();
                    ShowRestoreSuccessfulView();
                }
                else
                {
                    ShowRestoreFinishedButNoPurchasesView();
                }
            }
            else
            {
                ShowRestoreFinishedButNoPurchasesView();
            }
        }

        #endregion

        #region Subscribe to Janus

        public void OnProductPurchased(Product product, Order order)
        {
        }

        void SyncReceiptWithJanus(Product product, Order order, bool isRestorePurchase = false)
        {
            // The product number is the last dot-separated part of the product id, so an id ending
            // in ".12" sends "12".
            var splitProductId = IAPStore.adventProductId.Split('.');
            var productNumber = splitProductId[splitProductId.Length - 1]; //last element that contains an integer
           
            // storeSpecificId is passed on to ActivateGift as its item id.
            sync.PostPurchase(product, order, productNumber, product.definition.storeSpecificId, isRestorePurchase);
        }
        #endregion

        #region Purchase Flow
        void OnPurchaseFailed(string productId)
        {
            purchaseFlowStarted = false;
            // Reports the failed product id to analytics before showing the failure view.
            EventManager.instance.DispatchEvent(Analytics.AnalyticsEvents.PurchaseFailed, new Dictionary<string, object> { { "product_id", productId } });
            ShowPurchaseFailedView();
        }

        public void OnPurchaseSucceeded(Product purchasedProduct, Order order)
        {
            // Records the unlock locally. The continue view then shows only if this flow was
            // started here.
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.SetLocalDeviceSuccessfullyPurchased();
            ShowContinueToAdventView();
        }

        public void CloseModal()
        {
            IAPFlowParent.SetActive(false);
        }

        public void OnContinueClicked()
        {
            AccessControl.AdvanceAfterValidation();
        }
        #endregion
        #region Show Modal Views
        public void ShowPleaseWaitView()
        {
            // Shows nothing when no flow is marked as started, for example a store event arriving
            // after the flow already finished.
            if (!purchaseFlowStarted)
            {
                return;
            }

            IAPFlowParent.SetActive(true);
            this.subheader.SetText("Advent Calendar");
            this.pleaseWaitText.SetActive(true);
            this.continueButton.SetActive(false);
            this.closeAfterFailButton.SetActive(false);
        }


        public void ShowContinueToAdventView()
        {
            if (!purchaseFlowStarted)
            {
                return;
            }

            // Clearing the flag makes any second success or validation event for the same flow do
            // nothing.
            purchaseFlowStarted = false;

            IAPFlowParent.SetActive(true);
            subheader.SetText("Advent Calendar Purchased!");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(true);
            closeAfterFailButton.SetActive(false);
        }
        public void ShowPurchaseFailedView()
        {
            IAPFlowParent.SetActive(true);
            subheader.SetText("Purchase failed, please try again.");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(false);
            closeAfterFailButton.SetActive(true);
        }
        public void ShowRestoreFinishedButNoPurchasesView()
        {
            IAPFlowParent.SetActive(true);
            subheader.SetText("No purchases found.");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(false);
            closeAfterFailButton.SetActive(true);
        }
        public void ShowRestoreSuccessfulView()
        {
            IAPFlowParent.SetActive(true);
            subheader.SetText("Purchases restored successfully!");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(true);
            closeAfterFailButton.SetActive(false);
        }
        #endregion
        #endregion
        #region public methods

        public void Purchase(string productId)
        {
            // When the calendar is already unlocked, the store is skipped and the continue view
            // shows at once. The flag is set first because that view checks it.
            if (AccessControl.FullCalendarExperienceUnlocked())
            {
                purchaseFlowStarted = true;
                ShowContinueToAdventView();
                return;
            }

            purchaseFlowStarted = true;
            // The wait view shows before the store call, which later raises the success or failure
            // event.
            ShowPleaseWaitView();
            iapStore.StartPurchase(productId);
        }

        public string GetPlayerCurrencyISO()
        {
            return iapStore.GetPlayerCurrencyISO();
        }

        public string GetLocalPriceOfIAP(string productID)
        {
            return iapStore.GetLocalPriceOfIAP(productID);
        }

        #endregion
    }
}

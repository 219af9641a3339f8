/*
 * Sends a completed store purchase to the backend and then activates the matching gift.
 * PostPurchase returns at once when there is no OAuth token. Otherwise it starts an async sequence
 * that posts a multipart form with price, currency, product number, and any receipt and signature
 * taken from the order. When that post succeeds, the line item id is read from the response's
 * Location header and passed to ActivateGift along with the order's transaction id and the item
 * id. The serializable classes at the end mirror the receipt JSON for JsonUtility.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.API.Models.Args;
using UnityEngine;
using UnityEngine.Networking;
using Advent.API;
using UnityEngine.Purchasing;
using Advent;
using System.Collections;

namespace Advent.IAP
{
    public class ReceiptSync : MonoBehaviour
    {
        /// <summary>
        /// Set as a side effect of ParseProductForReceipt and read right after it in postPurchase.
        /// It keeps its value from an earlier purchase when a later parse sets none.
        /// </summary>
        private string Appstore_signature;
        private string AndroidOrderID;

        public void PostPurchase(Product product, Order order, string productNumber, string playfabItemId, bool isRestore = false)
        {
            if (string.IsNullOrEmpty(AGIApiManager.Instance.GetOAuthToken()))
            {
                return;
            }
            postPurchase(product, order, productNumber, playfabItemId, isRestore);
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it, and it keeps running across
        /// frames after PostPurchase returns.
        /// </summary>
        async void postPurchase(Product product, Order order, string productNumber, string playfabItemId, bool isRestore = false)
        {
            // A restore reports a price of "0.00". Otherwise the product's localized price is sent
            // as text.
            var info = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("price", isRestore ? "0.00" : product.metadata.localizedPrice.ToString()),
                    new MultipartFormDataSection("currency", product.metadata.isoCurrencyCode),
                    new MultipartFormDataSection("product_number", productNumber)
                };

            // Must run before the signature check below, because it fills Appstore_signature.
            var receipt = ParseProductForReceipt(product, order);
            if (!string.IsNullOrEmpty(receipt))
            {
                info.Add(new MultipartFormDataSection("appstore_receipt", receipt));
            }

            if (!string.IsNullOrEmpty(Appstore_signature))
            {
                Debug.Log("[IAP Receipt Sync] Appstore Signature found.");
                info.Add(new MultipartFormDataSection("appstore_signature", Appstore_signature));
            }

            Debug.Log("[IAP Receipt Sync] Posting Purchase: " + "price: " + product.metadata.localizedPrice.ToString() + ", currency: " + product.metadata.isoCurrencyCode + ", product: "
            + productNumber + ", appStoreReciept present: " + !string.IsNullOrEmpty(receipt));

            // Post the Purchase to Janus
            var result = await AGIApiManager.Instance.UserService.PostPurchase(info);

            // If Success, the response contains the line item id
            if (result.IsSuccess)
            {
                Debug.Log("[IAP Receipt Sync] Post Purchase Successfull!");
                var transactionId = ParseProductForTransactionId(order);
                // The gift call uses this id. An empty string is passed on if the Location header
                // has no line_item_id.
                var lineItemId = ParseLocationForLineItemId(result.Headers.Location);

                Debug.Log("[IAP Receipt Sync] TransactionID: " + transactionId + ", LineItemID: " + lineItemId);

                // Post the confirmation to Janus that the gift was claimed
                var giftActivationResult = await AGIApiManager.Instance.UserService.ActivateGift(lineItemId, transactionId, playfabItemId);

                // Both handlers for the activation result currently have empty bodies.
                if (giftActivationResult.IsSuccess)
                {
                    onPostGiftActivationsSuccess(giftActivationResult.Data);
                }
                else
                {
                    onPostGiftActivationsError(giftActivationResult.ErrorType, giftActivationResult.ErrorMessage);
                }
            }
        }

        private string ParseProductForTransactionId(Order order)
        {
            return order.Info.TransactionID;
        }

        private string ParseProductForReceipt(Product product, Order order)
        {
            // On the Apple path only the JWS string is kept, as the signature. This path returns
            // an empty receipt, so the form carries appstore_signature without appstore_receipt.
            if (!string.IsNullOrEmpty(order.Info.Apple?.jwsRepresentation))
            {
                Appstore_signature = order.Info.Apple?.jwsRepresentation;
            }
            else
            {
                // Otherwise the order's receipt is JSON whose Payload field is itself JSON.
                // Payload's json field is returned as the receipt, and its signature is kept as
                // the store signature.
                var receipt = JsonUtility.FromJson<Receipt>(order.Info.Receipt);
                if (receipt != null && !string.IsNullOrEmpty(receipt.Payload))
                {
                    var googlePayload = JsonUtility.FromJson<GooglePayload>(receipt.Payload);
                    Appstore_signature = googlePayload.signature;

                    var googleReceipt = JsonUtility.FromJson<GoogleReceipt>(googlePayload.json);
                    AndroidOrderID = googleReceipt.orderId;

                    return googlePayload.json;
                }
            }

            Debug.LogWarning("[IAP Receipt Sync] Could not find payload in receipt.");
            return string.Empty;
        }

        // Used privately to parse an IAP Product
        private string ParseProductForAppstoreSignature(Product product)
        {
            // Decodes product.receipt with MiniJson and returns the Payload's signature, or an
            // empty string if either level lacks it.
            Hashtable receiptWrapper = MiniJson.JsonDecode(product.receipt) as Hashtable;

            if (receiptWrapper.ContainsKey("Payload"))
            {
                Hashtable payloadWrapper = MiniJson.JsonDecode(receiptWrapper["Payload"] as string) as Hashtable;
                if (payloadWrapper == null)
                {
                    return string.Empty;
                }

                // Signature Is only Available on Google
                if (payloadWrapper.ContainsKey("signature"))
                {
                    return payloadWrapper["signature"] as string;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Used to parse the target url when reedeeming a gift
        /// </summary>
        /// <param name="url">The place that meta data is contained, since this isnt a json response, it needs to be parsed a little differently</param>
        /// <returns>the line item id, or an empty string if none is present</returns>
        private string ParseLocationForLineItemId(string url)
        {
            // Everything after the first '?' is split into key=value pairs; with no '?', IndexOf
            // gives -1 and the whole string is parsed. Pairs without '=' are dropped, and a
            // repeated key makes ToDictionary throw. For example, "/items?line_item_id=42&x=1"
            // gives "42".
            var queryString = (url ?? "").Substring((url ?? "").IndexOf('?') + 1).Split('&')
                .Select(q => q.Split('='))
                .Where(q => q.Length > 1)
                .ToDictionary(
                    k => k[0],
                    v => v[1]);

            if (queryString.ContainsKey("line_item_id"))
                return queryString["line_item_id"];

            return string.Empty;
        }

        private void onPostGiftActivationsSuccess(string data)
        {
        }

        private void onPostGiftActivationsError(string errorType, string errorMessage)
        {
        }
    }

    /// <summary>
    /// Field names match the JSON keys because JsonUtility maps public fields by name. Only Payload
    /// is read here.
    /// </summary>
    [System.Serializable]
    public class Receipt
    {
        public string Payload;
        public string Store;
        public string TransactionID;
    }

    [System.Serializable]   //JsonUtility serialization so *public*
    public class GooglePayload
    {
        public string json;
        public string signature;
    }

    [System.Serializable]
    public class GoogleReceipt
    {
        /// <summary>
        /// Only orderId is mapped, and JsonUtility ignores the other keys.
        /// </summary>
        public string orderId;
    }
}

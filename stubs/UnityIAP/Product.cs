// Stand-in for Unity IAP 5's product types (UnityEngine.Purchasing): a product's definition and its store metadata.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        /// <summary>
        /// Unlike Unity IAP's ProductMetadata, which also carries a localized title and
        /// description, this stub keeps only the price string, the price and the ISO currency code.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, decimal price, string currencyCode)
        {
            localizedPriceString = priceString; localizedPrice = price; isoCurrencyCode = currencyCode;
        }
        public string localizedPriceString { get; }
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>Unity's legacy receipt of the product: the stand-in store keeps none.</summary>
        public string receipt => null;
    }

    /// <summary>Why the products could not be fetched.</summary>
    public class ProductFetchFailed
    {
        public ProductFetchFailed(List<ProductDefinition> failedFetchProducts, string failureReason) { FailedFetchProducts = failedFetchProducts; FailureReason = failureReason; }
        public List<ProductDefinition> FailedFetchProducts { get; }
        public string FailureReason { get; }
    }

    public class StoreConnectionFailureDescription
    {
        public StoreConnectionFailureDescription(string message) { this.message = message; }
        public string message { get; }
    }
}

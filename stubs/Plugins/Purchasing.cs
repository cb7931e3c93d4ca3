// Stand-in for Unity IAP (UnityEngine.Purchasing) and the codeless IAP button's store manager
// (IAPButtonStoreManager, nested in the class UnityEngine.Purchasing.IAPButton). The store is initialised with the
// products the host registers, each with a price string. A purchase is always declined
// (PaymentDeclined); only a test's own call to PayNextPurchase makes the next one pay.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    /// <summary>The codeless IAP button; the game reaches only its store manager.</summary>
    public class IAPButton
    {
        public class IAPButtonStoreManager
        {
            private static IAPButtonStoreManager instance;
            private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
            private bool payNext;

            public static IAPButtonStoreManager Instance { get { return instance ?? (instance = new IAPButtonStoreManager()); } }

            /// <summary>Non-null once initialised: the stand-in is always initialised.</summary>
            public object StoreController { get; } = new object();
            public object ExtensionProvider { get; } = new object();

            public Product GetProduct(string productId)
            {
                return productId != null && products.TryGetValue(productId, out Product p) ? p : null;
            }

            /// <summary>The catalogue, as the scene's IAP catalog gives it.</summary>
            public void AddProduct(string productId, ProductType type, string price)
            {
                products[productId] = new Product
                {
                    definition = new ProductDefinition { id = productId, type = type },
                    metadata = new ProductMetadata { localizedPriceString = price },
                    availableToPurchase = true,
                };
            }

            /// <summary>Asks the store for a product, as an IAP button does; the answer goes to one of the two callbacks.</summary>
            public void InitiatePurchase(string productId, Action<Product> onPurchaseComplete, Action<Product, PurchaseFailureReason> onPurchaseFailed)
            {
                Product product = GetProduct(productId);
                if (product == null)
                {
                    Engine.Record("Store", "purchase " + productId + " -> ProductUnavailable");
                    onPurchaseFailed(new Product { definition = new ProductDefinition { id = productId } }, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                bool pay = payNext;
                payNext = false;
                Engine.Record("Store", "purchase " + productId + (pay ? " -> paid" : " -> PaymentDeclined"));
                if (pay)
                    onPurchaseComplete(product);
                else
                    onPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            /// <summary>For a test's own call only: the next purchase is paid.</summary>
            public void PayNextPurchase() { payNext = true; }

            internal static void ResetStandIn() { instance = null; }
        }
    }
}

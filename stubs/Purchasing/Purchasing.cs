// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test makes it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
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
        Unknown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// The store's product details. The stand-in store knows no prices: the price is zero and the
    /// strings are empty.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = string.Empty;
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition definition in definitions)
            {
                byId[definition.id] = new Product(definition);
            }
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The purchasing modules are ignored, and every builder leads to the same test store.
            // Unity IAP picks the real store from the module.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Initializes the stand-in store with the builder's products; the listener hears of it at
        /// once.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unity IAP initializes asynchronously, so OnInitialized or OnInitializeFailed arrives
            // later. Here OnInitialized is always called at once, and initialization never fails.
            TestStore.Open(listener, builder.products);
        }
    }

    /// <summary>
    /// The stand-in store behind UnityPurchasing. A purchase fails with PaymentDeclined unless a
    /// test has called SetPaying(true); a paid purchase gets a receipt of the "fake" store and goes
    /// through the listener's ProcessPurchase.
    /// </summary>
    public sealed class TestStore : IStoreController, IExtensionProvider
    {
        private static bool paying;

        private readonly IStoreListener listener;

        private TestStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions);
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// For tests only: makes every later purchase pay (true) or fail unpaid again (false).
        /// </summary>
        public static void SetPaying(bool pay)
        {
            paying = pay;
        }

        internal static void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            TestStore store = new TestStore(listener, definitions);
            Debug.Log("Store: initialized with " + definitions.Count + " products");
            listener.OnInitialized(store, store);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Debug.Log("Store: unknown product " + productId);
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
                return;
            }

            if (paying == false)
            {
                Debug.Log("Store: purchase of " + productId + " declined (unpaid)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
            Debug.Log("Store: purchase of " + productId + " paid, transaction " + product.transactionID);
            // The returned PurchaseProcessingResult is ignored, so Pending changes nothing here.
            // Unity IAP keeps a pending purchase open and delivers it again until
            // ConfirmPendingPurchase is called, and this stub's controller has no such method.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}

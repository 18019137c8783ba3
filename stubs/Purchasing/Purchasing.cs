// Stand-in for Unity IAP: products from the builder, prices from catalogue.json; purchases answer unpaid unless a test approves one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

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

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var store = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
            products.Add(new ProductDefinition(id, storeIDs.ids.TryGetValue(store, out var sid) ? sid : id, type));
            return this;
        }
    }

    // Store name -> store-specific product id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var s in stores)
            {
                ids[s] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class UnityPurchasing
    {
        internal static bool approveNext;

        static UnityPurchasing()
        {
            Engine.Resetters.Add(() => approveNext = false);
        }

        // Test hook: the next InitiatePurchase is paid (ProcessPurchase) instead of cancelled.
        public static void ApproveNextPurchaseForTest() => approveNext = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var prices = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
            var products = builder.products.Select(d => new Product(d, prices.TryGetValue(d.id, out var p) ? p : "")).ToArray();
            // Unity IAP learns availability from the store's reply, but here an id without a
            // non-empty price in catalogue.json counts as unavailable, and if none is available
            // OnInitialized is never called.
            if (!products.Any(p => p.availableToPurchase))
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new Store(listener, new ProductCollection(products));
            // OnInitialized, like OnInitializeFailed above, runs synchronously inside Initialize,
            // whereas Unity IAP reports either one later, once the store has answered.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (!product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (approveNext)
                {
                    approveNext = false;
                    // The result of ProcessPurchase is ignored, so returning Pending has no later
                    // effect here, whereas Unity IAP keeps redelivering such a purchase until it
                    // is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            /// <summary>
            /// Reports success at once without calling ProcessPurchase, whereas an Apple restore
            /// through Unity IAP first replays earlier non-consumable purchases through
            /// ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString) => this.localizedPriceString = localizedPriceString;

        public string localizedPriceString { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, string price)
        {
            this.definition = definition;
            metadata = new ProductMetadata(price);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => metadata.localizedPriceString != "";
    }

    public class ProductCollection
    {
        private readonly Product[] all;

        public ProductCollection(Product[] all) => this.all = all;

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id || p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

        public Product purchasedProduct { get; }
    }
}

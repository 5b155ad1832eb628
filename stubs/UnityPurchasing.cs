// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service whose store has its own price
// tiers and answers every purchase unpaid, unless a test switches it to paid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class WinRT { public const string Name = "WinRT"; }

    // Store-specific ids of a product, by store name.
    public class IDs : IEnumerable
    {
        internal Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, string store) { m_Ids[store] = id; }

        IEnumerator IEnumerable.GetEnumerator() { return m_Ids.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
        public ProductMetadata metadata;
    }

    public class ProductCollection
    {
        public Product[] all;

        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public T Configure<T>() { return (T)(object)this; }

        // The stand-in store signs no receipts, so the key is not checked.
        void IGooglePlayConfiguration.SetPublicKey(string key) { }

        public void AddProduct(string id, ProductType type, IDs storeIds)
        {
            string storeId;
            // Only the GooglePlay id is used as the store id, whatever store is running, unlike
            // Unity IAP, which picks the id for the current store.
            if (!storeIds.m_Ids.TryGetValue(GooglePlay.Name, out storeId))
                storeId = id;
            m_Products.Add(new ProductDefinition { id = id, storeSpecificId = storeId, type = type });
        }
    }

    public static class UnityPurchasing
    {
        // Switched on only by tests: purchases then go through as paid.
        internal static bool Paid;

        // The store's own price tiers, given to products in the order they were added.
        static readonly string[] k_Prices = { "$0.99", "$1.99", "$4.99", "$9.99", "$14.99", "$29.99", "$49.99" };
        static Store s_Store;

        class Store : MonoBehaviour, IStoreController, IExtensionProvider
        {
            internal IStoreListener m_Listener;
            internal Queue<Action> m_Jobs = new Queue<Action>();
            public ProductCollection products { get; internal set; }

            void Update()
            {
                while (m_Jobs.Count > 0)
                    m_Jobs.Dequeue()();
            }

            public void InitiatePurchase(Product product)
            {
                IStoreListener listener = m_Listener;
                m_Jobs.Enqueue(() =>
                {
                    // The result of ProcessPurchase is ignored, so a Pending answer is never kept
                    // or sent again, unlike Unity IAP.
                    if (Paid)
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }

        static UnityPurchasing()
        {
            Host.OnReset += () =>
            {
                Paid = false;
                s_Store = null;
            };
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (s_Store == null)
            {
                GameObject go = new GameObject("UnityPurchasing");
                Object.DontDestroyOnLoad(go);
                s_Store = go.AddComponent<Store>();
            }
            Store store = s_Store;
            Product[] all = new Product[builder.m_Products.Count];
            for (int i = 0; i < all.Length; i++)
            {
                // Products past the seventh get no price and are not available to buy.
                bool priced = i < k_Prices.Length;
                all[i] = new Product { definition = builder.m_Products[i], availableToPurchase = priced, metadata = new ProductMetadata { localizedPriceString = priced ? k_Prices[i] : "" } };
            }
            // OnInitialized is sent even with no products, where Unity IAP reports
            // OnInitializeFailed.
            store.m_Jobs.Enqueue(() =>
            {
                store.m_Listener = listener;
                store.products = new ProductCollection { all = all };
                listener.OnInitialized(store, store);
            });
        }
    }
}

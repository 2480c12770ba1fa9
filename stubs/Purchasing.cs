// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase and restore as unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>For tests only: PayNextPurchase makes the next InitiatePurchase paid, then clears.</summary>
    public static class StoreHost
    {
        public static bool PayNextPurchase;
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product gets this same fixed price and currency.
        /// </summary>
        public decimal localizedPrice = 0.99m;
        public string isoCurrencyCode = "USD";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public string receipt;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = new Product { definition = new ProductDefinition { id = id } };
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("Store: initialized with " + builder.products.Count + " products");
            Store store = new Store { listener = listener, products = builder.products };
            // OnInitialized runs before Initialize returns; Unity IAP initializes asynchronously.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        internal IStoreListener listener;
        internal Dictionary<string, Product> products;

        public void InitiatePurchase(string productId)
        {
            // An id that was never added throws KeyNotFoundException here, while Unity IAP reports
            // an unknown product through OnPurchaseFailed.
            Product product = products[productId];
            bool paid = StoreHost.PayNextPurchase;
            Debug.Log("Store: purchase " + productId + (paid ? ": paid" : ": not paid"));
            if (!paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            StoreHost.PayNextPurchase = false;
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid() + "\"}";
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store: restore, nothing to restore");
            // Always reports success without replaying any purchase through ProcessPurchase,
            // whereas a real restore replays owned non-consumables.
            callback(true);
        }
    }
}

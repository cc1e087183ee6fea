// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension, .Security), written for this project.
// UnityPurchasing.Initialize answers OnInitialized at once with every product the builder was given, all available.
// The store answers unpaid: InitiatePurchase ends in OnPurchaseFailed(product, PaymentDeclined), unless a test has
// set UnityStandIn.Host.StorePays = true; then the listener's ProcessPurchase gets the product.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;
using UnityStandIn;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
    }
}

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

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true in this stub, while in Unity IAP it depends on what the store reports for
        /// the product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products)
        {
            m_Products = products;
        }

        public Product[] all => m_Products.ToArray();

        public Product WithID(string id) => m_Products.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// The modules are ignored here, while Unity IAP uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.definition.id == id);
            products.Add(new Product(new ProductDefinition(id, type)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Unlike Unity IAP, where initialization finishes later, this stub calls OnInitialized
        /// before Initialize returns, so the listener already holds the store controller when the
        /// call comes back.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, new ProductCollection(new List<Product>(builder.products)));
            listener.OnInitialized(store, store);
        }
    }

    internal sealed class StandInStore : IStoreController, IExtensionProvider
    {
        internal static bool pays;
        readonly IStoreListener m_Listener;

        static StandInStore()
        {
            Host.Resetting += () => pays = false;
        }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            m_Listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!pays)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            if (product.definition.type != ProductType.Consumable)
            {
                product.hasReceipt = true;
            }
            // The returned PurchaseProcessingResult is dropped, so Pending leaves nothing waiting
            // for confirmation, unlike Unity IAP.
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}

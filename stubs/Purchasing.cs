// Stand-in for Unity IAP (UnityEngine.Purchasing): products initialise, every purchase answers unpaid unless a test lets the next one through.
using System;
using System.Collections.Generic;
using System.Linq;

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

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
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

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
            metadata = new ProductMetadata(definition.id);
        }

        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public ProductMetadata metadata { get; private set; }
    }

    // The store's texts for a product: this store has no price list, so the title is the id and the price is empty.
    public class ProductMetadata
    {
        internal ProductMetadata(string title)
        {
            localizedTitle = title;
            localizedPriceString = "";
        }

        public string localizedTitle { get; private set; }
        public string localizedPriceString { get; private set; }
    }

    public class ProductCollection
    {
        List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Ignores the modules passed in; in Unity IAP they decide which store the builder
            // targets.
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
        static bool approveNext;

        // An approval not used by one launch does not carry into the next.
        static UnityPurchasing()
        {
            Host.AddResetAction(() => approveNext = false);
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Calls OnInitialized before Initialize returns and never OnInitializeFailed; in Unity
            // IAP initialisation finishes later, once the store answers, and can fail.
            Store store = new Store(listener, builder.products.Select(d => new Product(d)).ToList());
            Host.Record("Purchasing", "initialized: " + string.Join(", ", builder.products.Select(d => d.id)));
            listener.OnInitialized(store, store);
        }

        // Test control: lets the next purchase through as paid (one purchase only).
        public static void ApproveNextPurchaseForTest()
        {
            approveNext = true;
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            IStoreListener listener;

            public Store(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (approveNext)
                {
                    approveNext = false;
                    Host.Record("Purchasing", "purchase " + product.definition.id + ": paid");
                    // The listener's Complete or Pending answer is dropped here; in Unity IAP a
                    // Pending purchase stays open and is delivered again until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Host.Record("Purchasing", "purchase " + product.definition.id + ": declined (unpaid)");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Replays no earlier purchases; on Apple stores Unity IAP delivers each restored
                // purchase through ProcessPurchase before the callback.
                Host.Record("Purchasing", "restore transactions: nothing to restore");
                callback(true);
            }
        }
    }
}

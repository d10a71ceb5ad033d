// Stand-in for Unity IAP, the billing service (UnityEngine.Purchasing): a test store that
// initializes with the configured products at a fixed price and refuses every purchase (unpaid).
// No product has a receipt; only a test's own StandInStore.CompletePurchase call completes one.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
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

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    // The product list the game asks the store for.
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module is ignored in this stub, while Unity IAP configures its store from the
        /// modules it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Exists(product => product.id == id))
            {
                products.Add(new ProductDefinition(id, type));
            }
            return this;
        }
    }

    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] all;

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        // The test store's fixed price for every product.
        internal const string PriceString = "$0.99";

        // The store opened by the last Initialize (null before, or after ResetState).
        internal static StandInStoreController store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(PriceString)));
            }
            var opened = new StandInStoreController(listener, new ProductCollection(products.ToArray()));
            store = opened;
            // Initialization succeeds one frame later even with no products, where Unity IAP would
            // call OnInitializeFailed with NoProductsAvailable; if another Initialize has replaced
            // store by then, this callback does nothing.
            Engine.Schedule(0f, () =>
            {
                if (store != opened)
                {
                    return;
                }
                Debug.Log("[billing] initialized with " + products.Count + " products");
                listener.OnInitialized(opened, new StandInExtensionProvider());
            });
        }

        internal static void ResetState()
        {
            store = null;
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider
    {
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener listener;

        public StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        // Every purchase is refused, one frame later: nobody pays here.
        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            PurchaseFailureReason reason = PurchaseFailureReason.PaymentDeclined;
            if (product == null)
            {
                product = new Product(new ProductDefinition(productId, ProductType.Consumable), null);
                reason = PurchaseFailureReason.ProductUnavailable;
            }
            Engine.Schedule(0f, () =>
            {
                if (UnityPurchasing.store != this)
                {
                    return;
                }
                if (reason == PurchaseFailureReason.ProductUnavailable)
                {
                    Debug.Log("[billing] purchase of " + productId + " refused: unknown product");
                }
                else
                {
                    Debug.Log("[billing] purchase of " + productId + " refused: unpaid");
                }
                listener.OnPurchaseFailed(product, reason);
            });
        }

        // A paid purchase: the product gets a receipt and the game processes it.
        internal void CompletePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Debug.Log("[billing] cannot complete " + productId + ": unknown product");
                return;
            }
            product.hasReceipt = true;
            Debug.Log("[billing] purchase of " + productId + " completed");
            // The returned result is ignored: a Pending answer is neither kept nor delivered
            // again, whereas Unity IAP keeps pending purchases until they are confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    // The test's side of the store: completes a purchase as if the player had paid.
    public static class StandInStore
    {
        public static void CompletePurchase(string productId)
        {
            if (UnityPurchasing.store == null)
            {
                Debug.Log("[billing] cannot complete " + productId + ": purchasing not initialized");
                return;
            }
            UnityPurchasing.store.CompletePurchase(productId);
        }
    }
}

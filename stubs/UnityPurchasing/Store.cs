// Stand-in for Unity IAP's store (UnityEngine.Purchasing): a local store that sells the catalog's products and is paid only for what the host marks paid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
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

    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        CloudMoolah,
        SamsungApps,
        fake
    }

    public enum FakeStoreUIMode
    {
        Default,
        StandardUser,
        DeveloperUser
    }

    public enum RestoreTransactionIDState
    {
        NoTransactionRestore,
        RestoreSucceed,
        RestoreFailed,
        NotKnown
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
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
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface ISamsungAppsExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IMicrosoftExtensions : IStoreExtension
    {
        void RestoreTransactions();
    }

    public interface IMoolahExtension : IStoreExtension
    {
        void RestoreTransactionID(Action<RestoreTransactionIDState> result);
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        /// <summary>
        /// Always fake in this stub, while Unity's module reports the store the build targets.
        /// </summary>
        public AppStore appStore { get { return AppStore.fake; } }

        public static StandardPurchasingModule Instance()
        {
            return instance ?? (instance = new StandardPurchasingModule());
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module is ignored here, while Unity's builder takes its store configuration from it.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (ProductCatalogItem item in catalog.allProducts)
            {
                builder.AddProduct(item.id, item.type);
            }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers at once: the listener gets a store with the builder's products, their texts and prices from the catalog.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            FakeStore store = new FakeStore(listener, builder.products, ProductCatalog.LoadDefaultCatalog());
            listener.OnInitialized(store, store);
        }
    }

    internal class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions, IMicrosoftExtensions, IMoolahExtension
    {
        private readonly IStoreListener listener;
        private readonly List<Product> all = new List<Product>();

        public FakeStore(IStoreListener listener, List<ProductDefinition> definitions, ProductCatalog catalog)
        {
            this.listener = listener;
            foreach (ProductDefinition definition in definitions)
            {
                ProductCatalogItem item = null;
                foreach (ProductCatalogItem i in catalog.allProducts)
                {
                    if (i.id == definition.id)
                    {
                        item = i;
                    }
                }

                decimal price = item == null ? 0m : (decimal)item.googlePrice.num;
                // Unlike Unity, where metadata comes from the store's localized listing, the
                // title, description and price come from the default catalog, matched by id, with
                // a fixed "$" and "USD". A googlePrice.num of 0.99 gives "$0.99". A definition
                // with no catalog entry gets "$0.00" and its id as title.
                Product product = new Product(definition, new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture),
                    item == null ? definition.id : item.defaultDescription.title, item == null ? "" : item.defaultDescription.description, "USD", price));
                StandIn.EngineHost.purchaseReceipts.TryGetValue(definition.id, out string receipt);
                product.receipt = definition.type == ProductType.Consumable ? null : receipt;
                all.Add(product);
            }
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("", "", "", "", 0m)), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (product.definition.type != ProductType.Consumable && product.hasReceipt)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                return;
            }
            if (!StandIn.EngineHost.paidProducts.Contains(productId))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
            StandIn.EngineHost.purchaseReceipts[productId] = product.receipt;
            // The PurchaseProcessingResult returned is ignored here. In Unity, Pending leaves the
            // transaction open until ConfirmPendingPurchase, and it is delivered again at the next
            // initialization.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>
        /// Hands the paid non-consumables to ProcessPurchase again; nothing unpaid is found.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Restore();
            callback(true);
        }

        public void RestoreTransactions()
        {
            Restore();
        }

        public void RestoreTransactionID(Action<RestoreTransactionIDState> result)
        {
            result(Restore() ? RestoreTransactionIDState.RestoreSucceed : RestoreTransactionIDState.NoTransactionRestore);
        }

        private bool Restore()
        {
            bool found = false;
            foreach (Product product in all)
            {
                if (product.definition.type != ProductType.Consumable && product.hasReceipt)
                {
                    found = true;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            return found;
        }
    }
}

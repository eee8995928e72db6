// Stand-in for Unity IAP's products and product catalog (UnityEngine.Purchasing).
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

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product[] all { get { return products.ToArray(); } }

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    [Serializable]
    public class LocalizedProductDescription
    {
        public string title;
        public string description;
    }

    [Serializable]
    public class Price
    {
        public double num;
    }

    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public LocalizedProductDescription defaultDescription = new LocalizedProductDescription();
        public Price googlePrice = new Price();
    }

    /// <summary>
    /// The game's product list, read from Resources/IAPProductCatalog.json.
    /// </summary>
    [Serializable]
    public class ProductCatalog
    {
        [SerializeField] private List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts { get { return products; } }

        public static ProductCatalog LoadDefaultCatalog()
        {
            TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null ? new ProductCatalog() : JsonUtility.FromJson<ProductCatalog>(asset.text);
        }
    }
}

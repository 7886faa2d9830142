// Stand-in for Unity IAP (UnityEngine.Purchasing): a plain stand-in for the billing service,
// written for this project, not the vendor's code. Nothing reaches a store: every purchase is
// declined, no product is owned and there are no prices. Only a test's own call
// (StandInStore.MarkOwned) can make a product owned.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public string receipt { get { return StandInStore.ReceiptOf(definition.id); } }
        public bool hasReceipt { get { return receipt != null; } }

        public Product(string id, ProductType type)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id, type = type };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        public ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The stand-in store: the controller and extension provider that Initialize hands
    /// over. It answers every purchase unpaid.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();
        readonly IStoreListener listener;
        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        internal static string ReceiptOf(string productId)
        {
            string r;
            return receipts.TryGetValue(productId, out r) ? r : null;
        }

        /// <summary>TEST-ONLY: marks a product as owned, so its Product has hasReceipt true and a
        /// Google Play style receipt. The game never calls this.</summary>
        public static void MarkOwned(string productId)
        {
            string purchase = JsonConvert.SerializeObject(new
            {
                orderId = "GPA.STANDIN-" + productId,
                packageName = "standin.idlegame",
                productId = productId,
                purchaseTime = 0,
                purchaseState = 0,
                purchaseToken = "standin-token-" + productId
            });
            string payload = JsonConvert.SerializeObject(new { json = purchase, signature = "standin-signature" });
            receipts[productId] = JsonConvert.SerializeObject(new
            {
                Store = "GooglePlay",
                TransactionID = "GPA.STANDIN-" + productId,
                Payload = payload
            });
        }

        /// <summary>TEST-ONLY: forgets every product marked owned.</summary>
        public static void Reset() { receipts.Clear(); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Purchaser imports this namespace and calls nothing in it. A namespace with no type does not
    // exist in a referenced assembly, so it holds one internal marker type.
    internal static class Marker { }
}

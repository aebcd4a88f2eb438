// Stand-in for Unity IAP (UnityEngine.Purchasing): no app store; a purchase answers unpaid unless a test paid for it.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition;

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class Store
    {
        static bool payNext;

        /// <summary>Tests only: the next purchase is paid and confirmed.</summary>
        public static void PayNextPurchaseForTest()
        {
            payNext = true;
        }

        public static void InitiatePurchase(string productId, System.Action<PurchaseEventArgs> onConfirmed)
        {
            if (!payNext)
            {
                Debug.Log("Purchase of " + productId + " failed: unpaid");
                return;
            }
            payNext = false;
            onConfirmed(new PurchaseEventArgs(new Product(new ProductDefinition(productId))));
        }

        internal static void Clear()
        {
            payNext = false;
        }
    }
}

/*
 * Connects store purchase events to the shop's effects for one pending item at a time. The static
 * Buy methods record the item before asking PurchaseManager to buy its code. The handler,
 * subscribed to both purchase events, runs the effects only when the purchased id matches that
 * recorded item.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class InAppPurchase : MonoBehaviour {
    
	public static InAppPurchase instance = null;
    /// <summary>
    /// The single pending purchase; a new Buy call replaces it.
    /// </summary>
    private ShopItem curItem = null;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Consumable and non-consumable results share one handler, because matching is done by
        // product id.
        PurchaseManager.OnPurchaseNonConsumable+=PurchaseManager_OnPurchaseNonConsumable;
        PurchaseManager.OnPurchaseConsumable+=PurchaseManager_OnPurchaseNonConsumable;
    }
    void OnDestroy()
    {
        PurchaseManager.OnPurchaseNonConsumable-=PurchaseManager_OnPurchaseNonConsumable;
        PurchaseManager.OnPurchaseConsumable-=PurchaseManager_OnPurchaseNonConsumable;
    }
    void PurchaseManager_OnPurchaseNonConsumable (UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        if (curItem == null || curItem.product == null)
        {
            return;
        }
        if (args == null || args.purchasedProduct == null || args.purchasedProduct.definition == null
            || args.purchasedProduct.definition.id != curItem.product.inAppCode)
        {
            return;
        }
        ShopItem purchasedItem = curItem;
        // Cleared before the effects run, so a repeated event for the same id is ignored.
        curItem = null;
        purchasedItem.SuccessPurchase();
        InApp.instance.BuyItemForMoney(purchasedItem);
    }
    public static void BuyConsumable (ShopItem item)
    {
        if (item.product == null)
        {
            return;
        }
        string prodCode = item.product.inAppCode;
        // Must be set before the store request, because the result handler compares against it.
        instance.curItem = item;
        PurchaseManager.instance.BuyConsumable (prodCode);
    }
    public static void BuyNonConsumable (ShopItem item)
    {
        
        if (item.product == null)
        {
            return;
        }
        string prodCode = item.product.inAppCode;
        instance.curItem = item;
        PurchaseManager.instance.BuyNonConsumable (prodCode);
        
    }
}

using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public ShopProduct product;

    public void SuccessPurchase()
    {
        product.proceedPurchase();
    }
}

using System.Collections.Generic;
using UnityEngine;

public class ShopBase : MonoBehaviour
{
    public static ShopBase inst = null;
    public ShopProduct[] products;

    void Awake()
    {
        CreateSingleton();
    }

    void CreateSingleton()
    {
        if (inst == null)
        {
            inst = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void cleanProductsFromPlayerPrefs()
    {
        foreach (ShopProduct product in products)
        {
            PlayerPrefs.DeleteKey(product.inAppCode);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A random product not bought yet (stage 0); null when every product is bought.
    /// </summary>
    public ShopProduct GetRandomToBuy()
    {
        List<ShopProduct> notBought = new List<ShopProduct>();
        foreach (ShopProduct product in products)
        {
            if (product.ProductStage == 0)
                notBought.Add(product);
        }
        if (notBought.Count == 0)
            return null;

        return notBought[Random.Range(0, notBought.Count)];
    }
}

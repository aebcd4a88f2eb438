using UnityEngine;

public class ShopScreen : MonoBehaviour
{
    public static ShopScreen instance = null;
    public ShopItem[] items;

    void Awake()
    {
        CreateSingleton();
    }

    void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void showCategory(ShopCategoryType category)
    {
        foreach (ShopItem item in items)
        {
            item.gameObject.SetActive(item.product.category == category);
        }
    }
}

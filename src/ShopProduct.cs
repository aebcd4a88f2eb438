using UnityEngine;

/// <summary>
/// A shop product. The stage reached is saved in PlayerPrefs under inAppCode.
/// </summary>
[CreateAssetMenu]
public class ShopProduct : ScriptableObject
{
    public Product product;
    public ShopCategoryType category;
    public PuchaseType purchase;
    public string inAppCode;
    public Stage[] stages;

    [System.Serializable]
    public class Stage
    {
        public int price;
    }

    public int ProductStage
    {
        get { return PlayerPrefs.GetInt(inAppCode, 0); }
    }

    public void proceedPurchase()
    {
        PlayerPrefs.SetInt(inAppCode, ProductStage + 1);
        PlayerPrefs.Save();
    }
}

using UnityEngine;

/// <summary>
/// Asks the store for purchases. The matching event is raised only when the store confirms one.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    public static PurchaseManager instance = null;

    public delegate void PurchaseEvent(UnityEngine.Purchasing.PurchaseEventArgs args);
    public static event PurchaseEvent OnPurchaseNonConsumable;
    public static event PurchaseEvent OnPurchaseConsumable;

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

    public void BuyNonConsumable(string productId)
    {
        UnityEngine.Purchasing.Store.InitiatePurchase(productId, ConfirmedNonConsumable);
    }

    public void BuyConsumable(string productId)
    {
        UnityEngine.Purchasing.Store.InitiatePurchase(productId, ConfirmedConsumable);
    }

    void ConfirmedNonConsumable(UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        if (OnPurchaseNonConsumable != null)
            OnPurchaseNonConsumable(args);
    }

    void ConfirmedConsumable(UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        if (OnPurchaseConsumable != null)
            OnPurchaseConsumable(args);
    }
}

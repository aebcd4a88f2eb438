/*
 * Applies the results of shop purchases and item selections. Purchases come in through
 * BuyItemForSkull, which first spends the skull price of the product's current stage, or through
 * BuyItemForMoney, which applies the purchase directly. Both go through BoughtItem. It sends
 * clothing to SelectItem, skills to Skills, ad removal to ADSManager, and a random item back into
 * itself. Selecting an item maps the product to a skin set and writes that set into the matching
 * Donation slot.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class InApp : MonoBehaviour {
    /// <summary>
    /// Set once by the first instance's Awake; later instances remove themselves.
    /// </summary>
    public static InApp instance = null;


    void Update() {
        // Pressing the 1 key in any frame clears the shop's stored products through ShopBase.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ShopBase.inst.cleanProductsFromPlayerPrefs();
        }
    }

    void Awake() {
        CreateSingleton();
    }

    void CreateSingleton() {
        if (instance == null) {
            instance = this;
        } else {
            // Destroys only this component, not its GameObject, so `instance` keeps pointing at
            // the first one.
            Destroy(this);
        }
    }

    //-------Buy items-----------


    public bool BuyItemForSkull(ShopProduct shopProduct) {      //Купить за череп UnlockByCurrencyShopButton
        if (shopProduct.purchase == PuchaseType.skulls)         //Если продукт покупается за черепа
        {
            // The stage index picks the price row, so the cost can rise as the product advances;
            // for example, stage 1 with stages[1].price 500 asks SkullManager for 500 skulls.
            int stage = shopProduct.ProductStage;               //Текущая ступень продукта
            int curPrice = shopProduct.stages[stage].price;     //Присваиваем цену продукта (соответствующей ступени)
            // Effects are applied only after SpendSkulls reports success, so a failed spend leaves
            // the product unchanged.
            if (!SkullManager.instance.SpendSkulls(curPrice))   //Если не получилось потратить заданное кол-во черепов
            {
                return false;                                   //Покупка не удалась
            }
            else
            {
                BoughtItem(shopProduct);                        //Иначе - признать покупку и взять
                return true;                                    //Покупка прошла
            }

        }
        // Products with any other purchase type are refused here without spending skulls.
        return false;
    }

    public void BuyItemForMoney(ShopItem item) {            //Купить за деньги
        // Applies the effects only; InAppPurchase calls this after the store confirms payment and
        // SuccessPurchase has run.
        BoughtItem(item.product);
    }

    //----------------------

    public void SelectItem(ShopProduct shopProduct) {       //Выбрать предмет
        // Window items and heroes have no wearable part, so no skin slot changes.
        if (shopProduct.category == ShopCategoryType.showWindow || shopProduct.category == ShopCategoryType.heroes)     //Для этих категорий одежда не применяется
            return;

        SkinType skinType = GetSkinTypeOfProduct(shopProduct.product);
        ApplySkinItem(shopProduct, skinType);
    }

    private SkinType GetSkinTypeOfProduct(Product productType) {        //Возвращает тип одежды предмета
        // Each skin set is a head, boots and weapon trio; a product outside every trio falls back
        // to Standart.
        if (productType == Product.nakedskull || productType == Product.nakedboots || productType == Product.crossbow)
            return SkinType.Standart;
        if (productType == Product.burningskull || productType == Product.burningboots || productType == Product.dagger)
            return SkinType.Fireman;
        if (productType == Product.cowboyhat || productType == Product.cowboyboots || productType == Product.revolver)
            return SkinType.Cowboy;
        if (productType == Product.knightshelmet || productType == Product.knightsboots || productType == Product.axe)
            return SkinType.Knight;
        if (productType == Product.nanofibroushelmet || productType == Product.nanofibrousboots || productType == Product.laserrifle)
            return SkinType.Nano;
        return SkinType.Standart;
    }

    private void ApplySkinItem(ShopProduct shopProduct, SkinType skinType) {  //Применить одежду к нужной части
        // Only hats, weapons and boots map to a Donation slot; other categories leave every slot
        // unchanged.
        switch (shopProduct.category)
        {
            case ShopCategoryType.hats:
                Donation.instance.m_headSkin = skinType;
                break;
            case ShopCategoryType.weapons:
                Donation.instance.m_weaponSkin = skinType;
                break;
            case ShopCategoryType.boots:
                Donation.instance.m_bootsSkin = skinType;
                break;
        }
    }

    //-------Bought items-------
    //Знаем, что предмет куплен


    private void BoughtItem(ShopProduct shopProduct) {
        // Products without a case here are accepted with no effect.
        switch (shopProduct.product) {


            case Product.axe:                   //Если покупается предмет одежды
                SelectItem(shopProduct);        //Выбрать предмет (элемент гардероба)
                break;
            case Product.burningboots:
                SelectItem(shopProduct);
                break;
            case Product.burningskull:
                SelectItem(shopProduct);
                break;
            case Product.cowboyboots:
                SelectItem(shopProduct);
                break;
            case Product.cowboyhat:
                SelectItem(shopProduct);
                break;
            case Product.crossbow:
                SelectItem(shopProduct);
                break;
            case Product.dagger:
                SelectItem(shopProduct);
                break;


            case Product.hellswings:            //Если куплены дополнительные атрибуты
                Skills.BoughtHellishWings();
                break;
            case Product.knightsboots:
                SelectItem(shopProduct);
                break;
            case Product.knightshelmet:
                SelectItem(shopProduct);
                break;
            case Product.laserrifle:
                SelectItem(shopProduct);
                break;
            case Product.magnet:
                Skills.BoughtMagnet();
                break;

            case Product.nakedboots:
                SelectItem(shopProduct);
                break;
            case Product.nakedskull:
                SelectItem(shopProduct);
                break;
            case Product.nanofibrousboots:
                SelectItem(shopProduct);
                break;
            case Product.nanofibroushelmet:
                SelectItem(shopProduct);
                break;


            case Product.quickshot:
                Skills.BoughtFastShoot();
                break;
            case Product.randomthing:           //Если куплен случайный предмет
                // The random pick is finalized with proceedPurchase and then goes back through
                // BoughtItem, so it takes the same effect as a direct purchase.
                ShopProduct randomStuff = ShopBase.inst.GetRandomToBuy();
                randomStuff.proceedPurchase();
                BoughtItem(randomStuff);        //Идем разбираться, что там куплено
                Debug.Log("Куплено случайным образом: " + randomStuff.inAppCode + " " + randomStuff.category);
                if (randomStuff.category == ShopCategoryType.showWindow)
                {
                    // Invoke looks the method up by name, so renaming UpdateWindow silently stops
                    // the refresh; the 0.1 second delay runs it after the current purchase
                    // handling finishes.
                    Invoke("UpdateWindow", 0.1f);

                }
                break;
            case Product.removeads:             //Убираем рекламу
                ADSManager.instance.RemoveADS();
                break;
            case Product.revolver:
                SelectItem(shopProduct);
                break;

            case Product.sharpeye:              //Зоркий глаз
                Skills.BoughtKeenEye();
                break;
            case Product.souloftheskeleton:     //Душа скелета (добавляет 2000 черепов)
                Skills.BoughtSkeletonSoul();
                // Reads the shared total and saves it plus 2000; for example, 350 skulls becomes
                // 2350.
                int temp = SkullManager.instance.totalSkullsShared.value + 2000;
                SkullManager.Save(temp);
                break;
            case Product.thelordofskulls:       //Повелитель черепов
                Skills.BoughtLordOfSkulls();
                break;
        }
    }

    void UpdateWindow()
    {
        // Switches the shop screen to the skills category.
        ShopScreen.instance.showCategory(ShopCategoryType.skills);
    }
}

/*
 * Exercises the shop, purchase, ad and skin managers through their public calls, saved PlayerPrefs
 * values and static events. Shop builds one inactive object holding all the managers, wakes it and
 * runs a frame, so each test starts from a scene-like setup; P and Item make product assets and
 * list entries. AdsShown counts ad requests from console output, and Ev counts the static ad and
 * skin events. World gives each test its own prefs file path and a fixed random seed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;
using K = ShopCategoryType;

public class ShopTests : World
{
    /// <summary>
    /// Counts how often each static event fires. It unsubscribes in OnDestroy so a destroyed
    /// counter left over from one test is not called by later tests.
    /// </summary>
    public class Ev : MonoBehaviour
    {
        public int dbl, cont, skin;
        void Awake() { ADSManager.OnDoubleSkullsADSComplete += D; ADSManager.OnContinueADSComplete += C; Donation.OnSkinChanged += S; }
        void OnDestroy() { ADSManager.OnDoubleSkullsADSComplete -= D; ADSManager.OnContinueADSComplete -= C; Donation.OnSkinChanged -= S; }
        void D() { dbl++; }
        void C() { cont++; }
        void S() { skin++; }
    }

    /// <summary>
    /// Builds a product asset whose store code is "com." followed by the enum name, with one stage
    /// per price given. With no prices the stages array is empty.
    /// </summary>
    static ShopProduct P(Product p, K k, params int[] prices)
    {
        var x = ScriptableObject.CreateInstance<ShopProduct>();
        x.product = p; x.category = k; x.inAppCode = "com." + p;
        x.stages = Array.ConvertAll(prices, v => new ShopProduct.Stage { price = v });
        return x;
    }

    /// <summary>
    /// The item's object is active at once, so it wakes immediately.
    /// </summary>
    static ShopItem Item(ShopProduct p) { var i = new GameObject("Item").AddComponent<ShopItem>(); i.product = p; return i; }

    // Managers as the scene holds them, woken, one frame run.
    static void Shop(int skulls, params ShopProduct[] products)
    {
        // Saved before the managers wake, so the skull total they load starts from this value.
        PlayerPrefs.SetInt("SKULLS", skulls);
        var m = new GameObject("Managers");
        // Kept inactive so every component and the shared variables are in place before any Awake
        // runs.
        m.SetActive(false);
        var s = m.AddComponent<SkullManager>();
        s.totalSkullsShared = Int(); s.sessionSkullsShared = Int();
        m.AddComponent<Donation>(); m.AddComponent<InApp>(); m.AddComponent<ADSManager>();
        m.AddComponent<PurchaseManager>(); m.AddComponent<InAppPurchase>();
        m.AddComponent<ShopBase>().products = products;
        m.SetActive(true);
        // Lets Start methods and first-frame work run before the test acts.
        Host.Frame();
    }

    static int Skulls => SkullManager.instance.totalSkullsShared.value;
    static InApp Buy => InApp.instance;

    /// <summary>
    /// Redirects console output while the action runs and counts "default placement" lines as ads
    /// shown. The finally block puts the old writer back even if the action throws.
    /// </summary>
    static int AdsShown(Action a)
    {
        var o = Console.Out; var w = new StringWriter();
        Console.SetOut(w);
        try { a(); } finally { Console.SetOut(o); }
        return Regex.Matches(w.ToString(), "default placement").Count;
    }

    [Fact]
    public void BuyForSkullsPaysTheStagePriceAndEquips()
    {
        var hat = P(Product.cowboyhat, K.hats, 100, 300);
        // The saved stage 1 is set after waking, so the purchase prices the hat at stage 1: 400 −
        // 300 leaves 100.
        Shop(400);
        PlayerPrefs.SetInt(hat.inAppCode, 1);
        Assert.True(Buy.BuyItemForSkull(hat));
        Assert.Equal(100, Skulls);
        Assert.Equal(100, PlayerPrefs.GetInt("SKULLS"));
        var helm = P(Product.knightshelmet, K.hats, 101);
        // 101 is more than the 100 left, so the purchase is refused.
        Assert.False(Buy.BuyItemForSkull(helm));
        // A money product is refused for skulls even at price 0.
        helm.purchase = PuchaseType.money; helm.stages[0].price = 0;
        Assert.False(Buy.BuyItemForSkull(helm));
        Host.Frame();
        Assert.Equal(100, Skulls);
        // The equipped hat is saved by skin name.
        Assert.Equal("Cowboy", PlayerPrefs.GetString("HEAD"));
    }

    [Fact]
    public void SelectItemFillsTheCategorySlotButNotHeroesOrShowWindow()
    {
        Shop(0);
        var d = Donation.instance;
        Buy.SelectItem(P(Product.laserrifle, K.weapons));
        Buy.SelectItem(P(Product.burningboots, K.boots));
        // Heroes and showWindow products leave the head slot at Standart.
        Buy.SelectItem(P(Product.knightshelmet, K.heroes));
        Buy.SelectItem(P(Product.knightshelmet, K.showWindow));
        Assert.Equal((SkinType.Standart, SkinType.Nano, SkinType.Fireman), (d.m_headSkin, d.m_weaponSkin, d.m_bootsSkin));
        // A product with no weapon skin resets the weapon slot to Standart.
        Buy.SelectItem(P(Product.magnet, K.weapons));
        Assert.Equal(SkinType.Standart, d.m_weaponSkin);
    }

    [Fact]
    public void SkillsSoulAndRemoveAdsAreGranted()
    {
        Shop(10);
        foreach (var (p, key) in new[] { (Product.hellswings, "HELLISH_WINGS"), (Product.magnet, "MAGNET"), (Product.quickshot, "FAST_SHOOT"),
            (Product.sharpeye, "KEEN_EYE"), (Product.thelordofskulls, "LORD_OF_SKULLS"), (Product.souloftheskeleton, "SKELETON_SOUL") })
        {
            Assert.True(Buy.BuyItemForSkull(P(p, K.skills, 0)));
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        }
        // All six grants cost 0, yet the total goes from 10 to 2010, so together they add 2000
        // skulls.
        Assert.Equal(2010, Skulls);
        Assert.Equal(2010, PlayerPrefs.GetInt("SKULLS"));
        Buy.BuyItemForSkull(P(Product.removeads, K.showWindow, 0));
        Assert.False(ADSManager.isAvailable);
        Assert.Equal(0, PlayerPrefs.GetInt("ADS", 1));
    }

    [Fact]
    public void RandomThingBuysUnboughtProductsAndRefreshesTheWindow()
    {
        ShopProduct magnet = P(Product.magnet, K.skills), boots = P(Product.cowboyboots, K.boots), ads = P(Product.removeads, K.showWindow);
        // Magnet already counts as bought, so the random picks can only land on boots and
        // remove-ads.
        PlayerPrefs.SetInt(magnet.inAppCode, 1);
        Shop(100, magnet, boots, ads);
        var screen = Add<ShopScreen>();
        screen.items = new[] { Item(magnet), Item(boots) };
        Wake(screen);
        var rnd = P(Product.randomthing, K.showWindow, 40);
        Assert.True(Buy.BuyItemForSkull(rnd));
        Assert.True(Buy.BuyItemForSkull(rnd));
        // Two picks at 40 each: 100 − 80 = 20, and each unbought product ends at stage 1.
        Assert.Equal(20, Skulls);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { magnet.ProductStage, boots.ProductStage, ads.ProductStage });
        Assert.Equal(SkinType.Cowboy, Donation.instance.m_bootsSkin);
        Assert.False(ADSManager.isAvailable);
        // The window is not rebuilt at once; after 0.2 s of play the bought boots entry is hidden.
        Assert.True(screen.items[1].gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.True(screen.items[0].gameObject.activeSelf);
        Assert.False(screen.items[1].gameObject.activeSelf);
    }

    [Fact]
    public void KeyOneWipesSavedProducts()
    {
        var hat = P(Product.cowboyhat, K.hats);
        PlayerPrefs.SetInt(hat.inAppCode, 2);
        Shop(5, hat);
        Assert.Equal(2, hat.ProductStage);
        // The Alpha1 key wipes saved product stages but keeps the skull total.
        Input.Press(KeyCode.Alpha1);
        Host.Frame();
        Assert.False(PlayerPrefs.HasKey(hat.inAppCode));
        Assert.Equal(5, PlayerPrefs.GetInt("SKULLS"));
    }

    [Fact]
    public void PaidStorePurchaseGrantsThePendingItem()
    {
        Shop(0);
        var item = Item(P(Product.knightshelmet, K.hats));
        // Payment is queued before the request, so the store confirms it and the pending item is
        // granted.
        Store.PayNextPurchaseForTest();
        InAppPurchase.BuyNonConsumable(item);
        Assert.Equal(1, item.product.ProductStage);
        Assert.Equal(SkinType.Knight, Donation.instance.m_headSkin);
    }

    [Fact]
    public void StoreGrantsOnlyAPaidConfirmationOfThePendingCodeOnce()
    {
        Shop(0);
        var item = Item(P(Product.knightshelmet, K.hats));
        // This request is not paid, and the paid confirmation that follows is for a different
        // code, so nothing is granted.
        InAppPurchase.BuyNonConsumable(item);
        Store.PayNextPurchaseForTest();
        PurchaseManager.instance.BuyNonConsumable("com.other");
        Assert.Equal(0, item.product.ProductStage);
        Assert.Equal(SkinType.Standart, Donation.instance.m_headSkin);
        Store.PayNextPurchaseForTest();
        InAppPurchase.BuyConsumable(item);
        Store.PayNextPurchaseForTest();
        // The second paid confirmation for the same code must not raise the stage past 1.
        PurchaseManager.instance.BuyConsumable(item.product.inAppCode);
        Assert.Equal(1, item.product.ProductStage);
    }

    [Fact]
    public void EveryFifthRestartShowsAnAd()
    {
        var s = RunScene.Build();
        Host.Frame();
        int Restarts(int n) => AdsShown(() => { for (int i = 0; i < n; i++) { s.restart.Reset(); Host.Run(0.05f); } });
        // The restart counter carries across calls: 4 restarts show none, the fifth shows one, and
        // the cycle repeats.
        Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { Restarts(4), Restarts(1), Restarts(4), Restarts(1) });
    }

    [Fact]
    public void RemovedAdsAreSavedAndSkipTheRestartAd()
    {
        Wake(Add<ADSManager>()).RemoveADS();
        Host.Reset();
        // The static flag is forced back on, so only the saved setting loaded by the new manager
        // can keep the ads off.
        ADSManager.isAvailable = true;
        Wake(Add<ADSManager>());
        Host.Frame();
        Assert.Equal(0, AdsShown(() => { for (int i = 0; i < 5; i++) Restart.OnRestart(); }));
    }

    [Fact]
    public void RewardedAdsRaiseTheirEventOnlyWhenFinished()
    {
        var ev = new GameObject().AddComponent<Ev>();
        var a = Wake(Add<ADSManager>());
        a.ShowUnskippedVideo(ADSAwardType.Continue);
        Assert.Equal(0, ev.cont);
        // The Continue reward is counted only after a frame has run.
        Host.Frame();
        a.ShowUnskippedVideo(ADSAwardType.DoubleSkulls);
        a.ShowSkippedVideo();
        a.HandleShowResult(ShowResult.Skipped);
        a.RemoveADS();
        a.ShowUnskippedVideo(ADSAwardType.Continue);
        a.ShowUnskippedVideo();
        // After all these calls the test expects exactly one DoubleSkulls and one Continue event.
        Assert.Equal((1, 1), (ev.dbl, ev.cont));
    }

    [Fact]
    public void SkinsLoadSaveAnnounceAndHardReset()
    {
        PlayerPrefs.SetString("HEAD", "Nano");
        PlayerPrefs.SetString("WEAPON", "Cowboy");
        var ev = new GameObject().AddComponent<Ev>();
        var d = Wake(Add<Donation>());
        Host.Frame();
        // Skins load from prefs, a missing boots key gives Standart, and loading raises the skin
        // event once.
        Assert.Equal((SkinType.Nano, SkinType.Cowboy, SkinType.Standart, 1), (Donation.headSkin, Donation.weaponSkin, Donation.bootsSkin, ev.skin));
        d.m_bootsSkin = SkinType.Fireman;
        Host.Frame();
        // Changing the field is noticed on the next frame, saved by name, and announced again.
        Assert.Equal((SkinType.Fireman, "Fireman", 2), (Donation.bootsSkin, PlayerPrefs.GetString("BOOTS"), ev.skin));
        new GameObject().AddComponent<HardReset>().DoHardReset();
        Host.Frame();
        // A hard reset saves Standart in all three slots and raises the event a third time.
        Assert.Equal(("Standart", "Standart", "Standart", 3), (PlayerPrefs.GetString("HEAD"), PlayerPrefs.GetString("WEAPON"), PlayerPrefs.GetString("BOOTS"), ev.skin));
    }
}

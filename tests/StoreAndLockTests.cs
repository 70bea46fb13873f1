// The store, the purchase checks and the item locks, on the in-app purchase stand-in that answers
// "not bought" and the reward video that is never ready. Objects are built as the prefabs hold them.
using UnityEngine;
using Xunit;

public class StoreAndLockTests : EngineTest
{
    /// <summary>
    /// Passing false to SetParent keeps the child's local transform at its defaults instead of
    /// preserving a world position.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Reads the id from the store template, so the flag a test sets is the one Common checks.
    /// </summary>
    static string IapId(string storeKey) { return StoreTemplate.Tem(storeKey).IapId; }

    [Fact]
    public void MiniStoreBuyIsAnsweredNotBoughtAndAnOwnedPackShowsBoughtAndClosesTheStore()
    {
        new GameObject("UI Root", typeof(UIRoot));
        Store store = Store.ShowMiniStore("CupCake");
        // The StoreMini prefab: its pop animation, four preview photos and the generic pack tile.
        store.gameObject.AddComponent<Animator>();
        for (int i = 1; i <= 4; i++) Child(store.gameObject, "photo1" + i, typeof(UISprite));
        GameObject tile = Child(store.gameObject, "BuyOne", typeof(UISprite), typeof(StoreItem));
        Child(tile, "Price", typeof(UILabel));
        GameObject bought = Child(tile, "Purchased", typeof(UISprite));
        GameObject buy = Child(tile, "Buy", typeof(UIButton), typeof(BoxCollider2D));
        GameObject getFree = Child(tile, "GetFree", typeof(UIButton), typeof(BoxCollider2D));
        UILabel videos = Child(getFree, "num", typeof(UILabel)).GetComponent<UILabel>();
        // One step lets the store's setup run. That setup renames the generic "BuyOne" tile to the
        // store key and registers it as the only store item.
        EngineLoop.Step();
        Assert.Equal("CupCake", tile.name);
        Assert.Single(store.StoreItems);

        // The click goes through UICamera to the Buy button. The 1.5 seconds let the purchase
        // answer come back, and afterwards no purchase flag is set.
        UICamera.Notify(buy, "OnClick", null);
        EngineLoop.Run(1.5f);
        Assert.False(Common.IsCupCakePurchased() || Common.IsDollCakePurchased() || Common.IsTartPurchased()
            || Common.IsDecoPurchased() || Common.IsToolsPurchased() || Common.IsInAppPurchased());
        Assert.False(bought.activeSelf);
        Assert.True(buy.activeSelf && getFree.activeSelf);
        Assert.Equal("0/15", videos.text);
        // The store is still open: Unity's null check on the component is false.
        Assert.True(store != null);

        // Owned (only a test sets the flag) and reported by the purchase callback.
        WJUtils.SetInAppPurchased(IapId("CupCake"), true);
        // Setting the flag alone does not refresh the tile. The callback with PURCHASED_TAG and
        // the matching id does.
        store.OnNotifyIapCallback(Store.PURCHASED_TAG, IapId("CupCake"));
        EngineLoop.Step();
        Assert.True(bought.activeSelf);
        Assert.False(buy.activeSelf || getFree.activeSelf);
        Assert.True(Common.IsCupCakePurchased());
        // The CupCake pack alone leaves IsInAppPurchased false.
        Assert.False(Common.IsInAppPurchased());
        EngineLoop.Run(1.5f);
        // By 1.5 seconds after the purchase, the store has destroyed itself.
        Assert.True(store == null);
    }

    // An item as the scenes hold it: Lock and GetFree marks, a level badge and a "new" tag.
    static LockObject Item(string getFreeKey, string iapKey = "Deco", bool byManager = false)
    {
        // The object stays inactive while children and the component are added. The LockObject's
        // enable-time code then runs only after the keys are set.
        GameObject go = new GameObject("item");
        go.SetActive(false);
        Child(go, "Lock", typeof(UISprite));
        Child(go, "GetFree", typeof(UISprite));
        // The nested "level/num" path matches the lookup the badge test uses.
        Child(Child(go, "level"), "num", typeof(UILabel));
        Child(go, "new", typeof(UISprite));
        LockObject item = go.AddComponent<LockObject>();
        item.isControlByManager = byManager;
        item.IapKey = iapKey;
        item.GetFreeKey = getFreeKey;
        go.SetActive(true);
        return item;
    }

    /// <summary>
    /// Reads activeSelf, so this is the child's own flag regardless of its parents.
    /// </summary>
    static bool Shown(LockObject item, string child) { return item.transform.Find(child).gameObject.activeSelf; }

    [Fact]
    public void IapItemsShowTheLockAndOpenTheStoreFreeItemsAreUnlockedAndAPurchaseUnlocks()
    {
        // The three keys differ only in their last field, and the assertions below show the state
        // each one gets.
        LockObject iap = Item("31:candy_hat:7"), video = Item("31:candy_hat:4"), free = Item("31:candy_hat:1");
        EngineLoop.Step();
        Assert.Equal(LockObject.State.IapLock, iap.mCurState);
        Assert.True(Shown(iap, "Lock"));
        Assert.False(Shown(iap, "GetFree"));
        // No reward video is ever ready, so a get-free item shows the purchase lock too.
        Assert.Equal(LockObject.State.IapLock, video.mCurState);
        Assert.Equal(LockObject.State.Unlock, free.mCurState);
        Assert.False(Shown(free, "Lock"));

        // For an unlocked item, CheckItemLock returns false and opens nothing. For a locked item,
        // it returns true and opens the mini store for the item's IapKey.
        Assert.False(CandyUtils.CheckItemLock(free.gameObject));
        Assert.Null(Object.FindObjectOfType<Store>());
        Assert.True(CandyUtils.CheckItemLock(iap.gameObject));
        Assert.Equal("Deco", Object.FindObjectOfType<Store>().mMiniStoreKey);

        WJUtils.SetInAppPurchased(IapId("Deco"), true);
        // The state is re-evaluated only when SetState is called after the flag changes. Only the
        // item that went from locked to unlocked gets the unlock particle.
        iap.SetState();
        EngineLoop.Step();
        Assert.Equal(LockObject.State.Unlock, iap.mCurState);
        Assert.False(Shown(iap, "Lock"));
        Assert.NotNull(iap.transform.Find("UnlockParticle(Clone)"));
        Assert.Null(free.transform.Find("UnlockParticle(Clone)"));
    }

    [Fact]
    public void LevelLockWinsUntilTheHouseLevelIsReachedThenTheItemIsNewUntilUsed()
    {
        LockObject item = Item("909:decoCandle:9");
        EngineLoop.Step();
        Assert.Equal(LockObject.State.LevelLock, item.mCurState);
        Assert.True(Shown(item, "level"));
        // The badge shows the house level the item needs.
        Assert.Equal("2", item.transform.Find("level/num").GetComponent<UILabel>().text);

        // With the house level raised to 2, re-evaluating unlocks the item and shows its "new"
        // tag.
        Singleton<GameManager>.Instance.SetHouseLevel(2);
        item.SetState();
        EngineLoop.Step();
        Assert.Equal(LockObject.State.Unlock, item.mCurState);
        Assert.False(Shown(item, "level"));
        Assert.True(Shown(item, "new"));

        // Checking the unlocked item hides its "new" tag. The result is remembered, so a fresh
        // item with the same key does not show the tag.
        Assert.False(CandyUtils.CheckItemLock(item.gameObject));
        Assert.False(Shown(item, "new"));
        LockObject again = Item("909:decoCandle:9");
        EngineLoop.Step();
        Assert.False(Shown(again, "new"));
    }

    [Fact]
    public void ManagedToolItemsUnlockWhenTheStoreReportsTheToolsPurchase()
    {
        // Manager-controlled items ignore flag changes and re-evaluate only when the store reports
        // a purchase.
        LockObject tool = Item("31:candy_hat:7", "Tools", true), deco = Item("31:candy_hat:8", "Deco", true);
        EngineLoop.Step();
        Assert.Equal(LockObject.State.IapLock, tool.mCurState);

        WJUtils.SetInAppPurchased(IapId("Tools"), true);
        EngineLoop.Step();
        Assert.Equal(LockObject.State.IapLock, tool.mCurState);
        // The purchase callback unlocks the Tools item. The Deco item stays locked because only
        // the Tools flag is set.
        Store.NotifyPurchasedCallback();
        EngineLoop.Step();
        Assert.Equal(LockObject.State.Unlock, tool.mCurState);
        Assert.False(Shown(tool, "Lock"));
        Assert.Equal(LockObject.State.IapLock, deco.mCurState);
    }
}

/*
 * Builds store popups, full or mini, from prefabs under "UI Root" and wires their buttons. The
 * mini store key is passed through user data on the transform so SuperAwake can read it. StoreItem
 * children add themselves to StoreItems. Purchase, restore and reward-video results mark every
 * item dirty and notify the static purchased listeners. Once everything is bought, they schedule a
 * delayed close. Ads that were visible are hidden while the popup shows and brought back when it
 * hides.
 */
using System.Collections.Generic;
using UnityEngine;

public class Store : PopupBoxBase {
	public enum StoreType {
		Game,
		Pony,
		Item,
		Dress,
		All
	};
	public delegate void EventStore();
	/// <summary>
	/// Static, so listeners can subscribe without holding a store instance; NotifyPurchasedCallback
	/// lets other code raise it.
	/// </summary>
	public static event EventStore OnStorePurchasedCallback;
	public static void NotifyPurchasedCallback() {
		if(OnStorePurchasedCallback != null) {
			OnStorePurchasedCallback();
		}
	}
	/// <summary>
	/// Restore callback value
	/// </summary>
	public const int RESTORE_TAG = 9001;
	/// <summary>
	/// Purchased callback value
	/// </summary>
	public const int PURCHASED_TAG = 9002;
	/// <summary>
	/// When you want to show a MiniStore, you can set this value to the Category you want
	/// </summary>
	[HideInInspector]
	public string mMiniStoreKey = string.Empty;
	[HideInInspector]
	public List<StoreItem> StoreItems = new List<StoreItem>();
	public const string GET_FREE_KEY = "watchGetFree";

	protected bool mIsAdsVisible;
	protected UIButton mBtnRestore;
	protected UIButton mBtnMain;
	protected UIButton mBtnClose;
	/// <summary>
	/// Passed to Hide when the store closes. It is set through SetStoreCloseEnd after creation and
	/// handed on when switching to the full store.
	/// </summary>
	private ED_Void mFinishEvent;
		
	public static Store ShowMainStore(string miniStoreKey = "") {
		return Create("UI/Store/prefabs/Store", miniStoreKey);
	}
	public static Store ShowMiniStore(string miniStoreKey) {
		return Create("UI/Store/prefabs/StoreMini", miniStoreKey);
	}
	
	protected static Store Create(string prefabName, string miniStoreKey = "") {
		GameObject root = GameObject.Find("UI Root");
		GameObject storeObj = Common.InstantiateDump(prefabName, root, true);
		// The key is stored before AddComponent so it is already present when SuperAwake reads it
		// back into mMiniStoreKey.
		DataManagerShortcuts.SaveUserData(storeObj.transform, "miniStoreKey", miniStoreKey);
		Store store = storeObj.AddComponent<Store>();
		// ShowMainStore and ShowMiniStore differ only in prefab path, so the voice clip is picked
		// from whether that path contains "Mini".
		if(prefabName.Contains("Mini") == false)
			Common.PlaySoundEffect("Candy:p202_vo02");
		else
			Common.PlaySoundEffect("Candy:p202_vo01");
		return store;
	}
	
	protected override void SuperAwake() {
		base.SuperAwake();
		//初始化配置
		mMiniStoreKey = (string)DataManagerShortcuts.GetUserData(gameObject.transform, "miniStoreKey");
		// Chooses mini or full setup from the object's name containing "Mini", not from which Show
		// method was called.
		if(gameObject.name.Contains("Mini"))
			InitMiniStore();
		else
			Init();
		//记住移动端设备广告状态
		mIsAdsVisible = WJUtils.IsAdsVisible();
		//三种展示方式 PopupByAnimation
		Show(OnShowEnd, PopupBoxBase.PopupMode.PopupByAnimation);
	}
	
	void OnShowEnd() {
		// After the show animation, every child UIAnchor is disabled and set to run once, keeping
		// the layout the animation reached.
		UIAnchor[] anchors = gameObject.transform.GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor anchor in anchors) {
			anchor.enabled = false;
			anchor.runOnlyOnce = true;
		}
	}
		
	protected override void SuperStart() {
		base.SuperStart();
	}
			
	//开始展示
	protected override void OnBeginShow() {
		base.OnBeginShow ();
		//展示时候隐藏广告，方便用户操作
		if(mIsAdsVisible) {
			WJUtils.HideAds();
		}
	}
	
	//关闭之后
	protected override void OnHidedOver() {
		base.OnHidedOver();
		//如果关闭的时候广告还在，则瞬间广告
		if(mIsAdsVisible) {
			Common.ShowAdsLastPos();
		}
	}

	/// <summary>
	/// Switching to the full store clears mIsAdsVisible so this popup's hide does not bring ads
	/// back; the new store takes over the ad state and restores it when it closes. The finish
	/// callback is handed on so it fires after the full store closes.
	/// </summary>
	protected void OnClickMainStore() {
		gameObject.GetComponent<Animator>().Play("PopOut");
		bool adsVisible = mIsAdsVisible;
		mIsAdsVisible = false;
		Hide(null, true);
		Store mainStore = ShowMainStore(mMiniStoreKey);
		mainStore.mIsAdsVisible = mainStore.mIsAdsVisible || adsVisible;
		mainStore.SetStoreCloseEnd(mFinishEvent);
		Common.PlaySoundEffect("Common:01");
	}
		
	//Event process
	/// <summary>
	/// Raises the click restore event.
	/// </summary>
	protected void OnClickRestore() {
		// Restore results come back through OnNotifyIapCallback with RESTORE_TAG.
		WJUtils.InAppRestore(RESTORE_TAG, OnNotifyIapCallback);
	}
	
	/// <summary>
	/// Raises the click close event.
	/// </summary>
	protected void OnClickClose(){
		// Cancels any pending delayed close first, so an auto-close scheduled by a purchase does
		// not run again after a manual close.
		CancelInvoke ("OnClickClose");
		gameObject.GetComponent<Animator>().Play("PopOut");
		// Item colliders, and the restore button's collider, are disabled so nothing can be
		// clicked during the hide animation.
		DisableClick();
		if(mBtnRestore)
			mBtnRestore.gameObject.GetComponent<BoxCollider2D>().enabled = false;
		Hide(mFinishEvent, true);
		Common.PlaySoundEffect("Common:button");
	}
	public void SetStoreCloseEnd(ED_Void finishEvent) {
		this.mFinishEvent = finishEvent;
	}
	
	public void OnNotifyIapCallback(int callbackTag, string callbackValue) {
		// Handles every purchase result, but a restore only when its value is "R"; other restore
		// values are ignored. Each item is marked dirty so it refreshes, and only the item whose
		// IapId equals the value plays the unlock effect.
		if(callbackTag == PURCHASED_TAG || (callbackTag == RESTORE_TAG && callbackValue == "R")) {
			for(int i = 0; i < StoreItems.Count; i++) {
				StoreItems[i].Dirty();
				StoreItems[i].PlayUnlockParticle(callbackValue);
			}
			Common.PlaySoundEffect("Candy:p202_vo03");
			if(OnStorePurchasedCallback != null) {
		        OnStorePurchasedCallback();
		    }
		    // If everything is purchased, the store closes one second later. CancelInvoke keeps
		    // only one pending close.
		    if(Common.IsInAppPurchased()) {
		    	DisableClick();
				CancelInvoke("OnClickClose");
		    	Invoke("OnClickClose", 1);
		    }
		}
	}
	
	/// <summary>
	/// Runs when a reward video closes, and only acts if that unlock key reports unlocked.
	/// </summary>
	public void OnNotityGetFree(string getFreeLockKey, int rewarded) {
		if(WJUtils.IsGetFreeUnlocked(getFreeLockKey)) {
			// The view is counted before the items check it. For example, with 3 views needed and
			// 2 recorded, this view makes 3 and CheckIsGetFreeUnlock unlocks the item.
			GetFreePanel.AddVideoTimes(getFreeLockKey);
			for(int i = 0; i < StoreItems.Count; i++) {
				StoreItems[i].CheckIsGetFreeUnlock(getFreeLockKey);
				StoreItems[i].Dirty();
			}
			if(Common.IsInAppPurchased()) {
		    	DisableClick();
				CancelInvoke("OnClickClose");
		    	Invoke("OnClickClose", 1);
		    }
			if(OnStorePurchasedCallback != null) {
		        OnStorePurchasedCallback();
		    }
		}
	}
	
	protected void Init() {
		//自动设置文字
		CandyUtils.AutoSetLabel(gameObject);
		//按钮初始化
		mBtnClose = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Close").GetComponent<UIButton>();
		mBtnClose.onClick.Add(new EventDelegate(OnClickClose));
		GameObject obj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Restore");
		if(obj != null) {
			mBtnRestore = obj.GetComponent<UIButton>();
			mBtnRestore.onClick.Add(new EventDelegate(OnClickRestore));
		}
		
		//修改裁剪框长度
		UIPanel panel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Scroll View").GetComponent<UIPanel>();
		// Screen width converted to UI units; the clip is centred at width / 2 so it spans 0 to
		// width. For example, an adjustment of 0.5 on a 2048-pixel screen gives width 1024,
		// centred at 512.
		float width = (float)(WJNGUITools.GetActiveUIRoot().pixelSizeAdjustment * Screen.width);
		panel.baseClipRegion = new UnityEngine.Vector4(width / 2, 0, width, WJNGUITools.GetActiveUIRoot().activeHeight);
		
		UIScrollView scroll = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Scroll View").GetComponent<UIScrollView>();

		// Subscribed in both init paths and removed in OnDestroy.
		WJUtils.OnGetFreeRewardVideoClose += OnNotityGetFree;
		
		// The restore button is wired above but then hidden.
		if(mBtnRestore != null)
			mBtnRestore.gameObject.SetActive(false);
	}
	
	protected override void OnShowedOver() {
		base.OnShowedOver ();
		GameObject obj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Scroll View");
		if(obj == null) return;
		UIScrollView scrollView = obj.GetComponent<UIScrollView>();
		// A mini key sets the start scroll position: CupCake and Tart use 0, DollCake and Tools
		// 0.1, Deco 0.4, and any other key 0. Without a key the view auto-scrolls instead.
		if(mMiniStoreKey != string.Empty) {
			float index = 0;
			if(mMiniStoreKey == "CupCake" || mMiniStoreKey == "Tart") {
				index = 0;
			}
			else if(mMiniStoreKey == "DollCake" || mMiniStoreKey == "Tools") {
				index = 0.1f;
			}
			else if(mMiniStoreKey == "Deco") {
				index = 0.4f;
			}
			WJNGUITools.MoveScrollView(scrollView, index, 2f);
		}
		else {
			WJNGUITools.ScrollViewAutoScroll(scrollView, 2f, 0f);
		}
	}
	
	//Mini模式初始化按键
	protected void InitMiniStore() {
		WJUtils.OnGetFreeRewardVideoClose += OnNotityGetFree;
		// The mini popup's "store" button, when present, switches to the full store.
		GameObject storeObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "store");
		if(storeObj != null) {
			mBtnMain = storeObj.GetComponent<UIButton>();
			mBtnMain.onClick.Add(new EventDelegate(OnClickMainStore));
		}
	}

	/// <summary>
	/// Turns off the colliders of every registered item so no item can be clicked.
	/// </summary>
	public void DisableClick() {
		for(int i = 0; i < StoreItems.Count; i++) {
			StoreItems[i].RemoveClick();
		}
	}
	void OnDestroy() {
		WJUtils.OnGetFreeRewardVideoClose -= OnNotityGetFree;
	}
}

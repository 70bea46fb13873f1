/*
 * Drives one store entry. On Start it finds the parent Store, looks up its StoreTemplate by
 * GameObject name, wires the buy and get-free buttons, fills in the price and adds itself to the
 * store's StoreItems. Buying goes through an in-app purchase whose result is routed to
 * Store.OnNotifyIapCallback. Get-free plays a reward video, and CheckIsGetFreeUnlock grants the
 * item once enough views are counted. OnDoRefresh switches between the purchased look and the
 * price and buttons.
 */
using UnityEngine;

public class StoreItem : DirtyObject {
	protected UISprite mBackground;
	protected UILabel mPrice;
	protected UISprite mPurchased;
	protected UIButton mButton;
	protected UILabel mGeo;
	protected UIButton mBuyButton;
	protected UIButton mGetFreeButton;
	protected UILabel mGetFreeNum;
	public Store TargetStore;
	private string mGetFreeKey = string.Empty;
	private int mGetFreeNeedCount;
	private StoreTemplate st;
	
	void Start () {
		// Later lookups here and in refresh assume a Store exists among the parents.
		TargetStore = NGUITools.FindInParents<Store>(gameObject);
		mBackground = GetComponent<UISprite>();
		mPrice = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Price").GetComponent<UILabel>();
		GameObject purchasedObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Purchased");
		if(purchasedObj != null)
			mPurchased = purchasedObj.GetComponent<UISprite>();
		// In a mini store the generic "BuyOne" entry is renamed to the store's key, so the
		// template lookup and refresh use that category. The atlas of that name is then loaded and
		// applied to the sprites photo11 to photo14.
		if(TargetStore.mMiniStoreKey != string.Empty && gameObject.name == "BuyOne") {
			gameObject.name = TargetStore.mMiniStoreKey;
			UIAtlas atlas = Resources.Load<UIAtlas>("UI/Store/" + gameObject.name);
			for(int i = 1; i <= 4; i++) {
				UISprite photo = WJUtils.FindGameObjectByNameInAllChildren(TargetStore.gameObject, "photo1" + i).GetComponent<UISprite>();
				photo.atlas = atlas;
			}
		}
		// In the full store, the entry matching the key gets a flash effect drawn 10 sorting
		// orders above the store panel.
		if(TargetStore.mMiniStoreKey == gameObject.name && (TargetStore.name.Contains("Mini")) == false) {
			ParticleSystem ps = CandyUtils.ShowParticles("Particles/storeflash", gameObject, -1f, false);
			ps.GetComponent<Renderer>().sortingOrder = TargetStore.GetComponent<UIPanel>().sortingOrder + 10;
		}
		// Must run after the rename above, since the template is found by the current name.
		st = StoreTemplate.Tem(gameObject.name);
		
		if(mPurchased != null) {
			// The purchased badge uses a separate sprite when the language is Chinese.
			if(TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower() == "chinese") {
				mPurchased.spriteName = "purchased_cn";
			}
			else {
				mPurchased.spriteName = "purchased";
			}
		}
		
		mButton = GetComponent<UIButton>();
		GameObject buyObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Buy");
		if(buyObj != null) {
			mBuyButton = buyObj.GetComponent<UIButton>();
			mBuyButton.onClick.Add(new EventDelegate(this, "OnClickBuy"));
		}
		
		GameObject getFreeObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "GetFree");
		if(getFreeObj != null) {
			mGetFreeButton = getFreeObj.GetComponent<UIButton>();
			mGetFreeButton.onClick.Add(new EventDelegate(this, "OnClickGetFree"));
			mGetFreeNum = WJUtils.FindGameObjectByName(getFreeObj, "num").GetComponent<UILabel>();
			mGetFreeKey = st.GetFreeKey;
			mGetFreeNeedCount = st.GetFreeNeedCount;
		}
		
		GameObject geoObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "CoinNum");
		if(geoObj) {
			mGeo = geoObj.GetComponent<UILabel>();
		}
		
		if(mButton != null) {
			// Both the "Buy" child and the entry's own button lead to OnClickBuy.
			mButton.onClick.Add(new EventDelegate(this, "OnClickBuy"));
		}
		
		if(mPrice) {
			mPrice.text = Common.GetProductPriceByIapId(st.IapId);
		}

		// An entry whose template has no get-free key hides that button and clears its fields, so
		// refresh skips it.
		if(st.GetFreeKey == string.Empty && mGetFreeButton != null) {
			mGetFreeButton.gameObject.SetActive(false);
			mGetFreeButton = null;
			mGetFreeNum = null;
		}

		GameObject discount = WJUtils.FindGameObjectByName(gameObject, "discount");
		if(discount != null) {
			CandyUtils.SetSpriteNameByLang(discount);
		}
		// Registration comes last, so the store only sees entries that are fully set up.
		TargetStore.StoreItems.Add(this);
	}
	
	public void RemoveClick() {
		BoxCollider2D[] bcs = gameObject.GetComponentsInChildren<BoxCollider2D>(true);
		foreach(BoxCollider2D bc in bcs) {
			if(bc) {
				bc.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// 和UIButton中的方法进行绑定，可以在Unity的Editor中针对每一个UIButton都进行绑定
	/// </summary>
	protected void OnClickBuy() {
		WJUtils.InAppPurchase(Store.PURCHASED_TAG, st.IapId, delegate (int callbackTag, string callbackValue) {
			// The purchase result may arrive after the store is destroyed, so it is forwarded only
			// if the store still exists.
			if(TargetStore != null) {
				TargetStore.OnNotifyIapCallback(callbackTag, callbackValue);
			}
		});
	}
	
	/// <summary>
	/// Raises the click get free event.
	/// </summary>
	protected void OnClickGetFree() {
		// With no video ready, a notice is shown and nothing plays.
		if(WJUtils.IsGetFreeRewardVideoReady(false) == false) {
			Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/SmallNotice_Novideo", GameObject.Find("UI Root/Screen_Center"), true);
    		return;
    	}
    	WJUtils.PlayGetFreeRewardVideo(StoreTemplate.Tem(gameObject.name).GetFreeKey, true);
	}
	
	public void CheckIsGetFreeUnlock(string getFreeKey) {
		if(mGetFreeKey == getFreeKey) {
			// With 3 views needed and 3 counted, the item is unlocked and its IapId marked
			// purchased. Otherwise an effect plays 100 units to the right of the GetFree button.
			if(GetFreePanel.GetVideoTimes(st.GetFreeKey) >= mGetFreeNeedCount) {
				GetFreePanel.GetUnlock(gameObject.name);
				WJUtils.SetInAppPurchased(st.IapId, true);
				Common.PlaySoundEffect("Candy:p202_vo03");
				WJUtils.UmengEvent("watchToUnlock", new string[] {st.GetFreeKey});
			}
			else {
				GameObject obj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "GetFree");
				ParticleSystem ps = CandyUtils.ShowParticles("Particles/StoreUnlock", obj, -1f, false);
				ps.transform.localPosition = new Vector3(100, 0, 0);
			}
		}
	}
	
	protected override void OnDoRefresh() {
		base.OnDoRefresh ();
		
		bool bought = false;
		// The template key picks the purchase check; an unknown key logs an error and the entry
		// shows as not bought.
		if(st.key == "GetAll") {
			bought = Common.IsInAppPurchased();
		}
		else if(st.key == "CupCake") {
			bought = Common.IsCupCakePurchased();
		}
		else if(st.key == "DollCake") {
			bought = Common.IsDollCakePurchased();
		}
		else if(st.key == "Deco") {
			bought = Common.IsDecoPurchased();
		}
		else if(st.key == "Tart") {
			bought = Common.IsTartPurchased();
		}
		else if(st.key == "Tools") {
			bought = Common.IsToolsPurchased();
		}
		else if(st.key == "NoAds") {
			bought = Common.IsAdsRemoved();
		}
		else {
			Debug.LogError("商店项名字错误，不是一个商店项！！！");
		}
		if(bought) {//购买了该商品
			if(mButton != null) {
				GetComponent<Collider2D>().enabled = false;
			}
			if(mPurchased != null) {
				mPurchased.gameObject.SetActive(true);
			}
			mPrice.gameObject.SetActive(false);
			if(mGetFreeButton != null) {
				mGetFreeButton.gameObject.SetActive(false); 
			} 
			if(mBuyButton != null) {
				mBuyButton.gameObject.SetActive(false);
			}
			
			// In a mini store, buying the store's own category disables clicks and closes the
			// store one second later.
			if(TargetStore.mMiniStoreKey != string.Empty && st.key == TargetStore.mMiniStoreKey) {
				TargetStore.DisableClick();
				TargetStore.Invoke("OnClickClose", 1);
			}
		}
		else {
			if(mButton != null) {
				GetComponent<Collider2D>().enabled = true;
			}
			if(mPurchased != null) {
				mPurchased.gameObject.SetActive(false);
			}
			mPrice.gameObject.SetActive(true);
			mPrice.text = Common.GetProductPriceByIapId(st.IapId);
			if(mGetFreeButton != null) {
				mGetFreeButton.gameObject.SetActive(true); 
				// Shows views counted over views needed, for example "1/3".
				mGetFreeNum.text = string.Format("{0}/{1}", GetFreePanel.GetVideoTimes(st.GetFreeKey), st.GetFreeNeedCount);
			}
			if(mBuyButton != null) {
				mBuyButton.gameObject.SetActive(true);
			}
		}
	}
	
	public void PlayUnlockParticle(string iapkey) {
		// Plays only on the entry whose IapId equals the given value.
		if(st.IapId == iapkey)
			CandyUtils.ShowParticles("Particles/StoreUnlock", gameObject, -1f, false);
	}
}

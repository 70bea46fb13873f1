/*
 * Opens a pop-up board of up to seven variants for one decoration button, lets the player pick or
 * buy a variant, and stores both the pick and unlocks in PlayerPrefs. LoadDecoBoard instantiates
 * the prefab and sets the decoration button, then InitBoard fills the icons. Start then shrinks
 * and disables that button, and Close restores it while the board animates out. Clicks go through
 * OnBoardClick, which checks unlock state, spends hearts from GameManager when needed, tells
 * P101Main to apply the choice and redraws through RefreshBoard. Choices are keyed by the text
 * after the first underscore of the button name, and unlocks by the type name set in InitBoard.
 */
using System;
using UnityEngine;
using DG.Tweening;


/// <summary>
/// Class: DecoBoards
/// Note: 打开的装饰面板，包括左右是否可功能，改变装饰的功能
/// </summary>
public class P101DecoBoard : MonoBehaviour {

	/// <summary> 装饰板动画器 </summary>
	private Animator mDecoAnimator;

	/// <summary> 装饰物件 </summary>
	private GameObject mDecoGo;

	/// <summary> 所创建者 </summary>
	private P101Main pbase;

	/// <summary> 所创建者 </summary>
	private P101DecoUI mDecoUI;

	/// <summary> 装饰类型名字 </summary>
	private string mDecoTypeName;

	/// <summary>
	/// Loads the deco board prefab for the given deco object.
	/// </summary>
	/// <returns>The deco board.</returns>
	public static P101DecoBoard LoadDecoBoard(GameObject decoGo, GameObject parent)
	{
		string decoTypeName = decoGo.name;

		string packageName = string.Empty;
		// The button name picks the prefab: "btn_sign" and "btn_house" get their own layouts, and
		// every other name uses the shared layout.
		if (decoTypeName == "btn_sign") {
			packageName = "UI/Game/P101_MainUI/Prefabs/DecoUILayer_decoboard2";
		} else if (decoTypeName == "btn_house") {
			packageName = "UI/Game/P101_MainUI/Prefabs/DecoUILayer_houseboard";
		} else {
			packageName = "UI/Game/P101_MainUI/Prefabs/DecoUILayer_decoboard1";
		}
		GameObject mGo = WJUtils.InstantiatePrefab (packageName, parent);
		mGo.ResetTransform ();
		// The board is placed at the button in world space after the reset, so it opens over the
		// button that was clicked.
		mGo.transform.position = decoGo.transform.position;

		P101DecoBoard deBoard = mGo.GetComponent<P101DecoBoard> ();
		// mDecoGo must be set before InitBoard, which reads the button name. For an active prefab,
		// Awake has already run during instantiation, so pbase and mDecoUI are available there
		// too.
		deBoard.mDecoGo = decoGo;
		deBoard.InitBoard ();

		Common.PlaySoundEffect ("P101:sfx_04");
		// Returns the same component that was just initialised.
		return mGo.GetComponent<P101DecoBoard> ();
	}
	void Awake()
	{
		mDecoAnimator = this.gameObject.GetComponent<Animator> ();
		// Both objects must exist in the scene at these paths, with these components, when a board
		// is created.
		pbase = GameObject.Find ("PBase").GetComponent<P101Main> ();
		mDecoUI = GameObject.Find ("UI Root/Screen_Center/DecoUILayer").GetComponent<P101DecoUI> ();
	}

	void Start()
	{
		// Start runs after LoadDecoBoard has returned, so mDecoGo is already set. The button
		// shrinks away and stops taking clicks while its board is open.
		mDecoGo.transform.DOScale(Vector3.zero,0.3f).SetEase(Ease.OutSine);
		mDecoGo.GetComponent<BoxCollider2D>().enabled = false;
		mDecoGo.GetComponent<UIButtonScale>().enabled = false;
	}
	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close()
	{
		mDecoAnimator.Play ("decoBoardOut");

		// Reverses Start: the button grows back to full size and regains its collider and press
		// effect only when the tween finishes, so it cannot be clicked mid-animation.
		mDecoGo.transform.DOScale(Vector3.one,0.3f).SetEase(Ease.InSine).OnComplete(()=>{
			mDecoGo.GetComponent<BoxCollider2D>().enabled = true;
			mDecoGo.GetComponent<UIButtonScale>().enabled = true;
		} );
		Resources.UnloadUnusedAssets ();
	}
	/// <summary>
	/// Raises the board out finish event.
	/// </summary>
	public void OnBoardOutFinish()
	{
		// Close only starts the out animation; the board object stays alive until this is called.
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Inits the board.
	/// </summary>
	private void InitBoard()
	{
		// 模板数据设置
		GameObject table = WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "Table");

		// Both table buttons map to the same type "table", so they share icon sprites, prices and
		// unlock flags. Names not listed leave the type empty.
		string decoName = mDecoGo.name;
		string typeName = string.Empty;
		if (decoName == "btn_table1" || decoName == "btn_table2") {
			typeName = "table";
		} else if (decoName == "btn_sign") {
			typeName = "sign";
		} else if (decoName == "btn_floor") {
			typeName = "floor";
		} else if (decoName == "btn_house") {
			typeName = "house";
		}
		mDecoTypeName = typeName;

		// The choice is read by button name: "btn_table2" gives key "ChooseDecoNotable2", so each
		// table keeps its own pick even though they share a type.
		int currentChooseId = GetCurrentChooseDeco (mDecoGo);
		int houseLevel = Singleton<GameManager>.Instance.GetHouseLevel ();
		int heartNum = Singleton<GameManager>.Instance.GetHeartNum ();

		// Icons are found by the names "icon1" to "icon7", and the loop stops at the first missing
		// one, so a board with four icons fills only four.
		for (int i = 1; i <= 7; i++) {
			GameObject icon = WJUtils.FindGameObjectByName (table, "icon"+i);
			if (icon == null) {
				break;
			}
			// The click handler is attached only here; RefreshBoard redraws without adding it
			// again, so each icon fires once per click.
			icon.AddComponent<NGUIEventDelegate> ().OnSingleClick += OnBoardClick;
			UISprite iconSp = icon.GetComponent<UISprite>();
			if(currentChooseId == i){
				iconSp.spriteName = "decoIconboard2";
			}else{
				iconSp.spriteName = "decoIconboard1";
			}
			UISprite image = WJUtils.FindGameObjectByName (icon, "image").GetComponent<UISprite> ();
			// With type "floor" and i = 3, this gives sprite "icon_floor3".
			image.spriteName = "icon_" + typeName + i;
			image.MakePixelPerfect ();

			if (typeName == "house") {
				GameObject stars = WJUtils.FindGameObjectByName(icon,"stars");
				// House variants cost no hearts. Stars hide once the house level reaches the
				// index, so level 2 hides the stars on icons 1 and 2.
				if(houseLevel >= i){
					stars.SetActive(false);
				}else{
					stars.SetActive(true);
				}
			} else {
				bool isUnlock = IsUnlockDeco (typeName, i);
				GameObject priceGo = WJUtils.FindGameObjectByName(icon,"price");
				// The price is shown only while the variant is locked. The label is still filled,
				// because OnBoardClick parses its text to get the cost.
				priceGo.SetActive(!isUnlock);
				UILabel priceLbl = WJUtils.FindGameObjectByName(priceGo,"num").GetComponent<UILabel>();
				// The template key looks like "sign:5". The price is greyed out when it is above
				// the current hearts, but the icon stays clickable.
				int price = HouseDecoTemplate.Tem(string.Format ("{0}:{1}", typeName,i)).value;
				priceLbl.text = price.ToString ();
				if(price > heartNum){
					priceLbl.color = Color.gray;
				}else{
					priceLbl.color = Color.white;
				}
			}
		}
	}
	/// <summary>
	/// Refreshs the board.
	/// </summary>
	private void RefreshBoard()
	{
		// 模板数据设置
		GameObject table = WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "Table");
		// Draws the same way as InitBoard but reuses mDecoTypeName, also resizes the frame, and
		// leaves the image sprites as InitBoard set them.
		int currentChooseId = GetCurrentChooseDeco (mDecoGo);
		int houseLevel = Singleton<GameManager>.Instance.GetHouseLevel ();
		int heartNum = Singleton<GameManager>.Instance.GetHeartNum ();
		for (int i = 1; i <= 7; i++) {
			GameObject icon = WJUtils.FindGameObjectByName (table, "icon"+i);
			if (icon == null) {
				break;
			}
			UISprite iconSp = icon.GetComponent<UISprite>();
			if(currentChooseId == i){
				iconSp.spriteName = "decoIconboard2";
			}else{
				iconSp.spriteName = "decoIconboard1";
			}
			iconSp.MakePixelPerfect();

			UISprite image = WJUtils.FindGameObjectByName (icon, "image").GetComponent<UISprite> ();
			if (mDecoTypeName == "house") {
				GameObject stars = WJUtils.FindGameObjectByName(icon,"stars");
				if(houseLevel >= i){
					stars.SetActive(false);
				}else{
					stars.SetActive(true);
				}
			} else {
				bool isUnlock = IsUnlockDeco (mDecoTypeName, i);
				GameObject priceGo = WJUtils.FindGameObjectByName(icon,"price");
				priceGo.SetActive(!isUnlock);
				UILabel priceLbl = WJUtils.FindGameObjectByName(priceGo,"num").GetComponent<UILabel>();
				int price = HouseDecoTemplate.Tem(string.Format ("{0}:{1}", mDecoTypeName,i)).value;
				priceLbl.text = price.ToString ();
				if(price > heartNum){
					priceLbl.color = Color.gray;
				}else{
					priceLbl.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// 判断该装饰是否解锁
	/// </summary>
	/// <returns><c>true</c> if this instance is unlock deco the specified decoType no; otherwise, <c>false</c>.</returns>
	/// <param name="decoType">Deco type.</param>
	/// <param name="no">No.</param>
	public static bool IsUnlockDeco(string decoType,int no)
	{
		if (decoType == "house") {
			// House variant n counts as unlocked once the house level is at least n; it has no
			// stored flag.
			return (Singleton<GameManager>.Instance.GetHouseLevel() >= no );
		} else {
			// Other types need key "isUnlockDeco" + type + number, such as "isUnlockDecotable3",
			// set to 1. A missing key reads as 0, which means locked.
			return (PlayerPrefs.GetInt (string.Format ("isUnlockDeco{0}{1}", decoType, no), 0) == 1 ? true : false);
		}
	}

	/// <summary>
	/// Unlocks the deco.
	/// </summary>
	/// <param name="decoType">Deco type.</param>
	/// <param name="no">No.</param>
	public static void UnlockDeco(string decoType,int no)
	{
		PlayerPrefs.SetInt (string.Format ("isUnlockDeco{0}{1}", decoType, no), 1);
	}
	/// <summary>
	/// Gets the currently chosen deco number.
	/// </summary>
	/// <returns>The chosen deco number.</returns>
	/// <param name="decoGo">Deco object.</param>
	public static int GetCurrentChooseDeco(GameObject decoGo)
	{
		// Takes the text after the first underscore, so the name must contain one: "btn_floor"
		// gives "floor".
		string decoTypeName = decoGo.name.Split ('_') [1];
		return GetCurrentChooseDeco (decoTypeName);
	}
	/// <summary>
	/// Gets the currently chosen deco number.
	/// </summary>
	/// <returns>The chosen deco number.</returns>
	/// <param name="decoName">Deco name.</param>
	public static int GetCurrentChooseDeco(string decoName)
	{
		// With nothing saved, variant 1 counts as chosen.
		return PlayerPrefs.GetInt (string.Format ("ChooseDecoNo{0}", decoName), 1);
	}
	/// <summary>
	/// 保存选中id
	/// </summary>
	/// <param name="decoName">装饰名字</param>
	/// <param name="chooseNo">Choose no.</param>
	public static void SetCurrentChooseDeco(string decoName, int chooseNo)
	{
		PlayerPrefs.SetInt (string.Format ("ChooseDecoNo{0}", decoName), chooseNo);
	}

	public void SetCurrentChooseDeco(GameObject decoGo, int chooseNo)
	{
		string decoName = decoGo.name.Split ('_') [1];
		SetCurrentChooseDeco (decoName, chooseNo);

		// Stops a copy that is still playing so the sound restarts on each quick selection instead
		// of overlapping.
		if (Common.IsPlaySoundEffect ("P101:sfx_21")) {
			Common.StopSoundEffect("P101:sfx_21");
		}
		Common.PlaySoundEffect ("P101:sfx_21");
	}
	/// <summary>
	/// Raises the board click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	void OnBoardClick(NGUIEventDelegate sender)
	{
		string decoName = mDecoGo.name.Split('_')[1];
		string icoName = sender.name;
		// Only the last character is read, so icon names must end in a single digit: "icon6" gives
		// 6.
		int newIconId = int.Parse (icoName.Substring (icoName.Length - 1));
		int currentChooseId = GetCurrentChooseDeco (mDecoGo);
		//如果点击了当前装饰，直接退出
		if (currentChooseId == newIconId) {
			return;
		}
		//未解锁则需判断点击上是否可以解锁
		bool isUnlock = IsUnlockDeco(mDecoTypeName, newIconId);
		// An unlocked variant is saved as the choice, applied to the scene through P101Main, and
		// the frames are redrawn.
		if (isUnlock) {
			this.SetCurrentChooseDeco (mDecoGo, newIconId);
			pbase.SetDeco (decoName, newIconId, true);
			RefreshBoard ();
		} else {
			if(mDecoTypeName == "house"){
				int houseLevel = Singleton<GameManager>.Instance.GetHouseLevel();
				if (newIconId > houseLevel) {
					NeedHeart.LoadNeedLevelLayer ();
					return;
				}
			}else{
				GameObject priceGo = WJUtils.FindGameObjectByName(sender.gameObject,"price");
				UILabel priceLbl = WJUtils.FindGameObjectByName(priceGo,"num").GetComponent<UILabel>();
				// The cost comes from the label filled by InitBoard or RefreshBoard, not from the
				// template again.
				int price = int.Parse(priceLbl.text);
				int heartNum = Singleton<GameManager>.Instance.GetHeartNum ();
				if(price > heartNum){
					NeedHeart.LoadNeedHeartLayer();
					return;
				}
				// With 50 hearts and a price of 30, 20 are left. Hearts are deducted and the
				// variant unlocked before it is chosen, and the heart label on P101DecoUI is
				// updated to match.
				Singleton<GameManager>.Instance.SetHeartNum (heartNum - price);
				UnlockDeco(mDecoTypeName,newIconId);
				mDecoUI.SetHeartNum();
				this.SetCurrentChooseDeco (mDecoGo, newIconId);
				pbase.SetDeco (decoName, newIconId, true);
				RefreshBoard();
				pbase.RefreshUI ();
			}
		}
	}
}

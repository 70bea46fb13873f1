/*
 * Hosts the decoration buttons and keeps at most one P101DecoBoard open, remembering which button
 * opened it and closing the old board before loading another. Tapping the mask or Back closes the
 * board. Back also plays the layer's out animation and disables itself until OnDecoOutFinish hides
 * the layer and shows the main UI again. The heart count label is refreshed each time the layer is
 * enabled and by boards after a purchase, and two bubbles switch scenes through P101Main.
 */
using UnityEngine;
using DG.Tweening;

public class P101DecoUI : MonoBehaviour
{
	/// <summary> 装饰板动画器 </summary>
	private Animator mDecoUiAnimator;
	/// <summary> 返回游戏按钮 </summary>
	private GameObject mBackGo;
	/// <summary> 所属背景 </summary>
	private P101Main pbase;
	/// <summary> 当前飘出的面板 </summary>
	private P101DecoBoard mCurrentDecoBoard;
	/// <summary> 当前飘出的面板类型 </summary>
	private string currentShowDecoTypeStr = string.Empty;


	/// <summary> 心型数量 </summary>
	private UILabel mHeartNumLbl;

	void Awake ()
	{
		mDecoUiAnimator = this.gameObject.GetComponent<Animator> ();
		mBackGo = WJUtils.FindGameObjectByName(this.gameObject,"Back");
		mBackGo.AddComponent<NGUIEventDelegate> ().OnSingleClick += OnBackClick;
		pbase = GameObject.Find ("PBase").GetComponent<P101Main> ();


		// This runs before any board is instantiated under this object, so the search finds the
		// layer's own "num" label rather than a board's price label.
		mHeartNumLbl = WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "num").GetComponent<UILabel>();
		WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "btn_table1").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnDecoBtnClick;
		WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "btn_table2").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnDecoBtnClick;
		WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "btn_floor").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnDecoBtnClick;
		WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "btn_sign").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnDecoBtnClick;
		WJUtils.FindGameObjectByNameInAllChildren (this.gameObject, "btn_house").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnDecoBtnClick;
		//点击空白处关闭装饰板
		WJUtils.FindGameObjectByNameInAllChildren(this.gameObject,"mask").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnMaskClick;

		WJUtils.FindGameObjectByNameInAllChildren(this.gameObject,"posterbubble").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnPasterClick;
		WJUtils.FindGameObjectByNameInAllChildren(this.gameObject,"windowsbubble").AddComponent<NGUIEventDelegate> ().OnSingleClick += OnWindowsClick;
	}

	void OnWindowsClick (NGUIEventDelegate sender)
	{
		// Each bubble passes its own key and 0.5f to WJUtils.CanClick, and the scene switch runs
		// only when that returns true.
		if (WJUtils.CanClick("window",0.5f)) {
			Common.PlaySoundEffect("Common:01");
			pbase.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P010),"P251_Loading");
		}
	}
	void OnPasterClick (NGUIEventDelegate sender)
	{
		if (WJUtils.CanClick("paster",0.5f)) {
			Common.PlaySoundEffect("Common:01");
			pbase.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P009),"P251_Loading");
		}
	}
	void OnMaskClick (NGUIEventDelegate sender)
	{
		// Clearing the stored name lets the same button open its board again.
		if (mCurrentDecoBoard != null) {
			mCurrentDecoBoard.Close ();
			mCurrentDecoBoard = null;
			currentShowDecoTypeStr = string.Empty;
		}
	}
	/// <summary>
	/// Raises the deco btn click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	void OnDecoBtnClick (NGUIEventDelegate sender)
	{
		string decoName = sender.name;
		// Tapping the button whose board is already open does nothing. A different button closes
		// the current board first: btn_floor's board closes and its button grows back before
		// btn_sign's board loads.
		if (currentShowDecoTypeStr == decoName) {
			return;
		}
		if (mCurrentDecoBoard != null) {
			mCurrentDecoBoard.Close ();
			mCurrentDecoBoard = null;
			currentShowDecoTypeStr = string.Empty;
		}
		mCurrentDecoBoard = P101DecoBoard.LoadDecoBoard (sender.gameObject,this.gameObject);
		currentShowDecoTypeStr = decoName;
	}

	void OnEnable()
	{
		// OnEnable follows Awake on first activation, so the label is already set; the count is
		// redrawn each time the layer is shown.
		this.SetHeartNum();
	}	
	/// <summary>
	/// Raises the back click event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	void OnBackClick (NGUIEventDelegate sender)                       
	{
		if (mCurrentDecoBoard != null) {
			mCurrentDecoBoard.Close ();
			mCurrentDecoBoard = null;
			currentShowDecoTypeStr = string.Empty;
		}

		mDecoUiAnimator.Play ("DecoUILayerOut");
		//解决播放动画时点击了返回的问题
		mBackGo.GetComponent<BoxCollider2D>().enabled = false;

		Common.PlaySoundEffect ("Common:button");
	}

	/// <summary>
	/// Raises the deco out finish event.
	/// </summary>
	public void OnDecoOutFinish()
	{
		// Back is re-enabled before the layer is deactivated, so it works the next time the layer
		// opens.
		mBackGo.GetComponent<BoxCollider2D>().enabled = true;
		this.gameObject.SetActive (false);
		pbase.SetUiVisible (true);
	}

	/// <summary>
	/// Sets the heart number.
	/// </summary>
	public void SetHeartNum()
	{
		mHeartNumLbl.text = Singleton<GameManager>.Instance.GetHeartNum ().ToString ();
	}
}

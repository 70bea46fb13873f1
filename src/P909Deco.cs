/*
 * Runs the cake decoration step. Three tags (candle, fruit, other) pick which shelf is live. A 0.1
 * s timer refreshes the lock state of the live shelf's items. When the step finishes, every
 * decoration on the deco layer is written into the current mini game info. Awake finds the layers
 * and wires the tag clicks. Start needs CakeBase for the collider list and sets the Candle tag. It
 * then builds the lock lists before the timer starts, because RefreshLock reads them.
 * P909DragDropItem and P909RotateAndScaleBox read mCurrentChooseTag and mCanDecoColliderList from
 * this component.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/**
 * 这个类挂在P909的DecoLayer。
 */
public class P909Deco : SubStepBase
{
	/// <summary>
	/// Layer that holds the placed decorations. StepFinishStart reads its children, and
	/// RemoveRotateScaleBox searches from its parent.
	/// </summary>
	private GameObject mDecoLayer;
	
	private GameObject mScrollLayer;
	private UIScrollView mScrollView;
	private GameObject mCandleLayer;
	private GameObject mFruitLayer;
	private GameObject mOtherLayer;
	
	/// <summary>
	/// Filled by LockInitial in Start. Item N of a shelf sits at index N-1 of its list.
	/// </summary>
	private List<LockObject> mCandleLockObjList;
	private List<LockObject> mFruitLockObjList;
	private List<LockObject> mOtherLockObjList;

	//脚本在这个GameObject上
	private Animator mDecoAnimator;
	

	public enum ChooseTag
	{
		None,
		Candle,
		Fruit,
		Other,
	}
	/// <summary>
	/// Stays None only between Awake and Start. The drop code reads it to pick a placement sound.
	/// </summary>
	[HideInInspector]
	public ChooseTag mCurrentChooseTag;
	
	CakeBase mCakeBase;
	/// <summary>
	/// Colliders from CakeBase. A dropped or moved decoration whose sprite corners all fall outside
	/// every one of these is removed.
	/// </summary>
	[HideInInspector]
	public List<Collider2D> mCanDecoColliderList;
	
	// Use this for initialization
	void Awake()
	{
		InitDecoLayer();
		InitDecoScroll();
		// Start replaces this None with Candle, which matches the candle tag offset set up in
		// InitDecoScroll.
		mCurrentChooseTag = ChooseTag.None;
		PageNumber currentPageNum = GameManager.Instance.
			GetCurrentMiniGameInfo().gameNumber;
		mCakeBase = FindObjectOfType<CakeBase>();
	}
	
	protected override void Start ()
	{
		base.Start();
		
		// Needs the CakeBase found in Awake; without one this line throws.
		mCanDecoColliderList = mCakeBase.GetCanDecoCollider();
		mCurrentChooseTag = ChooseTag.Candle;
		LockInitial();

		// Fires at once and then every 0.1 s. It has to come after LockInitial, since RefreshLock
		// walks the lists it builds.
		InvokeRepeating("RefreshLock", 0, 0.1f);

		Common.PlaySoundEffect("Candy:p001_vo09");

		ShowNextButton();
		Common.PlaySoundEffect("Common:menuin_02");
	}
	
	protected override PageNumber GetPageNum()
	{
		return PageNumber.P909;
	}
	
	public override void StepFinishStart ()
	{
		GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
		
		// Both lists are cleared first so a repeated call rebuilds the data rather than appending
		// to it. Entry i of each list describes the same child, matched by index.
		miniGameInfo.p909_decoNoList.Clear();
		miniGameInfo.p909_decoInfoList.Clear();
		for(int i = 0; i < mDecoLayer.transform.childCount; i++)
		{
			GameObject child = mDecoLayer.transform.GetChild(i).gameObject;
			// Takes the touch delegate off the placed decoration so it stops reacting. Destroy
			// takes effect at the end of the frame.
			Destroy(child.GetComponent<NGUIEventDelegate>());
			miniGameInfo.p909_decoNoList.Add(child.GetComponent<UISprite>().spriteName);
			GameManager.DecoTransInfo decoInfo = new GameManager.DecoTransInfo();
			decoInfo.localPosition = child.transform.localPosition;
			decoInfo.localRotation = child.transform.localRotation;
			decoInfo.localScale = child.transform.localScale;
			decoInfo.depth = child.GetComponent<UISprite>().depth;
			miniGameInfo.p909_decoInfoList.Add(decoInfo);
		}
		// Runs after the snapshot loop, which reads only mDecoLayer's children, and before the
		// animation that moves the shelf out.
		RemoveRotateScaleBox();
		mDecoAnimator.Play("shelfLayerOut");
	}
	
	protected override void StepFinishCallBack ()
	{
		pbaseScript.ShowNextStep();
	}
	
	/********** 界面按钮点击事件 ***********/

	//找到DecoLayer，也就是含有小孩的那个层
	private void InitDecoLayer()
	{
		mDecoLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "DecoLayer");
	}
	
	//初始化Deco滚动条
	private void InitDecoScroll()
	{
		mScrollLayer = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "scroll");
		mScrollView = mScrollLayer.GetComponent<UIScrollView>();
		mCandleLayer = WJUtils.FindGameObjectByNameInAllChildren(mScrollLayer, "candleshelf");
		mFruitLayer = WJUtils.FindGameObjectByNameInAllChildren(mScrollLayer, "fruitshelf");
		mOtherLayer = WJUtils.FindGameObjectByNameInAllChildren(mScrollLayer, "othershelf");
		
		GameObject candleTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "candleTag");
		GameObject fruitTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "fruitTag");
		GameObject otherTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "otherTag");
		candleTag.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBtnClick;
		fruitTag.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBtnClick;
		otherTag.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBtnClick;

		// The saved x is each tag's resting spot. The selected tag sits 38 units right of it with
		// its collider off, so it can't be clicked again. Candle starts out selected here,
		// matching Start.
		DataManagerShortcuts.SaveCurrentLocalPosition(candleTag);
		candleTag.transform.localPosition += new Vector3(38, 0, 0);
		candleTag.GetComponent<BoxCollider2D>().enabled = false;
		DataManagerShortcuts.SaveCurrentLocalPosition(fruitTag);
		DataManagerShortcuts.SaveCurrentLocalPosition(otherTag);

		mDecoAnimator = gameObject.GetComponent<Animator>();

		int houseLevel = GameManager.Instance.GetHouseLevel();
	}
	
	//Tag按钮的点击事件
	private void OnBtnClick(NGUIEventDelegate sender)
	{
		// Runs even when the clicked tag is already current, so any open rotate box closes on
		// every tag click.
		RemoveRotateScaleBox();
		// Falls back to Candle when the sender's name matches none of the three tags.
		ChooseTag tempTag = ChooseTag.Candle;
		if (sender.name == "candleTag")
		{
			tempTag = ChooseTag.Candle;
		}
		else if (sender.name == "fruitTag")
		{
			tempTag = ChooseTag.Fruit;
		}
		else if (sender.name == "otherTag")
		{
			tempTag = ChooseTag.Other;
		}
		
		if (mCurrentChooseTag == tempTag)
		{
			//如果是当前，就什么都不做。
			return;
		}
		
		//临时，复杂的东西转换吧。
		GameObject candleTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "candleTag");
		GameObject fruitTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "fruitTag");
		GameObject otherTag = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "otherTag");
		// For example, a saved x of 100 sends the picked tag to 138 over 0.2 s, and the others
		// return to their saved x. After the switch the tag is stored and decoChange replays from
		// time 0; ChangeTab reads that stored tag.
		switch (tempTag)
		{
		case ChooseTag.Candle:
			candleTag.GetComponent<BoxCollider2D>().enabled = false;
			fruitTag.GetComponent<BoxCollider2D>().enabled = true;
			otherTag.GetComponent<BoxCollider2D>().enabled = true;
			candleTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(candleTag).x + 38, 0.2f);
			fruitTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(fruitTag).x, 0.2f);
			otherTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(otherTag).x, 0.2f);
			break;
		case ChooseTag.Fruit:
			candleTag.GetComponent<BoxCollider2D>().enabled = true;
			fruitTag.GetComponent<BoxCollider2D>().enabled = false;
			otherTag.GetComponent<BoxCollider2D>().enabled = true;
			candleTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(candleTag).x, 0.2f);
			fruitTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(fruitTag).x + 38, 0.2f);
			otherTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(otherTag).x, 0.2f);
			break;
		case ChooseTag.Other:
			candleTag.GetComponent<BoxCollider2D>().enabled = true;
			fruitTag.GetComponent<BoxCollider2D>().enabled = true;
			otherTag.GetComponent<BoxCollider2D>().enabled = false;
			candleTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(candleTag).x, 0.2f);
			fruitTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(fruitTag).x, 0.2f);
			otherTag.transform.DOLocalMoveX(DataManagerShortcuts.GetSavedLocalPositon(otherTag).x + 38, 0.2f);
			break;
		default:
			break;
		}

		//设置当前Tag
		mCurrentChooseTag = tempTag;
		//更改选项板显示的内容
		mDecoAnimator.Play("decoChange", 0, 0);
		//播放音效
		Common.PlaySoundEffect("Common:01");
		Common.PlaySoundEffect("P003:sfx_03", 0.2f);
	}
	
	//转换Tab
	public void ChangeTab()
	{
		// None leaves every shelf as it is, but the scroll view is still reset below.
		switch (mCurrentChooseTag)
		{
		case ChooseTag.Candle:
			mCandleLayer.SetActive(true);
			mFruitLayer.SetActive(false);
			mOtherLayer.SetActive(false);
			
			break;
			
		case ChooseTag.Fruit:
			mCandleLayer.SetActive(false);
			mFruitLayer.SetActive(true);
			mOtherLayer.SetActive(false);

			break;
			
		case ChooseTag.Other:
			
			mCandleLayer.SetActive(false);
			mFruitLayer.SetActive(false);
			mOtherLayer.SetActive(true);
			
			break;
		}
		//每次转换一个Tab的时候，ScrollView的位置都要重置一下。
		mScrollView.ResetPosition();
	}
	
	//Scroll滚回初位置
	public void ScrollViewToBegin()
	{
		mScrollView.ResetPosition();
		// Resetting first makes the automatic scroll start from the view's initial position.
		WJNGUITools.ScrollViewAutoScroll(mScrollView, 2, 0.5f);
	}


	//设置解锁相关部分
	private void LockInitial()
	{
		// Lists are rebuilt from scratch. The shelves must have children named item1..item15
		// (candle, fruit) and item1..item18 (other), or the lookup throws.
		mCandleLockObjList = new List<LockObject>();
		mFruitLockObjList = new List<LockObject>();
		mOtherLockObjList = new List<LockObject>();
		for (int i = 1; i <= 15; i++)
		{
			LockObject lockObj = WJUtils.FindGameObjectByNameInAllChildren(mCandleLayer, "item" + i).GetComponent<LockObject>();
			// Item 3 of the candle shelf, for example, gets the key "909:decoCandle:3".
			lockObj.GetFreeKey = "909:decoCandle:" + i;
			mCandleLockObjList.Add(lockObj);
		}
		for (int i = 1; i <= 15; i++)
		{
			LockObject lockObj = WJUtils.FindGameObjectByNameInAllChildren(mFruitLayer, "item" + i).GetComponent<LockObject>();
			lockObj.GetFreeKey = "909:decoFruit:" + i;
			mFruitLockObjList.Add(lockObj);
		}
		for (int i = 1; i <= 18; i++)
		{
			LockObject lockObj = WJUtils.FindGameObjectByNameInAllChildren(mOtherLayer, "item" + i).GetComponent<LockObject>();
			lockObj.GetFreeKey = "909:decoOther:" + i;
			mOtherLockObjList.Add(lockObj);
		}
	}

	//定时检查状态
	private void RefreshLock()
	{
		// Only the live shelf is refreshed on each tick; with None no item is touched.
		switch (mCurrentChooseTag)
		{
		case ChooseTag.Candle:
			foreach (var item in mCandleLockObjList)
			{
				item.SetState();
			}
			break;
			
		case ChooseTag.Fruit:
			foreach (var item in mFruitLockObjList)
			{
				item.SetState();
			}
			break;

		case ChooseTag.Other:
			foreach (var item in mOtherLockObjList)
			{
				item.SetState();
			}
			break;
		}
	}
	
	//克隆出来的东西开始啦，继续添加脚本或者功能。
	public void OnCloneItemTouchBegin(NGUIEventDelegate sender)
	{
		//添加脚本
		P909RotateAndScaleBox p909RotateBox = P909RotateAndScaleBox.CreateP909RotateScaleBox(sender.gameObject);

		Common.PlaySoundEffect("Common:01");
		UISprite sprite = sender.gameObject.GetComponent<UISprite>();
		// Sprites whose name contains "Other" can shrink down to 0.25; the rest keep the box's
		// default minimum.
		if (sprite.spriteName.Contains("Other"))
		{
			p909RotateBox.minScale = 0.25f;
		}
	}

	//删掉所有自带的RotateScaleBox们
	public void RemoveRotateScaleBox()
	{
		// Searches from mDecoLayer's parent, because CreateP909RotateScaleBox puts each box under
		// its target's grandparent. The whole box GameObject is destroyed, not just the component.
		P909RotateAndScaleBox[] arr = mDecoLayer.transform.parent.GetComponentsInChildren<P909RotateAndScaleBox>();
		foreach (P909RotateAndScaleBox item in arr)
		{
			Destroy(item.gameObject);
		}
	}
}

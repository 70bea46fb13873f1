/*
 * Shelf item that puts a decoration on the cake in one of two ways. A tap on an unlocked item
 * clones it into "dragOutPanel", jumps the clone to a randomly offset point near the cake's
 * "decopos", then moves it into the cake's deco layer. A drag with cloneOnDrag set clones the
 * item, hands the live touch to the clone, and on release keeps the clone only if a sprite corner
 * overlaps one of P909Deco's deco colliders. Kept clones get a rotate/scale box and a touch
 * listener that calls P909Deco.OnCloneItemTouchBegin; rejected ones fade out and are destroyed.
 * Both ways clear the item's "new" flag in PlayerPrefs and hide the original's "new" child.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/**
 * 对拖拽Item创建的一个子类。
 * 主要解决的问题是在克隆出来的时候出现一些logic上的问题。
 * 
 */
public class P909DragDropItem : UIDragDropItem
{
	/// <summary>
	/// When set, a drag that begins outside this collider is ignored.
	/// </summary>
	public BoxCollider2D scrollCollider;
	P909Deco p909Script;
	
	/// <summary>
	/// Set by OnClone on the clone: oldObject is the shelf original, cloneObject is the clone
	/// itself.
	/// </summary>
	GameObject oldObject;
	GameObject cloneObject;
	//临时 刚开始点击放在蛋糕上的物体要放到的位置
	Vector3 decoMiddlePos;

	CakeBase mCakeBase;
	Collider2D cloneColliderBox;
	
	protected override void Start()
	{
		base.Start();
		p909Script = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "P909_DecoLayer").GetComponent<P909Deco>();
		PageNumber currentPageNum = GameManager.Instance.
			GetCurrentMiniGameInfo().gameNumber;
		mCakeBase = FindObjectOfType<CakeBase>();
		cloneColliderBox = gameObject.GetComponent<BoxCollider2D>();
		// The CakeBase hierarchy must contain a child named "decopos"; its world position is the
		// target of a tap.
		decoMiddlePos = WJUtils.FindGameObjectByNameInAllChildren(mCakeBase.gameObject, "decopos").transform.position;
	}

	//点击放在蛋糕上面
	void OnClick()
	{
		// A tap on a locked item does nothing.
		if (!CandyUtils.CheckItemLock(gameObject))
		{
			p909Script.RemoveRotateScaleBox();
			
			//找到临时要放摆在的蛋糕上的层
			GameObject cloneLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "dragOutPanel");
			// The copy carries every component of this item, including this script. The shelf-only
			// ones are destroyed further down.
			GameObject clone = NGUITools.AddChild(cloneLayer, gameObject);
			// World position is set after parenting, so the clone starts exactly over the shelf
			// item.
			clone.transform.position = gameObject.transform.position;
			clone.transform.localScale = gameObject.transform.localScale;
			clone.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
			clone.GetComponent<UIWidget>().ResizeCollider();
			//把物体里面带的特效什么的都隐藏掉。
			for (int i = 0; i < clone.transform.childCount; i++)
			{
				Transform child = clone.transform.GetChild(i);
				if (child.name != "collision")
				{
					child.gameObject.SetActive(false);
				}
			}
			Destroy(clone.GetComponent<UIDragScrollView>());
			Destroy(clone.GetComponent<P909DragDropItem>());
			Destroy(clone.GetComponent<NGUIEventDelegate>());
			Destroy(clone.GetComponent<LockObject>());
			Destroy(clone.GetComponent<UIButtonScale>());
			// For a sprite named X, the key set to 0 is "isXNew".
			string n = clone.GetComponent<UISprite>().spriteName;
			
			//最后一步要是点过了的label
			PlayerPrefs.SetInt("is" + n + "New", 0);
			// Throws if the item has no child named "new".
			gameObject.transform.Find("new").gameObject.SetActive(false);
			
			//点击结束之后，把触摸打开设置一下，以免Drag回调没有执行，会导致无法再次点击场景了。
			PBase pbase = GameObject.Find("PBase").GetComponent<PBase>();
			// Scene touch stays off for the 0.5 s appear animation; the OnComplete callback turns
			// it back on.
			pbase.SetSceneTouchEnable(false);
			
			//物体出现的动画
			clone.transform.DOScale(1f, 0.5f);
			// An offset of up to ±0.1 world units on x and y, so repeated taps land at slightly
			// different points.
			Vector3 movePos = decoMiddlePos + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0);
			// One jump of height 0.5 over 0.5 s, running alongside the scale-up to 1. The callback
			// fires only once the jump completes.
			clone.transform.DOJump(movePos, 0.5f, 1, 0.5f).OnComplete(delegate {
				// MarkParentAsChanged lets NGUI pick up the new parent panel after the direct
				// parent assignment.
				clone.transform.parent = mCakeBase.GetDecoLayerGO().transform;
				NGUITools.MarkParentAsChanged(clone);
				//为物体添加脚本 使可旋转
				P909RotateAndScaleBox p909RotateBox = P909RotateAndScaleBox.CreateP909RotateScaleBox(clone);
				UISprite sprite = clone.GetComponent<UISprite>();
				if (sprite.spriteName.Contains("Other"))
				{
					p909RotateBox.minScale = 0.25f;
				}
				
				//为克隆物体的加一下监听器。
				clone.AddComponent<NGUIEventDelegate>().OnTouchBegin += p909Script.OnCloneItemTouchBegin;

				//小蜡烛 放入物件时播放
				p909Script.ShowNextButton();

				// Candle and Other share one sound; None plays nothing.
				switch(p909Script.mCurrentChooseTag)
				{
				case P909Deco.ChooseTag.None:	
					break;
				case P909Deco.ChooseTag.Fruit:
					Common.PlaySoundEffect("P001:sfx_26");
					break;
				case P909Deco.ChooseTag.Candle:
					Common.PlaySoundEffect("P001:sfx_27");
					break;
				case P909Deco.ChooseTag.Other:
					Common.PlaySoundEffect("P001:sfx_27");
					break;
				default:
					break;
				}
				
				//最后再把场景设为可滑动的，方便进行其他操作。
				pbase.SetSceneTouchEnable(true);
				return;
			});

		}
	}
	
	//开始移动
	public override void StartDragging ()
	{
		if (!interactable)
			return;
		
		if (scrollCollider)
		{
			// The touch's screen position is converted through the UI camera so the overlap test
			// happens in world space.
			Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
			if (!scrollCollider.OverlapPoint(pos))
			{
				return;
			}
		}

		if (!mDragging)
		{
			// For a locked item, clearing the click notification keeps the release from reaching
			// OnClick, and the touch is then ended.
			if (CandyUtils.CheckItemLock(gameObject))
			{
				if (mTouch != null) 
				{
					mTouch.clickNotification = UICamera.ClickNotification.None;
				}
				CandyUtils.EndCurrentTouch();
				return;
			}

			if (cloneOnDrag)
			{
				// The original stops counting as pressed. The clone goes under the same parent
				// with the same local transform.
				mPressed = false;
				GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
				clone.transform.localPosition = transform.localPosition;
				clone.transform.localRotation = transform.localRotation;
				clone.transform.localScale = transform.localScale;
				
				// Pointing the touch at the clone sends later drag and release events to it rather
				// than to the original.
				if (mTouch != null && mTouch.pressed == gameObject)
				{
					mTouch.current = clone;
					mTouch.pressed = clone;
					mTouch.dragged = clone;
					mTouch.last = clone;
				}
				
				P909DragDropItem item = clone.GetComponent<P909DragDropItem>();
				item.mTouch = mTouch;
				item.mPressed = true;
				item.mDragging = true;
			
				////原来的system里的start方法是private的，而且这里直接调用会让小孩飞天。
				item.Start();
				item.OnClone(gameObject);
				item.OnDragDropStart();
				item.name = gameObject.name + "(clone)";
				
				// Remove the drag event listener
				if (UICamera.currentTouch == null)
				{
					UICamera.currentTouch = mTouch;
				}
				// The original gives up the touch, and the OnPress and OnHover false notices reset
				// its pressed and hover state.
				mTouch = null;
				
				// Disable the listeners
				UICamera.Notify(gameObject, "OnPress", false);
				UICamera.Notify(gameObject, "OnHover", false);
				
				//播放拖拽音效
				Common.PlaySoundEffect("Common:01");
			}
			else
			{
				mDragging = true;
				OnDragDropStart();
			}
		}
	}
	
	protected override void OnClone (GameObject original)
	{
		// Runs on the clone, so cloneObject is this object. The saved position and scale are read
		// by OnDragDropStart.
		cloneObject = gameObject;
		oldObject = original;
		DataManagerShortcuts.SaveCurrentPosition(cloneObject);
		DataManagerShortcuts.SaveCurrentLocalScale(cloneObject);
		cloneObject.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
		cloneObject.GetComponent<UIWidget>().ResizeCollider();
		//把物体里面带的特效什么的都隐藏掉。
		for (int i = 0; i < cloneObject.transform.childCount; i++)
		{
			Transform child = cloneObject.transform.GetChild(i);
			if (child.name != "collision")
			{
				child.gameObject.SetActive(false);
			}
		}
		// The UIDragScrollView is left in place here; OnDragDropRelease unhooks it from its scroll
		// view.
		Destroy(cloneObject.GetComponent<NGUIEventDelegate>());
		Destroy(cloneObject.GetComponent<LockObject>());
		Destroy(cloneObject.GetComponent<UIButtonScale>());
		string n = cloneObject.GetComponent<UISprite>().spriteName;
		
		//第一步要是点过了所有的label
		PlayerPrefs.SetInt("is" + n + "New", 0);
		original.transform.Find("new").gameObject.SetActive(false);

	}
	
	//开始拖拽
	protected override void OnDragDropStart ()
	{
		// DOKill(false) stops running tweens without jumping to their end. The item then scales to
		// 1.3 times its saved scale, so a saved scale of 1 gives 1.3 over 0.1 s.
		p909Script.RemoveRotateScaleBox();

		//点击拖拽，物品明显放大之前，先杀死原动画。
		transform.DOKill(false);
		//杀死动画以后，要将物体的大小还原为初始大小。
		transform.DOScale(1.3f  * DataManagerShortcuts.GetSavedLocalScale(cloneObject), 0.1f);
		
		// The check keeps the item from being added to draggedItems twice.
		if (!draggedItems.Contains(this))
		{
			draggedItems.Add(this);
		}
		
		// Only the first non-null of button, collider and 2D collider is disabled; the release
		// re-enables them in the same order.
		if (mDragScrollView != null)
		{
			mDragScrollView.enabled = false;
		}
		// Disable the button
		if (mButton != null) 
		{
			mButton.isEnabled = false;
		}
		// Disable the collider
		else if (mCollider != null) 
		{
			mCollider.enabled = false;
		}
		// Disable the collider
		else if (mCollider2D != null) 
		{
			mCollider2D.enabled = false;
		}
		
		// Move the dragged object outside the panel scope so that it won't be clipped
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		
		// Don't allow the widget to be made local to the panel if it's i.e. in a scroll view
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		
		// Disable spring and drag scroll view momentum
		TweenPosition tweener = GetComponent<TweenPosition>();
		if (tweener != null) tweener.enabled = false;
		SpringPosition spring = GetComponent<SpringPosition>();
		if (spring != null) spring.enabled = false;
		
		NGUITools.MarkParentAsChanged(gameObject);
	}
	
	//正在拖拽
	protected override void OnDragDropMove (Vector2 delta)
	{
		// Each move places the item right under the pointer in world space; delta is not used.
		Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		mTrans.position = pos;
	}
	
	//拖拽结束
	protected override void OnDragDropRelease (GameObject surface)
	{
		//现在的解决方案是结束时为了不让小物件跑偏，删掉DragScrollView;
		//本身是没有任何问题的，毕竟我们没有任何物体滚动的要求。
		UIDragScrollView[] arr = GetComponentsInChildren<UIDragScrollView>();
		// Clearing scrollView on every UIDragScrollView in the hierarchy stops the clone from
		// driving the shelf scroll.
		foreach (UIDragScrollView drag in arr)
		{
			drag.scrollView = null;
		}
		
		
		// Drags that don't clone skip the placement logic and go straight to OnDragDropEnd.
		if (cloneOnDrag)
		{
			// Re-enable the button
			if (mButton != null) 
			{
				mButton.isEnabled = true;
			}
			// Re-enable the collider
			else if (mCollider != null) 
			{
				mCollider.enabled = true;
			}
			// Re-enable the collider
			else if (mCollider2D != null) 
			{
				mCollider2D.enabled = true;
			}
			
			// Re-enable the drag scroll view
			if (mDragScrollView != null)
				Invoke("EnableDragScrollView", 0.001f);
			
			// Reactivates the shelf original recorded by OnClone.
			oldObject.SetActive(true);
			
			//出界判断
			bool isInDecoPanel = false;
			// The clone is kept if any one of its four world-space sprite corners lies inside any
			// collider. A sprite with only one corner over the cake still counts as placed.
			Vector3[] corners = gameObject.GetComponent<UISprite>().worldCorners;
			foreach (Collider2D item in p909Script.mCanDecoColliderList)
			{
				// Destroyed colliders compare false through Unity's null check and are skipped.
				if(item)
				{
					if (item.OverlapPoint(corners[0]) == true ||
					    item.OverlapPoint(corners[1]) == true ||
					    item.OverlapPoint(corners[2]) == true ||
					    item.OverlapPoint(corners[3]) == true)
						isInDecoPanel = true;
				}
			}
			
			//不在里面的话就销毁掉。
			if (isInDecoPanel == false)
			{
				// The script is removed first so the clone takes no further drag handling; it then
				// fades to alpha 0 over 0.2 s and is destroyed.
				Destroy(cloneObject.GetComponent<P909DragDropItem>());
				UISprite sprite = cloneObject.GetComponent<UISprite>();
				DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, 
				                x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(delegate {
					NGUITools.Destroy(cloneObject);
				});
			}
			else
			{
				Destroy(cloneObject.GetComponent<P909DragDropItem>());
				// From here on, the steps match the tap path's OnComplete callback, apart from the
				// scene touch toggle.
				cloneObject.transform.parent = mCakeBase.GetDecoLayerGO().transform;
				/*
				 * 由于这种方式的修改了父物体，所以这个地方需要一步，用来刷新NGUI一下这个物体所在的父物体情况。
				 */
				NGUITools.MarkParentAsChanged(cloneObject);

				//为物体添加脚本 使可旋转
				P909RotateAndScaleBox p909RotateBox = P909RotateAndScaleBox.CreateP909RotateScaleBox(cloneObject);
				UISprite sprite = cloneObject.GetComponent<UISprite>();
				if (sprite.spriteName.Contains("Other"))
				{
					p909RotateBox.minScale = 0.25f;
				}
				
				//为克隆物体的加一下监听器。
				cloneObject.AddComponent<NGUIEventDelegate>().OnTouchBegin += p909Script.OnCloneItemTouchBegin;

				//小蜡烛 放入物件时播放
				p909Script.ShowNextButton();

				switch(p909Script.mCurrentChooseTag)
				{
				case P909Deco.ChooseTag.None:	
					break;
				case P909Deco.ChooseTag.Fruit:
					Common.PlaySoundEffect("P001:sfx_26");
					break;
				case P909Deco.ChooseTag.Candle:
					Common.PlaySoundEffect("P001:sfx_27");
					break;
				case P909Deco.ChooseTag.Other:
					Common.PlaySoundEffect("P001:sfx_27");
					break;
				default:
					break;
				}
			}
		}

		// Called for kept and rejected clones alike, and for drags that don't clone.
		OnDragDropEnd();
	}
}

/*
 * Runs a decorating page where the player takes stickers ("pasters") from a scroll strip and
 * places them on a house scene. SuperAwake collects the strip's paster children and reads the
 * house level. SuperStart then builds the clone panel, loads the house art, wires touch handlers,
 * restores saved stickers and shows chosen cakes. OnFinishLoading plays the strip animation before
 * enabling input. A "TouchEnabled" flag stored on the scroll view gates new drags and clicks, so
 * one paster is taken at a time. The next button locks input, and two seconds later OutData writes
 * the placed stickers to PlayerPrefs and the house scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;

public class P010 : PBase
{
	/// <summary>
	/// When true, SuperAwake does not read the house level from GameManager, and FinishedCallback
	/// neither saves nor changes scene.
	/// </summary>
	public bool isDebug;
	public GameObject m_BgPanle;
	public Animator m_PastersUIAnimator;
	public UIScrollView m_ScrollView;
	public List<GameObject> m_Pasters;
	
	/// <summary>
	/// Depth of the UIPanel created under bgPanel. Clones sit under it while being dragged or
	/// jumping. Its generated name "(depth_2000)" is how later code finds it with GameObject.Find.
	/// </summary>
	public int m_ClonePanelDepth = 2000;
	/// <summary>
	/// Stickers placed on the scene, both restored ones and new clones. OutData saves only the
	/// entries that are not null.
	/// </summary>
	private List<GameObject> m_OutPasters;
	/// <summary>
	/// Starts at 1 and is replaced by GameManager's value unless isDebug is set.
	/// </summary>
	private int m_HouseLevel;

	#region Base class funtions

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P010;
	}
	
	protected override void SuperAwake()
	{
		base.SuperAwake();
		
		InitSceneData();
		if (!isDebug) { InData(); }
	}
	
	protected override void SuperStart()
	{
		base.SuperStart();
		
		InitGameObjects();
	}

	protected override void SuperDestroy()
	{
		base.SuperDestroy();
	}
	
	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		// TouchEnabled becomes true only after the 0.3 s delay and the "pasterIn" animation have
		// finished, so the strip cannot be used while it animates in.
		DOTween.Sequence().AppendInterval(0.3f).AppendCallback(delegate()
		{
			HfAnimationUtils.PlayAnimatorAnimation(m_PastersUIAnimator, "pasterIn", delegate()
			{
				WJNGUITools.ScrollViewAutoScroll(m_ScrollView, 5f, 0f);
				DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", true);
				ShowNextBtn();
			});
		});
		Common.PlaySoundEffect("Common:menuin_02");
		Common.PlaySoundEffect("Candy:p009_vo02");
	}
	
	#endregion

	#region Init functions
	
	private void InitSceneData()
	{
		// Rebuilds m_Pasters from the scroll view's "paster" children, so any list assigned in the
		// Inspector is discarded.
		List<Transform> list = HfUtils.GetChildrenByNameStartsWith(m_ScrollView.transform, "paster");
		m_Pasters = new List<GameObject>();
		foreach (var trans in list)
			m_Pasters.Add(trans.gameObject);
		
		m_OutPasters = new List<GameObject>();
		m_HouseLevel = 1;
	}
	
	private void InData()
	{
		m_HouseLevel = GameManager.Instance.GetHouseLevel();
	}
	
	/// <summary>
	/// Nulls are filtered out first so the saved indices run 0..Count-1 with no gaps.
	/// </summary>
	private void OutData()
	{
		var pasters = new List<GameObject>();
		foreach (var sprite in m_OutPasters)
		{
			if (sprite != null)
			{
				pasters.Add(sprite);
			}
		}
		
		for (int i = 0; i < pasters.Count; i++)
		{
			var outSprite = pasters[i].GetComponent<UISprite>();
			PlayerPrefs.SetString(string.Format("P010_SpriteName_{0}", i), outSprite.spriteName);
			PlayerPrefs.SetString(string.Format("P010_LocalPosition_{0}", i), Vec3ToString(pasters[i].transform.localPosition));
			PlayerPrefs.SetString(string.Format("P010_EulerAngles_{0}", i), Vec3ToString(pasters[i].transform.eulerAngles));
			PlayerPrefs.SetString(string.Format("P010_LocalScale_{0}", i), Vec3ToString(pasters[i].transform.localScale));
			PlayerPrefs.SetInt(string.Format("P010_Depth_{0}", i), outSprite.depth);
		}
		// -1 means nothing was ever saved. Example: 5 were saved before and 3 now, so indices 0..2
		// are written, the count becomes 3, and keys 3 and 4 are deleted.
		int oldCount = PlayerPrefs.GetInt("P010_PastersCount", -1);
		PlayerPrefs.SetInt("P010_PastersCount", pasters.Count);
		
		if (oldCount != -1 && oldCount > pasters.Count)
		{
			for (int i = pasters.Count; i < oldCount; i++)
			{
				PlayerPrefs.DeleteKey(string.Format("P010_SpriteName_{0}", i));
				PlayerPrefs.DeleteKey(string.Format("P010_LocalPosition_{0}", i));
				PlayerPrefs.DeleteKey(string.Format("P010_EulerAngles_{0}", i));
				PlayerPrefs.DeleteKey(string.Format("P010_LocalScale_{0}", i));
				PlayerPrefs.DeleteKey(string.Format("P010_Depth_{0}", i));
			}
		}
	}
	
	private void InitGameObjects()
	{
		// The clone panel must exist before any touch or click clones a paster into it.
		CreateCloneObjectPanel();
		InitCakeShop();
		InitPaster();
		InitMadeCake();
	}
	
	private void PlayAnimation(string name, TweenCallback callback = null)
	{
	}
	
	private void CreateCloneObjectPanel()
	{
		GameObject theParent = GameObject.Find("bgPanel");
		// The panel is created only if bgPanel has no child with that name yet.
		var crossPanel = HfUtils.GetChildByName(theParent.transform, string.Format("(depth_{0})", m_ClonePanelDepth));
		if (crossPanel == null)
		{
			var newObj = new GameObject(string.Format("(depth_{0})", m_ClonePanelDepth));
			newObj.transform.parent = theParent.transform;
			newObj.transform.localScale = Vector3.one;
			var panel = newObj.AddComponent<UIPanel>();
			panel.depth = m_ClonePanelDepth;
			// Layer 5 is Unity's built-in UI layer.
			panel.gameObject.layer = 5;
		}
	}
	
	private void InitMadeCake()
	{
		// Handles cake types 1..6. A stored choice of 0 leaves the placeholder visible. Otherwise
		// a UI2DSprite is added beside it at the same depth and position, and the placeholder is
		// hidden.
		for (int i = 1; i <= 6; i++)
		{
			string name = CakeBase.GetCakeName((CakeBase.CakeType)i);
			GameObject madeCake = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), name.ToLower());
			UISprite makeCakePos = madeCake.GetComponent<UISprite>();
			int choosedPoint = PlayerPrefs.GetInt("ChooseMadeCake" + name, 0);
			
			if (choosedPoint == 0)
				continue;
			
			UI2DSprite cake = NGUITools.AddWidget<UI2DSprite>(madeCake.transform.parent.gameObject, (int)makeCakePos.depth);
			cake.sprite2D = CandyUtils.GetSprite("CakePic_" + name + choosedPoint);
			cake.pivot = UIWidget.Pivot.Bottom;
			cake.transform.localPosition = madeCake.transform.localPosition;
			// Works out to about 0.667 on x and y, for example 0.25 * 0.8 / 0.3.
			cake.transform.localScale = new Vector2(0.25f, 0.25f)*0.8f/0.3f;
			cake.width = 494;
			cake.height = 536;
			cake.name = madeCake.name;
			
			madeCake.SetActive(false);
		}
	}
	
	private void InitCakeShop()
	{
		var house_bg = HfUtils.GetChildByNameRecursion(m_BgPanle.transform, "bg").GetComponent<UI2DSprite>();
		var house_roof = HfUtils.GetChildByNameRecursion(m_BgPanle.transform, "roof").GetComponent<UI2DSprite>();

		// Both sprites take their suffix from the same "house" deco choice. MakePixelPerfect then
		// resizes each widget to its sprite's native size.
		house_bg.sprite2D = Resources.Load<Sprite>("UI/Game/P010_Windows/bg/bg" + P101DecoBoard.GetCurrentChooseDeco("house"));
		house_roof.sprite2D = Resources.Load<Sprite>("UI/Game/P010_Windows/roof/Roof" + P101DecoBoard.GetCurrentChooseDeco("house"));

		house_bg.MakePixelPerfect();
		house_roof.MakePixelPerfect();
		
	}

	private void InitPaster()
	{
		foreach (var go in m_Pasters)
		{
			var eventListener = EventListener_NGUI.Get(go);
			eventListener.onTouchBegan += OnObjectTouchBegan;
			eventListener.onTouchMoved += OnObjectTouchMoved;
			eventListener.onTouchEnded += OnObjectTouchEnded;
			eventListener.onClick += OnObjectClick;
		}

		// Objects paster1..paster17 are looked up under UI Root, and each LockObject gets the free
		// key "009:paster:i".
		for (int i = 1; i <= 17; i++)
		{
			var paster = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "paster"+i);

			paster.GetComponent<LockObject>().GetFreeKey = ("009:paster:" + i);
		}

		// Create paster of the old
		GameObject parent = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "clipPanel");
		// Restores each saved sticker from the clip panel's atlas at its saved depth.
		// MakePixelPerfect runs before the saved scale is applied, so the saved scale is what
		// remains. Restored stickers open a rotate/scale box on touch begin.
		int oldCount = PlayerPrefs.GetInt("P010_PastersCount", -1);
		if (oldCount != -1)
		{
			for (int i = 0; i < oldCount; i++)
			{
				string sprite = PlayerPrefs.GetString(string.Format("P010_SpriteName_{0}", i));
				Vector3 localPosition = StringToVec3(PlayerPrefs.GetString(string.Format("P010_LocalPosition_{0}", i)));
				Vector3 eulerAngles = StringToVec3(PlayerPrefs.GetString(string.Format("P010_EulerAngles_{0}", i)));
				Vector3 localScale = StringToVec3(PlayerPrefs.GetString(string.Format("P010_LocalScale_{0}", i)));
				int depth = PlayerPrefs.GetInt(string.Format("P010_Depth_{0}", i));
				
				UIAtlas atlas = Resources.Load<UIAtlas>("UI/Game/P009_Poster/paster");
				var outSprite = NGUITools.AddSprite(parent, atlas, sprite, depth);
				outSprite.transform.localPosition = localPosition;
				outSprite.transform.eulerAngles = eulerAngles;
				outSprite.MakePixelPerfect();
				outSprite.transform.localScale = localScale;
				
				m_OutPasters.Add(outSprite.gameObject);
				NGUITools.AddWidgetCollider(outSprite.gameObject);
				var eventDelegate = outSprite.gameObject.AddComponent<NGUIEventDelegate>();
				eventDelegate.OnTouchBegin += OnOutPasterClick;
			}
		}
	}
	
	#endregion
	
	#region 界面物件监听函数

	private bool OnObjectTouchBegan(GameObject go, EventData_NGUI data)
	{
		// Returns false to refuse the touch while another paster is in use. Otherwise it claims
		// input by setting the flag to false.
		if ((bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "TouchEnabled") == false)
			return false;

		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", false);
		return true;
	}

	private void OnObjectTouchMoved(GameObject go, EventData_NGUI data)
	{
		// Until the drag passes the IsDragOutUp thresholds nothing happens. After "DragOutUp" is
		// set, later moves just shift the clone by the touch delta.
		if (DataManagerShortcuts.ContainsUserData(go, "DragOutUp") == false)
		{
			if (data.IsDragOutUp(0.078125f, 0.13020834f, 0.026041668f))
			{
				// 如果被鎖住，則顯示 Cookie 解鎖提示
				if(CandyUtils.CheckItemLock(go)){
					// The drag is abandoned for a locked item, so TouchEnabled is restored here.
					go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
					DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", true);
					return;
				}
				DataManagerShortcuts.SaveUserData(go, "DragOutUp", true);
				
				// Disabling the scroll view keeps the drag from scrolling the strip.
				m_ScrollView.enabled = false;
				
				// Passing true keeps the clone at the same world position under the clone panel.
				// Its collider, drag-scroll, lock and button-scale components are turned off so it
				// no longer acts as a strip item. It then grows by 10% and moves under the finger
				// over 0.1 s.
				var outSprite = GameObject.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanelDepth)).transform, true) as GameObject;
				DataManagerShortcuts.SaveUserData(go, "OutSprite", outSprite);
				outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
				outSprite.GetComponent<UIDragScrollView>().enabled = false;
				outSprite.transform.DOScale(outSprite.transform.localScale * 1.1f, 0.1f);
				outSprite.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(-0f, 0f, 0f), 0.1f, false);
				
				
				outSprite.GetComponent<LockObject>().enabled = false;
				
				m_OutPasters.Add(outSprite);
				
				
				Common.PlaySoundEffect("Common:01");
				
				outSprite.GetComponent<UIButtonScale>().enabled = false;
			}
		}
		else
		{
			if (DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
			{
				var outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
				outSprite.transform.position += data.deltaInWorld;
			}
		}
	}
	
	private void OnObjectTouchEnded(GameObject go, EventData_NGUI data)
	{
		if (DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
		{
			// 將克隆的拼貼縮小復位
			var outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
			// Scales back to the original's localScale. When that finishes, it clears the drag
			// keys, restores scrolling and input, and moves the clone into clipPanel.
			var tweener = outSprite.transform.DOScale(go.transform.localScale, 0.1f);
			tweener.OnComplete(delegate()
			{
				DataManagerShortcuts.RemoveUserData(go, "OutSprite");
				DataManagerShortcuts.RemoveUserData(go, "DragOutUp");
				m_ScrollView.enabled = true;
				DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", true);
				
				// 搜集地圖物件
				Transform parent = m_BgPanle.transform.Find("clipPanel");
				Transform collider = m_BgPanle.transform.Find("colider");
				
				outSprite.transform.parent = parent;
				outSprite.GetComponent<UISprite>().ParentHasChanged();
				outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = true;
				outSprite.AddComponent<NGUIEventDelegate>();
				var scriptBox = RotateScaleBox.CreateRotateScaleBox(outSprite);
				scriptBox.transform.parent = m_BgPanle.transform;
				scriptBox.OnMoveEnd += OnOutPasterBoxMoveEnd;
				outSprite.GetComponent<NGUIEventDelegate>().OnTouchBegin += OnOutPasterClick;
				
				// Only a sticker whose pivot point lies inside the "colider" BoxCollider2D stays.
				// Otherwise it is removed through its box and dropped from m_OutPasters.
				if (collider.GetComponent<BoxCollider2D>().OverlapPoint(outSprite.transform.position))
				{
					Common.PlaySoundEffect("Common:putdown");
				}
				else
				{
					scriptBox.Remove();
					m_OutPasters.Remove(outSprite);
				}
			});
		}
		else
		{
			DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", true);
		}
	}
	
	private void OnObjectClick(GameObject go, EventData_NGUI data)
	{
		if ((bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "TouchEnabled") == false)
			return;
		
		if(CandyUtils.CheckItemLock(go))
		{
			return;
		}
		
		Common.PlaySoundEffect("Common:01");
		
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", false);
		
		Transform clipPanel = m_BgPanle.transform.Find("clipPanel");
		// Input stays locked until the 0.2 s jump to clipPanel lands. The clone is added to
		// m_OutPasters immediately, before it lands.
		var outSprite = GameObject.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanelDepth)).transform, true) as GameObject;
		
		outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
		outSprite.GetComponent<LockObject>().enabled = false;
		outSprite.GetComponent<UIDragScrollView>().enabled = false;
		outSprite.transform.DOJump(clipPanel.transform.position, 0.2f, 1, 0.2f, false).onComplete = delegate()
		{
			outSprite.transform.parent = clipPanel;
			outSprite.GetComponent<UISprite>().ParentHasChanged();
			outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = true;
			outSprite.AddComponent<NGUIEventDelegate>();

			var scriptBox = RotateScaleBox.CreateRotateScaleBox(outSprite);
			scriptBox.transform.parent = m_BgPanle.transform;
			scriptBox.OnMoveEnd += OnOutPasterBoxMoveEnd;
			outSprite.GetComponent<NGUIEventDelegate>().OnSingleClick += OnOutPasterClick;
			
			DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", true);
			Common.PlaySoundEffect("Common:putdown");
			
		};
		
		
		m_OutPasters.Add(outSprite);
		
		outSprite.GetComponent<UIButtonScale>().enabled = false;
	}
	
	private void OnOutPasterBoxMoveEnd(RotateScaleBox script)
	{
		var go = script.gameObject;
		Transform collider = m_BgPanle.transform.Find("colider");
		
		// A box moved off the collider area removes its sticker.
		if (!collider.GetComponent<BoxCollider2D>().OverlapPoint(go.transform.position))
		{
			script.Remove();
		}
		
		m_OutPasters.Remove(go);
	}
	
	private void OnOutPasterClick(NGUIEventDelegate sender)
	{
		// Tapping a placed sticker wraps it in a new rotate/scale box parented to the bg panel.
		var scriptBox = RotateScaleBox.CreateRotateScaleBox(sender.gameObject);
		scriptBox.transform.parent = m_BgPanle.transform;
		scriptBox.OnMoveEnd += OnOutPasterBoxMoveEnd;
		
		Common.PlaySoundEffect("Common:01");
	}
	
	protected override void OnClickNextButton()
	{
		base.OnClickNextButton();
		
		// Locks input, destroys the first object named "RotateScaleBox", and disables the placed
		// stickers' colliders so nothing can be selected during the two-second wait.
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "TouchEnabled", false);
		
		// 直接刪掉箱子
		GameObject.Destroy(GameObject.Find("RotateScaleBox"));
		
		// 停掉 OutSprite 邊框的 Collider
		foreach (GameObject go in m_OutPasters)
		{
			if (go != null)
			{
				go.GetComponent<BoxCollider2D>().enabled = false;
			}
		}
		
		FinishedCallback();
	}
	
	private void FinishedCallback()
	{
		// After 2 s, outside debug mode, it saves, reports and loads the P101 scene through
		// "P251_Loading". The "pasterOut" animation and particles start at once.
		DOTween.Sequence().AppendInterval(2f).AppendCallback(delegate()
		{
			if (!isDebug)
			{
				OutData();
				UmengGameFinish();
				string house_scene = GameManager.Instance.GetSceneName(PageNumber.P101);
				LoadingScene.GotoScene(house_scene, "P251_Loading", 0f);
			}
		});
		
		HfAnimationUtils.PlayAnimatorAnimation(m_PastersUIAnimator, "pasterOut");
		
		CandyUtils.ShowParticles("Particles/finish", m_BgPanle.gameObject, -1f, true);
	}
	
	#endregion

	#region Util functions

	public static string Vec3ToString(Vector3 pos)
	{
		// Uses two decimals with "/" separators. For example (1.234, -5, 0) becomes
		// "1.23/-5.00/0.00".
		string posStr = pos.x.ToString("f2") + "/" + pos.y.ToString("f2") + "/" + pos.z.ToString("f2");
		return posStr;
	}
	
	public static Vector3 StringToVec3(string posString)
	{
		string[] posArray = posString.Split('/');
		// A missing PlayerPrefs key reads as an empty string, which splits into one part, so this
		// returns Vector3.zero. A part that is not numeric makes float.Parse throw.
		if (posArray.Length != 3)
		{
			Debug.LogError("The 'posString' is fails...");
			return Vector3.zero;
		}
		return new Vector3(float.Parse(posArray[0]), float.Parse(posArray[1]), float.Parse(posArray[2]));
	}
	#endregion
}

/*
 * Runs a step where the player moves mold items from a scroll view onto three mold slots, either
 * by dragging a clone out to the left and dropping it in m_BoxCollider, or by clicking. The bool
 * "CanTouch", stored as user data on the scroll view's GameObject, lets only one item be handled
 * at a time: SuperStart clears it, the "MoldInFinish" event sets it, and each placement clears it
 * until its tween ends. Per item, "DragOutLeft" and "OutSprite" mark a drag in progress and its
 * clone. After three placements the next button appears; pressing it saves the shape numbers and
 * starts the bowl animation whose events end in GotoNextScene.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class P912 : MainStepBase
{
	public bool isDebug;

	public Animator m_ScrollViewAnimator;

	public Animator m_SceneAnimator;

	public UIScrollView m_ScrollView;

	public GameObject[] m_ScrollViewItems;

	public GameObject[] m_Molds;

	public BoxCollider2D m_BoxCollider;

	/// <summary>
	/// Sets both the panel's depth and its name, so with 2000 clones go under a child
	/// "(depth_2000)" of "bgPanel".
	/// </summary>
	public int m_ClonePanelDepth = 2000;

	public SkeletonAnimation m_BowlSkAnimation;

	/// <summary>
	/// Selects the "moldcream{n}" sprites and the "aniIdle{n}{k}" bowl animations; InData
	/// overwrites it unless isDebug is set.
	/// </summary>
	public int m_CakeColorNumber = 1;

	/// <summary>
	/// Counts placements; modulo 3 picks the slot, so a fourth placement reuses slot 0 and calls
	/// FinishedCallback again.
	/// </summary>
	private int m_FinishedCount;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P912;
	}

	protected override void SuperAwake()
	{
		base.SuperAwake();
		InitSceneData();
		// In debug mode the inspector color is kept instead of the game's stored one.
		if (!isDebug)
		{
			InData();
		}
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
		m_ScrollViewAnimator.Play("MoldUIIn", 0, 0f);
		m_SceneAnimator.Play("BoxIn", 0, 0f);
		Common.PlaySoundEffect("Common:menuin_02");
		Common.PlaySoundEffect("Candy:p002_vo01");
	}

	private void InitSceneData()
	{
	}

	private void InitGameObjects()
	{
		foreach (GameObject item in m_ScrollViewItems)
		{
			EventListener_NGUI listener = item.GetComponent<EventListener_NGUI>();
			if (listener)
			{
				listener.onTouchBegan += OnItemTouchBegan;
				listener.onTouchMoved += OnItemTouchMoved;
				listener.onTouchEnded += OnItemTouchEnded;
				listener.onClick += OnItemClick;
				LockObject lockObject = item.GetComponent<LockObject>();
				// Lock key is "912:mold:" plus the number HfUtils reads from the item's name.
				lockObject.GetFreeKey = "912:mold:" + HfUtils.GetNumberIntFromString(item.name);
			}
		}
		// Input stays closed until the scroll view's "MoldInFinish" event opens it.
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
		GameObject bgPanel = GameObject.Find("bgPanel");
		Transform depthPanel = HfUtils.GetChildByName(bgPanel.transform, string.Format("(depth_{0})", m_ClonePanelDepth));
		// The panel is only created when absent, so an existing one is reused; layer 5 is Unity's
		// built-in UI layer.
		if (depthPanel == null)
		{
			GameObject depthObject = new GameObject(string.Format("(depth_{0})", m_ClonePanelDepth));
			depthObject.transform.parent = bgPanel.transform;
			depthObject.transform.localScale = Vector3.one;
			UIPanel uIPanel = depthObject.AddComponent<UIPanel>();
			uIPanel.depth = m_ClonePanelDepth;
			uIPanel.gameObject.layer = 5;
		}
		// With color 1 this plays "aniIdle13" once.
		m_BowlSkAnimation.state.SetAnimation(0, string.Format("aniIdle{0}{1}", m_CakeColorNumber, 3), false);
		// Needs at least one mold; every "cream" under the molds' parent is tinted to the current
		// color.
		List<Transform> childrenByNameRecursion = HfUtils.GetChildrenByNameRecursion(m_Molds[0].transform.parent, "cream");
		foreach (Transform item in childrenByNameRecursion)
		{
			item.GetComponent<UISprite>().spriteName = "moldcream" + m_CakeColorNumber;
		}
	}

	private void InData()
	{
		m_CakeColorNumber = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
	}

	/// <summary>
	/// Stores one number per mold, in m_Molds order, read from the "up" sprite name that
	/// MoldScaleIn set as "mold{n}_up".
	/// </summary>
	private void OutData()
	{
		List<int> list = new List<int>();
		GameObject[] molds = m_Molds;
		foreach (GameObject gameObject in molds)
		{
			Transform childByNameRecursion = HfUtils.GetChildByNameRecursion(gameObject.transform, "up");
			int numberIntFromString = HfUtils.GetNumberIntFromString(childByNameRecursion.GetComponent<UISprite>().spriteName);
			list.Add(numberIntFromString);
		}
		Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList = list;
	}

	private bool OnItemTouchBegan(GameObject go, EventData_NGUI data)
	{
		// Returns false while another item holds the flag; otherwise claims it for this touch.
		if (!(bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "CanTouch"))
		{
			return false;
		}
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
		return true;
	}

	private void OnItemTouchMoved(GameObject go, EventData_NGUI data)
	{
		if (!DataManagerShortcuts.ContainsUserData(go, "DragOutLeft"))
		{
			// Until the item is marked, each move checks whether the drag has left the list
			// leftward; the scroll view stops scrolling from then on.
			if (data.IsDragOutLeft(0.052083336f, 0.13020834f, 0.026041668f))
			{
				m_ScrollView.enabled = false;
				// A locked item ends the touch here and gives back both the flag and scrolling.
				if (CandyUtils.CheckItemLock(go))
				{
					go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
					DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
					go.GetComponent<UIDragScrollView>().scrollView.enabled = true;
					return;
				}
				DataManagerShortcuts.SaveUserData(go, "DragOutLeft", true);
				// The saved transform is the return target if the drop misses.
				DataManagerShortcuts.SaveCurrentPosition(go);
				DataManagerShortcuts.SaveCurrentRotation(go);
				DataManagerShortcuts.SaveCurrentLocalScale(go);
				// The clone keeps its world placement under the depth panel, and its own collider
				// is switched off so it cannot be touched.
				GameObject outSprite = Object.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanelDepth)).transform, true);
				DataManagerShortcuts.SaveUserData(go, "OutSprite", outSprite);
				outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
				outSprite.transform.DOScale(outSprite.transform.localScale * 1.1f, 0.1f);
				// Moves the clone to sit offset (-0.2, 0.2) from the finger.
				outSprite.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(-0.2f, 0.2f), 0.1f);
				Common.PlaySoundEffect("Common:01");
			}
		}
		else
		{
			if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
			{
				return;
			}
			GameObject draggedSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
			// Later moves shift the clone by the touch's world delta.
			draggedSprite.transform.position += data.deltaInWorld;
		}
	}

	private void OnItemTouchEnded(GameObject go, EventData_NGUI data)
	{
		// A touch that never dragged out, such as a tap or a scroll, only releases the flag.
		if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
		{
			DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
			return;
		}
		GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
		if (m_BoxCollider.OverlapPoint(outSprite.transform.position))
		{
			// The slot index is read before m_FinishedCount increments, so the first drop goes to
			// slot 0.
			outSprite.transform.DOMove(m_Molds[m_FinishedCount % 3].transform.position, 0.5f).onComplete = delegate
			{
				UISprite outSpriteSp = outSprite.GetComponent<UISprite>();
				DOTween.To(() => outSpriteSp.alpha, delegate(float x)
				{
					outSpriteSp.alpha = x;
				}, 0f, 0.5f).onComplete = delegate
				{
					Object.Destroy(outSprite);
				};
				// State and the flag are restored only after the 0.5 s move, so no other item can
				// start meanwhile.
				m_ScrollView.enabled = true;
				DataManagerShortcuts.RemoveUserData(go, "OutSprite");
				DataManagerShortcuts.RemoveUserData(go, "DragOutLeft");
				DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
			};
			ParticleSystem particleSystem = CandyUtils.ShowParticles("Particles/correctsmall", m_SceneAnimator.gameObject, -1f);
			particleSystem.transform.position = m_Molds[m_FinishedCount % 3].transform.position;
			// The type is everything after the first nine characters of the item's name and must
			// parse as an int.
			MoldScaleIn(m_Molds[m_FinishedCount % 3], int.Parse(go.name.Substring(9, go.name.Length - 9)));
			m_FinishedCount++;
			if (m_FinishedCount >= 3)
			{
				FinishedCallback();
			}
			Common.PlaySoundEffect("P002:sfx_01");
			// The sound plays once now and once more after 0.5 s.
			DOTween.Sequence().AppendInterval(0.5f).AppendCallback(delegate
			{
				Common.PlaySoundEffect("P002:sfx_01");
			});
		}
		else
		{
			// A miss tweens the clone back to the saved transform over 0.1 s, then removes it and
			// restores the original.
			outSprite.transform.DORotateQuaternion(DataManagerShortcuts.GetSavedRotation(go), 0.1f);
			outSprite.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.1f);
			outSprite.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.1f).OnComplete(delegate
			{
				Object.Destroy(outSprite);
				go.GetComponent<UISprite>().enabled = true;
				m_ScrollView.enabled = true;
				DataManagerShortcuts.RemoveUserData(go, "OutSprite");
				DataManagerShortcuts.RemoveUserData(go, "DragOutLeft");
				DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
			});
		}
		// Deleting the saved values here is fine because the tweens above already received them.
		DataManagerShortcuts.DeleteSavedRotation(go);
		DataManagerShortcuts.DeleteSavedPositon(go);
		DataManagerShortcuts.DeleteSavedLocalScale(go);
	}

	/// <summary>
	/// Clicking places the item without dragging; here the particles, scale-in and count run when
	/// the 0.5 s move ends, and the slot stays stable because the flag blocks other input until
	/// then.
	/// </summary>
	private void OnItemClick(GameObject go, EventData_NGUI data)
	{
		if (!(bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "CanTouch"))
		{
			return;
		}
		if (CandyUtils.CheckItemLock(go))
		{
			return;
		}
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
		GameObject outSprite = Object.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanelDepth)).transform, true);
		outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
		outSprite.transform.DOMove(m_Molds[m_FinishedCount % 3].transform.position, 0.5f).onComplete = delegate
		{
			UISprite outSpriteSp = outSprite.GetComponent<UISprite>();
			DOTween.To(() => outSpriteSp.alpha, delegate(float x)
			{
				outSpriteSp.alpha = x;
			}, 0f, 0.5f).onComplete = delegate
			{
				Object.Destroy(outSprite);
			};
			ParticleSystem particleSystem = CandyUtils.ShowParticles("Particles/correctsmall", m_SceneAnimator.gameObject, -1f);
			particleSystem.transform.position = m_Molds[m_FinishedCount % 3].transform.position;
			DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
			MoldScaleIn(m_Molds[m_FinishedCount % 3], int.Parse(go.name.Substring(9, go.name.Length - 9)));
			m_FinishedCount++;
			if (m_FinishedCount >= 3)
			{
				FinishedCallback();
			}
			Common.PlaySoundEffect("P002:sfx_01");
			DOTween.Sequence().AppendInterval(0.5f).AppendCallback(delegate
			{
				Common.PlaySoundEffect("P002:sfx_01");
			});
		};
		Common.PlaySoundEffect("Common:01");
	}

	/// <summary>
	/// Shows the slot and sets both mold halves and their "up" parts to the "mold{n}" sprites, then
	/// scales the halves up from zero, 0.2 s apart.
	/// </summary>
	private void MoldScaleIn(GameObject target, int selectedType, TweenCallback callback = null)
	{
		target.SetActive(true);
		Transform mold1 = HfUtils.GetChildByName(target.transform, "mold1");
		Transform mold2 = HfUtils.GetChildByName(target.transform, "mold2");
		Transform mold1Up = HfUtils.GetChildByName(mold1, "up");
		Transform mold2Up = HfUtils.GetChildByName(mold2, "up");
		mold1.GetComponent<UISprite>().spriteName = $"mold{selectedType}";
		mold2.GetComponent<UISprite>().spriteName = $"mold{selectedType}";
		mold1Up.GetComponent<UISprite>().spriteName = $"mold{selectedType}_up";
		mold2Up.GetComponent<UISprite>().spriteName = $"mold{selectedType}_up";
		// The scale is saved only on the first call, so later calls still return to the authored
		// scale rather than zero.
		if (!DataManagerShortcuts.ContainsSavedLocalScale(mold1.gameObject))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(mold1.gameObject);
		}
		if (!DataManagerShortcuts.ContainsSavedLocalScale(mold2.gameObject))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(mold2.gameObject);
		}
		mold1.localScale = Vector3.zero;
		mold2.localScale = Vector3.zero;
		// Kills any earlier sequence for the same slot by the id set below.
		DOTween.Kill(target.GetHashCode() + "MoldScaleIn");
		Sequence sequence = DOTween.Sequence();
		sequence.AppendCallback(delegate
		{
			mold1.DOScale(DataManagerShortcuts.GetSavedLocalScale(mold1.gameObject), 0.5f);
		}).AppendInterval(0.2f).AppendCallback(delegate
		{
			mold2.DOScale(DataManagerShortcuts.GetSavedLocalScale(mold2.gameObject), 0.5f);
		});
		sequence.SetId(target.GetHashCode() + "MoldScaleIn");
	}

	private void FinishedCallback()
	{
		ShowNextBtn();
	}

	protected override void OnClickNextButton()
	{
		base.OnClickNextButton();
		// Shuts off scrolling and input before the out animations play.
		m_ScrollView.enabled = false;
		DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
		m_ScrollViewAnimator.Play("MoldUIOut", 0, 0f);
		// "BowlIn" starts the event chain that ends in GotoNextScene.
		HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimator, "BowlIn", delegate
		{
		});
		Common.PlaySoundEffect("Common:movein");
		if (!isDebug)
		{
			OutData();
		}
	}

	public void GotoNextScene()
	{
		// Passes a delay of 2 to the base step change and shows the large particle effect.
		GoToNextStepDelay(2f);
		CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject);
	}
}

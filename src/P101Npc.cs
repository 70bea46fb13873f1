/*
 * Drives one customer NPC in the shop scene. CreateNpc instantiates the Spine prefab for a model
 * and adds this component. Its Awake reads the shared ModelInfo from GameManager and places the
 * NPC by state: new NPCs walk from a start point to their table, seated ones stand idle at the
 * table, finished ones walk back to the start, and any other state destroys the object. A bubble
 * shows the mini-game icon, the birthday mark and the purchase lock. Clicking the NPC or the
 * bubble opens P101Menu, whose out button calls Leave.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class P101Npc : MonoBehaviour
{
	enum Direction
	{
		Left,
		Right
	}

	enum StandPos
	{
		Start1,
		Start2,
		Table1,
		Table2
	}

	SkeletonAnimation mNpcSk;
	NpcModel mNpcModel;

	GameManager.ModelInfo mModelInfo;

	/// <summary>
	/// Speed in local units per second. WalkTo divides distances by it, so 300 units take 2
	/// seconds.
	/// </summary>
	float mWalkSpeed = 150f;

	StandPos mStandPos;

	GameObject mBubbleFollowGo;
	GameObject mBubble;
	GameBubble mGameBubble;


	public static P101Npc CreateNpc(GameManager.ModelInfo modelInfo)
	{
		// No prefab is created for ModelName.None, so callers must handle a null result.
		if (modelInfo.modelName == NpcBase.ModelName.None)
		{
			return null;
		}
		GameObject npcGo = WJUtils.InstantiatePrefab(string.Format("Spine/npc/Perfabs/{0}Animation", NpcBase.GetModelNameStr(modelInfo.modelName)));

		npcGo.GetComponent<MeshRenderer>().sortingOrder = 7;
		npcGo.layer = LayerMask.NameToLayer("middle");


		P101Npc mNpc = npcGo.AddComponent<P101Npc>();

		return mNpc;
	}

	void Awake()
	{
		mNpcModel = gameObject.GetComponent<NpcModel>();
		// Added here and removed in OnDestroy, so a purchase refreshes the lock icon only while
		// this NPC exists.
		Store.OnStorePurchasedCallback += Store_OnStorePurchasedCallback;

		mModelInfo = Singleton<GameManager>.Instance.GetModelInfoByName(mNpcModel.modelName);

		mNpcSk = gameObject.GetComponent<SkeletonAnimation>();

		mNpcSk.state.Complete += OnSkeletonComplate;
		int sitIndex = mModelInfo.sitNo;
		GameManager.ModelState useype = mModelInfo.modelState;


		mNpcModel.ChangeCloth(mModelInfo.modelCloth);

		GameObject startPosGo, tablePosGo = null;

		Direction direction = Direction.Left;

		// For seat 1, New faces Right and walks from start1NpcPos to table1NpcPos. Finish faces
		// Left and walks from table1NpcPos back to start1NpcPos. Seat 2 mirrors both directions.
		switch(useype)
		{
			case GameManager.ModelState.New:
			startPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("start{0}NpcPos", sitIndex));
			tablePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("table{0}NpcPos", sitIndex));
			if (sitIndex == 1)
			{
				direction = Direction.Right;
			}else
			{
				direction = Direction.Left;
			}
			break;

			case GameManager.ModelState.Sit:

			startPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("table{0}NpcPos", sitIndex));
			if (sitIndex == 1)
			{
				direction = Direction.Right;
			}else
			{
				direction = Direction.Left;
			}
			mNpcSk.state.SetAnimation(0, "aniIdle", true);
			Common.StopSoundEffect("Common:walk");
			break;
				
			case GameManager.ModelState.Finish:
			startPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("table{0}NpcPos", sitIndex));
			if (sitIndex == 1)
			{
				direction = Direction.Left;
			}else
			{
				direction = Direction.Right;
			}
			mNpcSk.state.SetAnimation(0, "aniIdle", true);
			if (useype == GameManager.ModelState.Finish)
			{
				tablePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("start{0}NpcPos", sitIndex));
			}
			Common.StopSoundEffect("Common:walk");
			break;

			// Any other state, such as Out, destroys the object at once. The info is removed from
			// the shared list after a 0.1 s delay, and returning skips all setup below.
			default:
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(0.1f);
			seq.OnComplete(() => 
				{
					Singleton<GameManager>.Instance.mCurrentModelInfoList.Remove(mModelInfo);
				});
			Destroy(gameObject);
			return;
		}

		SetDirection(direction);

		// npcLayer is looked up beside the start point, so the NPC is moved into that panel before
		// its local position is copied.
		var npcLayerGo = WJUtils.FindGameObjectByName(startPosGo.transform.parent.gameObject, "npcLayer");

		gameObject.transform.parent = npcLayerGo.transform;
		transform.localScale = new Vector3(50f, 50f, 50f);
		transform.localPosition = startPosGo.transform.localPosition;

		// Seat 2 anchors the bubble to bubble01 and every other seat uses bubble02.
		if (sitIndex == 2)
		{
			mBubbleFollowGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bubble01");
		}else
		{
			mBubbleFollowGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bubble02");
		}

		Vector3 bubbleGoScale = mBubbleFollowGo.transform.lossyScale;
		Vector3 npcLossScale = gameObject.transform.lossyScale;
		// The anchor's local scale is multiplied by the NPC-to-anchor world x ratio and then by
		// 0.02 (0.025 times 0.8). For example, a ratio of 2 leaves 0.04 of the former local scale.
		mBubbleFollowGo.transform.localScale = (npcLossScale.x / bubbleGoScale.x) * mBubbleFollowGo.transform.localScale * .025F * 0.8f;
		if (sitIndex == 1)
		{
			// Negating x mirrors the anchor for seat 1.
			mBubbleFollowGo.transform.localScale = new Vector3(mBubbleFollowGo.transform.localScale.x * -1, mBubbleFollowGo.transform.localScale.y, mBubbleFollowGo.transform.localScale.z);
		}

		mBubble = WJUtils.InstantiatePrefab("UI/Game/P101_MainUI/Prefabs/bubble", mBubbleFollowGo);
		CandyUtils.ResetTransform(mBubble);

		mGameBubble = mBubble.GetComponent<GameBubble>();

		// For example, page 3 gives the icon name commonGames03.
		mGameBubble.SetIconName("commonGames0" + (int)mModelInfo.pageNumber);
		mGameBubble.SetClickEvent(OnBubbleClick);



		if (mModelInfo.isBirthDay)
		{
			mGameBubble.ShowBirthDay();
			ParticleSystem npcBirthdayFx = CandyUtils.ShowParticles("Particles/npcbirthday", gameObject);
			npcBirthdayFx.gameObject.transform.localPosition = new Vector3(0, 2f, 0);
		}

		gameObject.AddComponent< NGUIEventDelegate >().OnSingleClick += OnNpcClick;

		// Only a seated NPC shows its bubble right away. Others get it when WalkTo arrives in the
		// Sit state.
		if (useype != GameManager.ModelState.Sit)
		{
			mGameBubble.HideNoAni();
		}

		// tablePosGo stays null for the Sit state, so a seated NPC does not move.
		if (tablePosGo != null)
		{
			WalkTo(tablePosGo.transform.localPosition);
		}

		CheckLock();
	}


	void OnDestroy()
	{
		Store.OnStorePurchasedCallback -= Store_OnStorePurchasedCallback;
	}

	void Store_OnStorePurchasedCallback()
	{
		CheckLock();
	}

	/// <summary>
	/// Returns true, and shows the bubble lock, when the page is P003, P005 or P006 and its
	/// purchase is missing. These are the same three checks P101Menu makes for buttons 3, 5 and 6.
	/// </summary>
	bool CheckLock()
	{
		bool isLock = false;
		if (mModelInfo.pageNumber == PageNumber.P003 && !Common.IsDollCakePurchased())
		{
			isLock = true;
		}else if (mModelInfo.pageNumber == PageNumber.P005 && !Common.IsCupCakePurchased())
		{
			isLock = true;
		}else if (mModelInfo.pageNumber == PageNumber.P006 && !Common.IsTartPurchased())
		{
			isLock = true;
		}

		if (isLock)
		{
			mGameBubble.ShowLock();
		}else
		{
			mGameBubble.HideLock();
		}

		return isLock;

	}

	private void SetDirection(Direction direction)
	{
		switch(direction)
		{
			case Direction.Left:
			mNpcSk.Skeleton.FlipX = false;
			break;
			case Direction.Right:
			mNpcSk.Skeleton.FlipX = true;
			break;
		}
	}

	private void OnSkeletonComplate(TrackEntry trackEntry)
	{

	}

	/// <summary>
	/// The state moves on before the walk: New becomes Sit and Finish becomes Out. Out, set by
	/// Leave, stays as it is.
	/// </summary>
	public void WalkTo(Vector3 localPosition)
	{
		if (mModelInfo.modelState == GameManager.ModelState.New)
		{
			mModelInfo.modelState = GameManager.ModelState.Sit;
		}else if (mModelInfo.modelState == GameManager.ModelState.Finish)
		{
			mModelInfo.modelState = GameManager.ModelState.Out;
		}


		mNpcSk.state.SetAnimation(0, "aniWalk", true);
		Common.PlaySoundEffect("Common:walk", 0f, true, 1f, false, null);

		// The middle point only times the sfx_01 sound, not the path. The move goes straight to
		// localPosition.
		GameObject middlePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("middle{0}NpcPos", mModelInfo.sitNo));

		float distance = Vector3.Distance(gameObject.transform.localPosition, localPosition);

		float distanceMid = Vector3.Distance(gameObject.transform.localPosition, middlePosGo.transform.localPosition);

		// Both tweens start now. For example, 300 units to the target and 150 to the middle give a
		// 2 s move, with sfx_01 after 1 s.
		float time = distance / mWalkSpeed;

		float microseconds = distanceMid / mWalkSpeed;

		Sequence seq = DOTween.Sequence();

		seq.AppendInterval(microseconds);
		seq.AppendCallback(() =>
			{
				Common.PlaySoundEffect("P101:sfx_01");
			});
		gameObject.transform.DOLocalMove(
			localPosition, time).OnComplete(delegate() {
				// On arrival, Sit shows the bubble. Out clears the current model if it is this
				// one, drops the info from the shared list and destroys the NPC.
				mNpcSk.state.SetAnimation(0, "aniIdle", true);
				if (mModelInfo.modelState == GameManager.ModelState.Sit)
				{
					mGameBubble.Show();
				}else if (mModelInfo.modelState == GameManager.ModelState.Out)
				{
					if (Singleton<GameManager>.Instance.mCurrentModelInfo == mModelInfo)
					{
						Singleton<GameManager>.Instance.mCurrentModelInfo = null;
					}
					Singleton<GameManager>.Instance.mCurrentModelInfoList.Remove(mModelInfo);
					Destroy(gameObject);
				}
				Common.StopSoundEffect("Common:walk");
			}).SetEase(Ease.Linear);
	}

	public void OnBubbleClick()
	{
		Debug.Log("click bubble");
		NpcClick();
	}

	public void OnNpcClick(NGUIEventDelegate sender)
	{
		Debug.Log("click npc");
		NpcClick();
	}

	private void NpcClick()
	{

		// Clicks are ignored while the walk animation plays on track 0.
		if (mNpcSk.state.GetCurrent(0).animation.name == "aniWalk")
		{
			return;
		}

		// The menu reads this current info in SuperAwake and in MenuClick.
		Singleton<GameManager>.Instance.mCurrentModelInfo = mModelInfo;

		P101Menu menu = P101Menu.ShowDialog();
		menu.currentNpc = this;
	}

	public void Leave()
	{
		// This writes through mCurrentModelInfo, which NpcClick set to this NPC's info. So WalkTo
		// sees Out and removes the NPC when it arrives.
		Singleton<GameManager>.Instance.mCurrentModelInfo.modelState = GameManager.ModelState.Out;
		mGameBubble.Hide();

		SetDirection(mModelInfo.sitNo == 1 ? Direction.Left : Direction.Right);
		var startPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), string.Format("start{0}NpcPos", mModelInfo.sitNo));
		WalkTo(startPosGo.transform.localPosition);
	}

}

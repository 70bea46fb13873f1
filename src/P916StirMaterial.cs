/*
 * A kitchen mini-game step in which the player drags flour, sugar, milk and an egg into a bowl,
 * then drags one of eight colour powders in, then picks one of two stir tools and fills a progress
 * bar. NGUIEventDelegate touch callbacks start DOTween sequences, and completion flags decide when
 * each phase ends: CheckFinishFlourStep moves on once all four ingredients are in, the colour
 * powder's finish opens the tool panel, and the chosen tool sets mBlenderTool and mChooseToolNo
 * for the blender handlers. Update and the blender handlers share mProgressSprite.fillAmount as
 * the stir progress, and Update raises it only while blender 1 is held or blender 2 is running.
 * Finger hints are shown again after a drop misses the bowl.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine;
using Spine.Unity;

public class P916StirMaterial : MainStepBase
{
	/// <summary>
	/// Ingredient objects are found by name under bgPanel in InitDropFlour; the finger hint also
	/// reads their positions.
	/// </summary>
	[HideInInspector] public GameObject mFlourGo;
	[HideInInspector] public GameObject mEggGo;
	[HideInInspector] public GameObject mSugarGo;
	[HideInInspector] public GameObject mMilkGo;
	/// <summary>
	/// Sits in the bowl layer, and every dragged item (ingredient, egg or colour powder) counts as
	/// dropped as soon as its position falls inside this collider.
	/// </summary>
	Collider2D mEggDragToCollider;

	/// <summary>
	/// eggPos1 is where the egg is cracked and eggPos2 is where it pours; eggPos2 is also the end
	/// point of the drop hints.
	/// </summary>
	GameObject mEggPos1Go;
	GameObject mEggPos2Go;

	/// <summary>
	/// One flag for each ingredient, set when its pour finishes; CheckFinishFlourStep needs all
	/// four to be true.
	/// </summary>
	bool isFinishFlour;
	bool isFinishSugar;
	bool isFinishEgg;
	bool isFinishMilk;

	Animator bgAnimator;

	/// <summary>
	/// Holds the eight powders colorpour01 to colorpour08, in the order they are found.
	/// </summary>
	List<GameObject> mColorFlourGoList;
	List<LockObject> mColorFlourLockObjectList;

	/// <summary>
	/// Taken from the last character of the dropped powder's name, so it is in the range 1 to 8.
	/// </summary>
	int mChooseColorFlourNo;

	GameObject mSelectToolGo;
	Animator mSelectToolAnimator;
	GameObject mBoard1Go;
	GameObject mBoard2Go;
	/// <summary>
	/// Set to 1 or 2 by the tool click, and used to build the exit animation name, for example
	/// "Blender1Out".
	/// </summary>
	int mChooseToolNo = 1;

	GameObject mBlender1Go;
	GameObject mBlender2Go;
	GameObject mBlender2Btn;
	GameObject mBlenderTool;
	GameObject mBlenderTool2;
	/// <summary>
	/// True only between blender 1 touch begin and touch end; Update adds progress only while this
	/// holds.
	/// </summary>
	bool mIsBlenderTouch;
	/// <summary>
	/// True when OnBlender1Moving ran less than 0.1 s ago; it doubles the fill rate.
	/// </summary>
	bool mIsBlenderMove;
	/// <summary>
	/// Reflects whether the tool collider touched the bowl at the last move event.
	/// </summary>
	bool mIsBlenderInBowl;
	float lastBlenderMoveTime;
	/// <summary>
	/// Set by the blender 2 button, and cleared by Update once the bar is full.
	/// </summary>
	bool mIsBlender2Start;
	/// <summary>
	/// Assigned only when tool 1 is chosen.
	/// </summary>
	Collider2D mBlenerToolCollider;
	Collider2D mBowlCollider;

	GameObject mProgressGo;
	/// <summary>
	/// Its fillAmount, starting at 0, is the stir progress; 1 or more means stirring is done.
	/// </summary>
	UISprite mProgressSprite;

	ParticleSystem stirParticle;

	Vector3 mStartTouchPos;
	/// <summary>
	/// World position of the previous touch sample, used to turn each move into a delta.
	/// </summary>
	Vector3 preTouchPos;

	GameObject fingerMoveTipGo;
	GameObject fingerClickTipGo;
	/// <summary>
	/// Anchor for the success particle played at the end of each phase.
	/// </summary>
	GameObject correctSmallPos;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P916;
	}

	protected override void SuperStart()
	{
		// Every phase is wired up at start, so each object looked up by name must exist in the
		// scene from the beginning.
		base.SuperStart();

		InitDropFlour();
		InitDropColorFlour();
		InitStir();

		Common.PlaySoundEffect("P005:sfx_01");
	}

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		Common.PlaySoundEffect("Candy:p003_vo03");
	}

	void Update()
	{
		// Blender 1 fills at 1/5 per second while it touches the bowl, or 2/5 while it is also
		// moving, so filling takes 5 s held still or 2.5 s of steady motion.
		if (mIsBlenderTouch)
		{
			// Real time since the last move event, so the 0.1 s window does not depend on
			// timeScale.
			float tp = Time.realtimeSinceStartup - lastBlenderMoveTime;
			if (tp < 0.1f)
			{
				mIsBlenderMove = true;
			}
			else
			{
				mIsBlenderMove = false;
			}

			if (mIsBlenderInBowl)
			{
				float delta = (Time.deltaTime / 5);
				if (mIsBlenderMove)
				{
					delta *= 2;
				}
				mProgressSprite.fillAmount += delta;
			}
		}

		if (mIsBlender2Start)
		{
			// Blender 2 fills at 1/2.5 = 0.4 per second, so about 2.5 s; mIsBlenderMove is
			// refreshed only while blender 1 is touched.
			float delta = (Time.deltaTime / 2.5f);
			if (mIsBlenderMove)
			{
				delta *= 2;
			}
			mProgressSprite.fillAmount += delta;

			// Runs once, because mIsBlender2Start is cleared; removing the button's delegate stops
			// the blender from being started again.
			if (mProgressSprite.fillAmount >= 1f)
			{
				mBlenderTool.GetComponent<UISpriteAnimationEx>().Pause();
				mBlender2Go.GetComponent<TweenScale>().ResetToBeginning();
				mBlender2Go.GetComponent<TweenScale>().enabled = false;
				Common.StopSoundEffect("P001:sfx_04");
				mBlender2Btn.GetComponent<UIButton>().normalSprite = "blender2buttonA";
				UnityEngine.Object.Destroy(mBlender2Btn.GetComponent<NGUIEventDelegate>());

				mIsBlender2Start = false;

				// Waits for the success particle's returned duration before the blender leaves the
				// scene.
				float time = PlayCorrectSmallParticle(correctSmallPos);

				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(time);
				seq.OnComplete(() =>
				{
					bgAnimator.Play("Blender2Out");
					stirParticle.Stop();
				});
			}
		}
	}

	#region >>>>>>挖面粉鸡蛋牛奶糖倒入碗
	void InitDropFlour()
	{
		// Spine's Complete event on the egg drives EggAnimationComplete, which is the only place
		// the egg is marked finished.
		bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();

		mFlourGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "flour");
		mEggGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "egg");
		mEggDragToCollider = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "eggDragLayer").GetComponent<Collider2D>();
		mSugarGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "sugar");
		mMilkGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "milk");
		mEggGo.GetComponent<SkeletonAnimation>().state.Complete += EggAnimationComplete;

		mEggPos1Go = WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/bowlLayer/bowl"), "eggPos1");
		mEggPos2Go = WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/bowlLayer/bowl"), "eggPos2");

		// Flour, sugar and milk share one set of drag handlers; they are told apart later by
		// object name.
		NGUIEventDelegate flourEvent = mFlourGo.AddComponent<NGUIEventDelegate>();
		flourEvent.OnTouchBegin += OnFlourTouchBegin;
		flourEvent.OnMoving += OnFlourMoving;
		flourEvent.OnTouchEnd += OnFlourTouchEnd;

		NGUIEventDelegate eggEvent = mEggGo.AddComponent<NGUIEventDelegate>();
		eggEvent.OnTouchBegin += OnEggTouchBegin;
		eggEvent.OnMoving += OnEggMoving;
		eggEvent.OnTouchEnd += OnEggTouchEnd;

		NGUIEventDelegate sugarEvent = mSugarGo.AddComponent<NGUIEventDelegate>();
		sugarEvent.OnTouchBegin += OnFlourTouchBegin;
		sugarEvent.OnMoving += OnFlourMoving;
		sugarEvent.OnTouchEnd += OnFlourTouchEnd;

		NGUIEventDelegate milkEvent = mMilkGo.AddComponent<NGUIEventDelegate>();
		milkEvent.OnTouchBegin += OnFlourTouchBegin;
		milkEvent.OnMoving += OnFlourMoving;
		milkEvent.OnTouchEnd += OnFlourTouchEnd;

		correctSmallPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "correctSmallPos");
	}

	void OnFlourTouchBegin(NGUIEventDelegate sender)
	{
		// The original parent is stored under "parent" so the release handlers can restore it
		// after dragging on dragPanel.
		DataManagerShortcuts.SaveUserData(sender, "parent", sender.transform.parent);
		sender.transform.parent = GameObject.Find("dragPanel").transform;
		if (sender.name == "milk")
		{
			// Raises milk to queue 2915 while dragged; the return path sets the same value again.
			sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2915;
		}
		NGUITools.MarkParentAsChanged(sender.gameObject);

		// Stops any running tween so the short move toward the finger does not fight an older one.
		sender.transform.DOKill();
		sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f);

		StopFingerMoveTip();
		Common.PlaySoundEffect("Common:01");
	}

	void OnFlourMoving(NGUIEventDelegate sender)
	{
		// Kills the touch-begin tween so the object follows the finger exactly.
		sender.transform.DOKill();
		sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		// A disabled collider is the signal that tells OnFlourTouchEnd the item reached the bowl;
		// ending the touch forces that handler to run at once.
		if (mEggDragToCollider.OverlapPoint(sender.transform.position))
		{
			sender.GetComponent<Collider2D>().enabled = false;
			CandyUtils.EndCurrentTouch();
		}
	}

	void OnFlourTouchEnd(NGUIEventDelegate sender)
	{
		// Collider still enabled means the item was released outside the bowl, so it slides back
		// and the hint replays.
		if (sender.GetComponent<Collider2D>().enabled)
		{
			sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
			{
				sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
				NGUITools.MarkParentAsChanged(sender.gameObject);
				PlayDropFlourFingerTip();
				if (sender.name == "milk")
				{
					sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2915;
				}
			});

		}
		else
		{

			// Removing the collider stops the item from being picked up again while it pours.
			UnityEngine.Object.Destroy(sender.gameObject.GetComponent<BoxCollider2D>());

			sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
			NGUITools.MarkParentAsChanged(sender.gameObject);

			// The target is named after the item plus "Pos", for example "flourPos" or "milkPos".
			GameObject posGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), sender.name + "Pos");

			Sequence seq = DOTween.Sequence();
			seq.Append(sender.transform.DOMove(posGo.transform.position, 0.2f));

			// Milk only moves to its pour spot; flour and sugar also rotate to match it.
			if (sender.name != "milk")
			{
				seq.Append(sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f));
			}

			seq.OnComplete(() =>
			{
				if (sender.name == "flour" || sender.name == "sugar")
				{
					// Each dry ingredient pours through its own child particle, for example
					// "flourParticle".
					ParticleSystem par = WJUtils.FindGameObjectByName(sender.gameObject, sender.name + "Particle").GetComponent<ParticleSystem>();
					Common.PlaySoundEffect("P001:sfx_05");
					par.GetComponent<Renderer>().material.renderQueue = 2005;
					par.Play();

					Sequence seq2 = DOTween.Sequence();
					// After 3 s of pouring, the flag is set and checked first; only then does the
					// item rotate back, slide to x = 4 and get destroyed.
					seq2.PrependInterval(3f);
					seq2.AppendCallback(() =>
					{
						UnityEngine.Object.Destroy(sender.gameObject.GetComponent<BoxCollider2D>());
						if (sender.name == "flour")
						{
							isFinishFlour = true;
						}
						else
						{
							isFinishSugar = true;
						}
						CheckFinishFlourStep();
					});
					seq2.Append(sender.transform.DORotate(Vector3.zero, 0.2f));
					seq2.Append(sender.transform.DOMove(new Vector3(4, 0, 0), 1f));
					seq2.OnComplete(() =>
					{
						UnityEngine.Object.Destroy(sender.gameObject, 0.1f);
					});
				}
				else if (sender.name == "milk")
				{
					// Lowered from the drag queue 2915 to 2912 while the milk pours.
					sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2912;
					Common.PlaySoundEffect("P005:sfx_04");
					UnityEngine.Object.Destroy(sender.gameObject.GetComponent<BoxCollider2D>());
					TrackEntry trackEntry = sender.gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniOut", false);
					Sequence seq3 = DOTween.Sequence();
					// The flag is set only after the aniOut animation has played its full length.
					seq3.PrependInterval(trackEntry.Animation.duration);
					seq3.AppendCallback(() =>
					{
						isFinishMilk = true;
						CheckFinishFlourStep();
						Common.StopSoundEffect("P005:sfx_04");
					});
					seq3.Append(sender.transform.DORotate(Vector3.zero, 0.2f));
					seq3.Append(sender.transform.DOMove(new Vector3(4, 0, 0), 1f));
					seq3.OnComplete(() =>
					{
						UnityEngine.Object.Destroy(sender.gameObject, 0.1f);
					});
				}
			});
		}
	}

	void OnEggTouchBegin(NGUIEventDelegate sender)
	{
		StopFingerMoveTip();
		// The sorting order is saved under "depth" so a missed drop can restore it.
		DataManagerShortcuts.SaveUserData(sender, "depth", sender.GetComponent<MeshRenderer>().sortingOrder);
		sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2915;
		sender.transform.DOKill();
		sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f);
		Common.PlaySoundEffect("Common:01");
	}

	void OnEggMoving(NGUIEventDelegate sender)
	{
		sender.transform.DOKill();
		sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		if (mEggDragToCollider.OverlapPoint(sender.transform.position))
		{
			sender.GetComponent<Collider2D>().enabled = false;
			CandyUtils.EndCurrentTouch();
		}
	}

	void OnEggTouchEnd(NGUIEventDelegate sender)
	{
		//磕蛋
		if (sender.GetComponent<Collider2D>().enabled)
		{
			// Released outside the bowl: the saved depth is restored and the egg slides back.
			sender.GetComponent<MeshRenderer>().sortingOrder = (int)DataManagerShortcuts.GetUserData(sender, "depth");
			sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
					{
						sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2915;
						PlayDropFlourFingerTip();
					});
		}
		else
		{
			// Dropped in the bowl: the egg moves to eggPos1 and cracks with aniEggout01, then
			// moves to eggPos2 and plays aniEggout05, whose completion finishes the egg.
			sender.transform.DOMove(mEggPos1Go.transform.position, 0.2f);
			sender.transform.DORotate(mEggPos1Go.transform.eulerAngles, 0.2f);
			UnityEngine.Object.Destroy(sender.transform.GetComponent<BoxCollider2D>());
			Sequence seq = DOTween.Sequence();
			seq.Append(sender.transform.DOMove(mEggPos1Go.transform.position, 0.2f));
			seq.Append(sender.transform.DORotate(mEggPos1Go.transform.eulerAngles, 0.2f));

			seq.OnComplete(() =>
			{
				sender.GetComponent<MeshRenderer>().sharedMaterial.renderQueue = 2912;

				TrackEntry tr= sender.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniEggout01", false);
				Common.PlaySoundEffect("P005:sfx_03");


				float duration = tr.animation.duration;
				Sequence seq1 = DOTween.Sequence();
				seq1.PrependInterval(duration);
				// Runs right away when the sequence is built, not after the interval.
				sender.GetComponent<MeshRenderer>().sortingOrder = 0;
				// Both tweens are inserted at the animation's duration, so the move and the
				// rotation start together once the crack animation ends.
				seq1.Insert(duration, sender.transform.DOMove(mEggPos2Go.transform.position, 0.2f));
				seq1.Insert(duration, sender.transform.DORotate(mEggPos2Go.transform.eulerAngles, 0.2f));

				seq1.OnComplete(() =>
				{
					Common.PlaySoundEffect("P005:sfx_003");
					sender.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniEggout05", false);
				});
			});
		}
	}

	void EggAnimationComplete(TrackEntry trackEntry)
	{
		// The egg skeleton reports every finished animation, and only the final pour animation
		// marks the egg as done.
		if (trackEntry.animation.name == "aniEggout05")
		{
			isFinishEgg = true;
			mEggGo.SetActive(false);
			CheckFinishFlourStep();
			SetSceneTouchEnable(true);
		}
	}

	void CheckFinishFlourStep()
	{
		// Called after each ingredient finishes; with all four done it waits for the success
		// particle, then removes the dish and shows the NPC request, and otherwise it hints at one
		// of the remaining ingredients.
		if (isFinishEgg && isFinishFlour && isFinishSugar && isFinishMilk)
		{
			float time = PlayCorrectSmallParticle(correctSmallPos);
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(time);
			seq.OnComplete(() =>
			{
				bgAnimator.Play("flourDishOut");
				NpcWantLayer.ShowNpcWant();
				StopFingerMoveTip();
			});
		}
		else
		{
			PlayDropFlourFingerTip();
		}
	}

	#endregion

	#region>>>>>挖颜色粉倒入碗
	void InitDropColorFlour()
	{
		mColorFlourGoList = new List<GameObject>();
		mColorFlourLockObjectList = new List<LockObject>();
		// Finds colorpour01 to colorpour08; for i = 3 the object is "colorpour03" and its lock key
		// is "901:colorFlour:3".
		for (int i = 1; i <= 8; i++)
		{
			GameObject colorFlourGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/shelfLayer"), "colorpour0" + i);

			LockObject colorFlourLock = colorFlourGo.GetComponent<LockObject>();

			NGUIEventDelegate evt = colorFlourGo.AddComponent<NGUIEventDelegate>();
			evt.OnTouchBegin += OnColorFlourTouchBegin;
			evt.OnMoving += OnColorFlourMoving;
			evt.OnTouchEnd += OnColorFlourTouchEnd;

			colorFlourLock.GetFreeKey = "901:colorFlour:" + i;

			mColorFlourGoList.Add(colorFlourGo);
			colorFlourLock.isControlByManager = true;
		}
	}

	void OnColorFlourTouchBegin(NGUIEventDelegate sender)
	{
		// Parent, position and scale are saved before the lock check, so the return tweens always
		// have data to use.
		DataManagerShortcuts.SaveUserData(sender, "parent", sender.transform.parent);
		DataManagerShortcuts.SaveCurrentPosition(sender.gameObject);
		DataManagerShortcuts.SaveCurrentLocalScale(sender.gameObject);

		// A locked powder ends the touch at once, so it cannot be dragged.
		if (!CandyUtils.CheckItemLock(sender.gameObject))
		{
			sender.transform.parent = GameObject.Find("dragPanel").transform;
			NGUITools.MarkParentAsChanged(sender.gameObject);

			sender.transform.DOScale(Vector3.one, 0.1f);
			sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f);

			StopFingerMoveTip();
			Common.PlaySoundEffect("Common:01");
		}
		else
		{
			//该颜色被锁
			CandyUtils.EndCurrentTouch();
		}
	}

	void OnColorFlourMoving(NGUIEventDelegate sender)
	{
		sender.transform.DOKill();
		sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);

		if (mEggDragToCollider.OverlapPoint(sender.transform.position))
		{
			sender.GetComponent<Collider2D>().enabled = false;
			//强制让当前手指的点击事件失效，避免被挖两次
			CandyUtils.EndCurrentTouch();
		}

	}

	void OnColorFlourTouchEnd(NGUIEventDelegate sender)
	{
		if (sender.GetComponent<Collider2D>().enabled)
		{
			// Scene touch is off during the 0.2 s return and comes back on in its completion.
			SetSceneTouchEnable(false);
			sender.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(sender.gameObject), 0.2f);
			sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
			{
				sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
				NGUITools.MarkParentAsChanged(sender.gameObject);
				SetSceneTouchEnable(true);
				PlayDropColorFlourTip();
			});
			;
		}
		else
		{
			// For "colorpour05" this reads 5, which also picks the particle prefab and is stored
			// in the mini-game info.
			mChooseColorFlourNo = int.Parse(sender.name.Substring(sender.name.Length - 1));
			GameManager.MiniGameInfo info = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
			info.p901_colorFlourNo = mChooseColorFlourNo;

			SetSceneTouchEnable(false);

			sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
			NGUITools.MarkParentAsChanged(sender.gameObject);

			GameObject posGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "colorFlourPos");

			sender.transform.DOMove(posGo.transform.position, 0.2f);
			sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f);
			Sequence seq = DOTween.Sequence();
			seq.Append(sender.transform.DOMove(posGo.transform.position, 0.2f));
			seq.Append(sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f));

			seq.OnComplete(() =>
			{
				GameObject particlePosGo = WJUtils.FindGameObjectByName(sender.gameObject, "particlePos");

				// For powder 5 this loads "Particles/P901_colorpour05" under the powder's
				// particlePos child.
				GameObject colorParticleGo = Common.InstantiateDump("Particles/P901_colorpour0" + mChooseColorFlourNo, particlePosGo, true);
				Common.PlaySoundEffect("P001:sfx_05");
				colorParticleGo.GetComponent<Renderer>().material.renderQueue = 2003;

				// After 3 s the powder turns back and returns to its saved spot while its scale is
				// restored; then the success particle plays, and after it the shelf leaves and the
				// tool panel opens.
				Sequence seq2 = DOTween.Sequence();
				seq2.PrependInterval(3f);
				seq2.Append(sender.transform.DORotate(Vector3.zero, 0.2f));
				seq2.Append(sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.5f));
				seq2.Join(sender.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(sender.gameObject), 0.2f));
				seq2.OnComplete(() =>
				{
					float time = PlayCorrectSmallParticle(correctSmallPos);

					Sequence seq3 = DOTween.Sequence();
					seq3.AppendInterval(time);
					seq3.OnComplete(() =>
					{
						bgAnimator.Play("shelfOut");
						ShowSelectTool();
					});
				});
			});
		}
	}

	#endregion

	#region>>>>>选择搅拌器 搅拌
	void InitStir()
	{
		// Both tool icons share OnToolIconClick, and their locks use keys "Tool:Stir:1" and
		// "Tool:Stir:2" with IapKey "Tools".
		mSelectToolGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "SelectTool");
		mSelectToolAnimator = mSelectToolGo.GetComponent<Animator>();
		mBoard1Go = WJUtils.FindGameObjectByNameInAllChildren(mSelectToolGo, "icon_borad1Layer");
		mBoard2Go = WJUtils.FindGameObjectByNameInAllChildren(mSelectToolGo, "icon_borad2Layer");
		NGUIEventDelegate boardOneEvent = mBoard1Go.AddComponent<NGUIEventDelegate>();
		boardOneEvent.OnSingleClick += OnToolIconClick;
		NGUIEventDelegate boardTwoEvent = mBoard2Go.AddComponent<NGUIEventDelegate>();
		boardTwoEvent.OnSingleClick += OnToolIconClick;
		LockObject boardOneLock = mBoard1Go.GetComponent<LockObject>();
		boardOneLock.GetFreeKey = string.Format("Tool:Stir:{0}", 1);
		boardOneLock.IapKey = "Tools";
		boardOneLock.isControlByManager = true;
		LockObject boardTwoLock = mBoard2Go.GetComponent<LockObject>();
		boardTwoLock.GetFreeKey = string.Format("Tool:Stir:{0}", 2);
		boardTwoLock.IapKey = "Tools";
		boardTwoLock.isControlByManager = true;

		mBlender1Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender1");
		// Blender 1 is dragged and gets full touch handlers, while blender 2 only needs its
		// button's touch begin.
		NGUIEventDelegate blender1Event = mBlender1Go.AddComponent<NGUIEventDelegate>();
		blender1Event.OnTouchBegin += OnBlender1TouchBegin;
		blender1Event.OnMoving += OnBlender1Moving;
		blender1Event.OnTouchEnd += OnBlender1TouchEnd;

		mBlender2Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender2up");
		mBlender2Btn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender2Btn");
		NGUIEventDelegate blender2Event = mBlender2Btn.AddComponent<NGUIEventDelegate>();
		blender2Event.OnTouchBegin += OnBlender2TouchBegin;

		mBowlCollider = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "bowl").GetComponent<Collider2D>();

		mProgressGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_Top"), "progress");
		mProgressSprite = mProgressGo.GetComponent<UISprite>();
		// Progress starts empty; both blenders fill the same bar.
		mProgressSprite.fillAmount = 0;



		stirParticle = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "P901_StirEffect").GetComponent<ParticleSystem>();
		stirParticle.GetComponent<Renderer>().sharedMaterial.renderQueue = 2005;
	}

	void ShowSelectTool()
	{
		mSelectToolGo.SetActive(true);
		SetSceneTouchEnable(true);
		Common.PlaySoundEffect("Candy:p005_vo02");
	}

	void OnToolIconClick(NGUIEventDelegate sender)
	{
		// A click on a locked icon does nothing.
		if (!CandyUtils.CheckItemLock(sender.gameObject))
		{
			mSelectToolAnimator.SetTrigger("SelectToolsOut");

			// Any icon other than icon_borad1Layer selects tool 2; only tool 1 assigns
			// mBlenerToolCollider and mBlenderTool2, which the blender 1 handlers need.
			if (sender.gameObject.name == "icon_borad1Layer")
			{
				bgAnimator.Play("Blender1In");
				mBlenderTool = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/blender1Layer"), "blendertool");
				mBlenerToolCollider = mBlenderTool.GetComponent<Collider2D>();
				mBlenderTool2 = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/blender1Layer"), "blendertool2");
				mChooseToolNo = 1;
			}
			else
			{
				bgAnimator.Play("Blender2In");
				mBlenderTool = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/blender2Layer"), "blendertool");
				mChooseToolNo = 2;
			}

			Common.PlaySoundEffect("Common:01");
		}
	}

	#region >>>>搅拌机1
	void OnBlender1TouchBegin(NGUIEventDelegate sender)
	{
		// Both tool sprite animations run while the finger is down, and touch end pauses them.
		mBlenderTool.GetComponent<UISpriteAnimationEx>().enabled = true;
		mBlenderTool.GetComponent<UISpriteAnimationEx>().Play();

		mBlenderTool2.GetComponent<UISpriteAnimationEx>().enabled = true;
		mBlenderTool2.GetComponent<UISpriteAnimationEx>().Play();

		mBlender1Go.GetComponent<TweenScale>().PlayForward();

		mStartTouchPos = sender.transform.position;
		// The first move delta is measured from the touch's starting pixel position.
		preTouchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelTouchBeginPos);
		// Turns on Update's progress accumulation.
		mIsBlenderTouch = true;
		Common.PlaySoundEffect("P001:sfx_04");

		StopFingerMoveTip();
	}

	void OnBlender1Moving(NGUIEventDelegate sender)
	{
		Vector3 startPos = preTouchPos;
		Vector3 endPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelLastTouchPos);
		// The finger's world delta since the last sample is applied to the blender.
		Vector3 movedPos = endPos - startPos;
		preTouchPos = endPos;

		float tempX = DataManagerShortcuts.GetSavedPositon(mBlender1Go).x;
		float tempY = DataManagerShortcuts.GetSavedPositon(mBlender1Go).y;
		Vector3 savePos = sender.transform.position;
		Vector3 targetPos = sender.transform.position + new Vector3(movedPos.x, movedPos.y, movedPos.z);
		// Each axis is checked on its own: a move that would put it more than 0.17 in x (0.205 in
		// y) from the saved position is dropped for that axis. For example, saved x 0, current x
		// 0.15 and delta 0.05 give 0.20, so x stays 0.15.
		if (Mathf.Abs(tempX - targetPos.x) > 0.17f)
		{
			targetPos.x = savePos.x;
		}
		if (Mathf.Abs(tempY - targetPos.y) > 0.205f)
		{
			targetPos.y = savePos.y;
		}

		sender.transform.position = targetPos;


		// Update reads this time stamp for its 0.1 s motion window.
		lastBlenderMoveTime = Time.realtimeSinceStartup;

		// Physics contact between the tool and the bowl colliders decides whether stirring counts,
		// and the stir particle plays only then.
		if (mBlenerToolCollider.IsTouching(mBowlCollider))
		{
			mIsBlenderInBowl = true;
			if (!stirParticle.isPlaying)
			{
				stirParticle.Play();
			}
		}
		else
		{
			mIsBlenderInBowl = false;
			if (stirParticle.isPlaying)
			{
				stirParticle.Stop();
			}
		}

		//搅拌完成
		if (mProgressSprite.fillAmount >= 1f)
		{
			CandyUtils.EndCurrentTouch();
		}
	}

	void OnBlender1TouchEnd(NGUIEventDelegate sender)
	{
		mBlenderTool.GetComponent<UISpriteAnimationEx>().Pause();
		mBlenderTool2.GetComponent<UISpriteAnimationEx>().Pause();
		mBlender1Go.GetComponent<TweenScale>().ResetToBeginning();
		mBlender1Go.GetComponent<TweenScale>().enabled = false;
		mIsBlenderTouch = false;
		stirParticle.Stop();

		Common.StopSoundEffect("P001:sfx_04");
		// When full, the collider and delegate are removed so blender 1 can't be dragged again;
		// after the success particle, the progress bar and the blender animate out.
		if (mProgressSprite.fillAmount >= 1f)
		{
			float time = PlayCorrectSmallParticle(correctSmallPos);
			UnityEngine.Object.Destroy(mBlender1Go.GetComponent<Collider2D>());
			UnityEngine.Object.Destroy(mBlender1Go.GetComponent<NGUIEventDelegate>());

			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(time);
			seq.OnComplete(() =>
			{
				GameObject progressGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_Top"), "BlenderPogress");
				progressGo.GetComponent<Animator>().Play("ProgressOut");
				bgAnimator.Play("Blender" + mChooseToolNo + "Out");
			});

			StopFingerMoveTip();
		}
		else if (mProgressSprite.fillAmount == 0f)
		{
			PlayBlender1FingerTip();
		}
	}

	#endregion

	#region >>>>搅拌机2
	/// <summary>
	/// A single press runs blender 2 to completion; disabling the button collider ignores further
	/// presses while Update fills the bar.
	/// </summary>
	void OnBlender2TouchBegin(NGUIEventDelegate sender)
	{
		StopFingerClickTip();
		mBlenderTool.GetComponent<UISpriteAnimationEx>().enabled = true;
		mBlenderTool.GetComponent<UISpriteAnimationEx>().Play();

		mBlender2Go.GetComponent<TweenScale>().PlayForward();
		mBlender2Btn.GetComponent<UIButton>().normalSprite = "blender2buttonB";

		mIsBlender2Start = true;
		stirParticle.Play();
		mBlender2Btn.GetComponent<BoxCollider2D>().enabled = false;
		Common.PlaySoundEffect("P001:sfx_04");
		Common.PlaySoundEffect("P001:sfx_16");
	}
	#endregion

	#endregion
	
	#region >>>>>>手指提示
	void PlayFingerMoveTip(Vector3 startPos, Vector3 endPos)
	{
		// One tip instance is made under UI Root on first use and reused; it is stopped before its
		// settings change.
		StopFingerMoveTip();
		if (fingerMoveTipGo == null)
		{
			fingerMoveTipGo = Common.InstantiateDump("UI/Tip/FingerMoveTip", GameObject.Find("UI Root"), true);
		}
		FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
		// Waits 5 s before showing, restarts every 5 s, and repeats until stopped.
		fingerMoveTip.startDelay = 5;
		fingerMoveTip.tipCount = 2;
		fingerMoveTip.restartDelay = 5;
		fingerMoveTip.repeatForver = true;
		fingerMoveTip.startPos = startPos;
		fingerMoveTip.endPos = endPos;
		fingerMoveTip.PlayFingerTip();
	}

	void StopFingerMoveTip()
	{
		if (fingerMoveTipGo != null)
		{
			FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
			fingerMoveTip.StopFingerTip();
		}
	}

	void PlayFingerClickTip(Vector3 clickPos)
	{
		if (fingerClickTipGo == null)
		{
			// Setting transform.parent keeps the world transform, so the prefab's localScale is
			// saved and set again after reparenting.
			fingerClickTipGo = WJUtils.InstantiatePrefab("UI/Tip/FingerClickTip");
			Vector3 localScale = fingerClickTipGo.transform.localScale;
			fingerClickTipGo.transform.parent = GameObject.Find("UI Root").transform;
			fingerClickTipGo.transform.localScale = localScale;

		}
		FingerClickTip fingerClickTip = fingerClickTipGo.GetComponent<FingerClickTip>();
		fingerClickTip.startDelay = 5;
		fingerClickTip.restartDelay = 5;
		fingerClickTip.repeatForver = true;
		fingerClickTip.clickPos = clickPos;
		fingerClickTip.PlayClickTip();
	}

	void StopFingerClickTip()
	{
		if (fingerClickTipGo != null)
		{
			FingerClickTip fingerClickTip = fingerClickTipGo.GetComponent<FingerClickTip>();
			fingerClickTip.StopClickTip();
		}
	}

	public void PlayDropColorFlourTip()
	{
		// Random.Range with integers excludes the maximum, so this picks one of powders 1 to 8.
		int random = UnityEngine.Random.Range(1, 9);
		GameObject tipGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/shelfLayer"), "colorpour0" + random);

		PlayFingerMoveTip(tipGo.transform.position, mEggPos2Go.transform.position);
	}

	public void PlayDropFlourFingerTip()
	{
		// Only unfinished ingredients can be hinted; with none left, no hint is shown.
		List<GameObject> tipGoList = new List<GameObject>();
		if (!isFinishSugar)
		{
			tipGoList.Add(mSugarGo);
		}
		if (!isFinishFlour)
		{
			tipGoList.Add(mFlourGo);
		}
		if (!isFinishEgg)
		{
			tipGoList.Add(mEggGo);
		}
		if (!isFinishMilk)
		{
			tipGoList.Add(mMilkGo);
		}

		if (tipGoList.Count == 0)
		{
			return;
		}

		GameObject tipGo = CandyUtils.RandomList(tipGoList);

		// The hint starts 0.1 above the chosen ingredient and ends at the egg pour spot.
		PlayFingerMoveTip(tipGo.transform.position + new Vector3(0, 0.1f, 0), mEggPos2Go.transform.position);

	}

	public void PlayBlender1FingerTip()
	{
		// The hint drags from blender 1 to 0.3 above the bowl's centre.
		PlayFingerMoveTip(mBlender1Go.transform.position, mBowlCollider.gameObject.transform.position + new Vector3(0f,0.3f,0f));
		Debug.Log("blender finger tip");
	}


	public void PlayBlender2FingerClickTip()
	{
		// Points at the blender 2 start button.
		PlayFingerClickTip(mBlender2Btn.transform.position);
	}

	#endregion
}

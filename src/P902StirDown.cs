/*
 * Runs a stirring step. The player drags a spoon around the bowl, and each drag event turns the
 * batter layers and wave by a clamped angle. Touching the highlighted note plays the next entry of
 * a randomly chosen song and advances a progress bar. SuperStart sets up scene objects through
 * InitStirDown and loads the song plist, and RefreshNote keeps a single note collider active while
 * dimly previewing the next slot. Update fades the wave while the spoon is idle and links the
 * upper batter opacity to progress. Once every song entry has played, releasing the spoon hides
 * the notes, plays a particle effect and moves to the next step after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class P902StirDown : MainStepBase
{


	/// <summary>
	/// Flour color number from the game info; it selects the flour and batter sprite names and the
	/// base batter tint.
	/// </summary>
	private int clourflourNo = 0;

	private GameObject mProgressGo;
	private UISprite mProgressSprite;

	private GameObject mSpoonGo;

	private UIWidget mBatter2Widget;
	private UIWidget mBatter3Widget;

	private GameObject mRotateLayer1;
	private GameObject mRotateLayer2;
	private GameObject mRotateLayer3;

	private GameObject mWaveObject;
	private UISprite mWaveSprite;

	/// <summary>
	/// True between touch begin and touch end; Update only lets the wave fade in while this is set.
	/// </summary>
	private bool mIsSpoonTouch = false;

	/// <summary>
	/// Running sum of absolute degrees turned; a note hit adds its step angle a second time.
	/// </summary>
	private float mRotateAngel = 0f;

	/// <summary>
	/// Realtime of the latest drag event; Update fades the wave once this is over 0.1 s old, and
	/// touch end uses it to detect a fling.
	/// </summary>
	private float mLastMoveTime = 0f;
	//录制进度

	public List<string> musicList = new List<string>();
	/// <summary>
	/// Cycles through 1..NOTE_NUM and names which noteN object RefreshNote highlights.
	/// </summary>
	private int mCurrentNoteNo = 1;//当前播放的音符图片编号


	//游戏进度
	private int mCurrentMusicNoteNo = 0;//当前音符进度

	//音符碰撞器
	private List<Collider2D> mNoteCollider2DList;

	//汤匙碰撞器
	private Collider2D mSpoonCollider;

	/// <summary>
	/// Song entries loaded in SuperStart, each a sound name or comma-separated names; its length is
	/// the number of hits needed to finish.
	/// </summary>
	private List<string> musicNoteList;

	//注意要与Note1,Note2,Note3,Note4,Note5,Note6一致
	public const int NOTE_NUM = 6;

	public float fullRotateAngel = 360f * 3f;//3圈

	public float downRotateRatio = 1f;  //下层面糊转速比
	public float topRotateRatio = 1f;   //上层面糊转速比

	public float waveRotateRatio = 1f;  //水波纹转速比

	#region MonoBehaviourMethod

	protected	override	void SuperStart ()
	{
		base.SuperStart ();
		InitStirDown();

		SetSceneTouchEnable(true);

		// Random.Range with int bounds excludes the upper bound, so songNo is 1 or 2.
		int songNo = UnityEngine.Random.Range (1, 3);
		string file = String.Format ("UI/Game/CakegameStep/P902_StirDown/song{0}", songNo);
		TextAsset asset = Resources.Load (file) as TextAsset;
		// The plist holds "num" with the entry count and entries keyed "1" up to that count; a
		// missing key makes the dictionary lookup throw.
		Dictionary<string, object> dic = (Dictionary<string, object>)PlistCS.Plist.readPlistSource (asset.text);

		int numCount = int.Parse (dic ["num"].ToString ());
		musicNoteList = new List<string> ();
		for (int i = 1; i <= numCount; i++) {
			musicNoteList.Add (dic [i.ToString ()].ToString ());
		}
	}

	protected	override	void OnFinishLoading ()
	{
		base.OnFinishLoading ();

		Common.PlaySoundEffect("Candy:p001_vo02");
		Common.PlaySoundEffect ("Common:movein");
	}

	void Update()
	{
		// While touching, the wave gains 0.02 alpha per frame as long as the spoon moved within
		// the last 0.1 s, and loses it otherwise; from 0 it takes 50 frames to reach 1.
		if(mIsSpoonTouch)
		{
			//消失
			if(Time.realtimeSinceStartup - mLastMoveTime > 0.1f)
			{
				mWaveSprite.alpha -= 0.02f;
				mWaveSprite.alpha = Mathf.Max(0f, mWaveSprite.alpha);
			}
			else
			{
				mWaveSprite.alpha += 0.02f;
				mWaveSprite.alpha = Mathf.Min(1f, mWaveSprite.alpha);
			}
		}
		else
		{
			//消失
			mWaveSprite.alpha -= 0.02f;
			mWaveSprite.alpha = Mathf.Max(0f, mWaveSprite.alpha);
		}
		// The upper batter layers become opaque as the progress fill rises, so at fill 0.5 they
		// show at half opacity.
		mBatter2Widget.alpha = mProgressSprite.fillAmount;
		mBatter3Widget.alpha = mProgressSprite.fillAmount;
	}


	#endregion



	#region SceneSpecialization

	protected	override	PageNumber	GetPageNum ()
	{
		return	PageNumber.P902;
	}

	private void InitStirDown()
	{
		this.clourflourNo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;

		this.mRotateLayer1 = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "rotateLayer1");
		this.mRotateLayer2 = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "rotateLayer2");
		this.mRotateLayer3 = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "rotateLayer3");

		GameObject flour = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "colorflour");
		flour.GetComponent<UISprite> ().spriteName = "colorflour"+ clourflourNo;

		GameObject batter = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "batter");
		batter.GetComponent<UISprite> ().spriteName = "batter_color1";
		// Index 1 of the color set for this flour number tints the base batter.
		batter.GetComponent<UISprite>().color = (Color)CakeBase.GetCakeColorByFlourColorNo(clourflourNo)[1];

		GameObject batterMiddle = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "batterMiddle");
		batterMiddle.GetComponent<UISprite> ().spriteName = "batter_color"+clourflourNo+"_2";



		GameObject mBatter2 = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "batter2");
		this.mBatter2Widget = mBatter2.GetComponent<UIWidget>();

		GameObject mBatter3 = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "batter3");
		this.mBatter3Widget = mBatter3.GetComponent<UIWidget>();

		this.mSpoonGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "spoon");

		// Stores the spoon's starting scale before touch handlers are attached.
		DataManagerShortcuts.SaveCurrentLocalScale(mSpoonGo);

		NGUIEventDelegate spoonEvent = mSpoonGo.AddComponent<NGUIEventDelegate>();
		spoonEvent.OnTouchBegin += Spoon_OnTouchBegin;
		spoonEvent.OnMoving += Spoon_OnMoving;
		spoonEvent.OnTouchEnd += Spoon_OnTouchEnd;

		this.mProgressGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "progress");
		this.mProgressSprite = this.mProgressGo.GetComponent<UISprite>();

		// This collider is enabled only between touch begin and touch end.
		this.mSpoonCollider = WJUtils.FindGameObjectByNameInAllChildren(mSpoonGo, "spoonSprite").GetComponent<Collider2D>();

		this.mNoteCollider2DList = new List<Collider2D>();
		// RefreshNote bobs each note around its saved position and scale, so every slot must be
		// saved before the RefreshNote call below.
		for(int i = 1; i <= 6; i++)
		{
			GameObject noteGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "note" + i);
			DataManagerShortcuts.SaveCurrentPosition(noteGo);
			DataManagerShortcuts.SaveCurrentLocalScale(noteGo);
		}
		RefreshNote();

		//初始化波浪群
		mWaveObject = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "wave");
		mWaveSprite = mWaveObject.GetComponent<UISprite>();
	}

	public void PlaySpoonScaleTip()
	{
		// The scale tip lives on the spoon itself, while the circle hint is looked up by name on
		// each call.
		SpoonScaleTip tip = mSpoonGo.GetComponent<SpoonScaleTip>();
		tip.PlayTip();
	}

	public void StopSpoonScaleTip()
	{
		SpoonScaleTip tip = mSpoonGo.GetComponent<SpoonScaleTip>();
		tip.StopTip();
	}

	public void PlayCircleHintTip()
	{
		GameObject circlehintGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "circlehint");
		CircleHintTip tip = circlehintGo.GetComponent<CircleHintTip>();
		tip.PlayTip();
	}

	public void StopCircleHintTip()
	{
		GameObject circlehintGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "circlehint");
		CircleHintTip tip = circlehintGo.GetComponent<CircleHintTip>();
		tip.StopTip();
	}

	/// <summary>
	/// Spoon world position at touch begin; the drag offset is added to it.
	/// </summary>
	private Vector3 startMovePos;
	/// <summary>
	/// Center of rotateLayer1 at touch begin; the spoon is kept within 0.45 world units of it.
	/// </summary>
	private Vector3 centerPos;

	/// <summary>
	/// Spoon position after the previous drag event, used to measure the angle turned per event.
	/// </summary>
	private Vector3 preMovePos;

	/// <summary>
	/// Signed step angle of the latest drag, reused by touch end for the fling.
	/// </summary>
	private float lastChangeAngel = 0f;

	private void Spoon_OnTouchBegin(NGUIEventDelegate sender)
	{
		startMovePos = sender.transform.position;
		centerPos = mRotateLayer1.transform.position;
		preMovePos = startMovePos;

		mIsSpoonTouch = true;
		mSpoonCollider.enabled = true;

		lastChangeAngel = 0f;

		// Grabbing the spoon stops both hints; touch end restarts them if notes remain.
		StopSpoonScaleTip();
		StopCircleHintTip();
	}

	private void Spoon_OnMoving(NGUIEventDelegate sender)
	{
		// Keeps the stir sound looping by restarting it only when it is not already playing.
		if(!Common.IsPlaySoundEffect("P001:sfx_06"))
		{
			Common.PlaySoundEffect("P001:sfx_06");
		}

		mLastMoveTime = Time.realtimeSinceStartup;

		// The offset from the original press to the latest touch, in world space, lets the spoon
		// follow the finger from where it was grabbed.
		Vector3 mTouchBeginPos = UICamera.mainCamera.ScreenToWorldPoint((Vector3)sender.PixelTouchBeginPos);
		Vector3 mLastTouchPos = UICamera.mainCamera.ScreenToWorldPoint((Vector3)sender.PixelLastTouchPos);
		Vector3 mDeltaTouchPos = mLastTouchPos - mTouchBeginPos;

		//限制移动区域
		Vector3 tarPos = startMovePos + mDeltaTouchPos;
		// Clamping the offset from the center keeps the spoon inside a 0.45-unit circle: a target
		// 0.6 units right of center lands 0.45 right.
		sender.transform.position = centerPos + Vector3.ClampMagnitude(tarPos - centerPos, 0.45f);

		Vector3 dir1 = sender.transform.position - centerPos;
		Vector3 dir2 = preMovePos - centerPos;
		// Vector3.Angle is unsigned (0 to 180), so the z sign of Cross(new, old) supplies
		// direction; it is positive for a clockwise move.
		float changeAngel = Vector3.Angle(dir1, dir2) * 0.8f;//占玩家操作方向景比例
		int sign = (int)Mathf.Sign(Vector3.Cross(dir1, dir2).z);
		changeAngel *= sign;

		// Each event turns at most 5 degrees: a 10 degree spoon move gives 8, which is clipped to
		// 5.
		changeAngel = Mathf.Max(-5f, Mathf.Min(5f, changeAngel));

		// Subtracting a positive angle lowers the z rotation, so the layers turn the way the spoon
		// moved; the ratios scale each layer's speed.
		mRotateLayer1.transform.eulerAngles -= new Vector3(0f, 0f, changeAngel) * topRotateRatio;
		mRotateLayer2.transform.eulerAngles -= new Vector3(0f, 0f, changeAngel) * downRotateRatio;
		mRotateLayer3.transform.eulerAngles -= new Vector3(0f, 0f, changeAngel) * downRotateRatio;

		//水波纹转动
		mWaveObject.transform.eulerAngles -= new Vector3(0f, 0f, changeAngel) * waveRotateRatio;

		preMovePos = sender.transform.position;

		mRotateAngel += Mathf.Abs(changeAngel);

		lastChangeAngel = changeAngel;

		// After every song entry has played, the touch is ended and the spoon's touch component
		// destroyed, so no more drag events arrive.
		if(mCurrentMusicNoteNo >= musicNoteList.Count)
		{
			CandyUtils.EndCurrentTouch();
			GameObject.Destroy(mSpoonGo.GetComponent<NGUIEventDelegate>());
		}


		// The list holds only the highlighted note's collider, and the break stops after the first
		// hit, so one drag event scores at most one note.
		foreach(Collider2D collider in mNoteCollider2DList)
		{
			if(mSpoonCollider.IsTouching(collider))
			{
				// Advances the highlight slot, wrapping from NOTE_NUM back to 1.
				mCurrentNoteNo++;
				if(mCurrentNoteNo > NOTE_NUM)
				{
					mCurrentNoteNo = 1;
				}
				if (mCurrentMusicNoteNo >= musicNoteList.Count) {
					mCurrentMusicNoteNo = 0;
				}

				string note = musicNoteList[mCurrentMusicNoteNo];
				// Comma-separated entries play each named sound at once.
				if (note.Contains (",")) {
					string [] multNote = note.Split(new char[]{','});

					foreach (var mNote in multNote) {
						Common.PlaySoundEffect (mNote);
					}
				} else {
					Common.PlaySoundEffect (note);
				}
				Debug.Log ("currentNote"+mCurrentMusicNoteNo+" "+note);

				// Killing the previous progress tween by id keeps only one running; the target is
				// hits over total, e.g. entry index 4 of 20 gives 0.25.
				DOTween.Kill("ProgressTo", false);
				DOTween.To(
					()=>
					{
						return mProgressSprite.fillAmount;
					}, 
					x =>
					{
						mProgressSprite.fillAmount = x;
					}, 
					(1f * (mCurrentMusicNoteNo + 1) / musicNoteList.Count), 
					0.2f)
					.SetId<TweenerCore<float, float, FloatOptions>>("ProgressTo");

				// Stops the current note's fade and bobbing before that note is hidden and
				// replaced.
				DOTween.Kill("toAlphaOne", false);
				DOTween.Kill("toAlphaHalf", false);
				DOTween.Kill("noteAction", false);

				collider.gameObject.GetComponent<UISprite>().alpha = 0f;

				//音符飘上去
				GameObject target = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "progress");



				//音符生成
				GameObject clone = collider.gameObject;
				// NGUITools.AddChild makes a copy of the hit note under the progress object; the
				// world transform is then copied so the copy starts exactly over the note.
				clone = NGUITools.AddChild(target, clone);
				clone.name = clone.name + "_clone";
				clone.transform.position = collider.gameObject.transform.position;
				clone.transform.rotation = collider.gameObject.transform.rotation;
				clone.transform.localScale = collider.gameObject.transform.localScale;

				//音符浮起来
				clone.GetComponent<UISprite>().alpha = 1f;
				// NGUI world corners 3 and 0 are the bottom-right and bottom-left, so this is the
				// bar width times the new fill, e.g. 0.25 of a 2-unit bar is 0.5.
				float moveDistance = (1f * (mCurrentMusicNoteNo + 1)/ musicNoteList.Count) * (mProgressSprite.worldCorners[3] - mProgressSprite.worldCorners[0]).x;

				// Jumps once, 0.3 units high, over 0.5 s toward that point on the bar, then the
				// clone is destroyed.
				clone.transform.DOJump(target.transform.position + new Vector3(moveDistance, 0f, 0f), 0.3f, 1, 0.5f)
					.OnComplete
					(
						()=>
						{
							GameObject.Destroy(clone);
						}
				);

				//音符改变
				RefreshNote();

				//音符进度加1
				mCurrentMusicNoteNo++;

				//玩家转动角度
				mRotateAngel += Mathf.Abs(changeAngel);

				break;
			}
		}
	}

	private void Spoon_OnTouchEnd(NGUIEventDelegate sender)
	{
		mIsSpoonTouch = false;
		mSpoonCollider.enabled = false;
		Common.StopSoundEffect("P001:sfx_06");

		float delttaTime = Time.realtimeSinceStartup - mLastMoveTime;
		// A release within 0.3 s of the last move, after a step over 3 degrees, counts as a fling:
		// the step is scaled by 0.2 / elapsed and clamped, e.g. 4 degrees released after 0.1 s
		// becomes 8, then 5.
		if(delttaTime < 0.3f && Mathf.Abs(lastChangeAngel) > 3)
		{
			lastChangeAngel = (0.2f/delttaTime) * lastChangeAngel;
			lastChangeAngel = Mathf.Max(-5f, Mathf.Min(5f, lastChangeAngel));
			// Layer 1 coasts by that angle and layer 2 by double, easing out over 0.3 s; only
			// these two layers are tweened here.
			mRotateLayer1.transform.DORotate(mRotateLayer1.transform.eulerAngles - new Vector3(0f, 0f, lastChangeAngel) , 0.3f, RotateMode.Fast).SetEase(Ease.OutCubic);
			mRotateLayer2.transform.DORotate(mRotateLayer2.transform.eulerAngles - new Vector3(0f, 0f, lastChangeAngel * 2f) , 0.3f, RotateMode.Fast).SetEase(Ease.OutCubic);
		}

		// Unfinished songs restart both hints; a finished song hides the notes and schedules the
		// next step after the particle effect's returned duration.
		if(mCurrentMusicNoteNo < musicNoteList.Count)
		{
			PlaySpoonScaleTip();
			PlayCircleHintTip();
		}
		else
		{
			GameObject noteLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "noteLayer");
			noteLayer.SetActive(false);
			float time = PlayCorrectBigParticle(null);

			GoToNextStepDelay(time);
			return;
		}
	}

	private void RefreshNote()
	{
		// Clearing first leaves only the current note's collider in the list when the method ends.
		mNoteCollider2DList.Clear();

		GameObject currentNoteGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "note" + mCurrentNoteNo);

		// Killing by id stops tweens left over from the previous note before new ones start.
		DOTween.Kill("toAlphaOne", false);
		DOTween.Kill("toAlphaHalf", false);
		DOTween.Kill("noteAction", false);
		DOTween.ToAlpha(
			()=>
			{
				return currentNoteGo.GetComponent<UISprite>().color;
			},
			x=>
			{
				currentNoteGo.GetComponent<UISprite>().color = x;
			},
			1f,
			0.2f).SetId<Tweener>("toAlphaOne");

		Sequence noteSequence = DOTween.Sequence();

		// Bobs 0.01 up with 5% growth, then 0.01 down at base scale, each half taking 0.5 s,
		// looping until killed by the noteAction id.
		noteSequence.Append(currentNoteGo.transform.DOMoveY(DataManagerShortcuts.GetSavedPositon(currentNoteGo).y + 0.01f, 0.5f));
		noteSequence.Join(currentNoteGo.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(currentNoteGo) * 1.05f, 0.5f));

		noteSequence.Append(currentNoteGo.transform.DOMoveY(DataManagerShortcuts.GetSavedPositon(currentNoteGo).y - 0.01f, 0.5f));
		noteSequence.Join(currentNoteGo.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(currentNoteGo) * 1f, 0.5f));

		noteSequence.SetLoops(-1);
		noteSequence.SetEase(Ease.Linear);

		noteSequence.SetId<Sequence>("noteAction");


		//下一个音符
		int nextNoteNo = mCurrentNoteNo + 1;
		// The next slot wraps as well, so slot 1 follows slot 6.
		if(nextNoteNo > NOTE_NUM)
		{
			nextNoteNo = 1;
		}
		// The next slot gets a random image from note1 to note7 (the int upper bound is excluded)
		// and fades to 0.3 alpha as a dim preview.
		GameObject nextNoteGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "note" + nextNoteNo);
		//Random图片
		nextNoteGo.GetComponent<UISprite>().spriteName = "note" + UnityEngine.Random.Range(1, 7+1);
		DOTween.ToAlpha(
			()=>
			{
				return nextNoteGo.GetComponent<UISprite>().color;
			},
			x=>
			{
				nextNoteGo.GetComponent<UISprite>().color = x;
			},
			0.3f,
			0.2f).SetId<Tweener>("toAlphaHalf");

		// Only the highlighted note's collider is registered, so the other slots never score.
		Collider2D col = currentNoteGo.GetComponent<Collider2D>();
		mNoteCollider2DList.Add(col);
	}

	#endregion
}

/*
 * Runs a dough rolling step. Touch begins on the pin or the board. The pin is turned toward the
 * board centre, and the line from the touch to that centre becomes the only axis along which the
 * pin can slide. While the finger is over either paste, movement along that axis counts steps.
 * Each step fades and enlarges paste A and grows paste B toward full scale. Progress starts at 25
 * and ends at maxRollingStep, which fades the pin and schedules the next step. The paste colliders
 * are enabled only between touch begin and touch end. While no touch is active, a hint animation
 * loops after a delay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class P923RollingPin : MainStepBase
{
	private UISprite mPasteASp;

	private UISprite mPasteBSp;

	private GameObject mRollingpinGo;

	private UISprite mRollingpinSp;

	private GameObject mBoardGo;

	private BoxCollider2D mBoardCollider;

	private BoxCollider2D mPasteACollider;

	private BoxCollider2D mPasteBCollider;

	private GameObject mRollingHintGo;

	/// <summary>
	/// Angle in radians that turns the pin's local up axis toward the board centre. It is
	/// recomputed from the touch at touch begin and from the pin at hint start.
	/// </summary>
	private float mPinMoveRadians;

	/// <summary>
	/// Projected drag length at the last counted step.
	/// </summary>
	private float mLastMoveDistance;

	/// <summary>
	/// Projected drag length at the last pin frame change.
	/// </summary>
	private float mLastPinMoveDistance;

	/// <summary>
	/// Frame number for sprites rollingPin1 to rollingPin4.
	/// </summary>
	private int currentRollingSpNo = 1;

	/// <summary>
	/// Unit vector from the touch start point to the board centre.
	/// </summary>
	private Vector3 mDefaultPoint = Vector3.zero;

	/// <summary>
	/// Rolling progress; SetPasteStatus turns it into a 0..1 ratio.
	/// </summary>
	private int mCurrentStep;

	/// <summary>
	/// Divisor in SetPasteStatus, so it must not be zero.
	/// </summary>
	public int maxRollingStep = 50;

	/// <summary>
	/// Read only by OnDrawGizmos.
	/// </summary>
	private Vector3 tempStartTouchPos = Vector3.zero;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P923;
	}

	protected override void SuperAwake()
	{
		base.SuperAwake();
		InitPaste();
		InitRollinpin();
		// 25 of the default 50 gives a ratio of 0.5, so the paste is shown half rolled from the
		// start.
		mCurrentStep = 25;
		SetPasteStatus();
		Common.PlaySoundEffect("P006:sfx_01");
	}

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		Common.PlaySoundEffect("Candy:p006_vo02");
	}

	private void InitPaste()
	{
		// Colour index 0 goes to pasteA1 and pasteB1, and index 1 to pasteA2 and pasteB2.
		List<Color32> pasteColor = CakeBase.GetPasteColor(Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo);
		mPasteASp = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("pasteA1").GetComponent<UISprite>();
		// The saved scale is the baseline in SetPasteStatus, so it must be stored before
		// SuperAwake calls that method.
		DataManagerShortcuts.SaveCurrentLocalScale(mPasteASp.gameObject);
		mPasteACollider = mPasteASp.gameObject.GetComponent<BoxCollider2D>();
		UISprite pasteA2Sp = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("pasteA2").GetComponent<UISprite>();
		mPasteASp.color = pasteColor[0];
		pasteA2Sp.color = pasteColor[1];
		mPasteBSp = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("pasteB1").GetComponent<UISprite>();
		DataManagerShortcuts.SaveCurrentLocalScale(mPasteBSp.gameObject);
		mPasteBCollider = mPasteBSp.gameObject.GetComponent<BoxCollider2D>();
		UISprite pasteB2Sp = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("pasteB2").GetComponent<UISprite>();
		mPasteBSp.color = pasteColor[0];
		pasteB2Sp.color = pasteColor[1];
		mPasteACollider.enabled = false;
		mPasteBCollider.enabled = false;
	}

	private void InitRollinpin()
	{
		mBoardGo = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("board");
		mBoardCollider = mBoardGo.GetComponent<BoxCollider2D>();
		mRollingpinGo = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("rollingpin");
		mRollingpinSp = mRollingpinGo.GetComponent<UISprite>();
		// The pin and board share the same handlers, so a touch on either one drives the pin.
		NGUIEventDelegate pinDelegate = mRollingpinGo.AddComponent<NGUIEventDelegate>();
		pinDelegate.OnTouchBegin += RollingDelegate_OnTouchBegin;
		pinDelegate.OnMoving += RollingDelegate_OnMoving;
		pinDelegate.OnTouchEnd += RollingDelegate_OnTouchEnd;
		NGUIEventDelegate boardDelegate = mBoardGo.AddComponent<NGUIEventDelegate>();
		boardDelegate.OnTouchBegin += RollingDelegate_OnTouchBegin;
		boardDelegate.OnMoving += RollingDelegate_OnMoving;
		boardDelegate.OnTouchEnd += RollingDelegate_OnTouchEnd;
		mRollingHintGo = mRollingpinGo.FindGameObjectByNameInAllChildren("rollingHint");
		PlayRollingHintAni();
	}

	private void RollingDelegate_OnTouchBegin(NGUIEventDelegate sender)
	{
		Vector3 touchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelLastTouchPos);
		tempStartTouchPos = touchPos;
		// Stops any running pin tweens. The new 0.1 s snap to the finger is tagged so OnMoving can
		// cancel it.
		mRollingpinGo.transform.DOKill();
		mRollingpinGo.transform.DOMove(touchPos, 0.1f).SetId("PinMoveAction");
		mPinMoveRadians = 0f;
		mLastMoveDistance = 0f;
		mLastPinMoveDistance = 0f;
		Vector3 boardPos = mBoardGo.transform.position;
		// Example: a touch directly left of the board gives Atan2(+dx, 0) = 90 degrees, so z =
		// -90. The pin turns clockwise until its up axis points right, at the board.
		mPinMoveRadians = 0f - Mathf.Atan2(0f - touchPos.x + boardPos.x, 0f - touchPos.y + boardPos.y);
		float z = Mathf.Rad2Deg * mPinMoveRadians;
		Debug.Log("degree" + z);
		// Axis from the touch to the board; OnMoving projects each drag onto it.
		mDefaultPoint = new Vector3(0f - touchPos.x + boardPos.x, 0f - touchPos.y + boardPos.y);
		mDefaultPoint.Normalize();
		mRollingpinGo.transform.DORotate(new Vector3(0f, 0f, z), 0.2f);
		mPasteACollider.enabled = true;
		mPasteBCollider.enabled = true;
		StopRollingHintAni();
		Common.PlaySoundEffect("P006:sfx_03");
	}

	private void RollingDelegate_OnMoving(NGUIEventDelegate sender)
	{
		Vector3 beginPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelTouchBeginPos);
		Vector3 lastPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelLastTouchPos);
		// Drags that leave the board area change neither the pin nor the counters.
		if (!mBoardCollider.OverlapPoint(lastPos))
		{
			return;
		}
		// Stops the snap tween so it does not fight the direct positioning below.
		DOTween.Kill("PinMoveAction");
		Vector3 drag = new Vector3(lastPos.x - beginPos.x, lastPos.y - beginPos.y);
		Vector3 alongAxis = Vector3.Project(drag, mDefaultPoint);
		// Sideways motion is dropped, so the pin moves only along the line through the touch start
		// and the board centre.
		mRollingpinGo.transform.position = beginPos + alongAxis;
		// Unsigned, so dragging back past the start point makes this grow again.
		float moveDistance = Vector3.Distance(alongAxis, Vector3.zero);
		if (mPasteACollider.OverlapPoint(lastPos) || mPasteBCollider.OverlapPoint(lastPos))
		{
			if (!Common.IsPlaySoundEffect("P006:sfx_04"))
			{
				Common.PlaySoundEffect("P006:sfx_04");
			}
			// A step counts when the projection has changed by more than 0.0182 since the last
			// step. For example, 0.05 after 0.03 differs by 0.02, so it counts and 0.05 becomes
			// the new reference.
			float sinceLastStep = Mathf.Abs(moveDistance - mLastMoveDistance);
			if (sinceLastStep > 0.0182f)
			{
				mLastMoveDistance = moveDistance;
				mCurrentStep++;
				SetPasteStatus();
				// Completion ends the touch, disables scene touch and fades the pin over 0.15 s.
				// The step moves on after the interval returned by PlayCorrectBigParticle.
				if (mCurrentStep >= maxRollingStep)
				{
					CandyUtils.EndCurrentTouch();
					SetSceneTouchEnable(false);
					DOTween.ToAlpha(() => mRollingpinSp.color, delegate(Color x)
					{
						mRollingpinSp.color = x;
					}, 0f, 0.15f);
					float interval = PlayCorrectBigParticle();
					GoToNextStepDelay(interval);
				}
			}
		}
		float sinceLastPinSprite = Mathf.Abs(moveDistance - mLastPinMoveDistance);
		// A finer threshold than the step check, so the pin frames keep turning while it moves off
		// the paste.
		if (sinceLastPinSprite > 0.0052f)
		{
			mLastPinMoveDistance = moveDistance;
			// Cycles 1, 2, 3, 4, 1.
			currentRollingSpNo = ((currentRollingSpNo < 4) ? (currentRollingSpNo + 1) : 1);
			mRollingpinSp.spriteName = "rollingPin" + currentRollingSpNo;
		}
	}

	private void RollingDelegate_OnTouchEnd(NGUIEventDelegate sender)
	{
		mPasteACollider.enabled = false;
		mPasteBCollider.enabled = false;
		PlayRollingHintAni();
	}

	private void SetPasteStatus()
	{
		// Example at step 25 of 50: ratio 0.5 gives paste A alpha 0.5 and 1.4 times its saved
		// scale.
		float ratio = 1f * mCurrentStep / maxRollingStep;
		mPasteASp.alpha = 1f - ratio;
		mPasteASp.transform.localScale = DataManagerShortcuts.GetSavedLocalScale(mPasteASp.gameObject) * (1f + 0.8f * ratio);
		// Every axis of paste B grows by the same amount, taken from x. With a saved x of 0.6 it
		// reaches 0.8 at ratio 0.5 and 1.0 at ratio 1.
		float growB = 1f - DataManagerShortcuts.GetSavedLocalScale(mPasteBSp.gameObject).x;
		mPasteBSp.transform.localScale = DataManagerShortcuts.GetSavedLocalScale(mPasteBSp.gameObject) + growB * ratio * Vector3.one;
	}

	private void PlayRollingHintAni(float delayTime = 3f)
	{
		UIWidget widget = mRollingHintGo.GetComponent<UIWidget>();
		Vector3 boardPos = mBoardGo.transform.position;
		Vector3 pinPos = mRollingpinGo.transform.position;
		mPinMoveRadians = 0f - Mathf.Atan2(0f - pinPos.x + boardPos.x, 0f - pinPos.y + boardPos.y);
		float degree = Mathf.Rad2Deg * mPinMoveRadians;
		float z = mRollingpinGo.transform.eulerAngles.z;
		float difference;
		// Wraps the angle gap into -180..180, e.g. 350 becomes -10, so the check below sees the
		// shortest turn.
		for (difference = degree - z; difference > 180f; difference -= 360f)
		{
		}
		while (difference < -180f)
		{
			difference += 360f;
		}
		difference = Mathf.Abs(difference);
		// If the pin faces more than 170 degrees away from the board, the hint is flipped to
		// match.
		if (difference > 170f)
		{
			mRollingHintGo.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
		}
		else
		{
			mRollingHintGo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		Sequence s = DOTween.Sequence();
		// The outer delay and the inner loop carry separate ids, so StopRollingHintAni can cancel
		// whichever one is running.
		s.PrependInterval(delayTime).AppendCallback(delegate
		{
			Sequence s2 = DOTween.Sequence();
			// Each loop grows the hint to height 439 while fading it in over 1 s, fades it out
			// over 0.4 s, then snaps it back to 186.
			s2.Append(DOTween.To(() => widget.height, delegate(int height)
			{
				widget.height = height;
			}, 439, 1f));
			s2.Join(DOTween.ToAlpha(() => widget.color, delegate(Color a)
			{
				widget.color = a;
			}, 1f, 1f));
			s2.Append(DOTween.ToAlpha(() => widget.color, delegate(Color a)
			{
				widget.color = a;
			}, 0f, 0.4f));
			s2.Append(DOTween.To(() => widget.height, delegate(int height)
			{
				widget.height = height;
			}, 186, 0f));
			s2.SetLoops(-1);
			s2.SetId("rollingHintAni");
		}).SetId("preRollingHintAni");
	}

	private void StopRollingHintAni()
	{
		DOTween.Kill("preRollingHintAni");
		DOTween.Kill("rollingHintAni");
		UIWidget widget = mRollingHintGo.GetComponent<UIWidget>();
		// Hides the hint and restores the starting height that the loop begins from.
		widget.alpha = 0f;
		widget.height = 186;
	}

	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(tempStartTouchPos, 0.01f);
			Gizmos.DrawSphere(mBoardGo.transform.position, 0.01f);
			// Marks the touch start and the board centre while playing in the editor.
			Gizmos.DrawLine(tempStartTouchPos, mDefaultPoint * 100f);
		}
	}
}

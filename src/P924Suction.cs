/*
 * Runs a single-tap suction step. The first touch on the injector removes its event delegate. The
 * injector then rises 193 local units while the cake liquid fills over one second, and the fill's
 * completion plays the big particle and schedules the next step. PlaySuctionTip is called from
 * outside and shows a repeating finger hint only while mIsSuction is still false.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class P924Suction : MainStepBase
{
	private GameObject mInjectGo;

	private UISprite mLiquidSp;

	private GameObject fingerMoveTipGo;

	private bool mIsSuction;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P924;
	}

	protected override void SuperAwake()
	{
		base.SuperAwake();
		mInjectGo = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("injectorB");
		mInjectGo.GetComponent<NGUIEventDelegate>().OnTouchBegin += P924Suction_OnTouchBegin;
		mInjectGo.GetComponent<NGUIEventDelegate>().OnMoving += P924Suction_OnMoving;
		mInjectGo.GetComponent<NGUIEventDelegate>().OnTouchEnd += P924Suction_OnTouchEnd;
		mLiquidSp = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("cakeLiquid").GetComponent<UISprite>();
		// For example flour colour 2 gives "cakeIn2".
		mLiquidSp.spriteName = "cakeIn" + Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
		Common.PlaySoundEffect("P005:sfx_06");
	}

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		Common.PlaySoundEffect("Candy:p005_vo03");
	}

	private void P924Suction_OnTouchBegin(NGUIEventDelegate sender)
	{
		StopFingerMoveTip();
		// Removing the delegate stops any further touch events from the injector, so Suction
		// starts only once.
		UnityEngine.Object.Destroy(mInjectGo.GetComponent<NGUIEventDelegate>());
		Suction();
		CandyUtils.EndCurrentTouch();
	}

	private void P924Suction_OnMoving(NGUIEventDelegate sender)
	{
	}

	private void P924Suction_OnTouchEnd(NGUIEventDelegate sender)
	{
	}

	private void Suction()
	{
		// Set first, so a later PlaySuctionTip stops the hint instead of starting it.
		mIsSuction = true;
		float duration = 1f;
		Common.PlaySoundEffect("P005:sfx_07");
		mInjectGo.transform.DOLocalMoveY(mInjectGo.transform.localPosition.y + 193f, duration);
		// The fill tween's completion, not the movement tween's, ends the step.
		DOTween.To(() => mLiquidSp.fillAmount, delegate(float a)
		{
			mLiquidSp.fillAmount = a;
		}, 1f, duration).OnComplete(delegate
		{
			float interval = PlayCorrectBigParticle();
			GoToNextStepDelay(interval);
		});
	}

	public void PlaySuctionTip()
	{
		if (!mIsSuction)
		{
			GameObject injectorLayer = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("injectorLayer");
			// The hint drags 0.52 world units upward from the injector layer.
			PlayFingerMoveTip(injectorLayer.transform.position, injectorLayer.transform.position + new Vector3(0f, 0.52f, 0f));
		}
		else
		{
			StopFingerMoveTip();
		}
	}

	private void PlayFingerMoveTip(Vector3 startPos, Vector3 endPos)
	{
		StopFingerMoveTip();
		// The tip object is created once and reused by later calls.
		if (fingerMoveTipGo == null)
		{
			fingerMoveTipGo = Common.InstantiateDump("UI/Tip/FingerMoveTip", GameObject.Find("UI Root"));
		}
		FingerMoveTip tip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
		tip.startDelay = 3f;
		tip.tipCount = 2;
		tip.restartDelay = 3f;
		tip.repeatForver = true;
		tip.startPos = startPos;
		tip.endPos = endPos;
		tip.PlayFingerTip();
	}

	private void StopFingerMoveTip()
	{
		if (fingerMoveTipGo != null)
		{
			FingerMoveTip tip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
			tip.StopFingerTip();
		}
	}
}

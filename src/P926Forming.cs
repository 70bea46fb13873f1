/*
 * Runs the step where the player drags a dough layer (pasteB1) onto a tart shape. SuperAwake tints
 * the dough with two flour colours from the current MiniGameInfo, sets the mold and target sprites
 * from the first shape number, and wires drag handlers on the dough. A release within 0.25 world
 * units of the "tart" object snaps the dough onto it, fades the dough out and the tart in, and
 * then moves on to the next step. Any other release sends the dough back to where that drag began
 * and restarts the move hint, which P926Event can also start.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

//拖动面团到模具上
public class P926Forming : MainStepBase
{
	/// <summary>
	/// Created on the first PlayFingerMoveTip call and reused after that.
	/// </summary>
	GameObject fingerMoveTipGo;
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P926;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitTart();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        Common.PlaySoundEffect("P006:sfx_05");
        Common.PlaySoundEffect("Candy:p006_vo03");
    }

    void InitTart()
    {
        GameManager.MiniGameInfo curMiniInfoData = GameManager.Instance.GetCurrentMiniGameInfo();
        // The flour colour list needs at least two entries: index 0 tints pasteB1 and index 1
        // tints pasteB2.
        List<Color32> flourColor = CakeBase.GetCakeColorByFlourColorNo(curMiniInfoData.p901_colorFlourNo);

        GameObject moldBGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "mold");
        moldBGo.GetComponent<UISprite>().spriteName = "moldB" + curMiniInfoData.p903_shapeNoList[0];
        moldBGo.GetComponent<UISprite>().MakePixelPerfect();

        GameObject pasteLyaer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "pasteB1");
        GameObject pasteB2Layer = WJUtils.FindGameObjectByName(pasteLyaer, "pasteB2");
        pasteLyaer.GetComponent<UISprite>().color = flourColor[0];
        pasteB2Layer.GetComponent<UISprite>().color = flourColor[1];

        NGUIEventDelegate pasteDelegate = pasteLyaer.AddComponent<NGUIEventDelegate>();
        pasteDelegate.OnTouchBegin += PasteDelegate_OnTouchBegin;
        pasteDelegate.OnMoving += PasteDelegate_OnMoving;
        pasteDelegate.OnTouchEnd += PasteDelegate_OnTouchEnd;

        GameObject tartLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "tart");
        // The target sprite name joins shape number and flour colour letter, and the sprite is
        // drawn at twice its pixel size.
        tartLayer.GetComponent<UISprite>().spriteName = "pasteShape" + curMiniInfoData.p903_shapeNoList[0] + CakeBase.ConvertNoToLetter(curMiniInfoData.p901_colorFlourNo);
        tartLayer.GetComponent<UISprite>().MakePixelPerfect();
        tartLayer.transform.localScale = Vector3.one * 2;
    }

    private void PasteDelegate_OnTouchBegin(NGUIEventDelegate sender)
    {
        Vector3 touchWorldPosition = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        // The position is saved at every touch start, so a missed drop returns to where that drag
        // began.
        DataManagerShortcuts.SaveCurrentPosition(sender.gameObject);
        // Snaps to the finger in 0.1 s; the first move event kills this tween and follows the
        // finger directly.
        sender.transform.DOMove(touchWorldPosition, 0.1f); 
        StopFingerMoveTip();
        Common.PlaySoundEffect("Common:01");
    }

    private void PasteDelegate_OnMoving(NGUIEventDelegate sender)
    {
        Vector3 touchWorldPosition = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        sender.transform.DOKill(false);
        sender.transform.position = touchWorldPosition;
    }

    private void PasteDelegate_OnTouchEnd(NGUIEventDelegate sender)
    {
        GameObject tartLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "tart");
        // Compares world-space centres: with the tart at (0, 0) and the dough released at (0.2,
        // 0.1), the distance is about 0.22 and counts as a hit.
        float distance = Vector3.Distance(tartLayer.transform.position, sender.transform.position);
        if (distance < 0.25f)
        {
            //近处模糊透明 模具实体化
            SetSceneTouchEnable(false);
            UISprite pasteSp = sender.GetComponent<UISprite>();
            UISprite tartSp = tartLayer.GetComponent<UISprite>();
            Sequence tweenSequence = DOTween.Sequence();
            tweenSequence.Append(sender.transform.DOMove(tartLayer.transform.position, 0.1f));
            // Moves onto the tart in 0.1 s, swells to 1.1 in 0.5 s and settles back to 1 in 0.1 s.
            tweenSequence.Append(sender.transform.DOScale(1.1f, 0.5f));
            tweenSequence.Append(sender.transform.DOScale(1f, 0.1f));
            tweenSequence.AppendCallback(() =>
            {
                //播放粉贴上的声音
                Common.PlaySoundEffect("P006:sfx_07");
            });
            // Over the same 1 s the dough fades to 0 alpha while the tart fades to full alpha.
            tweenSequence.Append(DOTween.ToAlpha(() => pasteSp.color, (a) => pasteSp.color = a, 0f, 1f));
            tweenSequence.Join(DOTween.ToAlpha(() => tartSp.color, (a) => tartSp.color = a, 1f, 1f));
            tweenSequence.OnComplete(() =>
            {
                // The next step is requested with the value returned by PlayCorrectBigParticle as
                // its argument.
                GoToNextStepDelay(PlayCorrectBigParticle());
            });
        }
        else
        {
            SetSceneTouchEnable(false);
            Sequence tweenSequence = DOTween.Sequence();
            // A miss returns the dough in 0.1 s with touch disabled, then re-enables touch and
            // restarts the hint.
            tweenSequence.Append(sender.transform.DOMove((Vector3)DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.1f));
            tweenSequence.OnComplete(() =>
            {
                SetSceneTouchEnable(true);
				PlayFingerMoveTip();
            });
        }
    }


	public void PlayFingerMoveTip()
	{
		// Any running hint is stopped first so its settings can be reset.
		StopFingerMoveTip ();

		if (fingerMoveTipGo == null) {
			// The hint is created once under "UI Root".
			fingerMoveTipGo = Common.InstantiateDump("UI/Tip/FingerMoveTip", GameObject.Find("UI Root"), true);
		}

		GameObject pasteGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "pasteB1");
		GameObject moldGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "mold");
		FingerMoveTip script = fingerMoveTipGo.GetComponent<FingerMoveTip> ();
		// The hint waits 5 s, shows the move twice, and repeats every 5 s from the dough to the
		// mold.
		script.startDelay = 5;
		script.tipCount = 2;
		script.restartDelay = 5;
		script.repeatForver = true;
		script.startPos = pasteGo.transform.position;
		script.endPos = moldGo.transform.position;
		script.PlayFingerTip ();
	}

	void StopFingerMoveTip()
	{
		// Does nothing if the hint was never created.
		if (fingerMoveTipGo != null) {
            FingerMoveTip script = fingerMoveTipGo.GetComponent<FingerMoveTip> ();
			script.StopFingerTip ();
		}
	}
}

/*
 * Runs a step where the player drags one of eight fruit bowls into a box area, which picks a jam
 * and pours fruit into a layer, and then presses a power button that colours the jam on the tart.
 * SuperAwake builds the tart from the current MiniGameInfo and wires drag handlers on every bowl
 * and touch handlers on the button. A drop inside the boxB collider sets mChooseJamNo and the
 * MiniGameInfo's p925_jamNo, removes every bowl's drag handler, and plays the pour animation. When
 * the pour ends it re-enables touch and starts the finger hint on the button. The button's colours
 * come from mChooseJamNo, which stays 0 until a bowl has been dropped in the box.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

//点击机器
public class P925Jam : MainStepBase
{
    GameObject mTartPosGo;
	GameObject mTartGo;
    BoxCollider2D mBoxBCollider;
    GameObject mDragLayer;
    Animator mBgAnimator;
	Animator mTartAnimator;
    /// <summary>
    /// Jam number taken from the last character of the dropped item's name, so "fruit3" gives 3;
    /// stays 0 until a successful drop.
    /// </summary>
    int mChooseJamNo = 0;
	/// <summary>
	/// Created lazily on the first PlayFingerClickTip call and reused after that; null means no
	/// hint was ever shown.
	/// </summary>
	GameObject mFingerGo;

	protected override PageNumber GetPageNum()
    { 
        return PageNumber.P925;
    }

    protected override void SuperAwake() 
    {
        base.SuperAwake();

		InitTart();
        InitBowl();
        InitMachine();

		mBgAnimator = GameObject.Find ("bgPanel").GetComponent<Animator> ();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        Common.PlaySoundEffect("P006:sfx_08");
        Common.PlaySoundEffect("Candy:p006_vo04");
        SetSceneTouchEnable(false);
    }

	void InitTart()
	{
        mTartPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "TartPos");
        GameManager.MiniGameInfo curMiniInfoData = GameManager.Instance.GetCurrentMiniGameInfo();
		// Only the first entry of p903_shapeNoList is used; both the prefab and every sprite name
		// in this method depend on it.
		int shapeNo = curMiniInfoData.p903_shapeNoList[0];
		int flourColorNo = curMiniInfoData.p901_colorFlourNo;

        // The prefab path ends in the shape number, so shape 2 loads ".../Tart/tart2".
        mTartGo = WJUtils.InstantiatePrefab("UI/Game/Cake/Tart/tart" + curMiniInfoData.p903_shapeNoList[0], mTartPosGo);
        CandyUtils.ResetTransform(mTartGo);
        mTartAnimator = mTartGo.GetComponent<Animator>();

        UI2DSprite tartBSp = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "tartB").GetComponent<UI2DSprite>();
        // The sprite name joins shape number, the flour colour number turned into a letter, and a
        // part suffix ("b", "a", "a1", "a2"); the base part is required, the three "a" parts are
        // filled only if the prefab has them.
        tartBSp.sprite2D = Resources.Load<Sprite>("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(flourColorNo) + "b");
        GameObject tartAGo = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "tartA");
        if (tartAGo)
        {
            UI2DSprite tartASp = tartAGo.GetComponent<UI2DSprite>();
            tartASp.sprite2D = Resources.Load<Sprite>("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(flourColorNo) + "a");
        }

        GameObject tartA1Go = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "tartA1");
        if (tartA1Go)
        {
            UI2DSprite tartA1Sp = tartA1Go.GetComponent<UI2DSprite>();
            tartA1Sp.sprite2D = Resources.Load<Sprite>("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(flourColorNo) + "a1");
        }

        GameObject tartA2Go = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "tartA2");
        if (tartA2Go)
        {
            UI2DSprite tartA2Sp = tartA2Go.GetComponent<UI2DSprite>();
            tartA2Sp.sprite2D = Resources.Load<Sprite>("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(flourColorNo) + "a2");
        }

        GameObject jamParGo = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "jam");
		// The jam parent stays hidden until the power button is pressed.
		jamParGo.SetActive(false);
		// Four jam pieces, named "jam" plus the letters for 1 to 4, get shape-specific sprite
		// names here; their colours are set later from the chosen jam.
		for (int i = 1; i <= 4; i++) 
        {
			UISprite itemASp = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "jam" + CakeBase.ConvertNoToLetter(i)).GetComponent<UISprite> ();
			itemASp.spriteName = "jam" + curMiniInfoData.p903_shapeNoList [0] + CakeBase.ConvertNoToLetter(i);
		}
	}

    void InitBowl()
    {
        GameObject bgPanelGo = GameObject.Find("bgPanel");
        // Bowls are named fruit1 to fruit8; the original parent and position of each are saved so
        // a drag can be undone in OnTouchEnd.
        for (int i = 1; i <= 8; i++)
        {
            GameObject fruitItemGo = WJUtils.FindGameObjectByNameInAllChildren(bgPanelGo, "fruit" + i);
            DataManagerShortcuts.SaveUserData(fruitItemGo, "parent", fruitItemGo.transform.parent);
            DataManagerShortcuts.SaveCurrentPosition(fruitItemGo);
            LockObject cLockObject = fruitItemGo.GetComponent<LockObject>();
            // Each bowl gets its own lock key, checked in BowlDelegate_OnTouchBegin to refuse a
            // locked bowl.
            cLockObject.GetFreeKey = "925:jamFruit:" + i;

            GameObject bowlBGo = WJUtils.FindGameObjectByNameInAllChildren(fruitItemGo, "bowlB");
            // The handlers sit on the bowlB child, so every handler works on
            // sender.transform.parent, the item that moves.
            NGUIEventDelegate draggingDelegate = bowlBGo.AddComponent<NGUIEventDelegate>();
            draggingDelegate.OnTouchBegin += BowlDelegate_OnTouchBegin;
            draggingDelegate.OnMoving += BowlDelegate_OnMoving;
            draggingDelegate.OnTouchEnd += BowlDelegate_OnTouchEnd;
        }
    }

    void InitMachine()
    {
        GameObject boxBgoGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "boxB");
        mBoxBCollider = boxBgoGo.GetComponent<BoxCollider2D>();
        mDragLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dragLayer");

        GameObject machineBtnGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "power");
        NGUIEventDelegate draggingDelegate = machineBtnGo.AddComponent<NGUIEventDelegate>();
        draggingDelegate.OnTouchBegin += MachineBtn_OnTouchBegin;

        // Reads the delegate from the button so the release handler sits on the component the
        // press handler uses.
        NGUIEventDelegate scaleDelegate = machineBtnGo.GetComponent<NGUIEventDelegate>();
        scaleDelegate.OnTouchEnd += MachineBtn_OnTouchEnd;
    }

    private void MachineBtn_OnTouchEnd(NGUIEventDelegate sender)
    {
        // Puts the button back to its normal sprite when the touch ends.
        sender.GetComponent<UISprite>().spriteName = sender.GetComponent<UIButton>().normalSprite;
    }

    private void MachineBtn_OnTouchBegin(NGUIEventDelegate sender)
    {
        // The colour list must hold at least four entries: index 1 tints juiceWater and indices 0
        // to 3 tint the four jam pieces in order.
        List<Color32> jamColor = CakeBase.GetJamColor(mChooseJamNo);

        UISprite juiceWaterSp = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "juiceWater").GetComponent<UISprite>();
        juiceWaterSp.color = jamColor[1];
        for (int i = 1; i <= 4; i++)
        {
            UISprite juice = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "jam" + CakeBase.ConvertNoToLetter(i)).GetComponent<UISprite>();
            juice.color = jamColor[i - 1];
        }

        GameObject jamParGo = WJUtils.FindGameObjectByNameInAllChildren(mTartGo, "jam");
        jamParGo.SetActive(true);
        // Tart and background both play their "jam" state on the same press.
        mTartAnimator.Play("jam");

		mBgAnimator.Play ("jam");

		Common.PlaySoundEffect("P006:sfx_10");

        // Stops the hint that the end of the pour started.
        StopFingerClickTip();

        Common.PlaySoundEffect("P006:sfx_13");
        Common.PlaySoundEffect("P006:sfx_11");
    }

    private void BowlDelegate_OnTouchBegin(NGUIEventDelegate sender)
    {
        Transform dragFruitLayer = sender.transform.parent;
        // A locked bowl ends the touch at once, so no move or end handling runs for it.
        if (CandyUtils.CheckItemLock(dragFruitLayer.gameObject))
        {
            CandyUtils.EndCurrentTouch();
            return;
        }
        // Moving the item under the drag layer while it is dragged; NGUI needs MarkParentAsChanged
        // to pick up the new panel.
        dragFruitLayer.parent = mDragLayer.transform;
        NGUITools.MarkParentAsChanged(dragFruitLayer.gameObject);
        Vector3 touchWorldPosition = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        // A short 0.1 s tween snaps the item to the finger; the first move event kills it and sets
        // the position directly.
        dragFruitLayer.DOMove(touchWorldPosition, 0.1f);

        GameObject shadowGo = WJUtils.FindGameObjectByName(dragFruitLayer.gameObject, "shadow");
        shadowGo.SetActive(false);

        Common.PlaySoundEffect("Common:01");
    }

    private void BowlDelegate_OnMoving(NGUIEventDelegate sender)
    {
        Transform dragFruitLayer = sender.transform.parent;
        dragFruitLayer.DOKill(false);
        Vector3 touchWorldPosition = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        dragFruitLayer.position = touchWorldPosition;
        // As soon as the touch point enters boxB the touch is ended and scene touch disabled, so
        // the drag stops there.
        if (mBoxBCollider.OverlapPoint(touchWorldPosition))
        {
            CandyUtils.EndCurrentTouch();
            SetSceneTouchEnable(false);
        }
    }

    private void BowlDelegate_OnTouchEnd(NGUIEventDelegate sender)
    {
        Transform dragFruitLayer = sender.transform.parent;
        //根据pos坐标找到位置
        Vector3 touchWorldPosition = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);

        // The test uses the touch point, not the item's position, so the finger must be inside
        // boxB.
        if (mBoxBCollider.OverlapPoint(touchWorldPosition))
        {
            //矩阵区域内
            mChooseJamNo = int.Parse(dragFruitLayer.name.Substring(dragFruitLayer.name.Length - 1));

            GameManager.MiniGameInfo curMiniInfoData = GameManager.Instance.GetCurrentMiniGameInfo();
            // The choice is also saved in the shared MiniGameInfo, where other code can read it.
            curMiniInfoData.p925_jamNo = mChooseJamNo;

            GameObject fruitLayerGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "fruitLayer");
            fruitLayerGo.transform.parent = fruitLayerGo.transform;
            GameObject bgPanelGo = GameObject.Find("bgPanel");

            // Removes the drag handlers from all eight bowls so no other bowl can be dragged after
            // a choice.
            for (int i = 1; i <= 8; i++)
            {
                GameObject fruitItemGo = WJUtils.FindGameObjectByNameInAllChildren(bgPanelGo, "fruit" + i);
                GameObject bowlBGo = WJUtils.FindGameObjectByName(fruitItemGo, "bowlB");
                if (bowlBGo)
                {
                    Destroy(bowlBGo.GetComponent<NGUIEventDelegate>());
                }
            }

            GameObject bowlPos = WJUtils.FindGameObjectByNameInAllChildren(fruitLayerGo, "bowlPos");
            //移动到碗的位置 
            Sequence tweenSequence = DOTween.Sequence();
            tweenSequence.Append(dragFruitLayer.transform.DOMove(bowlPos.transform.position, 0.2f));
            tweenSequence.Append(dragFruitLayer.transform.DORotateQuaternion(bowlPos.transform.rotation, 0.2f));
            tweenSequence.OnComplete(() =>
            {
                // Returns the item to its saved parent while the fruit copies fly out.
                dragFruitLayer.parent = (Transform)DataManagerShortcuts.GetUserData(dragFruitLayer.gameObject, "parent");
                NGUITools.MarkParentAsChanged(dragFruitLayer.gameObject);

                // The fruit01 sprite of the chosen bowl is the picture copied for all sixteen
                // flying fruits.
                UISprite fruitItemSp = WJUtils.FindGameObjectByNameInAllChildren(dragFruitLayer.gameObject, "fruit01").GetComponent<UISprite>();
                GameObject firstPosGo = WJUtils.FindGameObjectByNameInAllChildren(fruitLayerGo, "firstPos");
                GameObject middlePosGo = WJUtils.FindGameObjectByNameInAllChildren(fruitLayerGo, "middlePos");

                float maxDuration = 0;
                // Sixteen copies start hidden at bowlPos; copy i waits (i-1) × 0.2 s, appears, and
                // follows a Catmull-Rom path through firstPos and middlePos to fruitPos i in 0.8 s
                // while turning to that slot's rotation.
                for (int i = 1; i <= 16; i++)
                {
                    GameObject fruitPosGo = WJUtils.FindGameObjectByNameInAllChildren(fruitLayerGo, "fruitPos" + i);
                    GameObject fruitGo = NGUITools.AddChild(fruitLayerGo);

                    UISprite fruitSp = WJNGUITools.AddSprite(fruitGo, fruitItemSp.atlas, fruitItemSp.spriteName, fruitItemSp.depth);
                    fruitSp.width = fruitItemSp.width;
                    fruitSp.height = fruitItemSp.height;
                    fruitGo.transform.position = bowlPos.transform.position;
                    fruitGo.transform.localScale = fruitPosGo.transform.localScale;
                    fruitGo.SetActive(false);

                    Vector3[] anchorPos = { firstPosGo.transform.position, middlePosGo.transform.position, fruitPosGo.transform.position };

                    Sequence fruitTweenSequence = DOTween.Sequence();
                    fruitTweenSequence.PrependInterval((i - 1) * 0.2f);
                    fruitTweenSequence.AppendCallback(() => { fruitGo.SetActive(true); });
                    fruitTweenSequence.Append(fruitGo.transform.DOPath(anchorPos, 0.8f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine));
                    fruitTweenSequence.Join(fruitGo.transform.DORotateQuaternion(fruitPosGo.transform.rotation, 0.8f));
                    // Tracks the longest copy sequence; the last copy gives 15 × 0.2 + 0.8 = 3.8
                    // s.
                    maxDuration = Mathf.Max(maxDuration, fruitTweenSequence.Duration());
                }

                Sequence erasorTweenSequence = DOTween.Sequence();
                // The return of the bowl waits until every copy has landed.
                erasorTweenSequence.PrependInterval(maxDuration);
                erasorTweenSequence.AppendCallback(() =>
                {
                    // Back on the drag layer, the bowl turns upright in 0.2 s and moves to its
                    // saved position in 0.5 s.
                    dragFruitLayer.parent = mDragLayer.transform;
                    NGUITools.MarkParentAsChanged(dragFruitLayer.gameObject);
                });

                erasorTweenSequence.Append(dragFruitLayer.DORotate(new Vector3(0, 0, 0), 0.2f));
                erasorTweenSequence.Append(dragFruitLayer.DOMove((Vector3)DataManagerShortcuts.GetSavedPositon(dragFruitLayer.gameObject), 0.5f)).SetEase(Ease.InSine);
                //返回水果位置
                erasorTweenSequence.OnComplete(() =>
                {
                    // Once the bowl is home it returns to its saved parent, the shelf slides out,
                    // touch comes back and the hint points at the power button.
                    dragFruitLayer.parent = (Transform)DataManagerShortcuts.GetUserData(dragFruitLayer.gameObject, "parent");
                    NGUITools.MarkParentAsChanged(dragFruitLayer.gameObject);

					//out
					mBgAnimator.Play("shelfOut");

                    SetSceneTouchEnable(true);

                    PlayFingerClickTip();

                    GameObject shadowGo = WJUtils.FindGameObjectByName(dragFruitLayer.gameObject, "shadow");
                    shadowGo.SetActive(true);
                });

                //0.5秒后播放水果掉落的声音
                Sequence fruiIutVoiceSequence = DOTween.Sequence();
                fruiIutVoiceSequence.AppendInterval(0.5f);
                fruiIutVoiceSequence.AppendCallback(() =>
                {
                    Sequence tagSeq = DOTween.Sequence();
                    tagSeq.AppendInterval(0.2f);
                    tagSeq.AppendCallback(() =>
                    {
                        Common.PlaySoundEffect("P006:sfx_12");
                    });
                    tagSeq.SetLoops(16);
                    // The id lets the looping sound sequence be found or killed by name.
                    tagSeq.SetId("DropFruitVoice");
                });
            });
        }
        else
        {
            // A miss disables touch, kills any tween still on the item and moves it back to its
            // saved position in 0.5 s.
            SetSceneTouchEnable(false);
            Sequence tweenSequence = DOTween.Sequence();
            dragFruitLayer.DOKill(false);
            tweenSequence.Append(dragFruitLayer.DOMove((Vector3)DataManagerShortcuts.GetSavedPositon(dragFruitLayer.gameObject), 0.5f)).SetEase(Ease.InSine);
            tweenSequence.OnComplete(() =>
            {
                // Parent, touch and shadow are restored only after the return move completes.
                dragFruitLayer.parent = (Transform)DataManagerShortcuts.GetUserData(dragFruitLayer.gameObject, "parent");
                NGUITools.MarkParentAsChanged(dragFruitLayer.gameObject);
                SetSceneTouchEnable(true);

                GameObject shadowGo = WJUtils.FindGameObjectByName(dragFruitLayer.gameObject, "shadow");
                shadowGo.SetActive(true);
            });
        }
    }


    void PlayFingerClickTip()
    {
        //第一次播放提示
        if (!mFingerGo)
        {
            // Built once; later calls reuse the same object and only reset its settings.
            mFingerGo = WJUtils.InstantiatePrefab("UI/Tip/FingerClickTip");
            Vector3 scale = mFingerGo.transform.localScale;
            mFingerGo.transform.parent = GameObject.Find("bgPanel").transform;
            // The scale is read before reparenting and written back afterwards so the new parent
            // does not change it.
            mFingerGo.transform.localScale = scale;
        }

        FingerClickTip script = mFingerGo.GetComponent<FingerClickTip>();
        //设置参数
        script.startDelay = 0f;
        // The hint starts at once and repeats every 5 s, pointing at the power button, until
        // StopFingerClickTip is called.
        script.restartDelay = 5f;
        script.repeatForver = true;
        GameObject dumpGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "power");
        script.clickPos = dumpGo.transform.position;
        script.isOffsetToFinger = true;
        script.PlayClickTip();
    }

    void StopFingerClickTip()
    {
        // Does nothing if the hint was never created.
        if (mFingerGo != null)
        {
            FingerClickTip script = mFingerGo.GetComponent<FingerClickTip>();
            script.StopClickTip();
        }
    }
}

/*
 * Drives a multi-step poster-making page in the order Bg, Cake, Frame, Paste, Particle. SuperAwake
 * wires every layer and starts at Bg with scene touch off, and each Next press plays the current
 * layer's exit animation and moves one step forward. A rotate/scale box is spawned on touched
 * items, and P009RotateAndScaleBox reads mCurrentStep back to decide what its Remove does. In the
 * Particle step the bottle is dragged over the photo, and each grid tile it reaches spawns one
 * particle effect. The last Next captures a screenshot and loads another scene after one second.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using WPFramework;

public class P009Paster : PBase
{
	public enum P009Step
	{
		Bg,
		Cake,
		Frame,
		Paste,
		Particle
	}

	/// <summary>
	/// Shared with P009RotateAndScaleBox. Only OnClickNextButton advances it, one step per press,
	/// and it never goes back.
	/// </summary>
	[HideInInspector]
	public P009Step mCurrentStep;
    GameObject mCakePosGo;

    GameObject mBottleGo;
    GameObject mBottleCollisionGo;
    BoxCollider2D mBgCollider;
    GameObject mParticleLayerGO;
    GameObject mDragDropPanel;
    ParticleSystem mBottleParticle;
    BoxCollider2D mParticleCollide;
    /// <summary>
    /// Size of the photo area in its local units. It is divided into square tiles of FillTileSpace
    /// units, so each tile can be filled only once.
    /// </summary>
    protected int TextureWith = 718;
    protected int TextureHeigth = 540;
    protected int FillTileSpace = 100;

    /// <summary>
    /// Tile grid size from integer division: 718/100 gives 7 columns and 540/100 gives 5 rows.
    /// </summary>
    protected int mFillNumU;
    protected int mFillNumV;
    /// <summary>
    /// One flag per tile, set once the bottle has spawned a particle there. It is indexed as row *
    /// mFillNumU + column.
    /// </summary>
    protected bool[] mFillSign;
    /// <summary>
    /// Width and height of one tile as a fraction of the photo (1/7 by 1/5), filled in by
    /// InitHandLayer.
    /// </summary>
    protected Vector2 mTileLocationSize = new Vector2(0f, 0f);

    Animator mbgAnimator;
	Animator mMakeLayerAnimator;

	protected override PageNumber GetPageNum() {
		return PageNumber.P009;
	}
	
	/// <summary>
	/// The Init calls run in this order, and each one looks up its objects under "bgPanel". Missing
	/// objects throw here.
	/// </summary>
	protected override void SuperAwake() {
		base.SuperAwake();

		InitGeneral();
		InitBgLayer();
        InitCakeLayer();
		InitFrameLayer();
		InitPasterLayer();
		InitHandLayer();

		mCurrentStep = P009Step.Bg;
        SetSceneTouchEnable(false);
    }
	
	protected override void SuperStart() {
		base.SuperStart();
    }

    protected override void OnFinishLoading() {
        base.OnFinishLoading();
        Common.PlaySoundEffect("Candy:p009_vo01");
    }

    private void InitGeneral()
    {
        mbgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
        mMakeLayerAnimator = GameObject.Find("bgPanel/makeLayer").GetComponent<Animator>();
        mCakePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakePos");

        // Touching the placed cake opens a rotate/scale box around it, without changing its depth.
        NGUIEventDelegate eventClass = mCakePosGo.AddComponent<NGUIEventDelegate>();
        eventClass.OnTouchBegin += OnCakeTouchBegin;
    }

    private void OnCakeTouchBegin(NGUIEventDelegate sender)
    {
        P009RotateAndScaleBox.CreateP009RotateScaleBox(sender.gameObject);
    }

    private void InitBgLayer()
    {
        // Gives the four background items and, below, the six frames and seventeen pasters the
        // lock keys "009:<kind>:<n>".
        for (int i = 1; i <= 4; i++)
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "bg" + i);
            go.GetComponent<LockObject>().GetFreeKey = "009:bg:" + i;
        }

        // Passing null clears the "correct" marker on every item in the scroll, so nothing starts
        // out selected.
        SetCorrect(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/Screen_Right/bgLayer"), "scroll"), null);
    }

    private void InitCakeLayer()
    {
        List<string> cakeList = CakeBase.sCakeNameList;

		GameObject scroll = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/Screen_Right/cakeLayer"), "scroll");
        P009DragDrop srcGo = WJUtils.FindGameObjectByName(scroll, "cake1").GetComponent<P009DragDrop>();

		// Items built here are named from cake6 upward, after the scene's own items such as cake1.
		int cnt = 6;
        for (int i = 0; i < cakeList.Count; i++)
        {
            // Each cake name is tried with suffixes 1 to 5. A missing sprite skips only that
            // variant, so a cake may yield anywhere from zero to five items.
            for (int j = 0; j < 5; j++)
            {
                string textureName = string.Format("CakePic_{0}{1}", cakeList[i], j+1);
                Sprite sp = CandyUtils.GetSprite(textureName);
                if (sp == null)
                {
                    continue;
                }

                GameObject go = WJUtils.InstantiatePrefab("UI/Game/P009_Poster/Perfabs/cake");
				if(go != null)
				{
					// The local scale is saved before reparenting and set again afterwards, so the
					// item keeps the prefab's scale under the scroll.
					Vector3 okScale = go.transform.localScale;
					Vector3 vtPos = go.transform.position;
					go.transform.parent = scroll.transform;
					go.transform.localScale = okScale;
					go.transform.position = vtPos;
					go.GetComponent<UI2DSprite>().sprite2D = sp;

					go.transform.localScale = okScale;
					go.name = "cake" + cnt++;

					// Every new item shares cake1's scroll and drop-target colliders, so it drags
					// and drops the same way.
					go.GetComponent<P009DragDrop>().scrollCollider = srcGo.scrollCollider;
					go.GetComponent<P009DragDrop>().destCollider = srcGo.destCollider;
				}
            }
        }

        SetCorrect(scroll, null);
    }

    private void InitFrameLayer()
    {
        for (int i = 1; i <= 6; i++)
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frame" + i);
            go.GetComponent<LockObject>().GetFreeKey = "009:frame:" + i;
        }

		SetCorrect(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/Screen_Right/frameLayer"), "scroll"), null);
    }

    private void InitPasterLayer()
    {
        for (int i = 1; i <= 17; i++)
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "paster" + i);
            go.GetComponent<LockObject>().GetFreeKey = "009:paster:" + i;
        }

        GameObject.Find("bgPanel/Screen_Right/pasterLayer/scroll").GetComponent<UITable>().Reposition();
    }

    private void InitHandLayer()
    {
        mBottleGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "bottle");
		mBottleCollisionGo = WJUtils.FindGameObjectByName(mBottleGo, "collision");

        NGUIEventDelegate curEventClass = mBottleGo.AddComponent<NGUIEventDelegate>();
        curEventClass.OnTouchBegin += OnBottleTouchBegin;
        curEventClass.OnMoving += OnBottleMoving;
        curEventClass.OnTouchEnd += OnBottleTouchEnd;

        mBgCollider = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "photobg").GetComponent<BoxCollider2D>();
        mParticleCollide = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "particleCollide").GetComponent<BoxCollider2D>();
        mParticleCollide.enabled = false;
        mParticleLayerGO = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "particlePanel");
        mDragDropPanel = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dragDropPanel");
        mBottleParticle = WJUtils.FindGameObjectByName(mBottleGo, "P009_bottle").GetComponent<ParticleSystem>();
        
        // Builds the fill grid: 7 by 5 tiles, with every flag cleared and tile size (1/7, 1/5).
        mFillNumU = TextureWith / FillTileSpace;
        mFillNumV = TextureHeigth / FillTileSpace;
        mFillSign = new bool[mFillNumU * mFillNumV+1];
        for(int i = 0; i < mFillSign.Length; i++)
        {
            mFillSign[i] = false;
        }
        mTileLocationSize = new Vector2(1f / mFillNumU, 1f / mFillNumV);
    }

    /// <summary>
    /// Returns true only when selectGo has a child named "correct" that is itself active. A null
    /// argument returns false.
    /// </summary>
    public bool IsChoose(GameObject selectGo)
    {
        if (selectGo == null)
        {
            return false;
        }

        GameObject correctGo = WJUtils.FindGameObjectByName(selectGo, "correct");
        if (correctGo != null && correctGo.activeSelf)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Turns off the "correct" marker on every direct child of parent, then turns on selectGo's
    /// marker. Each child must have a "correct" child, or this throws.
    /// </summary>
    public void SetCorrect(GameObject parent, GameObject selectGo)
    {
        int n = parent.transform.childCount;
        for (int i = 0; i < n; ++i)
        {
            Transform t = parent.transform.GetChild(i);
            WJUtils.FindGameObjectByName(t.gameObject, "correct").SetActive(false);
        }

        if (selectGo != null)
            WJUtils.FindGameObjectByName(selectGo, "correct").SetActive(true);
    }

    protected override void OnClickNextButton()
	{
        base.OnClickNextButton();
        // Every branch starts with scene touch turned off.
        SetSceneTouchEnable(false);
		switch(mCurrentStep) {
			case P009Step.Bg:
				mbgAnimator.Play("bgOut");
				mMakeLayerAnimator.Play("MakeLayerScale");
				mCurrentStep = P009Step.Cake;
                // The cake drop area is clickable only during the Cake step.
                mCakePosGo.GetComponent<BoxCollider2D>().enabled = true;
                break;
			case P009Step.Cake:
				mbgAnimator.Play("cakeOut");
				mCurrentStep = P009Step.Frame;
                mCakePosGo.GetComponent<BoxCollider2D>().enabled = false;
                // Passing false destroys only the box object and leaves the item where it was
                // placed.
                RemoveRotateScaleBox(false);
				break;
			case P009Step.Frame:
				mbgAnimator.Play("frameOut");
				mCurrentStep = P009Step.Paste;
				break;
			case P009Step.Paste:
				mbgAnimator.Play("pasterOut");
				mMakeLayerAnimator.Play("MakeLayerMove");
				mCurrentStep = P009Step.Particle;
				RemoveRotateScaleBox(false);

                Common.PlaySoundEffect("Candy:p009_vo04");

                // This collider bounds where the bottle can be dragged, and OnBottleMoving and
                // OnBottleTouchEnd check against it.
                mParticleCollide.enabled = true;

                break;
			case P009Step.Particle:
				mbgAnimator.Play("handOut");
				
				// 截图
				CapturePic();
                mBottleGo.GetComponent<BoxCollider2D>().enabled = false;

                UISprite curSp = mBottleGo.GetComponent<UISprite>();
                // Tweens the bottle's alpha to 1 over 0.2 seconds, then deactivates the bottle.
                DOTween.ToAlpha(() => curSp.color, x => curSp.color = x, 1f, 0.2f).OnComplete(() => { mBottleGo.SetActive(false); });
                SetSceneTouchEnable(false);
                break;
			default:
				break;
		}
    }

    /// <summary>
    /// With true, the box's own Remove also hides or destroys the target, depending on the step.
    /// With false, the box is destroyed only if one exists.
    /// </summary>
    public void RemoveRotateScaleBox(bool removeGameObject = true)
    {
        P009RotateAndScaleBox cloneObj = GameObject.Find("bgPanel").GetComponentInChildren<P009RotateAndScaleBox>();
        if(removeGameObject)
            cloneObj.Remove();
        else
        {
            if (cloneObj != null) {
                Destroy(cloneObj.gameObject);
            }
        }
    }

    public void OnCloneItemTouchBegin(NGUIEventDelegate sender)
    {
        // Once the Particle step starts, placed items can no longer be selected.
        if (mCurrentStep >= P009Step.Particle)
        {
            return;
        }

        Common.PlaySoundEffect("Common:01");
		// Passing true puts the touched item at the next depth in its parent, so it draws above
		// its siblings.
		P009RotateAndScaleBox box = P009RotateAndScaleBox.CreateP009RotateScaleBox(sender.gameObject, true);
    }

    private void OnBottleTouchBegin(NGUIEventDelegate sender)
    {
        // Only the first grab plays "handOut" and moves the bottle into the drag panel. Later
        // grabs see that state is still playing and skip this.
        if (!mbgAnimator.GetCurrentAnimatorStateInfo(0).IsName("handOut"))
        {
            mbgAnimator.Play("handOut");

            mBottleGo.transform.parent = mDragDropPanel.transform;
			NGUITools.MarkParentAsChanged(mBottleGo);
        }

        // The bottle jumps to the touch point, converted from screen to world space by the UI
        // camera.
        mBottleGo.transform.position = UICamera.mainCamera.ScreenToWorldPoint (UICamera.currentTouch.pos);

        mBottleParticle.Play();
        Common.PlaySoundEffect("P009:sfx_03");
        Common.PlaySoundEffect("Common:01");
    }
    
    private void OnBottleMoving(NGUIEventDelegate sender)
    {
        Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        // Moves outside the particle collider are ignored, and the bottle stays at its last
        // allowed spot.
        if (mParticleCollide.OverlapPoint(pos))
        {
            mBottleGo.transform.position = pos;
			if (mBgCollider.OverlapPoint(mBottleCollisionGo.transform.position))
            {
                // Converts the bottle tip to photo-local space and shifts the origin to the
                // corner. Example: local (0,0) becomes (359,270), relative (0.5,0.5), column
                // (int)3.5 = 3, row (int)2.5 = 2, index 2*7+3 = 17.
                Vector3 point = mBgCollider.transform.InverseTransformPoint(mBottleCollisionGo.transform.position);
                point = point + new Vector3(TextureWith / 2, TextureHeigth / 2);
                Vector3 relatedPoint = new Vector3(point.x / TextureWith, point.y / TextureHeigth);

                int fillTilePosX = (int)(relatedPoint.x / mTileLocationSize.x);
                int fillTilePosY = (int)(relatedPoint.y / mTileLocationSize.y);
                int fillTileIndex = fillTilePosY * mFillNumU + fillTilePosX;

                Debug.Log(fillTileIndex);
                // The range check keeps off-grid indices out of the array. The flag makes each
                // tile spawn only once.
                if (fillTileIndex >= 0 && fillTileIndex < mFillSign.Length && mFillSign[fillTileIndex] == false)
                {
                    mFillSign[fillTileIndex] = true;
                    Debug.Log(point);
                    ParticleSystem spawnPs = CandyUtils.ShowParticles("Particles/P009_idle", mParticleLayerGO, -1f, false);
                    spawnPs.transform.position = mBottleCollisionGo.transform.position;
                    // Filling any one tile is enough to show the Next button.
                    ShowNextBtn();
                }
            }
        }
    }

    private void OnBottleTouchEnd(NGUIEventDelegate sender)
    {
        Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        // A release inside the allowed area moves the bottle to that last point. The spray and its
        // sound stop either way.
        if(mParticleCollide.OverlapPoint(pos))
        {
            mBottleGo.transform.position = pos;
        }

        mBottleParticle.Stop();
        Common.StopSoundEffect("P009:sfx_03");
    }
    
    private void CapturePic()
    {
        GameObject captureCamera = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "CaptureCamera");
        // The capture camera is turned on only for this screenshot, which is saved under the name
        // "P009Paster".
        captureCamera.SetActive(true);

        TransparentBackgroundScreenshotRecorder screenShootScript = captureCamera.GetComponent<TransparentBackgroundScreenshotRecorder>();
        screenShootScript.fileName = "P009Paster";
        screenShootScript.CaptureScreen();

        Singleton<GameManager>.Instance.SetNewPaster(true);

        float duration = PlayCorrectBigParticle();
        // The one-second interval lets the screenshot and the big particle effect play before the
        // scene changes to P101's scene.
        Sequence openSeq = DOTween.Sequence ();
        openSeq.AppendInterval (1f);
		openSeq.AppendCallback (() => {
            UmengGameFinish();
            GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101), "P251_Loading");
        });
    }

    /// <summary>
    /// Plays the "correctbig" effect under parent, or under bgPanel if parent is null, and returns
    /// the effect's main duration in seconds.
    /// </summary>
    public float PlayCorrectBigParticle(GameObject parent = null)
    {
        if (parent == null)
        {
            parent = GameObject.Find("bgPanel");
        }

        ParticleSystem ps = CandyUtils.ShowParticles("Particles/correctbig", parent, -1f, true);
        return ps.main.duration;
    }

	/// <summary>
	/// Auto-scrolls the item list of the current step. The Particle step has no list, so it returns
	/// early.
	/// </summary>
	public void ScrollViewToBegin() {
		UIScrollView mScrollView = null;
		
		switch(mCurrentStep) {
		case P009Step.Bg:
			mScrollView = GameObject.Find("bgPanel/Screen_Right/bgLayer/scroll").GetComponent<UIScrollView>();
			break;
		case P009Step.Cake:
			mScrollView = GameObject.Find("bgPanel/Screen_Right/cakeLayer/scroll").GetComponent<UIScrollView>();
			break;
		case P009Step.Frame:
			mScrollView = GameObject.Find("bgPanel/Screen_Right/frameLayer/scroll").GetComponent<UIScrollView>();
			break;
		case P009Step.Paste:
			mScrollView = GameObject.Find("bgPanel/Screen_Right/pasterLayer/scroll").GetComponent<UIScrollView>();
			break;
		case P009Step.Particle:
			return;
		default:
			break;
		}

		WJNGUITools.ScrollViewAutoScroll(mScrollView, 5f, 0.3f);
	}
}

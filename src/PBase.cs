/*
 * Abstract base for page scenes: Unity's Awake, Start and OnDestroy forward to virtual SuperAwake,
 * SuperStart and SuperDestroy, and the subclass's GetPageNum decides which NGUI pieces are built
 * under "UI Root", which music plays and what Escape does. A full-screen event mask blocks touches
 * from Awake until a 0.1s poll sees LoadingScene finish, then hides it and runs OnFinishLoading,
 * which checks pack locks and logs analytics. A 0.25s timer keeps anchor offsets in step with
 * banner ad visibility. Snapshots run DoSnapshot, OnNotifySnapshotBefore, capture, watermark
 * callback, OnNotifySnapshotAfter, and later OnNotifySnapshotClose.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public abstract class PBase : MonoBehaviour
{
    protected Snapshot mSnapshot;
    protected GameObject mSnapshotWaterMark;

    /// <summary>
    /// Panel holding a huge trigger collider at depth 9999; while its GameObject is active it
    /// swallows touches, which is how SetSceneTouchEnable blocks the scene.
    /// </summary>
    protected UIPanel mEventMask;

    protected GameObject mGameMenu;

    /// <summary>
    /// Read by AutoInitTopAnchor during SuperAwake and by the ad calls; this class never assigns
    /// it, so it keeps its enum default unless a subclass sets it first.
    /// </summary>
    protected Common.AdsPosition mAdPos;
    protected UIAnchor mAdsReferenceAnchor;

    protected GameObject mNextBtn;

    /// <summary>
    /// Cleared only for P201 in SuperStart; it gates ShowAds and re-showing ads when a snapshot
    /// closes.
    /// </summary>
    private bool mNeedShowAds = true;

    /// <summary>
    /// Created only with the snapshot, so it is null on P201 and CaptureFlash would throw there.
    /// </summary>
    private GameObject captureFlash;

    protected abstract PageNumber GetPageNum();

    #region UnityEvent

    void Awake()
    {
        // Runs before SuperAwake so the camera rect is set before any page UI is built; a GUILayer
        // is added to the main camera only when an object named "FPS Counter" exists and none is
        // present yet.
        CandyUtils.SetCameraRect();

        if (GameObject.Find("FPS Counter") && !Camera.main.gameObject.GetComponent<GUILayer>())
            Camera.main.gameObject.AddComponent<GUILayer>();

        Common.SetGetFreeType1();

        SuperAwake();
    }

    void Start()
    {
        SuperStart();
    }


    void OnDestroy()
    {
        SuperDestroy();
    }

    // 基类Awake流程
    protected virtual void SuperAwake()
    {
        // Affects only the UICameras that exist when this runs; OpenTheMultiTouch reverses it.
        CloseTheMultiTouch();

        // P201 gets no snapshot, watermark or flash, so DoSnapshot and CaptureFlash must not be
        // reached on that page.
        if (GetPageNum() != PageNumber.P201)
        {
            this.AutoInitSnapShot();
            this.AutoInitSnapShotWatermark();
        }

        // P101 gets the popup menu, P201 and P107 get no menu, P104 to P106 only the next button,
        // and every other page the BackAndCamera menu plus the next button.
        if (GetPageNum() == PageNumber.P101)
        {
            this.AutoInitGameMenu();
        }
        else if (GetPageNum() == PageNumber.P201 || GetPageNum() == PageNumber.P107)
        { }
        else if (GetPageNum() == PageNumber.P104 || GetPageNum() == PageNumber.P105 || GetPageNum() == PageNumber.P106)
            AutoInitNextButton();
        else
        {
            CreateGameMenu("UI/Base/Perfabs/BackAndCamera");
            AutoInitNextButton();
        }
            

        // The mask starts active, so the page ignores touches until OnIsLoadingCheck sees loading
        // end; the anchor lookup depends on mAdPos already being set.
        this.AutoInitEventMask();
        this.AutoInitTopAnchor();

        // Static events: SuperDestroy must remove these handlers, or a destroyed page would keep
        // receiving callbacks.
        WJUtils.OnGetFreeRewardVideoClose += OnNotityGetFree;

        Store.OnStorePurchasedCallback += OnNotityPurchased;
    }

    // 基类Start流程
    protected virtual void SuperStart()
    {
        if (this.GetPageNum() == PageNumber.P201)
            mNeedShowAds = false;
        
        if (mNeedShowAds)
            Common.ShowAds(mAdPos);
        else
            WJUtils.HideAds();

        // OnCheckAdTimer runs for the page's whole life; OnIsLoadingCheck cancels itself once
        // loading ends, so OnFinishLoading fires only once.
        this.InvokeRepeating("OnCheckAdTimer", 0.1f, 0.25f);
        this.InvokeRepeating("OnIsLoadingCheck", 0.1f, 0.1f);

        // Near -10 and far 10 keep UI placed at small negative or positive z inside the UI
        // camera's view.
        UICamera.mainCamera.nearClipPlane = -10;
        UICamera.mainCamera.farClipPlane = 10;

        this.PlayBackgroundMusic();
    }

    /// <summary>
    /// Overrides should call the base so the pack lock check and game-in analytics still run.
    /// </summary>
    protected virtual void OnFinishLoading()
    {
        this.CheckGameLock();
    }

    // 基类Destroy流程
    protected virtual void SuperDestroy()
    {
        Store.OnStorePurchasedCallback -= OnNotityPurchased;
        WJUtils.OnGetFreeRewardVideoClose -= OnNotityGetFree;
        // With false, every DOTween tween in the app is killed without completing, not only this
        // page's, so OnComplete callbacks such as the next button's collider enable never run.
        DOTween.KillAll(false);
        WJSound2D.StopAllEffect();
    }
    #endregion
    #region AutoInit
    protected void AutoInitTopAnchor()
    {
        // Expects the named object to exist; if Find returns null, GetComponent throws and
        // SuperAwake stops here.
        mAdsReferenceAnchor = GameObject.Find(mAdPos == Common.AdsPosition.AdsTop ? "UI Root/Screen_Top" : "UI Root/Screen_Bottom").GetComponent<UIAnchor>();
    }

    protected void AutoInitEventMask()
    {
        if (mEventMask != null)
            Destroy(mEventMask);

        mEventMask = NGUITools.AddChild<UIPanel>(GameObject.Find("UI Root"));
        mEventMask.name = "Event Mask";
        mEventMask.depth = 9999;

        mEventMask.gameObject.SetActive(true);

        // A 9999 by 9999 trigger BoxCollider2D on a child widget covers any screen size, so NGUI
        // hits it before anything under it.
        UIWidget wg = NGUITools.AddChild<UIWidget>(mEventMask.gameObject);

        wg.gameObject.AddComponent<BoxCollider2D>().size = new Vector3(9999, 9999);
        wg.gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
        wg.depth = 9999;
    }

    protected void AutoInitGameMenu()
    {
        if (mGameMenu != null)
            Destroy(mGameMenu);

        // Instantiated from Resources under "UI Root" and wired to the photo and go-home handlers
        // through C# events.
        mGameMenu = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Base/Perfabs/PopupMenu") as GameObject);
        mGameMenu.name = "GameMenu";

        PopupMenu buttons = mGameMenu.GetComponent<PopupMenu>();
        buttons.OnClickTakePhoto += OnClickTakePhoto;
        buttons.OnClickGoHome += OnClickGohome;
    }

    protected void AutoInitSnapShot()
    {
        if (mSnapshot != null)
            Destroy(mSnapshot.gameObject);

        // Created inactive; DoSnapshot shows captures through LBSnapshot.Current, and this
        // instance's close event leads to OnNotifySnapshotClose.
        GameObject obj = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Base/Perfabs/Snapshot") as GameObject);
        obj.name = "Snapshot";
        mSnapshot = obj.GetComponent<Snapshot>();
        mSnapshot.OnClickClose += OnSnapshotClickClose;
        obj.SetActive(false);

        captureFlash = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Base/Perfabs/CaptureFlash") as GameObject);
	}


    protected void AutoInitSnapShotWatermark()
    {
        if (mSnapshotWaterMark != null)
            Destroy(mSnapshotWaterMark.gameObject);

        String prefabname = "UI/Base/Perfabs/SnapshotWaterMark";

        mSnapshotWaterMark = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load(prefabname) as GameObject);
        mSnapshotWaterMark.name = "SnapshotWaterMark";
        mSnapshotWaterMark.SetActive(false);

        // The icon sprite is chosen by language through CandyUtils and resized to its native
        // pixels; the watermark stays hidden until AppendWatermarkTemplate uses it.
        GameObject watermarkIcon = WJUtils.FindGameObjectByNameInAllChildren(mSnapshotWaterMark, "WatermarkIcon");
        watermarkIcon.GetComponent<UISprite>().spriteName = CandyUtils.GetSpriteNameByLang("appIcon");
        watermarkIcon.GetComponent<UISprite>().MakePixelPerfect();
    }

    protected void AutoInitNextButton()
    {
        if (mNextBtn != null)
            Destroy(mNextBtn);

        String prefabname = "UI/Base/Perfabs/NextBtn";
        GameObject obj = Resources.Load(prefabname) as GameObject;
        // Parented under Screen_TopRight; the prefab's own local position is copied back onto the
        // instance after AddChild.
        mNextBtn = NGUITools.AddChild(GameObject.Find("UI Root/Screen_TopRight"), obj);
        mNextBtn.transform.localPosition = obj.transform.localPosition;

        Transform trans_Next = mNextBtn.transform.Find("Next");
        // Wired by method name through EventDelegate, so renaming OnClickNextButton breaks this
        // binding without a compile error.
        trans_Next.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickNextButton"));
        // Must follow the position copy: ShowNextBtn tweens back to this saved resting position.
        mNextBtn.SaveCurrentLocalPosition();

        mNextBtn.SetActive(false);
    }

    #endregion
    #region Logic

    void LateUpdate()
    {
        // Escape is ignored while loading; on P201 it calls WJUtils action 16, on P101 it goes
        // home, on P107 it does nothing, and elsewhere it goes back.
        if (Input.GetKeyUp(KeyCode.Escape) && !LoadingScene.IsLoading)
        {
            if(GetPageNum() == PageNumber.P201)
                WJUtils.CallAction_Void(16, string.Empty);
            else if(GetPageNum() == PageNumber.P101)
                this.OnClickGohome();
            else if(GetPageNum() != PageNumber.P107)
                this.OnClickGoback();
        }

    }

    /// <summary>
    /// Polled every 0.1s from SuperStart; when loading ends it drops the touch block, stops
    /// polling, and runs OnFinishLoading once.
    /// </summary>
    protected void OnIsLoadingCheck()
    {
        if (!LoadingScene.IsLoading)
        {
            if (mEventMask)
                mEventMask.gameObject.SetActive(false);

            CancelInvoke("OnIsLoadingCheck");

            this.OnFinishLoading();
        }
    }

    /// <summary>
    /// Runs every 0.03s only while OnCheckAdTimer sees the reference anchor out of place, shifting
    /// top or bottom anchors by the ad size.
    /// </summary>
    protected void AdsUpdate()
    {
        if (mAdPos == Common.AdsPosition.AdsTop)
        {
            string[] retList = { "GameMenu", "Screen_Top", "Screen_TopRight", "Screen_TopLeft" };
            Common.SetUIAnchorOffsetByAds(retList);
        }
        else
        {
            string[] retList = { "Screen_Bottom", "Screen_BottomRight", "Screen_BottomLeft" };
            Common.SetUIAnchorOffsetByAds(retList);
        }
    }

    /// <summary>
    /// Decides whether anchors still need moving: for a top ad the offset should reach minus the ad
    /// height when visible and 0 when hidden, with 1 pixel of slack. Example: ad height 100 and
    /// visible, offset -40 is above -99, so AdsUpdate starts; at -100 it stops. Ad hidden and
    /// offset -40 is below -1, so it runs again. Bottom ads mirror this with positive offsets.
    /// </summary>
    protected void OnCheckAdTimer()
    {
        float ap_y = mAdsReferenceAnchor.pixelOffset.y;
        bool condition;
        if (mAdPos == Common.AdsPosition.AdsTop)
        {
            condition = ((ap_y > -Common.GetAdsRealSize().y + 1) && Common.IsAdsReallyVisible())
                || ((ap_y < -1) && !Common.IsAdsReallyVisible());
        }
        else
        {
            condition = ((ap_y < Common.GetAdsRealSize().y - 1) && Common.IsAdsReallyVisible())
                || ((ap_y > 1) && !Common.IsAdsReallyVisible());
        }

        if (condition)
        {
            if (!IsInvoking("AdsUpdate"))
                this.InvokeRepeating("AdsUpdate", 0.03f, 0.03f);
        }
        else
        {
            if (IsInvoking("AdsUpdate"))
            {
                this.CancelInvoke("AdsUpdate");
            }
        }
    }

    /// <summary>
    /// Touch is blocked again after DoSnapshot returns, so input stays off until something
    /// re-enables it.
    /// </summary>
    protected void OnClickTakePhoto()
    {
            this.DoSnapshot();
            this.SetSceneTouchEnable(false);
    }

    protected void OnSnapshotClickClose()
    {
        this.OnNotifySnapshotClose();
    }

    protected void OnClickGohome()
    {
        // CanClick with key "gohome" and 0.5s throttles repeated taps, so a double tap starts only
        // one scene change.
        if (WJUtils.CanClick("gohome", 0.5f))
        {
            Common.PlaySoundEffect("Common:button");
            this.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P201), "P251_Loading");
        }
    }

    protected virtual void OnClickNextButton()
    {
        this.HideNextBtn();
        Common.PlaySoundEffect("Common:button");
    }

    /// <summary>
    /// The collider is off during the 0.3s OutBack drop from 200 units above the saved spot and
    /// comes back on only in OnComplete, so taps cannot land mid-animation; an already visible
    /// button is left alone.
    /// </summary>
    public virtual void ShowNextBtn()
    {
        if (mNextBtn != null && mNextBtn.activeSelf == false)
        {
            WJUtils.FindComponent<BoxCollider2D>(mNextBtn, "Next").enabled = false;
            mNextBtn.SetActive(true);
            mNextBtn.transform.localPosition += new Vector3(0, 200, 0);
            mNextBtn.transform.DOLocalMove(mNextBtn.GetSavedLocalPositon(), 0.3f).SetEase(Ease.OutBack).OnComplete(()=> {
                WJUtils.FindComponent<BoxCollider2D>(mNextBtn, "Next").enabled = true;
            });

        }
    }

    public virtual void HideNextBtn()
    {
        if (mNextBtn != null && mNextBtn.activeSelf == true)
        {
            // Killing the tween without completing it skips OnComplete, so the collider stays off
            // and is disabled explicitly as well.
            mNextBtn.transform.DOKill(false);
            mNextBtn.SetActive(false);
            WJUtils.FindComponent<BoxCollider2D>(mNextBtn, "Next").enabled = false;
        }
    }

    /// <summary>
    /// Hides ads, the AdsMask object if present, and the game menu, and blocks touch, so that only
    /// the scene is captured.
    /// </summary>
    protected virtual void OnNotifySnapshotBefore()
    {
        this.HideAds();
        GameObject adsMask = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "AdsMask");
        if (adsMask != null)
        {
            adsMask.SetActive(false);
        }
        this.SetSceneTouchEnable(false);
        if (mGameMenu)
            mGameMenu.SetActive(false);
    }

    /// <summary>
    /// Restores the AdsMask and touch but not the menu or ads; OnNotifySnapshotClose brings those
    /// back when the viewer closes.
    /// </summary>
    protected virtual void OnNotifySnapshotAfter()
    {
        GameObject adsMask = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "AdsMask");
        if (adsMask != null)
        {
            adsMask.SetActive(true);
        }
        this.SetSceneTouchEnable(true);
    }

    /// <summary>
    /// Ads return at their last position only if this page shows ads; the menu is reactivated here.
    /// </summary>
    protected virtual void OnNotifySnapshotClose()
    {
        WJUtils.ReleaseLastScreenshot();
        if(mNeedShowAds)
            Common.ShowAdsLastPos();
        Common.ShowChartBoost();
        if (mGameMenu)
            mGameMenu.SetActive(true);
    }

    protected virtual void OnNotityPurchased()
    {
        
    }

    protected virtual void OnNotityGetFree(string getFreeLockKey, int rewarded)
    {
        
    }

    #endregion

    /// <summary>
    /// Returns the enum member's name, for example "P101".
    /// </summary>
    public string QueryCurrentPage()
    {
        return this.GetPageNum().ToString();
    }

    /// <summary>
    /// Parented under Screen_TopLeft, replacing any existing menu; Back and Camera are bound by
    /// method name, and the camera button stays visible only on P031.
    /// </summary>
    protected virtual void CreateGameMenu(string prefabName)
    {
        if (mGameMenu != null)
            Destroy(mGameMenu);

        mGameMenu = NGUITools.AddChild(GameObject.Find("UI Root/Screen_TopLeft"), Resources.Load(prefabName) as GameObject);
        mGameMenu.name = "GameMenu";

        // back button
        WJUtils.FindGameObjectByName(mGameMenu, "Back").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickGoback"));

        // photo button
        WJUtils.FindGameObjectByName(mGameMenu, "Camera").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickTakePhoto"));

        if(GetPageNum() != PageNumber.P031)
            WJUtils.FindGameObjectByName(mGameMenu, "Camera").SetActive(false);
    }

    /// <summary>
    /// Inverted flag: enable true hides the mask; mEventMask must exist, so AutoInitEventMask has
    /// to run first.
    /// </summary>
    public void SetSceneTouchEnable(bool enable)
    {
        mEventMask.gameObject.SetActive(!enable);
    }

    protected virtual void DoSnapshot()
    {
        this.OnNotifySnapshotBefore();
        WJSound2D.PlayEffectOneShot("camera");

        // Bitwise NOT of the UI layer bit, so the capture renders every layer except UI.
        int mask = ~(1 << LayerMask.NameToLayer("UI")); 
        Texture2D texture = WJUtils.CaptureScreen(Camera.main, false, mask);
        Rect rect = Camera.main.rect;
        // The watermark is stamped asynchronously; the callback restores the page, clips the
        // texture, shows it in the snapshot viewer, hides the watermark and logs the camera event.
        WJUtils.AppendWatermarkTemplate(this.mSnapshotWaterMark, delegate(Texture2D tex2d)
        {
            this.OnNotifySnapshotAfter();
            CandyUtils.ClipCaptureTexture(ref texture);
            LBSnapshot.Current.ShowSnapshot(texture);
            this.mSnapshotWaterMark.SetActive(false);

            WJUtils.UmengEvent("useCamera");
        });
    }

    /// <summary>
    /// Flashes the sprite from alpha 0 to 1 in 0.1s and back to 0 in 0.1s.
    /// </summary>
    protected void CaptureFlash()
    {
        UISprite sp = captureFlash.GetComponent<UISprite>();
        sp.alpha = 0;
        Sequence seqFlash = DOTween.Sequence();
        seqFlash.Append(DOTween.ToAlpha(() => sp.color, x => sp.color = x, 1, 0.1f));
        seqFlash.Append(DOTween.ToAlpha(() => sp.color, x => sp.color = x, 0, 0.1f));
    }

    protected void ShowAds()
    {
        if(mNeedShowAds)
            Common.ShowAds(mAdPos);
    }

    protected void HideAds()
    {
        WJUtils.HideAds();
    }

    protected void OpenTheMultiTouch()
    {
        UICamera[] camerasList = GameObject.FindObjectsOfType<UICamera>();
        for (int i = 0; i < camerasList.Length; i++)
            camerasList[i].allowMultiTouch = true;
    }

    protected void CloseTheMultiTouch()
    {
        UICamera[] camerasList = GameObject.FindObjectsOfType<UICamera>();
        for (int i = 0; i < camerasList.Length; i++)
            camerasList[i].allowMultiTouch = false;
    }

    // 内部场景跳转逻辑在这里处理
    public void GotoScene(string sceneName, string loadingSceneName = "P251_Loading")
    {
        this.HideAds();

        LoadingScene.GotoScene(sceneName, loadingSceneName);
        this.SetSceneTouchEnable(false);
    }


    // 关闭本场景，返回上一级正常场景
    protected virtual void OnClickGoback()
    {
        // Throttled under key "back"; on P008 the day's dirty seat is reset to -1 with count 0
        // before leaving.
        if (WJUtils.CanClick("back", 0.5f))
        {
            Common.PlaySoundEffect("Common:button");
            if (this.GetPageNum() == PageNumber.P008)
            {
                var day = Singleton<GameManager>.Instance.GetDayInfo();
                day.dirtySitNo = -1;
                day.dirtySitGameCount = 0;
            }
            // Logged before the scene change, while the current mini game info still describes the
            // page being left.
            this.UmengGameBack();
            this.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101), "P251_Loading");
        }

    }
        
    /// <summary>
    /// On P915 or P916 inside a module, shows the mini store if the current game's pack (P003, P005
    /// or P006) is not bought. Closing the store reruns this check, so the store reappears until
    /// the purchase succeeds, and the game-in event is logged only once the check passes.
    /// </summary>
    void CheckGameLock()
    {
        var gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        if (gameInfo.currentModuleNumber != PageNumber.None)
        {
            if (this.GetPageNum() == PageNumber.P915 || this.GetPageNum() == PageNumber.P916)
            {
                Store store = null;
                if (gameInfo.gameNumber == PageNumber.P003 && !Common.IsDollCakePurchased())
                {
                    store = Store.ShowMiniStore("DollCake");
                }
                else if (gameInfo.gameNumber == PageNumber.P005 && !Common.IsCupCakePurchased())
                {
                    store = Store.ShowMiniStore("CupCake");
                }
                else if (gameInfo.gameNumber == PageNumber.P006 && !Common.IsTartPurchased())
                {
                    store = Store.ShowMiniStore("Tart");
                }

                if (store != null)
                {
                    store.SetStoreCloseEnd(new ED_Void(() => {
                        this.CheckGameLock();
                    }));
                    return;
                }
            }
        }

        this.UmengGameIn();
    }

    /// <summary>
    /// P008 to P010 and P031 always log a free entry; otherwise, with a module and a model set,
    /// only P901, P915 and P916 log, as pack for bought P003, P005 or P006 and as free for P001,
    /// P002 or P004.
    /// </summary>
    void UmengGameIn()
    {
        var pageNum = this.GetPageNum();
        switch (pageNum)
        {
            case PageNumber.P008:
            case PageNumber.P009:
            case PageNumber.P010:
            case PageNumber.P031:
                WJUtils.UmengEvent("gameIn_free", Singleton<GameManager>.Instance.GetSceneName(pageNum));
                break;
            default:
                var gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
                var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
                if (gameInfo.currentModuleNumber != PageNumber.None && modelInfo != null)
                {
                    if (this.GetPageNum() == PageNumber.P901 || this.GetPageNum() == PageNumber.P915 || this.GetPageNum() == PageNumber.P916)
                    {
                        if (gameInfo.gameNumber == PageNumber.P003 && Common.IsDollCakePurchased()
                            || gameInfo.gameNumber == PageNumber.P005 && Common.IsCupCakePurchased()
                            || gameInfo.gameNumber == PageNumber.P006 && Common.IsTartPurchased())
                            WJUtils.UmengEvent("gameIn_pack", Singleton<GameManager>.Instance.GetSceneName(gameInfo.gameNumber));
                        else if (gameInfo.gameNumber == PageNumber.P001 || gameInfo.gameNumber == PageNumber.P002 || gameInfo.gameNumber == PageNumber.P004)
                            WJUtils.UmengEvent("gameIn_free", Singleton<GameManager>.Instance.GetSceneName(gameInfo.gameNumber));
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Same split for completion: P008 to P010 log free directly; P911 logs pack or free by game
    /// number, and each logged finish also counts toward the daily tally.
    /// </summary>
    protected void UmengGameFinish()
    {
        var pageNum = this.GetPageNum();
        switch (pageNum)
        {
            case PageNumber.P008:
            case PageNumber.P009:
            case PageNumber.P010:
                WJUtils.UmengEvent("gameFinish_free", Singleton<GameManager>.Instance.GetSceneName(pageNum));
                this.UmengGameFirstFinishDay();
                break;
            default:
                var gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
                var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
                if (gameInfo.currentModuleNumber != PageNumber.None && modelInfo != null)
                {
                    if(this.GetPageNum() == PageNumber.P911)
                    {
                        if (gameInfo.gameNumber == PageNumber.P003 || gameInfo.gameNumber == PageNumber.P005 || gameInfo.gameNumber == PageNumber.P006)
                        {
                            WJUtils.UmengEvent("gameFinish_pack", Singleton<GameManager>.Instance.GetSceneName(gameInfo.gameNumber));
                            this.UmengGameFirstFinishDay();
                        }
                        else if (gameInfo.gameNumber == PageNumber.P001 || gameInfo.gameNumber == PageNumber.P002 || gameInfo.gameNumber == PageNumber.P004)
                        {
                            WJUtils.UmengEvent("gameFinish_free", Singleton<GameManager>.Instance.GetSceneName(gameInfo.gameNumber));
                            this.UmengGameFirstFinishDay();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Counts distinct days with a finish using a "Passed" key per date. Example: first finish ever
    /// sets realDayCount to 1 and sends "day1"; another finish that day sends nothing; a finish on
    /// a later date sends "day2".
    /// </summary>
    protected void UmengGameFirstFinishDay()
    {
        string date = WJUtils.GetSystemYMD();
        date = date + "Passed";
        if (PlayerPrefs.GetInt(date, 0) == 0)
        {
            int realDayCount = PlayerPrefs.GetInt("realDayCount", 0);
            realDayCount++;
            PlayerPrefs.SetInt(date, 1);
            PlayerPrefs.SetInt("realDayCount", realDayCount);
            WJUtils.UmengEvent("gameDay", "day" + realDayCount);
        }
    }

    protected void UmengGameBack()
    {
        var gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
        if (gameInfo.currentModuleNumber != PageNumber.None && modelInfo != null)
        {
            // The game number's integer is appended after "p00"; an enum value of 5 would give
            // "p005back", with the module's scene name as the parameter.
            WJUtils.UmengEvent(String.Format("p00{0}back", (int)gameInfo.gameNumber), Singleton<GameManager>.Instance.GetSceneName(gameInfo.currentModuleNumber));
        }
    }

    /// <summary>
    /// Sends the level event once per level, remembered in PlayerPrefs under "umenglevel" plus the
    /// level.
    /// </summary>
    protected void UmengLevelUp()
    {
        var level = Singleton<GameManager>.Instance.GetHouseLevel();
        if(PlayerPrefs.GetInt("umenglevel" + level, 0) == 0)
        {
            PlayerPrefs.SetInt("umenglevel" + level, 1);
            WJUtils.UmengEvent("playerlevel", level.ToString());
        }
    }

    /// <summary>
    /// Checks in order: P201, then P101 by day (bonus first, then night or autumn, then season),
    /// then P103 to P106, then the P008 group, and finally the mini game. Example: a summer night
    /// on P101 that is not a bonus day plays bgm3, not bgm2.
    /// </summary>
    protected void PlayBackgroundMusic()
    {
        var pageNum = this.GetPageNum();
        var day = Singleton<GameManager>.Instance.GetDayInfo();
        if(pageNum == PageNumber.P201)
        {
            Common.PlayBackground("BGM:bgm13");
            return;
        }
        if (pageNum == PageNumber.P101)
        {
            if (day.isBounsDay)
                Common.PlayBackground("BGM:bgm11");
            else if (day.dayTime == GameManager.DayTime.Night || day.season == GameManager.Season.Autumn)
                Common.PlayBackground("BGM:bgm3");
            else if (day.season == GameManager.Season.Winter)
                Common.PlayBackground("BGM:bgm4");
            else if (day.season == GameManager.Season.Spring)
                Common.PlayBackground("BGM:bgm1");
            else if (day.season == GameManager.Season.Summer)
                Common.PlayBackground("BGM:bgm2");
            return;
        }
        if(pageNum == PageNumber.P103 || pageNum == PageNumber.P104 || pageNum == PageNumber.P105 || pageNum == PageNumber.P106)
        {
            Common.PlayBackground("BGM:bgm10");
            return;
        }
        if(pageNum == PageNumber.P008 || pageNum == PageNumber.P009 || pageNum == PageNumber.P010 || pageNum == PageNumber.P102 || pageNum == PageNumber.P031)
        {
            Common.PlayBackground("BGM:bgm8");
            return;
        }
        var gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        if (gameInfo != null)
        {
            if(gameInfo.isMatch)
                Common.PlayBackground("BGM:bgm10");
            else if(gameInfo.gameNumber == PageNumber.P001 || gameInfo.gameNumber == PageNumber.P003 || gameInfo.gameNumber == PageNumber.P004)
                Common.PlayBackground("BGM:bgm5");
            else
                Common.PlayBackground("BGM:bgm6");
        }
    }

}

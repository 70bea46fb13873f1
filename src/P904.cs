/*
 * Runs a pour-the-batter step: tapping a bowl plays its pour animation and raises the liquid in
 * the current mold, once for a doll cake and three times for a cream cake. Awake picks the game
 * mode and writes the batter colour and mold sprite names into scene data, either from the current
 * mini-game info or from fixed test values when isDebug is set. Start then shows the matching
 * mold, resets its liquid, wires the bowl tap and tints the bowl. Progress lives in the bowl's
 * user data: CanTouch gates taps and FinishedCount picks the mold, sprite names and shadow. When
 * FinishedCount reaches m_TotalCount the scene plays its exit and, outside debug, moves on to the
 * next step.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class P904 : MainStepBase
{
    public bool isDebug;
    public Animator m_SceneAnimator;
    public GameObject m_Bowl;
    public GameObject m_MoldLayer;
    /// <summary>
    /// The mold being filled now; SwitchGame assigns it, and in cream cake mode ChangeMold replaces
    /// it according to FinishedCount.
    /// </summary>
    GameObject m_Cake;
    public UISprite m_FingerSp;

    public CurrentGameName m_CurrentGameName = CurrentGameName.CREAM_CAKE;     //当前的游戏玩法

    /// <summary>
    /// Set in InitSceneData: 1 for DOLL_CAKE and 3 for any other mode, NONE included.
    /// </summary>
    int m_TotalCount;       //游戏一共有几个杯模  ( 奶油蛋糕是3个,公仔蛋糕是1个 )

    public enum CurrentGameName
    {
        NONE,           //无
        CREAM_CAKE,     //奶油蛋糕
        DOLL_CAKE,      //公仔蛋糕
    }

    #region STEP_FUNCTION
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P904;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        // InData runs before InitSceneData so m_CurrentGameName is settled before m_TotalCount is
        // derived from it; in debug mode the inspector value of the mode is used.
        if (!isDebug)
        {
            InData();
        }

        //测试数据
        InitSceneData();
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

        m_SceneAnimator.Play("StepIn", 0, 0);
        Common.PlaySoundEffect("P001:sfx_12");
        Common.PlaySoundEffect("Candy:p001_vo04");

        // Both hint marker objects are looked up by name in the scene, so they must exist when
        // loading finishes.
        HfAnimationUtils.ShowMoveHint(m_FingerSp, GameObject.Find("hintStartPos").transform.position,GameObject.Find("hintEndPos").transform.position,5,true,5);
    }
    #endregion

    #region
    void InitSceneData()
    {
        // Debug-only test values, written where InData would otherwise store values read from the
        // mini-game info.
        if (isDebug) 
        { 
            DataManager.GetInstance().SaveSceneData("CakeColor", new Color(0f, 1f, 0f));         //蛋糕填充的颜色.用于后面的UI替换
            DataManager.GetInstance().SaveSceneData("CakeColorNo", 2);                     //蛋糕的颜色编号

            if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
            {
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold1", "cup1_1B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold1_Up", "cup1_1A");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold2", "cup2_1B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold2_Up", "cup2_1A");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold3", "cup3_1B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold3_Up", "cup3_1A");
            }
            if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
            {
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold1", "cup1B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold1_Up", "cup1A");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold2", "cup2B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold2_Up", "cup2A");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold3", "cup3B");
                DataManager.GetInstance().SaveSceneData("SpriteName_Mold3_Up", "cup3A");
            } 
        }

        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {
            m_TotalCount = 1;
        }
        else
        {
            m_TotalCount = 3;
        }

        //碗(倒蛋糕浆体那个碗. 点击着个碗,就可以倒蛋糕浆体进模具)
        DataManagerShortcuts.SaveUserData(m_Bowl, "CanTouch", false);
        // FinishedCount starts at 0 and serves as the zero-based index of the mold being filled,
        // so mold object names and sprite keys add 1 to it.
        DataManagerShortcuts.SaveUserData(m_Bowl, "FinishedCount", 0);      //做完了第几个(其实就是第几个)

        // Replaces any finger sprite assigned in the inspector with the "(finger)" child found
        // under the UI Root.
        m_FingerSp = HfUtils.GetChildByNameRecursion(GameObject.Find("UI Root").transform, "(finger)").GetComponent<UISprite>();
    }

    void InitGameObjects()
    {
        // SwitchGame has to run first because it assigns m_Cake, which InitCakeLiquid and
        // ChangeMold both read.
        SwitchGame(m_CurrentGameName);          //切换模具玩法

        InitCakeLiquid();                       //初始化蛋糕液体

        ChangeMold();                           //换模型

        //碗的点击事件
        EventListener_NGUI theP = m_Bowl.GetComponent<EventListener_NGUI>();
        theP.onTouchBegan += OnTouchBegan;

        //换色

        int colorNo = (int)DataManager.GetInstance().GetSceneData("CakeColorNo");
        // The bowl skin name is the colour number with a leading zero; for example, colour 2
        // selects skin "02".
        m_Bowl.GetComponent<SkeletonAnimation>().skeleton.SetSkin(string.Format("0{0}", colorNo));

    }

    #endregion

    #region Data
    void InData()
    {
        PageNumber currPage = GameManager.Instance.GetCurrentMiniGameInfo().gameNumber;
        // Page P001 selects cream cake and P003 selects doll cake; any other page keeps the mode
        // set in the inspector.
        if (currPage == PageNumber.P001)
        {
            m_CurrentGameName = CurrentGameName.CREAM_CAKE;
        }

        if (currPage == PageNumber.P003)
        {
            m_CurrentGameName = CurrentGameName.DOLL_CAKE;
        }

        int cakeColorNo = GameManager.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;            //蛋糕粉的颜色编号 (p901)
        // Only the first entry returned for the flour colour number becomes the batter colour.
        DataManager.GetInstance().SaveSceneData("CakeColor", (Color)CakeBase.GetCakeColorByFlourColorNo(cakeColorNo)[0]);      //蛋糕液体 颜色
        DataManager.GetInstance().SaveSceneData("CakeColorNo", cakeColorNo);                        //蛋糕液体 颜色编号
        DataManager.GetInstance().SaveSceneData("SpriteName_Mold1", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[0]);                        //模具图片 名称
        DataManager.GetInstance().SaveSceneData("SpriteName_Mold1_Up", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[0]);                        //模具图片 名称


        // Cream cake reads indices 1 and 2 here, so both mini-game name lists need at least three
        // entries; doll cake reads only index 0.
        if(m_CurrentGameName != CurrentGameName.DOLL_CAKE)
        { 
            DataManager.GetInstance().SaveSceneData("SpriteName_Mold2", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[1]) ;                        //模具图片 名称
            DataManager.GetInstance().SaveSceneData("SpriteName_Mold2_Up", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[1]);                        //模具图片 名称

            DataManager.GetInstance().SaveSceneData("SpriteName_Mold3", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[2]);                        //模具图片 名称
            DataManager.GetInstance().SaveSceneData("SpriteName_Mold3_Up", GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[2]);                        //模具图片 名称
        }
       
    }

    void OutData()
    {
    }
    #endregion

    #region Callback
    private bool OnTouchBegan(GameObject go, EventData_NGUI data)
    {
        // Taps count only while the bowl is marked touchable; the flag is cleared right away, so
        // further taps during a pour are ignored.
        if (!(bool)DataManagerShortcuts.GetUserData(m_Bowl, "CanTouch"))
        {
            return false;
        }

        DataManagerShortcuts.SaveUserData(m_Bowl, "CanTouch", false);

        // Once every mold is filled, the tap is consumed without pouring.
        if ((int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount") >= m_TotalCount)
        {
            return false;
        }

        HfAnimationUtils.HideMoveHint(m_FingerSp);
        Common.PlaySoundEffect("Common:01");

        SkeletonAnimation skAni = m_Bowl.GetComponent<SkeletonAnimation>();
        skAni.AnimationName = "animation"; 

        // The Complete handler is attached only on the first tap, marked by the FirstPlay key, so
        // later taps reuse it and no second handler stacks up.
        if (!DataManagerShortcuts.ContainsUserData(m_Bowl, "FirstPlay"))
        {
            DataManagerShortcuts.SaveUserData(m_Bowl, "FirstPlay", true);
            skAni.state.Complete += (trackEntry) =>
            {
                // Clearing the animation name lets the next tap's assignment of "animation" take
                // effect again.
                skAni.AnimationName = string.Empty;
                DataManagerShortcuts.SaveUserData(m_Bowl, "CanTouch", true);
                // Each finished pour advances FinishedCount; for example, in cream cake mode the
                // first pour moves it from 0 to 1, and reaching 3 ends the step.
                DataManagerShortcuts.SaveUserData(m_Bowl, "FinishedCount", (int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount") + 1);
                if ((int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount") >= m_TotalCount)
                {
                    HfAnimationUtils.HideMoveHint(m_FingerSp);
                    FinishedCallback();
                    return;
                }
                else
                {
                    // While molds remain, touching stays off and the scene plays MoldOut.
                    DataManagerShortcuts.SaveUserData(m_Bowl, "CanTouch", false);
                    m_SceneAnimator.Play("MoldOut", 0, 0);
                }

            };
        }
        CakeLiquidRiseAnimation();

        // The pour sound plays from 1 s to 3.5 s after the tap, independent of the bowl animation.
        DOTween.Sequence()
            .AppendInterval(1f)
            .AppendCallback(() => 
            {
                Common.PlaySoundEffect("P005:sfx_09");
            })
            .AppendInterval(2.5f)
            .AppendCallback(() => 
            {
                Common.StopSoundEffect("P005:sfx_09");
            });

        // Every path returns false.
        return false;
    }
    #endregion

    #region Logic
    void SwitchGame(CurrentGameName currentGameName)
    {
        // All three molds are looked up; the cupcake mold is hidden in both modes.
        Transform cakeCup1 = HfUtils.GetChildByName(m_MoldLayer.transform, "mold_creamcake1");
        Transform cakeCup2 = HfUtils.GetChildByName(m_MoldLayer.transform, "mold_cupcake");
        Transform cakeCup3 = HfUtils.GetChildByName(m_MoldLayer.transform, "mold_dollcake");

        // A NONE mode matches neither branch, so visibility stays as it was and m_Cake keeps its
        // previous value.
        if (currentGameName == CurrentGameName.CREAM_CAKE)
        {
            cakeCup1.gameObject.SetActive(true);
            cakeCup2.gameObject.SetActive(false);
            cakeCup3.gameObject.SetActive(false);

            m_Cake = cakeCup1.gameObject;
        }

        if (currentGameName == CurrentGameName.DOLL_CAKE)
        {
            cakeCup1.gameObject.SetActive(false);
            cakeCup2.gameObject.SetActive(false);
            cakeCup3.gameObject.SetActive(true);
            m_Cake = cakeCup3.gameObject;
        }

    }

    void InitCakeLiquid()
    {
        UISprite sprite;
        //公仔蛋糕分类型
        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {       
            int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];
            sprite = HfUtils.GetChildByName(m_Cake.transform, "liquro" + shapeNo).GetComponent<UISprite>();
            sprite.gameObject.SetActive(true);
            sprite.color = (Color)DataManager.GetInstance().GetSceneData("CakeColor");     //蛋糕液体 颜色
            // Doll liquid starts at 40% of its original width and zero height; the rise tween
            // later scales it to 1 on every axis.
            sprite.transform.localScale = new Vector3(sprite.transform.localScale.x * 0.4f, 0, sprite.transform.localScale.z);
        }
        else if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
        {
            sprite = HfUtils.GetChildByName(m_Cake.transform, "liquro").GetComponent<UISprite>();
            sprite.gameObject.SetActive(true);
            sprite.color = (Color)DataManager.GetInstance().GetSceneData("CakeColor");        //蛋糕液体 颜色
            // Cream liquid keeps its width and starts empty at zero height.
            sprite.transform.localScale = new Vector3(sprite.transform.localScale.x, 0, sprite.transform.localScale.z);
        }
    }

    /// <summary>
    /// 换模具  
    /// </summary>
    public void ChangeMold()
    {
        // 如果是奶油蛋糕(可能存在多个模具)
        if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
        {
            // FinishedCount picks the mold: 0 selects mold_creamcake1, 1 selects mold_creamcake2,
            // and so on.
            int _cakeNo = (int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount");
            m_Cake = HfUtils.GetChildByName(m_MoldLayer.transform, "mold_creamcake" + (_cakeNo + 1)).gameObject;

            List<Transform> l = HfUtils.GetChildren(m_MoldLayer.transform);
            // Among the mold layer's children only the selected mold stays active, so the doll and
            // cupcake molds are hidden too; the selected mold's liquid is tinted again.
            foreach (Transform child in l)
            {
                if (child.gameObject == m_Cake)
                {
                    child.gameObject.SetActive(true);

                    UISprite sprite_Liquid = HfUtils.GetChildByName(m_Cake.transform, "liquro").GetComponent<UISprite>();
                    sprite_Liquid.color = (Color)DataManager.GetInstance().GetSceneData("CakeColor");     //蛋糕液体 颜色
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        //模具(下)
        string cakePic = (string)DataManager.GetInstance().GetSceneData("SpriteName_Mold" + ((int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount") + 1));
        // The sprite key adds 1 to FinishedCount, so a count of 1 reads SpriteName_Mold2 and
        // SpriteName_Mold2_Up; in doll mode InData stores only the Mold1 names.
        UISprite sprite = m_Cake.GetComponent<UISprite>();
        HfUtils.ChangeUISprite(sprite, cakePic);

        //模具(上)
        string cakePic_Up = (string)DataManager.GetInstance().GetSceneData("SpriteName_Mold" + ((int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount") + 1) + "_Up");
        // The upper mold layer is the "up" child of the mold's "Panel" child.
        UISprite sprite_Up = HfUtils.GetChildByName(HfUtils.GetChildByName(m_Cake.transform, "Panel"), "up").GetComponent<UISprite>();
        HfUtils.ChangeUISprite(sprite_Up, cakePic_Up);


        //刷新液体遮罩
        UISprite sprite_Imask = null;

        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {
            // Doll cake uses the first shape number for both the liquid child and the shadow;
            // shape 2 gives "liquro2" and "shadow2".
            int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];
            sprite_Imask = HfUtils.GetChildByName(m_Cake.transform, "liquro" + shapeNo).GetComponent<UISprite>();

            //阴影
            Transform child = m_Cake.transform.Find("shadow");
            UISprite sprite_Shadow = child.GetComponent<UISprite>();

            HfUtils.ChangeUISprite(sprite_Shadow, "shadow" + shapeNo);

        }else if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
        {
            int _finishedCount = (int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount");
            // Cream cake uses the shape of the current mold; shape 2 on the second mold, at count
            // 1, yields the shadow "shadow2_2".
            int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[_finishedCount];
            sprite_Imask = HfUtils.GetChildByName(m_Cake.transform, "liquro").GetComponent<UISprite>();

            //阴影
            Transform child = m_Cake.transform.Find("shadow");
            UISprite sprite_Shadow = child.GetComponent<UISprite>();

            HfUtils.ChangeUISprite(sprite_Shadow, "shadow" + shapeNo + "_" + (_finishedCount + 1));

        }

        //液体
        sprite_Imask.transform.localScale = new Vector3(sprite_Imask.transform.localScale.x, 0, sprite_Imask.transform.localScale.z);
        // The liquid sprite takes the fourth character of the lower mold sprite name, so that name
        // needs at least four characters; the test name "cup2_1B" yields "cakeLiquor2". The height
        // was reset to zero just before, so every mold starts empty.
        HfUtils.ChangeUISprite(sprite_Imask, "cakeLiquor" + cakePic.Substring(3, 1));
    }

    void CakeLiquidRiseAnimation(TweenCallback callback = null)
    {
        UISprite sprite;

        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {
            int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];
            sprite = HfUtils.GetChildByName(m_Cake.transform, "liquro" + shapeNo).GetComponent<UISprite>();
        }
        else
        {
            sprite = HfUtils.GetChildByName(m_Cake.transform, "liquro").GetComponent<UISprite>();
        }

        // FinishedCount is read when the callback runs: a count of 2 gives a target height of
        // 0.78, 3 gives 0.55 and any other value gives 1, each reached over 3 s.
        TweenCallback tweenCallBack = () =>
        {
            if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
            {
                // DOScale with a single value sets all three axes to 1, which restores the doll
                // liquid's reduced width as well.
                sprite.transform.DOScale(1f, 3f);
            }
            else if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)  //3个杯模要处理
            {
                int finishedCount = (int)DataManagerShortcuts.GetUserData(m_Bowl, "FinishedCount");
                float currentScaleY = 1f;
                if (finishedCount == 2) { currentScaleY = 0.78f; }
                if (finishedCount == 3) { currentScaleY = 0.55f; }
                sprite.transform.DOScaleY(currentScaleY, 3f);
            }


            //callback 
            if (callback != null)
            {
                callback();
            }
        };

        Sequence mySeq = DOTween.Sequence();
        // The rise begins 0.7 s after the pour starts.
        mySeq.AppendInterval(0.7f).AppendCallback(tweenCallBack);
    }

    void FinishedCallback()
    {
        // In debug mode the exit effects still play, but the scene stays on this step.
        TweenCallback callback = () =>
        {
            if (!isDebug)
            {
                OutData();
                GoToNextStep();
            }
        };

        Sequence mySeq = DOTween.Sequence();


        // The next step is entered 2 s after the exit animation and the particles start.
        mySeq.AppendInterval(2).AppendCallback(callback);

        m_SceneAnimator.Play("stepOut", 0, 0);
        CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject, -1);
    }
    #endregion
}

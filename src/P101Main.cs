/*
 * Builds the main cake-shop scene and runs the day cycle. SuperAwake reads GameManager's day info
 * (season, time of day, weather, house level) and saved PlayerPrefs choices to set up the
 * background, the decorations, the made-cake displays, the bubbles, the UI and the saved NPCs.
 * OnFinishLoading either pans the camera in for the first entry of a day or goes straight to the
 * level-up check, then starts the car loop. The level-up check starts repeating NPC spawns, and
 * ending the day fades in the night masks, pans the camera back up and loads the next scene.
 * SetUiVisible is the shared switch that shows or hides the UI layer, NPCs, candy, junk and
 * bubbles together.
 */
using DG.Tweening;
using TORVILOR;
using UnityEngine;

public class P101Main : PBase
{
    /// <summary>
    /// UiLayer under "UI Root". Its visibility also depends on firstFinishGame in SetUiVisible and
    /// in the snapshot handlers.
    /// </summary>
    private GameObject mUiLayerGo;
    private GameObject mNpcLayer;

    /// <summary>
    /// InitCar caches these objects. CreateCar moves mCarGo from the carLeft marker's local
    /// position to the carRight marker's and sets its sprite to carA or carB.
    /// </summary>
    private GameObject mCarGo;
    private UISprite mCarSp;
    private GameObject mLeftCarPosGo;
    private GameObject mRightCarPosGo;

    /// <summary>
    /// InitBuilding finds these masks. ChangeDayTime fades their "_Opacity" from 0 to 1, and
    /// SetDeco("house") swaps mNightMaskGo's sprite to match the house.
    /// </summary>
    private GameObject mNightMaskGo;
    private GameObject mNightUpMaskGo;

    /// <summary>
    /// Clickable bubbles. OnBubbleClick tells them apart by GameObject name: "posterbubble" loads
    /// P009 and "windowsbubble" loads P010.
    /// </summary>
    private GameObject mWindowBubbleGo;
    private GameObject mPosterBubbleGo;

    /// <summary>
    /// Copy of PlayerPrefs "mainBubbleNo": 0 when no bubble has been stored yet, otherwise the last
    /// bubble number saved (9 or 10).
    /// </summary>
    private int m_lastShowBubble;
    /// <summary>
    /// Bubble chosen for this visit: 0 for none, or 9 or 10. SetUiVisible reads it each time the UI
    /// is toggled.
    /// </summary>
    private int m_currentShowBubbleNo;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P101;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        // Order matters here. InitBuilding finds the night masks before its own SetDeco("house")
        // call uses them. InitWindowAndPosterBubble must run before InitUI, because InitUI calls
        // SetUiVisible, which toggles both bubbles.
        InitBuilding();
        InitWindowAndPosterBubble();

        InitJunk();
        InitCandy();
        // InitUI sets mUiLayerGo and mNpcLayer before its own SetUiVisible call, because
        // SetUiVisible and RefreshUI read both fields.
        InitUI();
        // Only caches the car objects. Movement starts later, when OnFinishLoading calls
        // CreateCar.
        InitCar();

        InitMadeCake();

        // Recreates the NPCs in GameManager's current model list. New NPCs are added only after
        // StartCreateNpc runs.
        LoadNpc();
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();

        // First entry of the day: InitBuilding has placed the camera at y 765, and the UI stays
        // hidden until ScrollCamera's chain ends.
        if (Singleton<GameManager>.Instance.GetDayInfo().isFirstInMain)
        {
            // An IsShowP107 value of 1 means a pending one-off entry. It is set to 2 here so the
            // branch runs once, and in that case the calendar dialog is skipped.
            if (PlayerPrefs.GetInt("IsShowP107", 0) == 1)
            {
                UmengLevelUp();
                PlayerPrefs.SetInt("IsShowP107", 2);
                ScrollCamera();
                Common.PlaySoundEffect("Candy:p101_vo10");
                Singleton<GameManager>.Instance.GetDayInfo().isFirstInMain = false;
            }
            else
            {
                // Otherwise the calendar is shown, and the camera pan and the clearing of
                // isFirstInMain wait until the dialog closes.
                P101Calender calendar = P101Calender.ShowDialog();
                calendar.SetCloseEvent(() =>
                {
                    ScrollCamera();
                    Singleton<GameManager>.Instance.GetDayInfo().isFirstInMain = false;
                });
            }
        }
        else
        {
            // Later entries skip the pan. CheckLevelUp either plays the level-up sequence or
            // starts NPC spawning right away.
            CheckLevelUp();
        }

        // PlayerPrefs flags use 0 for unset, 1 for pending and 2 for done. Because of the else-if,
        // at most one of the survey or the rate prompt runs per load.
        if (PlayerPrefs.GetInt("firstFinishGame", 0) == 1)
        {
            //第一次完成游戏，询问性别与年龄
            Common.PlaySoundEffect("Candy:candy_openning1");
            LBPlayerSurvey.ShowGender(() =>
            {
                LBPlayerSurvey.ShowAge(() =>
                {
                    Common.PlaySoundEffect("Candy:candy_openning2");
                    // Notification registration waits until both the gender and the age dialogs
                    // have been closed.
                    WJUtils.RegisterNotification();
                });   
            });
            PlayerPrefs.SetInt("firstFinishGame", 2);
        }
        else if (PlayerPrefs.GetInt("secondFinishGame", 0) == 1)
        {
            //第二次完成游戏，弹出评分
            Common.ShowFirstTimeRate();
            PlayerPrefs.SetInt("secondFinishGame", 2);
        }

        // Starts the endless car loop. It runs in every case, whichever branch above was taken.
        CreateCar();
    }

    private void ScrollCamera()
    {
        // For the first entry of a day, CameraBack starts at (0,765,0) (set in InitBuilding). The
        // 2-second tween to zero pans it down into the shop.
        GameObject cameraGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "CameraBack");

        cameraGo.transform.DOLocalMove(Vector3.zero, 2).OnComplete(() =>
        {
            //移动镜头完成，开始显示镜头的白色遮罩
            ChangeDayBoard board = ChangeDayBoard.ShowBoard();
            // The handler is attached before Open so that it is in place when the opening
            // finishes.
            board.OnOpenFinish += () =>
            {
                //白色遮罩打开完成，可以开始显示各种对话了
                //首先尝试显示小礼包
                DailyBonusLayer dailyBonusLayer = DailyBonusLayer.ShowBonusLayer();
                // If ShowBonusLayer returns no layer, the UI and the level-up check run at once.
                // Otherwise they wait until the bonus window is closed.
                if (dailyBonusLayer)
                {
                    dailyBonusLayer.SetCloseEvent(() =>
                    {
                        //玩家可能购买，也可能不购买关闭弹出窗口后，再检测升级窗口
                        SetUiVisible(true);
                        CheckLevelUp();
                    });
                }
                else
                {
                    SetUiVisible(true);
                    CheckLevelUp();
                }
            };
            board.Open();
        });

    }

    private void InitBuilding()
    {
        // A house level from 1 to 5 picks which shopN object is shown. SetDeco("house") below
        // picks again from the stored house choice.
        int level = Singleton<GameManager>.Instance.GetHouseLevel();

        GameManager.DayInfo dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
        GameManager.Season season = dayInfo.season;
        GameManager.DayTime dayTime = dayInfo.dayTime;
        GameManager.Wheather wheather = dayInfo.wheather;

        //显示当前等级的蛋糕屋
        GameObject lm = null;
        for (int i = 1; i <= 5; i++)
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "shop" + i);
            if (level == i)
            {
                go.SetActive(true);
                lm = go;
            }
            else
            {
                go.SetActive(false);
            }
        }

        mNightMaskGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "nightMask");
        mNightUpMaskGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "nightMaskUp");

        // The sign light layer sits inside the active shop and is switched on only for Night and
        // Close.
        GameObject lightlayerMi = WJUtils.FindGameObjectByNameInAllChildren(lm, "signFrontLayer");

        GameObject carGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "car");

        GameObject light1Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "light1");
        UI2DSprite light1 = light1Go.GetComponent<UI2DSprite>();
        GameObject light2Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "light2");
        UI2DSprite light2 = light2Go.GetComponent<UI2DSprite>();

        UI2DSprite bg = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "bg").GetComponent<UI2DSprite>();
        //设置太阳月亮
        GameObject sunGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "sun");
        GameObject moonGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "moon");
        // Night and Close share the same visuals. Only Day starts the "Common:18" sound, and
        // ChangeDayTime stops it when a Day ends.
        switch (dayTime)
        {
            case GameManager.DayTime.Day:
                mNightMaskGo.SetActive(false);
                mNightUpMaskGo.SetActive(false);
                lightlayerMi.SetActive(false);
                sunGo.SetActive(true);
                moonGo.SetActive(false);
                Common.PlaySoundEffect("Common:18");
                break;
            case GameManager.DayTime.Night:
            case GameManager.DayTime.Close:
                mNightMaskGo.SetActive(true);
                mNightUpMaskGo.SetActive(true);
                lightlayerMi.SetActive(true);
                sunGo.SetActive(false);
                moonGo.SetActive(true);
                break;
        }

        //设置背景
        bg.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/BG/BG_{0}", Singleton<GameManager>.Instance.GetSeasonString(season)));

        //设置背景动画
        GameObject particleLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "particle");
        GameObject springGo = WJUtils.FindGameObjectByName(particleLayer, "P101_spring");
        GameObject summerGo = WJUtils.FindGameObjectByName(particleLayer, "P101_summer");
        GameObject autumnGo = WJUtils.FindGameObjectByName(particleLayer, "P101_autumn");
        GameObject winterGo = WJUtils.FindGameObjectByName(particleLayer, "P101_winter");
        GameObject rainGo = WJUtils.FindGameObjectByName(particleLayer, "P101_rain");
        GameObject ribbonGo = WJUtils.FindGameObjectByName(particleLayer, "P101_ribbon");

        // Every effect is switched off first, so only the effects chosen below end up active: rain
        // or one season effect, plus the ribbon.
        springGo.SetActive(false);
        summerGo.SetActive(false);
        autumnGo.SetActive(false);
        winterGo.SetActive(false);
        rainGo.SetActive(false);
        ribbonGo.SetActive(false);

        // Rain replaces the season effect. Summer shows its effect only during Day.
        if (wheather == GameManager.Wheather.Rain)
        {
            rainGo.SetActive(true);
        }
        else
        {
            switch (season)
            {
                case GameManager.Season.Spring:
                    springGo.SetActive(true);
                    break;
                case GameManager.Season.Summer:
                    if (dayTime == GameManager.DayTime.Day)
                    {
                        summerGo.SetActive(true);
                    }
                    break;
                case GameManager.Season.Autumn:
                    autumnGo.SetActive(true);
                    break;
                case GameManager.Season.Winter:
                    winterGo.SetActive(true);
                    break;
            }
        }

        //节日彩带
        if (Singleton<GameManager>.Instance.GetDayInfo().isBounsDay)
        {
            ribbonGo.SetActive(true);
        }

        //设置背后两面灯
        if (season == GameManager.Season.Winter)
        {
            if (dayTime == GameManager.DayTime.Night)
            {
                light1.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light1_winterB");
                light2.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light2_winterB");
            }
            else
            {
                light1.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light1_winterA");
                light2.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light2_winterA");
            }
        }
        else
        {
            if (dayTime == GameManager.DayTime.Night)
            {
                light1.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light1B");
                light2.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light2B");
            }
            else
            {
                light1.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light1A");
                light2.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/light/light2A");
            }

        }

        GameObject cameraGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "CameraBack");
        // Places the camera high for the first entry, so that ScrollCamera can pan it down to
        // zero.
        if (dayInfo.isFirstInMain)
        {
            cameraGo.transform.localPosition = new Vector3(0, 765, 0);
        }

        //设置建筑物
        SetDeco("floor", P101DecoBoard.GetCurrentChooseDeco("floor"));
        SetDeco("table1", P101DecoBoard.GetCurrentChooseDeco("table1"));
        SetDeco("table2", P101DecoBoard.GetCurrentChooseDeco("table2"));
        SetDeco("sign", P101DecoBoard.GetCurrentChooseDeco("sign"));
        SetDeco("house", P101DecoBoard.GetCurrentChooseDeco("house"));

        //设置海报图片
        UITexture postPic = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "postPic").GetComponent<UITexture>();
        // If no saved poster texture is returned, postPic keeps its current texture and no effect
        // plays.
        Texture2D pasterTexture = CandyUtils.GetTextureFrom("P009Paster");
        if (null != pasterTexture)
        {
            postPic.mainTexture = pasterTexture;
            //判断是否是新更换
            if (Singleton<GameManager>.Instance.IsNewPaster())
            {
                //播放改变装饰特效与音效
                GameObject particleObj = GameObject.Find("bgPanel/particle");
                ParticleSystem ps = CandyUtils.ShowParticles("Particles/P101_changedeco", particleObj, 0, false);
                ps.transform.position = postPic.transform.position;
                //去掉标识
                Singleton<GameManager>.Instance.SetNewPaster(false);
                Common.PlaySoundEffect("P101:sfx_28");
            }
        }

        //设置勋章
        GameObject medalGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "metal");
        // An empty LastMedal hides the medal. Otherwise the stored value is used as the sprite
        // name and the sprite is resized to its pixel size.
        string medalName = PlayerPrefs.GetString("LastMedal", string.Empty);
        if (medalName == string.Empty)
        {
            medalGo.SetActive(false);
        }
        else
        {
            medalGo.GetComponent<UISprite>().spriteName = medalName;
            medalGo.GetComponent<UISprite>().MakePixelPerfect();
            medalGo.SetActive(true);
        }

        //设置OOTD贴图
        GameObject pasterLayerMi = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "pasterLayer");
        // A count of -1 means no stickers were saved. Otherwise each index i from 0 to count-1
        // reads its own keys, for example P010_SpriteName_0 and P010_Depth_0.
        int pasterCount = PlayerPrefs.GetInt("P010_PastersCount", -1);
        if (pasterCount != -1)
        {
            for (int i = 0; i < pasterCount; i++)
            {
                string spriteName = PlayerPrefs.GetString(string.Format("P010_SpriteName_{0}", i));
                Vector3 localPosition = P010.StringToVec3(PlayerPrefs.GetString(string.Format("P010_LocalPosition_{0}", i)));
                Vector3 eulerAngles = P010.StringToVec3(PlayerPrefs.GetString(string.Format("P010_EulerAngles_{0}", i)));
                Vector3 localScale = P010.StringToVec3(PlayerPrefs.GetString(string.Format("P010_LocalScale_{0}", i)));
                int depth = PlayerPrefs.GetInt(string.Format("P010_Depth_{0}", i));

                UIAtlas atlasPaster = Resources.Load<UIAtlas>("UI/Game/P009_Poster/paster");
                UISprite pasterSp = NGUITools.AddSprite(pasterLayerMi, atlasPaster, spriteName, depth);
                pasterSp.transform.localPosition = localPosition;
                pasterSp.transform.eulerAngles = eulerAngles;
                pasterSp.MakePixelPerfect();
                // The saved scale is set last, after MakePixelPerfect has sized the sprite, so it
                // is the value that stays on the transform.
                pasterSp.transform.localScale = localScale;
            }
        }

    }

    private void InitJunk()
    {
        // junk1 and junk2 both start hidden. SetUiVisible later shows the one matching the day's
        // dirtySitNo.
        for (int i = 1; i <= 2; i++)
        {
            GameObject junk = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "junk" + i);
            junk.SetActive(false);

            GameObject junkClick = WJUtils.FindGameObjectByNameInAllChildren(junk, "bubble");
            junkClick.GetComponent<GameBubble>().SetClickEvent(() =>
            {
                // Clicking a junk bubble loads P008 through the P251_Loading scene with a 1-second
                // delay.
                LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P008), "P251_Loading", 1.0f);
            });
        }

    }

    private void InitUI()
    {
        //UI Root
        GameObject uiRoot = GameObject.Find("UI Root");
        mUiLayerGo = WJUtils.FindGameObjectByNameInAllChildren(uiRoot, "UiLayer");

        //食谱
        GameObject recipeBtn = WJUtils.FindGameObjectByNameInAllChildren(uiRoot, "recipe_button");
        recipeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnRecipeClick;
        GameObject pointGo1 = WJUtils.FindGameObjectByName(recipeBtn, "point");
        // The recipe button's red dot shows when either a default recipe or a player recipe has
        // been newly unlocked.
        if (CakeBase.HaveNewUnlockDefaultRecipe() || CakeBase.HaveNewUnlockMyRecipe())
        {
            pointGo1.SetActive(true);
        }
        else
        {
            pointGo1.SetActive(false);
        }

        //装饰
        GameObject buildBtn = WJUtils.FindGameObjectByNameInAllChildren(uiRoot, "build_button");
        buildBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBuildBtnClick;
        GameObject pointGo = WJUtils.FindGameObjectByNameInAllChildren(buildBtn, "point");
        // Same check as in RefreshUI: the dot shows if any locked table, floor or sign is
        // affordable with the current hearts.
        if (CheckCanBuyDeco())
        {
            pointGo.SetActive(true);
        }
        else
        {
            pointGo.SetActive(false);
        }

        //日期推进
        GameObject changeDayBtn = WJUtils.FindGameObjectByNameInAllChildren(uiRoot, "changeDayButton");
        changeDayBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnChangeDayBtn;

        //NPC层
        mNpcLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "npcLayer");
        // On the first entry the UI stays hidden until ScrollCamera's chain calls
        // SetUiVisible(true).
        if (Singleton<GameManager>.Instance.GetDayInfo().isFirstInMain)
        {
            SetUiVisible(false);
        }
        else
        {
            SetUiVisible(true);
        }
    }

    private void InitMadeCake()
    {
        //创建蛋糕
        for (int i = 1; i <= 6; i++)
        {
            // Cake types 1 to 6 are looked up by their lower-cased name in the background. One
            // cake head object is expected per type.
            string name = CakeBase.GetCakeName((CakeBase.CakeType)i);
            GameObject head = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), name.ToLower());
            UISprite headUisprite = head.GetComponent<UISprite>();

            // A value of 0 means no made cake has been chosen for this type, so the placeholder
            // head is left as it is.
            int spriteNo = PlayerPrefs.GetInt("ChooseMadeCake" + name, 0);
            if (spriteNo == 0)
            {
                continue;
            }

            // A new UI2DSprite is added next to the head with the same depth, bottom pivot and
            // position, so it stands in the head's spot.
            UI2DSprite ui2d = NGUITools.AddWidget<UI2DSprite>(head.transform.parent.gameObject, headUisprite.depth);
            ui2d.sprite2D = CandyUtils.GetSprite("CakePic_" + name + spriteNo);
            ui2d.pivot = UIWidget.Pivot.Bottom;
            ui2d.transform.localPosition = head.transform.localPosition;
            // A scale of 0.25 on a 494 x 536 widget gives about 123.5 x 134 units in the parent.
            ui2d.transform.localScale = new Vector2(0.25f, 0.25f);
            ui2d.width = 494;
            ui2d.height = 536;
            // The new sprite takes over the head's name, and the head itself is hidden.
            ui2d.name = head.name;
            head.SetActive(false);
        }
    }

    private void InitCar()
    {
        mCarGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "car");
        mCarSp = mCarGo.GetComponent<UISprite>();
        mLeftCarPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "carLeft");
        mRightCarPosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "carRight");
    }

    private void CreateCar()
    {
        // This relies on the enum's order: values ordered before Night use carA, and Night and
        // anything after it use carB.
        if ((int)Singleton<GameManager>.Instance.GetDayInfo().dayTime < (int)GameManager.DayTime.Night)
        {
            mCarSp.spriteName = "carA";
        }
        else
        {
            mCarSp.spriteName = "carB";
        }
        // Each pass starts at the left marker. For example, a 3.2-second drive plus a 7-second
        // wait starts the next pass about 10.2 seconds later.
        mCarGo.transform.localPosition = mLeftCarPosGo.transform.localPosition;
        Sequence seq = DOTween.Sequence();
        seq.Append(mCarGo.transform.DOLocalMove(mRightCarPosGo.transform.localPosition, Random.Range(2f, 5f)).SetEase(Ease.Linear));
        seq.AppendInterval(Random.Range(3f, 10f));
        seq.OnComplete(() =>
        {
            // The next pass starts from the tween's completion callback, so the loop keeps going
            // for as long as the sequences complete.
            CreateCar();
        });
    }

    #region Button Click

    private void OnChangeDayBtn(NGUIEventDelegate sender)
    {
        
        if (WJUtils.CanClick("changeDay"))
        {
            Common.PlaySoundEffect("Common:01");
            // Goes from the current time of day to Close. ChangeDayTime acts only when the current
            // time is Day or Night.
            ChangeDayTime(Singleton<GameManager>.Instance.GetDayInfo().dayTime, GameManager.DayTime.Close);
            WJUtils.UmengEvent("calendar_changeday");
            // The UI is hidden for the whole transition. The scene reloads at the end, so nothing
            // here shows it again.
            SetUiVisible(false);
        }
        
    }

    private void CloseCakeHouse()
    {
        // Touch is turned off and spawning is stopped first. The string must match the CreateNpc
        // method name, which StartCreateNpc passes to InvokeRepeating.
        SetSceneTouchEnable(false);
        CancelInvoke("CreateNpc");

        ChangeDayBoard board = ChangeDayBoard.ShowBoard();
        // Subscribed before Close so that the camera tween starts when the board has finished
        // closing.
        board.OnCloseFinish += () =>
        {
            GameObject cameraGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "CameraBack");
            // Moves the camera back up to y 765, the same position InitBuilding uses for a first
            // entry, before the next scene loads.
            cameraGo.transform.DOLocalMove(new Vector3(0, 765, 0), 2).OnComplete(() =>
            {
                //新的一天
                if (Singleton<GameManager>.Instance.GetDayInfo().isMatchDay)
                {
                    // Match days load P103. Any other day reloads P101 for the next day, in both
                    // cases with LoadingBlackScene and no delay.
                    LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P103), "LoadingBlackScene", 0f);
                }
                else
                {
                    LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101), "LoadingBlackScene", 0f);
                }
            });
        };
        board.Close();
    }

    public void RefreshUI()
    {
        // Marks the level UI so that it redraws, then recomputes the build button's red dot in the
        // same way as InitUI.
        LevelUI levelUi = WJUtils.FindGameObjectByName(mUiLayerGo, "LevelUILayer").GetComponent<LevelUI>();
        levelUi.Dirty();

        //装饰
        GameObject buildBtn = WJUtils.FindGameObjectByNameInAllChildren(mUiLayerGo, "build_button");
        GameObject pointGo = WJUtils.FindGameObjectByNameInAllChildren(buildBtn, "point");
        if (CheckCanBuyDeco())
        {
            pointGo.SetActive(true);
        }
        else
        {
            pointGo.SetActive(false);
        }
    }

    private void OnBuildBtnClick(NGUIEventDelegate sender)
    {
        if (WJUtils.CanClick("build"))
        {
            GameObject decoUi = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "DecoUILayer");
            decoUi.SetActive(true);
            Common.PlaySoundEffect("P101:sfx_19");
            Common.PlaySoundEffect("Candy:p101_vo03");
            SetUiVisible(false);
        }
    }

    private void OnRecipeClick(NGUIEventDelegate sender)
    {
        if (WJUtils.CanClick("build"))
        {
            Common.PlaySoundEffect("Common:01");
            GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P102), "P251_Loading");
        }
    }

    #endregion

    /// <summary>
    /// Shared visibility switch. Showing the UI first refreshes the level UI and the build dot;
    /// hiding it skips that refresh.
    /// </summary>
    public void SetUiVisible(bool isVisible)
    {
        if (isVisible)
        {
            RefreshUI();
        }

        // mGameMenu comes from the base class and follows isVisible with no further condition.
        mGameMenu.SetActive(isVisible);

        // 尚未完成过游戏时，主界面UI层保持隐藏
        if (PlayerPrefs.GetInt("firstFinishGame", 0) > 0)
            mUiLayerGo.SetActive(isVisible);
        else
            mUiLayerGo.SetActive(false);
        

        GameObject candyGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candyOut");
        candyGo.SetActive(isVisible);

        mNpcLayer.SetActive(isVisible);

        GameManager.DayInfo dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
        // -1 means no seat is dirty today. The junk at that seat shows only when dirtySitNo is
        // non-zero and the UI is visible.
        if (dayInfo.dirtySitNo != -1)
        {
            GameObject junk = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "junk" + dayInfo.dirtySitNo);
            junk.SetActive(dayInfo.dirtySitNo != 0 && isVisible);
        }

        // Each bubble shows only while the UI is visible and m_currentShowBubbleNo holds its
        // number: 10 for the window bubble, 9 for the poster bubble.
        mWindowBubbleGo.SetActive(isVisible && m_currentShowBubbleNo == 10);
        mPosterBubbleGo.SetActive(isVisible && m_currentShowBubbleNo == 9);
    }

    /// <summary>
    /// decoName picks the branch: "sign", "house", "floor", "table1" or "table2". Any other name
    /// changes nothing. withAni adds a particle effect at the changed object.
    /// </summary>
    public void SetDeco(string decoName, int decoNo, bool withAni = false)
    {
        if (decoName == "sign")
        {
            GameObject shopFrontLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "ShopFront");

            // All five shops get the new sign, not only the visible one, so the sign stays the
            // same when the house changes later.
            for (int i = 1; i <= 5; i++)
            {
                GameObject go = WJUtils.FindGameObjectByName(shopFrontLayer, "shop" + i);
                UI2DSprite sp = WJUtils.FindGameObjectByName(go, "sign").GetComponent<UI2DSprite>();
                UI2DSprite spB = WJUtils.FindGameObjectByNameInAllChildren(go, "signB").GetComponent<UI2DSprite>();
                // For example, decoNo 3 with the language Chinese loads sign3A_cn and sign3B_cn;
                // any other language loads sign3A and sign3B.
                string language = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
                if (language == "chinese")
                {
                    sp.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/sign/sign{0}A_cn", decoNo));
                    spB.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/sign/sign{0}B_cn", decoNo));
                }
                else
                {
                    sp.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/sign/sign{0}A", decoNo));
                    spB.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/sign/sign{0}B", decoNo));
                }
                sp.MakePixelPerfect();
                spB.MakePixelPerfect();

                if (withAni)
                {
                    //换招牌动画
                    if (go.activeInHierarchy)
                    {
                        GameObject particleObj = GameObject.Find("bgPanel/particle");
                        ParticleSystem ps = CandyUtils.ShowParticles("Particles/P101_changedeco", particleObj, 0f, false);
                        ps.transform.position = sp.transform.position;
                    }
                }
            }
        }
        else if (decoName == "house")
        {
            //换屋子
            GameObject shopFrontLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "ShopFront");
            GameManager.Season season = Singleton<GameManager>.Instance.GetDayInfo().season;
            string spriteFix = Singleton<GameManager>.Instance.GetSeasonString(season);
            // For example, decoNo 3 activates shop3 and loads cakeshop3/cakeshop3_{season}. The
            // other four shops are deactivated.
            for (int i = 1; i <= 5; i++)
            {
                GameObject go = WJUtils.FindGameObjectByName(shopFrontLayer, "shop" + i);
                if (decoNo == i)
                {
                    go.SetActive(true);
                    UI2DSprite sp = WJUtils.FindGameObjectByName(go, "cakeshop").GetComponent<UI2DSprite>();
                    sp.sprite2D = Resources.Load<Sprite>(string.Format("UI/Game/P101_Main/cakeshop/cakeshop{0}/cakeshop{1}_{2}", decoNo, decoNo, spriteFix));
                    sp.MakePixelPerfect();

                    if (withAni)
                    {
                        //换屋子动画
                        GameObject particleObj = GameObject.Find("bgPanel/particle");
                        ParticleSystem ps = CandyUtils.ShowParticles("Particles/P101_changehouse", particleObj, 0f, false);
                        ps.transform.position = go.transform.position;
                    }
                }
                else
                {
                    go.SetActive(false);
                }
            }
            // The night mask uses a sprite made for this house, nightMask{decoNo}, so it still
            // fits after a house change.
            mNightMaskGo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UI/Game/P101_Main/mask/nightMask" + decoNo);
        }
        else if (decoName == "floor")
        {
            UI2DSprite floorSp = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "floor").GetComponent<UI2DSprite>();
            floorSp.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/ground/floor" + decoNo);
            floorSp.MakePixelPerfect();

            if (withAni)
            {
                //换地板动画
                GameObject particleObj = GameObject.Find("bgPanel/particle");
                ParticleSystem ps = CandyUtils.ShowParticles("Particles/P101_changeground", particleObj, 0f, false);
                ps.transform.position = floorSp.transform.position;
            }
        }
        else if (decoName == "table1" || decoName == "table2")
        {
            GameObject tableLayerMi = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "tableLayer");
            UI2DSprite tableSp = WJUtils.FindGameObjectByNameInAllChildren(tableLayerMi, decoName).GetComponent<UI2DSprite>();
            tableSp.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/table/table" + decoNo);
            // The chair index comes from the last character of the name: "table2" updates "chair2"
            // with the chair sprite of the same decoNo.
            UI2DSprite chairSp = WJUtils.FindGameObjectByNameInAllChildren(tableLayerMi, "chair" + decoName.Substring(decoName.Length - 1)).GetComponent<UI2DSprite>();
            chairSp.sprite2D = Resources.Load<Sprite>("UI/Game/P101_Main/chair/chair" + decoNo);
            tableSp.MakePixelPerfect();
            chairSp.MakePixelPerfect();

            if (withAni)
            {
                //换桌子动画
                GameObject particleObj = GameObject.Find("bgPanel/particle");
                ParticleSystem ps = CandyUtils.ShowParticles("Particles/P101_changedeco", particleObj, 0f, false);
                ps.transform.position = tableSp.transform.position;
            }
        }
    }

    /// <summary>
    /// 检查并显示升级动画
    /// </summary>
    private void CheckLevelUp()
    {
        //判断升级
        int currentLevel = Singleton<GameManager>.Instance.GetHouseLevel();

        // Level 5 is the top, so no level-up check is made and NPC spawning starts right away.
        if (currentLevel >= 5)
        {
            //当前已经是最高等级
            StartCreateNpc();
            return;
        }

        int levelUpNum = Singleton<GameManager>.Instance.GetLevelUpNum();
        int needNum = Singleton<GameManager>.Instance.GetNeedLevelUpNum();
        // For example, at level 2 with levelUpNum 10 and needNum 10 the level-up plays and the
        // house becomes 3. With 9 it skips to spawning.
        if (levelUpNum >= needNum)
        {
            //升级前的准备工作
            SetUiVisible(false);
            // The UI and the ads are hidden before the level-up layer shows. They come back in
            // OnLevelUpEnd.
            LevelupLayer obj = LevelupLayer.Show();
            //隐藏广告
            WJUtils.HideAds();
            obj.OnLevelUpEnd += () =>
            {
                // The new house number is stored as the current choice before it is applied, so
                // later loads through InitBuilding show the same house.
                P101DecoBoard.SetCurrentChooseDeco("house", currentLevel + 1);
                SetDeco("house", currentLevel + 1, true);
                Common.PlaySoundEffect("P101:sfx_28");
                SetUiVisible(true);

                // In this branch, NPC spawning waits until the level-up animation has ended.
                StartCreateNpc();
                //显示广告（如果可以显示的话）
                Common.ShowAdsLastPos();
                UmengLevelUp();
            };
        }
        else
        {
            StartCreateNpc();
        }
    }

    private void ChangeDayTime(GameManager.DayTime fromDayTime, GameManager.DayTime toDayTime)
    {
        GameObject particleLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "particle");
        GameObject summerGo = WJUtils.FindGameObjectByName(particleLayer, "P101_summer");

        GameObject sunGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "sun");
        GameObject moonGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "moon");
        // Only two changes are handled: Day to Close fades in the masks, and Night to Close closes
        // at once. Any other pair does nothing.
        if (fromDayTime == GameManager.DayTime.Day && toDayTime == GameManager.DayTime.Close)
        {
            Common.StopSoundEffect("Common:18");
            summerGo.SetActive(false);
            mNightUpMaskGo.SetActive(true);
            mNightMaskGo.SetActive(true);
            sunGo.SetActive(false);
            moonGo.SetActive(true);
            // Both masks are set to opacity 0 before being shown, so they fade in from clear
            // instead of appearing fully dark.
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            MaterialPropertyBlock mpb1 = new MaterialPropertyBlock();
            mNightUpMaskGo.GetComponent<SpriteRenderer>().GetPropertyBlock(mpb);
            mNightMaskGo.GetComponent<SpriteRenderer>().GetPropertyBlock(mpb1);
            mpb.SetFloat("_Opacity", 0);
            mpb1.SetFloat("_Opacity", 0);
            mNightUpMaskGo.GetComponent<SpriteRenderer>().SetPropertyBlock(mpb);
            mNightMaskGo.GetComponent<SpriteRenderer>().SetPropertyBlock(mpb1);

            // Both fades run 1.2 seconds from 0 to 1, and only the second one's completion closes
            // the shop.
            DOTween.To(() => mpb.GetFloat("_Opacity"), f =>
            {
                mpb.SetFloat("_Opacity", f);
                mNightUpMaskGo.GetComponent<SpriteRenderer>().SetPropertyBlock(mpb);
            }, 1f, 1.2f);
            DOTween.To(() => mpb1.GetFloat("_Opacity"), f =>
            {
                mpb1.SetFloat("_Opacity", f);
                mNightMaskGo.GetComponent<SpriteRenderer>().SetPropertyBlock(mpb1);
            }, 1f, 1.2f).OnComplete(() =>
            {
                CloseCakeHouse();
            });
        }
        else if (fromDayTime == GameManager.DayTime.Night && toDayTime == GameManager.DayTime.Close)
        {
            CloseCakeHouse();
        }
    }

    #region Npc

    private void LoadNpc()
    {
        foreach (GameManager.ModelInfo modelInfo in Singleton<GameManager>.Instance.mCurrentModelInfoList)
        {
            P101Npc.CreateNpc(modelInfo);
        }
    }

    private void CreateNpc()
    {
        P101Npc.CreateNpc(Singleton<GameManager>.Instance.CreateNewModel());
    }

    private void StartCreateNpc()
    {
        // A time of Close means the day is already over, so no NPCs are spawned and the shop
        // closes straight away.
        if (Singleton<GameManager>.Instance.GetDayInfo().dayTime != GameManager.DayTime.Close)
        {
            // The first spawn happens immediately and then one every 5 seconds, until
            // CloseCakeHouse calls CancelInvoke.
            InvokeRepeating("CreateNpc", 0, 5f);
        }
        else
        {
            WJUtils.UmengEvent("calendar_fullday");
            CloseCakeHouse();
        }
    }

    #endregion

    #region Candy

    private void InitCandy()
    {
        GameObject candyGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candyOut");
        candyGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnCandyClick;

        //气泡
        GameObject candyBubble = WJUtils.FindGameObjectByNameInAllChildren(candyGo, "candyBubble");
        GameBubble bubble = candyBubble.GetComponent<GameBubble>();
        // Random.Range with ints excludes the upper bound, so only 81 to 99 pass, which is 19 of
        // 100 values, about a 19% chance.
        if (Random.Range(0, 100) > 80)
        {
            bubble.Show();
            bubble.SetClickEvent(() =>
            {
                // A null sender is used here because OnCandyClick never reads its sender.
                OnCandyClick(null);
            });
        }
        else
        {
            bubble.HideNoAni();
        }
    }

    private void OnCandyClick(NGUIEventDelegate sender)
    {
        GameObject parent = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candyOut");
        // Plays "aniHappy" once on track 0 of the candy's Spine skeleton.
        parent.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "aniHappy", false);

        // Touch stays off for the 1.5-second delay, which blocks other input until P031 loads.
        SetSceneTouchEnable(false);
        ParticleSystem ps = CandyUtils.ShowParticles("Particles/p031_custom", parent, -1, false);
        ps.transform.localPosition = new Vector3(0, 200, 0);
        Sequence sq = DOTween.Sequence();
        sq.AppendInterval(1.5f);
        sq.OnComplete(() =>
        {
            LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P031), "P251_Loading", 1.0f);
        });

        Common.PlaySoundEffect("Candy:happy");
        Common.PlaySoundEffect("Common:01");
    }

    #endregion

    #region Check

    /// <summary>
    /// 检查是否可购买装饰
    /// </summary>
    /// <returns>The can buy deco.</returns>
    private bool CheckCanBuyDeco()
    {
        // For each index from 1 to 7 it checks table, then floor, then sign, and returns true at
        // the first locked item whose cost is within the current hearts.
        int heartNum = Singleton<GameManager>.Instance.GetHeartNum();
        for (int i = 1; i <= 7; i++)
        {
            if (!P101DecoBoard.IsUnlockDeco("table", i))
            {
                // The template key is "type:index". For example, hearts 50 and an unlocked-less
                // "table:3" costing 40 returns true when i is 3.
                int needNum = HouseDecoTemplate.Tem("table:" + i).value;
                if (needNum <= heartNum)
                {
                    return true;
                }
            }
            if (!P101DecoBoard.IsUnlockDeco("floor", i))
            {
                int needNum = HouseDecoTemplate.Tem("floor:" + i).value;
                if (needNum <= heartNum)
                {
                    return true;
                }
            }
            if (!P101DecoBoard.IsUnlockDeco("sign", i))
            {
                int needNum = HouseDecoTemplate.Tem("sign:" + i).value;
                if (needNum <= heartNum)
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region notify

    protected override void OnNotifySnapshotBefore()
    {
        base.OnNotifySnapshotBefore();

        // The UI layer is hidden before a snapshot. OnNotifySnapshotClose restores it under the
        // firstFinishGame rule.
        mUiLayerGo.SetActive(false);
    }

    protected override void OnNotifySnapshotClose()
    {
        base.OnNotifySnapshotClose();

        // 尚未完成过游戏时，主界面UI层保持隐藏
        if (PlayerPrefs.GetInt("firstFinishGame", 0) > 0)
            mUiLayerGo.SetActive(true);
        else
            mUiLayerGo.SetActive(false);
    }

    #endregion

    private void InitWindowAndPosterBubble()
    {
        mWindowBubbleGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "windowsbubble");
        mWindowBubbleGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBubbleClick;

        mPosterBubbleGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "posterbubble");
        mPosterBubbleGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnBubbleClick;

        mWindowBubbleGo.SetActive(false);
        mPosterBubbleGo.SetActive(false);

        // The last stored bubble decides which one comes next, so the two bubbles alternate across
        // visits.
        m_lastShowBubble = PlayerPrefs.GetInt("mainBubbleNo", 0);

        // About a 19% chance (81 to 99) to show a bubble. After 0 or 10 the next is 9; after 9 it
        // is 10.
        if (Random.Range(0, 100) > 80)
        {
            if (m_lastShowBubble == 0 || m_lastShowBubble == 10)
            {
                m_currentShowBubbleNo = 9;
            }
            else
            {
                m_currentShowBubbleNo = 10;
            }
        }
        else
        {
            m_currentShowBubbleNo = 0;
        }

        // Only non-zero choices are saved, so visits with no bubble leave the alternation
        // unchanged.
        if (m_currentShowBubbleNo != 0)
        {
            PlayerPrefs.SetInt("mainBubbleNo", m_currentShowBubbleNo);
        }

        // Shows the bubble chosen for this visit. InitUI's SetUiVisible call then sets both
        // bubbles again from m_currentShowBubbleNo.
        if (m_currentShowBubbleNo == 9)
        {
            mWindowBubbleGo.SetActive(true);
        }
        else if (m_currentShowBubbleNo == 10)
        {
            mPosterBubbleGo.SetActive(true);
        }

    }

    private void OnBubbleClick(NGUIEventDelegate sender)
    {
        if (WJUtils.CanClick("bubble"))
        {
            Common.PlaySoundEffect("Common:01");

            // The target scene is chosen by the clicked object's name. Any other name passes the
            // CanClick check but loads nothing.
            if (sender.name == "posterbubble")
            {
                GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P009), "P251_Loading");
            }
            else if (sender.name == "windowsbubble")
            {
                GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P010), "P251_Loading");
            }
        }
    }
}

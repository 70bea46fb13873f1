/*
 * Runs the final eating scene of a cake mini-game. On awake it dresses the table and chair, loads
 * the finished cake onto the candy dish, and spawns the main NPC. On birthday games it also spawns
 * a shuffled crowd of guest NPCs. It builds a hidden background effect from the choices stored in
 * the current mini-game info. Once loading ends, the candy character walks to the table, the cake
 * jumps into place, and a tap collider is enabled. Each tap goes through OnEatClick, which turns
 * the collider off and back on around every NPC animation. When the cake reports it is eaten, a
 * tap or the next button runs FinishTheGame, which awards hearts and returns to the main scene.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using Spine;
using Spine.Unity;

/// <summary>
/// Scene step for page P911; the base class drives SuperAwake, OnFinishLoading and the next button
/// that this class overrides or shows.
/// </summary>
public class P911Eating : MainStepBase
{
    /// <summary>
    /// Parent the finished cake is loaded under in InitCake, so the cake starts out sitting on this
    /// dish.
    /// </summary>
    public GameObject mCandyDishGo;

    /// <summary>
    /// Cake component used to eat, to check for a candle, and to tell when eating is finished.
    /// </summary>
    private CakeBase mCakeBase;
    private GameObject mCakeGo;

    private GameObject mMainNpcGo;
    private SkeletonAnimation mMainNpcSk;

    /// <summary>
    /// Only set when the current game page matches one of the six cases in InitBgEffect; it stays
    /// hidden until the last bite.
    /// </summary>
    private GameObject mBgEffectGo;
    private Animator mBgEffectAnimator;

    private GameObject mCandyGo;
    private SkeletonAnimation candySk;

    /// <summary>
    /// Full-screen tap target whose touch-begin runs OnEatClick; it is active only while a tap is
    /// expected, which lets just one tap through per animation.
    /// </summary>
    private GameObject mEatCollider;

    /// <summary>
    /// Both roots are assigned only on birthday games, and only ShowBirthDayNpc moves them.
    /// </summary>
    private GameObject mNpcLeftRoot;
    private GameObject mNpcRightRoot;

    private GameObject mHeartUIGo;
    /// <summary>
    /// Happy-birthday banner, assigned only on birthday games and shown when the cake lands.
    /// </summary>
    private GameObject mBirthDayGo;

    /// <summary>
    /// Stays null unless ShowWantBubble creates a bubble, which is why FinishTheGame tests it
    /// before playing BubbleOut.
    /// </summary>
    private GameObject mBubbleGo;

    /// <summary>
    /// Created the first time PlayFingerClickTip runs and reused after that.
    /// </summary>
    private GameObject fingerClickTipGo;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P911;
    }

    /// <summary>
    /// Fields are looked up and objects built here so the tweens and tap handlers that follow can
    /// use them. InitCandy must run before loading ends, because it records the start position that
    /// the candy walks back to.
    /// </summary>
    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitTable();
        InitCake();
        InitMask();
        InitMainNpc();
        InitCandy();
        InitBirthDayNpc();
        InitBgEffect();
        InitHeartUI();
        InitMadeCake();
    }

    //选桌子用于衔接下一个场景
    private void InitTable()
    {
        // The seat number picks which saved table decoration to show. With no current model,
        // Random.Range over ints excludes the upper bound, so it gives 1 or 2.
        int sitNo = 0;
        GameManager.ModelInfo modelInfo = GameManager.Instance.mCurrentModelInfo;
        if (modelInfo != null)
        {
            sitNo = modelInfo.sitNo;
        }
        else
        {
            sitNo = Random.Range(1, 3);
        }
        // Example: seat 2 reads the choice stored for "table2"; a choice of 3 selects the sprites
        // "table03" and "chair03", since the "0" is literal text.
        int decoNo = P101DecoBoard.GetCurrentChooseDeco("table" + sitNo);
        UISprite tabelSprite = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("frontLayer"), "table").GetComponent<UISprite>();
        tabelSprite.spriteName = "table0" + decoNo;
        UISprite chairSprite = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "chair").GetComponent<UISprite>();
        chairSprite.spriteName = "chair0" + decoNo;
    }

    private void InitMadeCake()
    {
        // Walks the six cake types by their enum values 1 to 6 and swaps each background cake for
        // the player's own made-cake picture when one was chosen.
        for (int i = 1; i <= 6; i++)
        {
            string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)i);
            GameObject cakeObj = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bg"), cakeName.ToLower());
            UISprite cakeSprite = cakeObj.GetComponent<UISprite>();

            // A stored 0, which is also the default when no choice was saved, keeps the original
            // sprite for that cake type.
            int chooseNo = PlayerPrefs.GetInt("ChooseMadeCake" + cakeName, 0);
            if (chooseNo == 0)
                continue;

            // The picture is added as a sibling at the same depth, position, scale and name. It
            // uses a bottom pivot and a fixed 494 by 536 size, and the original sprite is then
            // hidden.
            UI2DSprite madeCakeSprite = NGUITools.AddWidget<UI2DSprite>(cakeObj.transform.parent.gameObject, cakeSprite.depth);
            madeCakeSprite.sprite2D = CandyUtils.GetSprite("CakePic_" + cakeName + chooseNo);
            madeCakeSprite.pivot = UIWidget.Pivot.Bottom;
            madeCakeSprite.transform.localPosition = cakeObj.transform.localPosition;
            madeCakeSprite.transform.localScale = cakeObj.transform.localScale;
            madeCakeSprite.width = 494;
            madeCakeSprite.height = 536;
            madeCakeSprite.name = cakeObj.name;

            cakeObj.SetActive(false);
        }
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        // The candy walks with a looping walk animation and walk sound; both are replaced or
        // stopped when the walk ends.
        candySk.state.SetAnimation(0, "aniDishwalk", true);
        Common.PlaySoundEffect("Common:walk", 0f, true, 1f, false, null);
        // Captured here so the nested callbacks below can read the birthday flag.
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        GameObject endPosObj = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), "candyEndPos");
        Sequence candyMoveToCakeTween = DOTween.Sequence();
        // A two-second linear move to the world position of candyEndPos.
        candyMoveToCakeTween.Append(mCandyGo.transform.DOMove(endPosObj.transform.position, 2f).SetEase(Ease.Linear));
        candyMoveToCakeTween.AppendCallback(() =>
        {
            candySk.state.SetAnimation(0, "aniIdle", true);
            Common.StopSoundEffect("Common:walk");
            // The cake is moved from the dish to the table anchor. NGUI is told its parent changed
            // so its widgets find their panel again.
            GameObject cakeFinalPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("frontLayer"), "cakeFinalPos");
            mCakeGo.transform.parent = cakeFinalPos.transform;
            NGUITools.MarkParentAsChanged(mCakeGo);
            // The sorting orders are set again after the move, as in InitCake: panels at 221 and
            // particles at 222, so the particles draw above the cake.
            UIPanel[] cakePanels = mCakeGo.GetComponentsInChildren<UIPanel>();
            foreach (UIPanel cakePanel in cakePanels)
            {
                cakePanel.sortingOrder = 221;
            }
            ParticleSystem[] cakePars = mCakeGo.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem cakePar in cakePars)
            {
                cakePar.GetComponent<Renderer>().sortingOrder = 222;
            }

            // The candy waits half a second, faces the other way, walks for three seconds back to
            // the position saved in InitCandy, and is then destroyed. This runs at the same time
            // as the cake jump below.
            Sequence candyMoveBackTween = DOTween.Sequence();
            candyMoveBackTween.AppendInterval(0.5f);
            candyMoveBackTween.AppendCallback(() =>
            {
                candySk.state.SetAnimation(0, "aniWalk", true);
                candySk.skeleton.flipX = true;
            });
            candyMoveBackTween.Append(mCandyGo.transform.DOMove(DataManagerShortcuts.GetSavedPositon(mCandyGo), 3f));
            candyMoveBackTween.OnComplete(() =>
            {
                Object.Destroy(mCandyGo);
                Common.StopSoundEffect("Common:walk");
            });

            // One jump, 1 unit high and lasting half a second, onto the local origin of the table
            // anchor.
            mCakeGo.transform.DOLocalJump(Vector3.zero, 1f, 1, 0.5f).OnComplete(() =>
            {
                Common.PlaySoundEffect("P007:sfx_01");
                // On birthday games the banner appears at once, and the next step waits for the
                // full length of the happy animation.
                if (gameInfo.isBirthDay)
                {
                    mBirthDayGo.SetActive(true);
                    TrackEntry entry = mMainNpcSk.state.SetAnimation(0, "aniHappy", false);
                    mMainNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
                    float duration = entry.animation.duration;
                    Sequence sequnce = DOTween.Sequence();
                    sequnce.AppendInterval(duration);
                    sequnce.AppendCallback(() =>
                    {
                        // A cake with a candle needs a tap first, which the failed-eat branch of
                        // OnEatClick treats as blowing the candle out. Without a candle, the
                        // guests come in right away.
                        if (mCakeBase.CheckHaveCandle())
                        {
                            mEatCollider.SetActive(true);
                            PlayFingerClickTip();
                        }
                        else
                        {
                            ShowBirthDayNpc();
                        }
                    });

                    // The sound key comes from the NPC's parent object name with its first letter
                    // capitalised, so a parent named "wolf" gives "Wolf:happy". The name must have
                    // at least one character.
                    string modelName = mMainNpcGo.transform.parent.gameObject.name;
                    string npcType = modelName.Substring(0, 1).ToUpper() + modelName.Substring(1);
                    Common.StopSoundEffect(npcType + ":eat");
                    Common.PlaySoundEffect(npcType + ":happy");
                    Common.PlaySoundEffect("P005:sfx_12");
                }
                else
                {
                    // Outside birthdays, tapping is allowed once the happy animation ends.
                    TrackEntry entry = mMainNpcSk.state.SetAnimation(0, "aniHappy", false);
                    mMainNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
                    Sequence sequnce = DOTween.Sequence();
                    sequnce.AppendInterval(entry.animation.duration);
                    sequnce.AppendCallback(() =>
                    {
                        mEatCollider.SetActive(true);
                        PlayFingerClickTip();
                    });
                    string modelName = mMainNpcGo.transform.parent.gameObject.name;
                    string npcType = modelName.Substring(0, 1).ToUpper() + modelName.Substring(1);
                    Common.StopSoundEffect(npcType + ":eat");
                    Common.PlaySoundEffect(npcType + ":happy");
                }
            }).SetEase(Ease.Linear);
        });
    }

    private void InitMask()
    {
        // The collider is found and wired once, then hidden until the cake has landed.
        mEatCollider = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("frontLayer"), "EatCollider");
        mEatCollider.AddComponent<NGUIEventDelegate>().OnTouchBegin += OnEatClick;
        mEatCollider.SetActive(false);
    }

    //初始化蛋糕
    private void InitCake()
    {
        // The cake is loaded under the candy dish so it travels with the candy's walk. Its sorting
        // orders put it above the NPCs at 110 to 120.
        mCakeGo = CakeBase.LoadCake(GetPageNum(), mCandyDishGo);
        mCakeBase = mCakeGo.GetComponent<CakeBase>();
        UIPanel[] cakePanels = mCakeGo.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel cakePanel in cakePanels)
        {
            cakePanel.sortingOrder = 221;
        }
        ParticleSystem[] cakePars = mCakeGo.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem cakePar in cakePars)
        {
            cakePar.GetComponent<Renderer>().sortingOrder = 222;
        }
    }

    //初始化糖果狗
    private void InitCandy()
    {
        mCandyGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), "candy");
        candySk = mCandyGo.GetComponent<SkeletonAnimation>();
        // Records the start position that the walk-back tween in OnFinishLoading returns to.
        DataManagerShortcuts.SaveCurrentPosition(mCandyGo);
    }

    //初始化npc
    private void InitMainNpc()
    {
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        NpcBase.ModelName modelName = gameInfo.npcName;
        string npcPathStr = NpcBase.GetModelNameStr(modelName);

        // The NPC prefab is placed under the middleLayer child named after the model. Its parent's
        // name is what later builds the NPC's sound keys.
        GameObject parentGameObj = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), npcPathStr);
        mMainNpcGo = WJUtils.InstantiatePrefab("Spine/npc/Perfabs/" + npcPathStr + "Animation", parentGameObj);
        mMainNpcGo.ResetTransform();
        mMainNpcSk = mMainNpcGo.GetComponent<SkeletonAnimation>();
        mMainNpcSk.AnimationState.SetAnimation(0, "aniIdle", true);
        
        // Birthday guests start at order 110 and count up, so the main NPC uses 120.
        mMainNpcGo.GetComponent<MeshRenderer>().sortingOrder = 120;
    }

    //初始化背后效果
    private void InitBgEffect()
    {
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        PageNumber page = gameInfo.gameNumber;
        GameObject effectParentObj = GameObject.Find("bgPanel/effectLayer");
        // Each of the six pages builds its own effect prefab from that game's recorded choices.
        // The page must be one of these, because the lines after the switch read from mBgEffectGo.
        switch (page)
        {
            case PageNumber.P001:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/CreamCakeEffect", effectParentObj);
                mBgEffectGo.ResetTransform();
                List<List<int>> creamList = gameInfo.p906_creamInfo;
                GameObject effectParticleLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "partcleLayer");

                // Sets up three cream lines. A layer with no entry in the cake position list uses
                // the last value of the first cream list. Otherwise it uses the last value of its
                // own list, or 0 when that list is empty. A 0 hides the line.
                for (int i = 1; i <= 3; i++)
                {
                    GameObject effectLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "effect" + i);
                    UISprite sprite = effectLayerObj.GetComponent<UISprite>();
                    int num = 0;
                    if (!gameInfo.p907_cakeLocalPositionList.ContainsKey(i))
                    {
                        num = creamList[0][creamList[0].Count - 1];
                    }
                    else
                    {
                        List<int> tempCreamList = creamList[i - 1];
                        if (tempCreamList.Count > 0)
                        {
                            num = tempCreamList[tempCreamList.Count - 1];
                        }
                    }
                    if (num == 0)
                    {
                        sprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        sprite.spriteName = "creamcakeline" + num;
                    }
                }

                // One particle prefab per shape, so the shape list needs at least three entries.
                for (int i = 0; i < 3; i++)
                {
                    GameObject parGameObj = WJUtils.InstantiatePrefab("Particles/P911_creamcake" + gameInfo.p903_shapeNoList[i], effectParticleLayerObj);
                    parGameObj.ResetTransform();
                }
                break;
            case PageNumber.P002:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/MacaronEffect", effectParentObj);
                mBgEffectGo.ResetTransform();

                // The twelve sugar slots fall into groups of four, so (i - 1) / 4 maps 1 to 4 to
                // group 0, 5 to 8 to group 1, and 9 to 12 to group 2. Each slot takes its sugar
                // sprite and shape particle from its group.
                for (int i = 1; i <= 12; i++)
                {
                    GameObject sugarLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "sugar" + i);
                    UISprite sugarSprite = sugarLayerObj.GetComponent<UISprite>();
                    int index = (i - 1) / 4;
                    sugarSprite.spriteName = "sugar" + gameInfo.p914_macaronSugarList[index];
                    WJUtils.InstantiatePrefab("Particles/P911_macaron" + gameInfo.p903_shapeNoList[index], sugarLayerObj);
                }

                for (int i = 1; i <= 3; i++)
                {
                    GameObject effectLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "effect" + i);
                    UISprite sprite = effectLayerObj.GetComponent<UISprite>();
                    sprite.spriteName = "macaronline" + gameInfo.p913_macaronCreamList[i - 1];
                }
                break;
            case PageNumber.P003:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/DollCakeEffect", effectParentObj);
                mBgEffectGo.ResetTransform();
                int shapeNo = gameInfo.p903_shapeNoList[0];
                // A cake is loaded under dollcake1, and NGUITools.AddChild then places a copy of
                // it under dollcake2, so two cakes show.
                GameObject cakeObj1 = CakeBase.LoadCake(PageNumber.P911, WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "dollcake1"));
                NGUITools.AddChild(WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "dollcake2"), cakeObj1);

                UISprite bgSprite = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "effect1").GetComponent<UISprite>();
                // The background takes the last recorded cream value.
                bgSprite.spriteName = "creambg" + gameInfo.p917_creamInfo[gameInfo.p917_creamInfo.Count - 1];
                break;
            case PageNumber.P004:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/CakeRollEffect", effectParentObj);
                mBgEffectGo.ResetTransform();
                UITexture imgTxture = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "image").GetComponent<UITexture>();
                // Shows the cream texture the player drew.
                imgTxture.mainTexture = gameInfo.p918_drawCreamTexture;
                GameObject cakeRollObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "cakeLayer");
                break;
            case PageNumber.P005:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/CupCakeEffect", effectParentObj);
                mBgEffectGo.ResetTransform();
                List<int> cupNoInfo = gameInfo.p903_shapeNoList;
                for (int i = 0; i < 3; i++)
                {
                    GameObject cupLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "cupLayer" + (i + 1));
                    UISprite[] cupSprites = cupLayerObj.GetComponentsInChildren<UISprite>();
                    foreach (UISprite cupSprite in cupSprites)
                    {
                        cupSprite.spriteName = "cup" + cupNoInfo[i] + "B";
                    }
                    GameObject creamLayerObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "cream" + (i + 1));
                    UISprite creamSprite = creamLayerObj.GetComponent<UISprite>();
                    // The cream number is padded to two digits, so 3 becomes "cream03".
                    creamSprite.spriteName = string.Format("cream{0:00}", gameInfo.p922_cupCakeCreamList[i]);
                }
                break;
            case PageNumber.P006:
                mBgEffectGo = WJUtils.InstantiatePrefab("UI/Game/CakegameStep/P911_Eating/Prefabs/TartEffect", effectParentObj);
                mBgEffectGo.ResetTransform();
                UI2DSprite jamSprite = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "jam").GetComponent<UI2DSprite>();
                // The jam picture is loaded by number from Resources.
                jamSprite.sprite2D = Resources.Load<Sprite>("UI/Game/CakegameStep/P911_Eating/Jams/jambg" + gameInfo.p925_jamNo);
                GameObject parentObj = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "partcleLayer");
                break;
        }
        // Every effect prefab must contain cake1 and cake2, and the flour color list needs at
        // least two entries.
        List<Color32> cakeColors = CakeBase.GetCakeColorByFlourColorNo(gameInfo.p901_colorFlourNo);

        UISprite cake1Sprite = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "cake1").GetComponent<UISprite>();
        cake1Sprite.color = cakeColors[0];
        UISprite cake2Sprite = WJUtils.FindGameObjectByNameInAllChildren(mBgEffectGo, "cake2").GetComponent<UISprite>();
        cake2Sprite.color = cakeColors[1];

        // Kept hidden until OnEatClick sees the cake finished.
        mBgEffectGo.SetActive(false);
    }

    //点击吃事件监听
    private void OnEatClick(NGUIEventDelegate sender)
    {
        // Every tap stops the hint and hides the collider first. Each branch then decides whether
        // and when to show them again.
        StopFingerClickTip();
        bool isSuc = mCakeBase.DoEat();
        mEatCollider.SetActive(false);
        // A successful bite plays eat02, then loops eat01. The eat sound starts at once, and the
        // next step waits for the length of eat02.
        if (isSuc)
        {
            TrackEntry entry = mMainNpcSk.AnimationState.SetAnimation(0, "aniEat02", false);
            mMainNpcSk.AnimationState.AddAnimation(0, "aniEat01", true, 0f);
            Sequence sequnce = DOTween.Sequence();
            sequnce.AppendInterval(entry.animation.duration);
            sequnce.AppendCallback(() =>
            {
                if (!mCakeBase.IsFinishEating())
                {
                    mEatCollider.SetActive(true);
                    PlayFingerClickTip();
                }
                else
                {
                    // On the last bite the background effect appears and the collider comes back
                    // at once. The next button appears two seconds later, and a tap after that
                    // ends the game through the third branch below.
                    mBgEffectGo.SetActive(true);
                    mMainNpcSk.AnimationState.SetAnimation(0, "aniHappy", false);
                    mMainNpcSk.AnimationState.AddAnimation(0, "aniIdle", true, 0f);
                    mEatCollider.SetActive(true);
                    Sequence seq = DOTween.Sequence();
                    seq.AppendInterval(2f);
                    seq.OnComplete(() =>
                    {
                        ShowNextBtn();
                    });
                    string modelName = mMainNpcGo.transform.parent.gameObject.name;
                    string npcType = modelName.Substring(0, 1).ToUpper() + modelName.Substring(1);
                    Common.StopSoundEffect(npcType + ":eat");
                    Common.PlaySoundEffect(npcType + ":happy");
                    Common.PlayBackground("BGM:bgm9");
                }
            });
            string modelName = mMainNpcGo.transform.parent.gameObject.name;
            string npcType = modelName.Substring(0, 1).ToUpper() + modelName.Substring(1);
            Common.PlaySoundEffect(npcType + ":eat");
        }
        else if (!mCakeBase.IsFinishEating() && !isSuc)
        {
            TrackEntry entry = mMainNpcSk.AnimationState.SetAnimation(0, "aniBlow", false);
            mMainNpcSk.AnimationState.AddAnimation(0, "aniIdle", true, 0f);
            Sequence sequnce = DOTween.Sequence();
            sequnce.AppendInterval(entry.animation.duration);
            if (GameManager.Instance.GetCurrentMiniGameInfo().isBirthDay)
            {
                sequnce.AppendInterval(1f);
                sequnce.AppendCallback(() =>
                {
                    ShowBirthDayNpc();
                });
            }
            else
            {
                sequnce.AppendCallback(() =>
                {
                    mEatCollider.SetActive(true);
                    PlayFingerClickTip();
                });
            }
        }
        else if (mCakeBase.IsFinishEating() && mNextBtn.activeSelf)
        {
            HideNextBtn();
            FinishTheGame();
        }
    }

    //初始化生日派对的客人
    private void InitBirthDayNpc()
    {
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        bool isBirthDay = gameInfo.isBirthDay;
        if (isBirthDay)
        {
            mNpcLeftRoot = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), "npcLeftRoot");
            mNpcRightRoot = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), "npcRightRoot");
            NpcBase.ModelName modelName = gameInfo.npcName;

            List<NpcBase.ModelName> leftModelNames = new List<NpcBase.ModelName>();
            // Every model except the main NPC, the enum value 0 and Candy becomes a guest. The
            // guests are shuffled and placed at pos1, pos2 and so on, so the scene needs one slot
            // per guest.
            foreach (NpcBase.ModelName val in System.Enum.GetValues(typeof(NpcBase.ModelName)))
            {
                if (val != modelName && val != 0 && val != NpcBase.ModelName.Candy)
                {
                    leftModelNames.Add(val);
                }
            }
            CandyUtils.Reshuffle(leftModelNames);
            for (int i = 0; i < leftModelNames.Count; i++)
            {
                GameObject objPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("middleLayer"), "pos" + (i + 1));
                string npcPathStr = NpcBase.GetModelNameStr(leftModelNames[i]);
                GameObject npcGo = WJUtils.InstantiatePrefab("Spine/npc/Perfabs/" + npcPathStr + "Animation", objPos);
                npcGo.ResetTransform();
                SkeletonAnimation npcSke = npcGo.GetComponent<SkeletonAnimation>();
                npcSke.AnimationState.SetAnimation(0, "aniDance01", true);
                // The first three guests are mirrored with a negative x scale, and each guest
                // sorts one step higher than the one before.
                if (i < 3)
                {
                    npcGo.transform.localScale = new Vector3(-1, 1, 1);
                }
                npcGo.GetComponent<MeshRenderer>().sortingOrder = 110 + i;
            }


            mBirthDayGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("frontLayer"), "bithday");
            // The banner sprite is picked by the current language.
            mBirthDayGo.GetComponent<UISprite>().spriteName = CandyUtils.GetSpriteNameByLang("happybrithday");
        }
    }

    private void ShowBirthDayNpc()
    {
        // The guest roots slide to their local origin over one second. Tapping resumes one second
        // later, and seven happy sounds play together.
        mNpcLeftRoot.transform.DOLocalMove(Vector3.zero, 1f);
        mNpcRightRoot.transform.DOLocalMove(Vector3.zero, 1f);
        mMainNpcSk.state.SetAnimation(0, "aniHappy", false);
        mMainNpcSk.state.AddAnimation(0, "aniEat01", true, 0f);
        Sequence sequnce = DOTween.Sequence();
        sequnce.AppendInterval(1f);
        sequnce.AppendCallback(() =>
        {
            mEatCollider.SetActive(true);
            PlayFingerClickTip();
        });
        Common.PlaySoundEffect("Vampire:happy");
        Common.PlaySoundEffect("Boy:happy");
        Common.PlaySoundEffect("Wolf:happy");
        Common.PlaySoundEffect("Primitive:happy");
        Common.PlaySoundEffect("Zombie:happy");
        Common.PlaySoundEffect("Dragon:happy");
        Common.PlaySoundEffect("Alien:happy");
    }

    //点击下一步按钮
    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();
        FinishTheGame();
    }

    //展示游戏结束时的效果
    private void FinishTheGame()
    {
        mBgEffectGo.GetComponent<Animator>().Play("CakeOut");
        ShowWantBubble();
        mGameMenu.SetActive(false);
        mEatCollider.SetActive(false);
        SetSceneTouchEnable(false);

        mHeartUIGo.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            // Hearts: 1 with no current model or a different page, 2 when the page matches, 3 when
            // the want is met, and 5 on a birthday model. A bonus day doubles the count, so a
            // birthday on a bonus day gives 10.
            int heartNum = 1;
            GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
            GameManager.ModelInfo modelInfo = GameManager.Instance.mCurrentModelInfo;
            if (modelInfo == null)
            {
                heartNum = 1;
            }
            else if (gameInfo.gameNumber != modelInfo.pageNumber)
            {
                heartNum = 1;
            }
            else
            {
                heartNum = 2;
                bool check = GameManager.Instance.CheckIsGetWantData(modelInfo.wantDataDic);
                if (check)
                {
                    heartNum = 3;
                }
                if (modelInfo.isBirthDay)
                {
                    heartNum = 5;
                }
            }
            GameManager.DayInfo dayInfo = GameManager.Instance.GetDayInfo();
            if (dayInfo.isBounsDay)
            {
                heartNum = heartNum * 2;
            }
            Sequence subSeq = DOTween.Sequence();
            subSeq.AppendInterval(0.5f);
            subSeq.AppendCallback(() =>
            {
                LevelUI ui = mHeartUIGo.GetComponent<LevelUI>();
                // Hearts fly from the cake's world position. The returned delay times the
                // bubble-out, and the scene change follows one second later.
                float moveDelay = ui.AddHeart(mCakeGo.transform.position, heartNum);
                Sequence flyHeartSeq = DOTween.Sequence();
                flyHeartSeq.AppendInterval(moveDelay);
                flyHeartSeq.AppendCallback(() =>
                {
                    if (mBubbleGo)
                    {
                        mBubbleGo.GetComponent<Animator>().Play("BubbleOut");
                    }
                });
                flyHeartSeq.AppendInterval(1f);
                flyHeartSeq.AppendCallback(() =>
                {
                    GameManager.ModelInfo modelInfo2 = GameManager.Instance.mCurrentModelInfo;
                    if (modelInfo2 != null)
                    {
                        // A model order is marked finished only when one exists.
                        modelInfo2.modelState = GameManager.ModelState.Finish;
                        GameManager.Instance.FinishGame();
                        UmengGameFinish();
                    }
                    // The first finish sets the first flag, the second finish sets the second
                    // flag, and later finishes change neither.
                    if (PlayerPrefs.GetInt("firstFinishGame", 0) == 0)
                    {
                        PlayerPrefs.SetInt("firstFinishGame", 1);
                    }
                    else if (PlayerPrefs.GetInt("secondFinishGame", 0) == 0)
                    {
                        PlayerPrefs.SetInt("secondFinishGame", 1);
                    }
                    GotoScene(GameManager.Instance.GetSceneName(PageNumber.P101), "P251_Loading");
                });
            });
        });
    }
    #region 处理爱心UI

    private void InitHeartUI()
    {
        // Looks up the heart layer that FinishTheGame shows and adds hearts to.
        mHeartUIGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "LevelUILayer");
        LevelUI ui = mHeartUIGo.GetComponent<LevelUI>();
    }
    #endregion

    #region 处理客人想法气泡
    private void ShowWantBubble()
    {
        // No bubble appears without a current model, on a birthday game, or when the model asked
        // for another page; the NPC just looks sad, then idles.
        bool isHave = true;
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        if (GameManager.Instance.mCurrentModelInfo == null)
        {
            isHave = false;
        }
        else if (gameInfo.isBirthDay || GameManager.Instance.mCurrentModelInfo.pageNumber != gameInfo.gameNumber)
        {
            isHave = false;
        }
        if (!isHave)
        {
            mMainNpcSk.state.SetAnimation(0, "aniSad", false);
            mMainNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
            return;
        }

        GameObject bubbleParentGo = WJUtils.FindGameObjectByNameInAllChildren(mMainNpcGo, "bubble01");
        Vector3 bbScale = bubbleParentGo.transform.lossyScale;
        Vector3 npcScale = mMainNpcGo.transform.lossyScale;
        // Scales the bubble anchor by the NPC's x scale divided by the anchor's, times 0.0125.
        // Example: an NPC x scale of 0.5 and an anchor x scale of 0.02 give a factor of 25 ×
        // 0.0125 = 0.3125.
        bubbleParentGo.transform.localScale = npcScale.x / bbScale.x * bubbleParentGo.transform.localScale * 0.025f * 0.5f;
        mBubbleGo = WJUtils.InstantiatePrefab("UI/Game/P101_MainUI/Prefabs/eatingbubble", bubbleParentGo);
        mBubbleGo.ResetTransform();

        UISprite iconSprite = WJUtils.FindGameObjectByName(mBubbleGo, "icon").GetComponent<UISprite>();
        GameObject correctGo = WJUtils.FindGameObjectByName(mBubbleGo, "correct");
        // The icon shows the first key in the model's want dictionary and its value, so the
        // dictionary needs at least one entry.
        List<PageNumber> keys = new List<PageNumber>(GameManager.Instance.mCurrentModelInfo.wantDataDic.Keys);
        int value = 0;
        GameManager.Instance.mCurrentModelInfo.wantDataDic.TryGetValue(keys[0], out value);
        iconSprite.spriteName = GameManager.Instance.GetWantSpriteName(gameInfo.gameNumber, keys[0], value);
        iconSprite.MakePixelPerfect();
        // A met want shows the check mark and plays happy; otherwise the NPC plays sad. Both then
        // loop eat01.
        if (GameManager.Instance.CheckIsGetWantData(GameManager.Instance.mCurrentModelInfo.wantDataDic))
        {
            correctGo.SetActive(true);
            mMainNpcSk.state.SetAnimation(0, "aniHappy", false);
            mMainNpcSk.state.AddAnimation(0, "aniEat01", true, 0f);
            string modelName = mMainNpcGo.transform.parent.gameObject.name;
            string npcType = modelName.Substring(0, 1).ToUpper() + modelName.Substring(1);
            Common.StopSoundEffect(npcType + ":eat");
            Common.PlaySoundEffect(npcType + ":happy");
        }
        else
        {
            correctGo.SetActive(false);
            mMainNpcSk.state.SetAnimation(0, "aniSad", false);
            mMainNpcSk.state.AddAnimation(0, "aniEat01", true, 0f);
        }
    }
    #endregion

    public void PlayFingerClickTip()
    {
        if (fingerClickTipGo == null)
        {
            // Setting the parent keeps the world transform, so the prefab's local scale is saved
            // and put back. Sorting order 400 keeps the hint above the cake.
            fingerClickTipGo = WJUtils.InstantiatePrefab("UI/Tip/FingerClickTip");
            Vector3 savedScale = fingerClickTipGo.transform.localScale;
            fingerClickTipGo.transform.parent = GameObject.Find("frontLayer").transform;
            fingerClickTipGo.transform.localScale = savedScale;
            fingerClickTipGo.GetComponent<MeshRenderer>().sortingOrder = 400;
        }
        FingerClickTip tip = fingerClickTipGo.GetComponent<FingerClickTip>();
        // Waits one second, then repeats every three seconds until StopFingerClickTip runs,
        // pointing at the cake's decopos child.
        tip.startDelay = 1f;
        tip.restartDelay = 3f;
        tip.repeatForver = true;
        Vector3 dishCakePos = WJUtils.FindGameObjectByNameInAllChildren(mCakeBase.gameObject, "decopos").transform.position;
        tip.clickPos = dishCakePos;
        tip.PlayClickTip();
    }

    private void StopFingerClickTip()
    {
        // Does nothing if the hint was never created.
        if (fingerClickTipGo != null)
        {
            FingerClickTip tip = fingerClickTipGo.GetComponent<FingerClickTip>();
            tip.StopClickTip();
        }
    }

}

/*
 * Runs the decorating steps of a cake mini-game scene and its finish. On wake it loads the cake
 * under bgPanel's cakePos, and once loading ends it shows the module the GameManager reports as
 * current. ShowNextStep does one of three things: shows the next step in this scene, loads another
 * scene, or, at P911 in a match game, loads the P105 scene. Step P910 moves the cake, and
 * DoSnapshotCake then captures it without the UI layer and calls OnNotifySnapshotAfter, where
 * CheckUnlockRecipe compares the player's recorded choices against five fixed recipes per game
 * number. GameBubble is a separate NGUI icon bubble with lock and birthday badges, animated show
 * and hide, and one click callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for scenes that host a cake. The value of GetPageNum chooses the cake loaded, and it is
/// compared with the module scene to decide whether the next step can be shown without a scene
/// change.
/// </summary>
public abstract class GameBase : PBase
{
    /// <summary>
    /// Script of the step on screen. OnClickNextButton calls StepFinishStart on it. It is set by
    /// the P908 and P909 steps and by the finish layer.
    /// </summary>
    protected SubStepBase mCurrentSubStepScript;
    /// <summary>
    /// Last step passed to ShowStep. It is recorded even for step numbers the switch does nothing
    /// for.
    /// </summary>
    protected PageNumber mCurrentStepNumber;

    protected Texture2D mLastNoMaskTexture;
    /// <summary>
    /// Cake instance created by InitCake, and its CakeBase component. CheckUnlockRecipe reads the
    /// cake name from it, and DoSnapshotCake searches it for the dish shadow.
    /// </summary>
    protected GameObject mCakeGo;
    protected CakeBase mCakeBase;

    protected GameBase()
    {
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        // The cake is loaded in SuperAwake, so it already exists when OnFinishLoading shows the
        // first step that looks it up.
        InitCake();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        // Shows the module number stored in the current MiniGameInfo, so entering the scene starts
        // at whatever module the GameManager holds.
        ShowStep(Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().currentModuleNumber);
    }

    private void InitCake()
    {
        // LoadCake gets this scene's page number and the cakePos object under bgPanel. The P910
        // step later tweens that same cakePos.
        mCakeGo = CakeBase.LoadCake(GetPageNum(), WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakePos"));
        mCakeBase = mCakeGo.GetComponent<CakeBase>();
    }

    public void ShowNextStep()
    {
        // curGameInfo is read only for its isMatch flag. The scene value decides between showing
        // the step here and loading a scene.
        GameManager.MiniGameInfo curGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        PageNumber nextStep = Singleton<GameManager>.Instance.GetNextModule();
        PageNumber scene = Singleton<GameManager>.Instance.GetCurrentModuleScene();

        // In a match game, reaching P911 leaves this flow. It loads the P105 scene through
        // P251_Loading with a 1f argument and skips the scene comparison below.
        if (nextStep == PageNumber.P911 && curGameInfo.isMatch)
        {
            LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P105), "P251_Loading", 1f);
            return;
        }

        // Same scene: the next step is activated in place. Otherwise the whole scene is loaded
        // through LoadingWhiteScene with 0f, and that scene's own startup shows the step.
        if (scene == GetPageNum())
        {
            ShowStep(nextStep);
        }
        else
        {
            string gotoSceneName = Singleton<GameManager>.Instance.GetSceneName(scene);
            LoadingScene.GotoScene(gotoSceneName, "LoadingWhiteScene", 0f);
        }


        GameManager.MiniGameInfo tempInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
    }

    /// <summary>
    /// Turns on the UI layer for one step and records the step. P908 and P909 set
    /// mCurrentSubStepScript, while P910 only starts the cake move that ends in the snapshot.
    /// </summary>
    private void ShowStep(PageNumber step)
    {
        switch (step)
        {
            case PageNumber.P908:
                {
                    // Layers are found by name under UI Root on every call. If P908_PowderLayer is
                    // not found, the whole case is skipped, voice line included.
                    GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "P908_PowderLayer");
                    if (go != null)
                    {
                        go.SetActive(true);
                        // P908Powder is added only when the layer has none yet, so showing the
                        // step again does not stack a second copy of the component.
                        if (go.GetComponent<P908Powder>() == null)
                        {
                            mCurrentSubStepScript = go.AddComponent<P908Powder>();
                        }

                        // The cake is found by type in the scene, not through mCakeBase. Its
                        // PowderLayer child and its powder sprite become the PowderBottles target.
                        // With no PowderLayer child the target is left unchanged.
                        GameObject cake = FindObjectOfType<CakeBase>().gameObject;
                        Transform child = HfUtils.GetChildByName(cake.transform, "PowderLayer");
                        if (child != null)
                        {
                            go.GetComponent<PowderBottles>().ChangeTargetCake(child.gameObject, cake.GetComponent<CakeBase>().GetCanPowderSprite());
                        }

                        //语音
                        Common.PlaySoundEffect("Candy:p001_vo08");
                    }
                    break;
                }

            case PageNumber.P909:
                {
                    GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "P909_DecoLayer");
                    go.SetActive(true);
                    // The deco script is read from the layer, not added, so P909Deco has to be on
                    // that object already.
                    mCurrentSubStepScript = go.GetComponent<P909Deco>();
                }
                break;

            case PageNumber.P910:
                {
                    // cakePos is the object handed to LoadCake in InitCake. finalCakePos only
                    // supplies the world position it is tweened to.
                    GameObject cakePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakePos");
                    GameObject fianlCakePosGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "finalCakePos");

                    // The tween takes 0.5 seconds. Ads are hidden and the snapshot is started only
                    // in OnComplete, so the capture is taken with the cake at its final position.
                    cakePosGo.transform.DOMove(fianlCakePosGo.transform.position, 0.5f).OnComplete(delegate ()
                    {
                        WJUtils.HideAds();

                        DoSnapshotCake();
                    });
                }
                break;

            default:
                break;
        }

        mCurrentStepNumber = step;
    }

    protected override void OnNotifySnapshotBefore()
    {
        base.OnNotifySnapshotBefore();
    }

    /// <summary>
    /// Runs at the end of the snapshot callback. It restores the game menu, then shows FinishLayer2
    /// when a recipe was unlocked and FinishLayer1 otherwise.
    /// </summary>
    protected override void OnNotifySnapshotAfter()
    {
        base.OnNotifySnapshotAfter();

        if (mGameMenu)
        {
            mGameMenu.SetActive(true);
        }

        // CheckUnlockRecipe calls UnlockDefaultRecipe as a side effect, so each call here can
        // unlock at most one recipe.
        bool unlock = CheckUnlockRecipe();
        GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), unlock ? "FinishLayer2" : "FinishLayer1");
        go.SetActive(true);
        // The finish layer's P910Finish becomes the current step script, so the next button click
        // is passed to it.
        mCurrentSubStepScript = go.GetComponent<P910Finish>();
    }

    protected override void OnNotifySnapshotClose()
    {
        // Only releases the last screenshot; the base implementation is not called here.
        WJUtils.ReleaseLastScreenshot();
    }

    /// <summary>
    /// Captures the cake with the UI hidden, then runs all remaining work, including
    /// OnNotifySnapshotAfter, inside the watermark callback.
    /// </summary>
    protected void DoSnapshotCake()
    {
        OnNotifySnapshotBefore();
        // Culling mask of every layer but UI: 1 << layer sets only the UI bit and ~ inverts it.
        // For example, if UI is layer 5 the mask is ~32, which is every bit except bit 5.
        int uiLayerValue = ~(1 << LayerMask.NameToLayer("UI"));
        // The texture is captured before the watermark step and is clipped in place later, inside
        // the callback, through the ref argument.
        Texture2D texture = WJUtils.CaptureScreen(Camera.main, false, uiLayerValue);

        GameObject watermark = WJUtils.FindGameObjectByNameInAllChildren(mSnapshotWaterMark, "WatermarkAnc");
        // Sets a fixed (-60, 30) pixel offset on the watermark anchor before
        // AppendWatermarkTemplate uses mSnapshotWaterMark.
        watermark.GetComponent<UIAnchor>().pixelOffset = new Vector2(-60f, 30f);

        // The finish layer appears only when this callback runs; 0.1f and -10 are passed to
        // AppendWatermarkTemplate as given.
        WJUtils.AppendWatermarkTemplate(mSnapshotWaterMark, delegate (Texture2D tex2d)
        {
            CandyUtils.ClipCaptureTexture(ref texture);

            WJSound2D.PlayEffectOneShot("camera", 1f);
            CaptureFlash();
            mSnapshotWaterMark.SetActive(false);

            //开启匹配
            GameManager.MiniGameInfo gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
            // For a match game the dish shadow is switched off before the transparent-background
            // capture, so the MatchCake picture has no shadow. Nothing here turns the shadow back
            // on.
            if (gameInfo.isMatch)
            {
                GameObject dishGo = WJUtils.FindGameObjectByName(mCakeBase.gameObject, "dishshadow");
                if (dishGo != null)
                {
                    dishGo.SetActive(false);
                }

                CaptureCakePic("MatchCake");
            }

            OnNotifySnapshotAfter();
        }, 0.1f, -10);
    }

    /// <summary>
    /// True only if the first three shape numbers equal needP903Info in order, and each of the
    /// first three cream entries contains the matching needP906Info value. For example, shapes
    /// {2,2,4} with creams containing 4, 4 and 2 match recipe 2. Both lists need at least three
    /// entries, since indexing past the end throws.
    /// </summary>
    private bool MatchP001(ref GameManager.MiniGameInfo gameInfo, List<int> needP903Info, List<int> needP906Info)
    {
        bool ret = true;
        for (int i = 0; i < 3; i++)
        {
            if (gameInfo.p903_shapeNoList[i] != needP903Info[i])
            {
                ret = false;
                break;
            }
        }
        if (ret)
        {
            for (int i = 0; i < 3; i++)
            {
                if (!gameInfo.p906_creamInfo[i].Contains(needP906Info[i]))
                {
                    ret = false;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Compares the flour number exactly, then the first three entries of p903_shapeNoList against
    /// needP912Info and of p914_macaronSugarList against needP914Info, in order. Each check runs
    /// only if the previous one passed.
    /// </summary>
    private bool MatchP002(ref GameManager.MiniGameInfo gameInfo, int needP901Info, List<int> needP912Info, List<int> needP914Info)
    {
        bool ret = true;
        if (gameInfo.p901_colorFlourNo != needP901Info)
        {
            ret = false;
        }
        if (ret)
        {
            for (int i = 0; i < 3; i++)
            {
                if (gameInfo.p903_shapeNoList[i] != needP912Info[i])
                {
                    ret = false;
                    break;
                }
            }
        }
        if (ret)
        {
            for (int i = 0; i < 3; i++)
            {
                if (gameInfo.p914_macaronSugarList[i] != needP914Info[i])
                {
                    ret = false;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// The cloth has to be equal, but the shape and the cream only have to appear somewhere in
    /// their lists, so extra entries or a different order still match.
    /// </summary>
    private bool MatchP003(ref GameManager.MiniGameInfo gameInfo, int needP915Cloth, int needP903Info, int needP917Info)
    {
        bool ret = true;
        if (gameInfo.p915_clothNo != needP915Cloth)
        {
            ret = false;
        }
        if (ret)
        {
            if (!gameInfo.p903_shapeNoList.Contains(needP903Info))
            {
                ret = false;
            }
        }
        if (ret)
        {
            if (!gameInfo.p917_creamInfo.Contains(needP917Info))
            {
                ret = false;
            }
        }

        return ret;
    }

    /// <summary>
    /// Flour has to be equal, and every needP918Info value has to be in the draw-cream list, with
    /// extra creams allowed. Fruits have to be the same multiset. For example, player {4,1} against
    /// need {1,4}: the counts are equal, both sort to {1,4}, so they match.
    /// </summary>
    private bool MatchP004(ref GameManager.MiniGameInfo gameInfo, int needP901Info, List<int> needP918Info, List<int> needP919Info)
    {
        bool ret = true;
        if (gameInfo.p901_colorFlourNo != needP901Info)
        {
            ret = false;
        }
        if (ret)
        {
            foreach (int info in needP918Info)
            {
                if (!gameInfo.p918_drawCreamNoList.Contains(info))
                {
                    ret = false;
                }
            }
        }
        if (ret)
        {
            if (gameInfo.p919_fruitNoList.Count != needP919Info.Count)
            {
                ret = false;
            }
            else
            {
                // Sort reorders both lists in place, so the player's fruit list and the caller's
                // needP919Info stay sorted afterwards.
                gameInfo.p919_fruitNoList.Sort();
                needP919Info.Sort();
                for (int i = 0; i < needP919Info.Count; i++)
                {
                    if (gameInfo.p919_fruitNoList[i] != needP919Info[i])
                    {
                        ret = false;
                        break;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Compares the first three shape and cupcake-cream entries in order. There is no presence-only
    /// matching here, unlike MatchP003.
    /// </summary>
    private bool MatchP005(ref GameManager.MiniGameInfo gameInfo, List<int> needP903Info, List<int> needP922Info)
    {
        bool ret = true;
        for (int i = 0; i < 3; i++)
        {
            if (gameInfo.p903_shapeNoList[i] != needP903Info[i])
            {
                ret = false;
                break;
            }
        }
        if (ret)
        {
            for (int i = 0; i < 3; i++)
            {
                if (gameInfo.p922_cupCakeCreamList[i] != needP922Info[i])
                {
                    ret = false;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Flour and jam have to be equal, while the shape only has to be present in the shape list.
    /// </summary>
    private bool MatchP006(ref GameManager.MiniGameInfo gameInfo, int needP901Info, int needP903Info, int needP925Info)
    {
        bool ret = true;
        if (gameInfo.p901_colorFlourNo != needP901Info)
        {
            ret = false;
        }
        if (ret)
        {
            if (gameInfo.p925_jamNo != needP925Info)
            {
                ret = false;
            }
        }
        if (ret)
        {
            if(!gameInfo.p903_shapeNoList.Contains(needP903Info))
            {
                ret = false;
            }
        }

        return ret;
    }

    /// <summary>
    /// Chooses the recipe table by game number and walks recipes 1 to 5, skipping unlocked ones. It
    /// unlocks the first match and returns true, so a later recipe that also matches waits for
    /// another finish. Game numbers without a case return false.
    /// </summary>
    private bool CheckUnlockRecipe()
    {
        string name = mCakeBase.GetCakeName();
        GameManager.MiniGameInfo gameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        switch (gameInfo.gameNumber)
        {
            case PageNumber.P001:
                // P001 is checked only when exactly three cake positions are recorded. Any other
                // count returns false without trying any recipe.
                if (gameInfo.p907_cakeLocalPositionList.Count == 3)
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                        {
                            // Per recipe number, info1 holds the three required shapes and info2
                            // the three cream values each cream entry must contain.
                            List<int> info1 = null;
                            List<int> info2 = null;
                            if (i == 1)
                            {
                                info1 = new List<int>() { 1, 1, 1 };
                                info2 = new List<int>() { 1, 1, 1 };
                            }
                            else if (i == 2)
                            {
                                info1 = new List<int>() { 2, 2, 4 };
                                info2 = new List<int>() { 4, 4, 2 };
                            }
                            else if (i == 3)
                            {
                                info1 = new List<int>() { 5, 5, 5 };
                                info2 = new List<int>() { 7, 7, 7 };
                            }
                            else if (i == 4)
                            {
                                info1 = new List<int>() { 3, 3, 3 };
                                info2 = new List<int>() { 5, 5, 5 };
                            }
                            else if (i == 5)
                            {
                                info1 = new List<int>() { 6, 6, 6 };
                                info2 = new List<int>() { 8, 8, 8 };
                            }

                            bool ret = MatchP001(ref gameInfo, info1, info2);
                            if (ret)
                            {
                                CakeBase.UnlockDefaultRecipe(name, i);
                                return true;
                            }
                        }
                    }
                }
                return false;
            case PageNumber.P002:
                for (int i = 1; i <= 5; i++)
                {
                    // These are reset on each pass and filled only for recipes that are still
                    // locked, which is the only case in which they are used.
                    int flour = 0;
                    List<int> shape = null;
                    List<int> macaron = null;
                    if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                    {
                        if (i == 1)
                        {
                            flour = 2;
                            shape = new List<int>() { 1, 1, 1 };
                            macaron = new List<int>() { 1, 1, 1 };
                        }
                        else if (i == 2)
                        {
                            flour = 1;
                            shape = new List<int>() { 4, 4, 4 };
                            macaron = new List<int>() { 2, 2, 2 };
                        }
                        else if (i == 3)
                        {
                            flour = 3;
                            shape = new List<int>() { 2, 2, 2 };
                            macaron = new List<int>() { 7, 7, 7 };
                        }
                        else if (i == 4)
                        {
                            flour = 7;
                            shape = new List<int>() { 5, 5, 5 };
                            macaron = new List<int>() { 3, 3, 3 };
                        }
                        else if (i == 5)
                        {
                            flour = 8;
                            shape = new List<int>() { 6, 6, 6 };
                            macaron = new List<int>() { 10, 10, 10 };
                        }

                        // Flour is compared exactly, while shape and macaron are compared in order
                        // against the first three recorded entries.
                        bool ret = MatchP002(ref gameInfo, flour, shape, macaron);
                        if (ret)
                        {
                            CakeBase.UnlockDefaultRecipe(name, i);
                            return true;
                        }
                    }
                }
                break;
            case PageNumber.P003:
                {
                    // Declared outside the loop; each locked recipe overwrites all three values
                    // before MatchP003 is called.
                    int cloth = 0;
                    int shape = 0;
                    int cream = 0;
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                        {
                            if (i == 1)
                            {
                                cloth = 1;
                                shape = 1;
                                cream = 4;
                            }
                            else if (i == 2)
                            {
                                cloth = 2;
                                shape = 4;
                                cream = 1;
                            }
                            else if (i == 3)
                            {
                                cloth = 5;
                                shape = 5;
                                cream = 2;
                            }
                            else if (i == 4)
                            {
                                cloth = 3;
                                shape = 2;
                                cream = 5;
                            }
                            else if (i == 5)
                            {
                                cloth = 8;
                                shape = 6;
                                cream = 8;
                            }

                            bool ret = MatchP003(ref gameInfo, cloth, shape, cream);
                            if (ret)
                            {
                                CakeBase.UnlockDefaultRecipe(name, i);
                                return true;
                            }
                        }
                    }
                    break;
                }

            case PageNumber.P004:
                {
                    int flour = 0;
                    List<int> cream1 = null;
                    List<int> cream2 = null;
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                        {
                            if (i == 1)
                            {
                                flour = 3;
                                cream1 = new List<int>() { 3 };
                                // cream1 lists draw creams that must all be present, and cream2 is
                                // the exact fruit set in any order. For example, recipe 4 needs
                                // flour 6, creams 5 and 6, and exactly the fruits 1 and 6.
                                cream2 = new List<int>() { 1, 4 };
                            }
                            else if (i == 2)
                            {
                                flour = 1;
                                cream1 = new List<int>() { 4 };
                                cream2 = new List<int>() { 2, 3 };
                            }
                            else if (i == 3)
                            {
                                flour = 5;
                                cream1 = new List<int>() { 1 };
                                cream2 = new List<int>() { 4, 5 };
                            }
                            else if (i == 4)
                            {
                                flour = 6;
                                cream1 = new List<int>() { 5, 6 };
                                cream2 = new List<int>() { 1, 6 };
                            }
                            else if (i == 5)
                            {
                                flour = 7;
                                cream1 = new List<int>() { 7 };
                                cream2 = new List<int>() { 5, 7 };
                            }

                            bool ret = MatchP004(ref gameInfo, flour, cream1, cream2);
                            if (ret)
                            {
                                CakeBase.UnlockDefaultRecipe(name, i);
                                return true;
                            }
                        }
                    }

                    break;
                }

            case PageNumber.P005:
                {
                    List<int> shape = null;
                    List<int> cream = null;
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                        {
                            if (i == 1)
                            {
                                shape = new List<int>() { 1, 1, 1 };
                                cream = new List<int>() { 4, 4, 4 };
                            }
                            else if (i == 2)
                            {
                                shape = new List<int>() { 3, 3, 3 };
                                cream = new List<int>() { 3, 3, 3 };
                            }
                            else if (i == 3)
                            {
                                shape = new List<int>() { 4, 4, 4 };
                                cream = new List<int>() { 6, 6, 6 };
                            }
                            else if (i == 4)
                            {
                                shape = new List<int>() { 5, 5, 5 };
                                cream = new List<int>() { 5, 5, 5 };
                            }
                            else if (i == 5)
                            {
                                shape = new List<int>() { 6, 6, 6 };
                                cream = new List<int>() { 10, 10, 10 };
                            }

                            // Shapes and creams are lists of three equal values, and each position
                            // of the recorded lists must equal them.
                            bool ret = MatchP005(ref gameInfo, shape, cream);
                            if (ret)
                            {
                                CakeBase.UnlockDefaultRecipe(name, i);
                                return true;
                            }
                        }
                    }

                    break;
                }

            case PageNumber.P006:
                {
                    int flour = 0;
                    int jam = 0;
                    int shape = 0;
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!CakeBase.IsUnlockDefaultRecipe(name, i))
                        {
                            if (i == 1)
                            {
                                flour = 1;
                                jam = 1;
                                shape = 2;
                            }
                            else if (i == 2)
                            {
                                flour = 4;
                                jam = 2;
                                shape = 4;
                            }
                            else if (i == 3)
                            {
                                flour = 5;
                                jam = 4;
                                shape = 5;
                            }
                            else if (i == 4)
                            {
                                flour = 6;
                                jam = 5;
                                shape = 6;
                            }
                            else if (i == 5)
                            {
                                flour = 7;
                                jam = 6;
                                shape = 7;
                            }

                            // Arguments are passed in MatchP006's order, flour, shape, then jam,
                            // which differs from the order they are assigned above.
                            bool ret = MatchP006(ref gameInfo, flour, shape, jam);
                            if (ret)
                            {
                                CakeBase.UnlockDefaultRecipe(name, i);
                                return true;
                            }
                        }
                    }

                    break;
                }
        }
        return false;
    }



    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();
        // Called after the base handling, so the current step script reacts once the base class
        // has processed the click.
        mCurrentSubStepScript.StepFinishStart();
    }

    /// <summary>
    /// Turns on CaptureCamera under bgPanel and has its recorder capture under the given file name:
    /// cakePic by default, MatchCake for match games. The camera object is left active afterwards.
    /// </summary>
    public void CaptureCakePic(string filename = "cakePic")
    {
        GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "CaptureCamera");
        go.SetActive(true);
        var script = go.GetComponent<TransparentBackgroundScreenshotRecorder>();
        script.fileName = filename;
        script.CaptureScreen();
    }
}

/// <summary>
/// NGUI bubble showing an icon, with lock and birthday child objects and animated show and hide.
/// </summary>
public class GameBubble : MonoBehaviour
{
    public delegate void EventClick();
    public event EventClick OnBubbleClick;

    private UISprite mIconSprite;

    private Animator mBubbleAnimator;

    private GameObject mLockGo;
    private GameObject mBirthDay;

    /// <summary>
    /// Finds the children by name and hides the lock. The same lookups are repeated in SetIconName.
    /// </summary>
    private void Awake()
    {
        mIconSprite = WJUtils.FindGameObjectByName(gameObject, "icon").GetComponent<UISprite>();
        mLockGo = WJUtils.FindGameObjectByName(gameObject, "lock");
        mBirthDay = WJUtils.FindGameObjectByName(gameObject, "birthday");
        mBubbleAnimator = gameObject.GetComponent<Animator>();

        HideLock();
    }

    public void SetAtlas(string atlasPath)
    {
        mIconSprite.atlas = Resources.Load<UIAtlas>(atlasPath);
    }

    public void SetIconName(string name)
    {
        // If Awake has not run yet, mIconSprite is unset, so the lookups and HideLock are done
        // here. This lets SetIconName be called first.
        if ( !mIconSprite )
        {
            mLockGo = WJUtils.FindGameObjectByName(gameObject, "lock");
            mBirthDay = WJUtils.FindGameObjectByName(gameObject, "birthday");
            mBubbleAnimator = gameObject.GetComponent<Animator>();
            mIconSprite = WJUtils.FindGameObjectByName(gameObject, "icon").GetComponent<UISprite>();

            HideLock();
        }

        mIconSprite.spriteName = name;
        // Resizes the sprite to the native size of the newly set sprite.
        mIconSprite.MakePixelPerfect();
    }

    private void OnDisable()
    {
        // Zeroes the scale on disable, so a re-enabled bubble starts at zero scale.
        gameObject.transform.localScale = Vector3.zero;
    }

    public void Show()
    {
        // Activates the object before playing BubbleIn, since the Animator cannot play on an
        // inactive object.
        gameObject.SetActive(true);

        mBubbleAnimator.Play("BubbleIn");

        Common.PlaySoundEffect("P101:sfx_02");
    }

    public void Hide()
    {
        // Only starts BubbleOut. Deactivation is left to AniHideFinish, while HideNoAni
        // deactivates at once with no animation.
        if (gameObject.activeSelf)
            mBubbleAnimator.Play("BubbleOut");
    }

    public void ShowLock()
    {
        mLockGo.SetActive(true);
    }

    public void HideLock()
    {
        mLockGo.SetActive(false);
    }

    public void ShowBirthDay()
    {
        mBirthDay.SetActive(true);
    }

    public void HideBirthDay()
    {
        mBirthDay.SetActive(false);
    }

    public void HideNoAni()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    public void AniHideFinish()
    {
        gameObject.SetActive(false);
    }

    public void SetClickEvent(EventClick param)
    {
        // Assignment replaces any earlier handler. NGUIEventDelegate is added only if the object
        // lacks one.
        OnBubbleClick = param;

        NGUITools.AddMissingComponent<NGUIEventDelegate>(gameObject).OnSingleClick += OnIconClick;
    }

    public void OnIconClick(NGUIEventDelegate sender)
    {
        // Forwards a single click to the stored handler; with no handler set, the click is
        // ignored.
        if (OnBubbleClick != null)
        {
            OnBubbleClick.Invoke();
        }
    }
}

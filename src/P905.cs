/*
 * Runs the baking step of a cake mini-game: the player picks one of two oven tools, the oven and
 * mold animations play, the player solves a small popup puzzle, and then the cakes rise and the
 * page moves on. The puzzle is either turning a knob to a marked angle or typing a shown two-digit
 * number on a keypad. Awake reads the current mini-game into m_CurrentGameName, and Start uses it
 * to show and prepare the matching molds, wire the oven icons and set up both popups. Most timing
 * runs through DOTween sequences with fixed delays, and PlayAnimation is a string-keyed dispatcher
 * whose callbacks are chained to form each stage. State between handlers is kept as user data on
 * scene objects (touch flags, the current knob hint, the chosen tart, saved scales) and in
 * m_SelectedPopup, which OnOvenIconClick sets before PlayAnimation reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class P905 : MainStepBase
{
    /// <summary>
    /// Which mini-game's molds this page shows; InitSceneData leaves the field unchanged for a page
    /// it does not map, so it then keeps its serialized value, NONE by default.
    /// </summary>
    public enum CurrentGameName
    {
        NONE,
        CREAM_CAKE,
        CUP_CAKE,
        DOLL_CAKE,
        CAKE_ROLL,
        MACARON,
        TART
    }
    /// <summary>
    /// When true, InitMolds skips the MiniGameInfo-driven sprite and color setup (tarts fall back
    /// to shape 1) and FinishedCallback does not call GoToNextStep, so the page can be run on its
    /// own.
    /// </summary>
    public bool isDebug;
    public CurrentGameName m_CurrentGameName;
    public Animator m_SceneAnimator;
    public Animator m_MoldsAnimator;
    public GameObject m_SeclectTool;
    /// <summary>
    /// Each entry needs EventListener_NGUI and LockObject components, which InitOvenIconListener
    /// reads; OnOvenIconClick tells the two tools apart by the names icon_borad1Layer and
    /// icon_borad2Layer.
    /// </summary>
    public GameObject[] m_OvenIcon;
    public GameObject m_Popup1;
    public GameObject m_Popup2;

    public GameObject m_Background;
    public GameObject m_MoldLayer;

    public GameObject m_Door1;
    public GameObject m_Door2;

    /// <summary>
    /// The popup chosen by the clicked oven icon; PlayAnimation compares its name with popup1 and
    /// popup2 in the ChangeOven, PopupIn, DoorOpen and DoorClose branches, so it has to be set
    /// before any of those run.
    /// </summary>
    GameObject m_SelectedPopup;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P905;
    }
    // Use this for initialization
    protected override void SuperAwake()
    {
        // The game name is resolved here in Awake because SuperStart's InitMolds picks the mold
        // layout from m_CurrentGameName.
        base.SuperAwake();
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

        //开始动画
        m_SeclectTool.SetActive(true);
        // The tool bar becomes active at once, but clicks stay ignored for 0.5 s; OnOvenIconClick
        // checks this CanTouch flag, which InitOvenIconListener set to false.
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
        {
            DataManagerShortcuts.SaveUserData(m_SeclectTool.gameObject, "CanTouch", true);
        });

        
        // Random.Range with int bounds excludes the upper bound, so randNum is 0 or 1 and each
        // voice line has an even chance.
        int randNum = UnityEngine.Random.Range(0, 2);
        if (randNum % 2 == 0)
        {
            Common.PlaySoundEffect("Candy:p001_vo05");
        }
        else
        {
            Common.PlaySoundEffect("Candy:p005_vo07");
        }
    }


    //初始化
    void InitSceneData()
    {
        GameManager.MiniGameInfo gameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        // Maps the page number of the current mini-game to its mold set; the order differs from
        // the enum, e.g. P002 gives MACARON.
        switch (gameInfo.gameNumber)
        {
            case PageNumber.P001:
                m_CurrentGameName = CurrentGameName.CREAM_CAKE;
                break;
            case PageNumber.P002:
                m_CurrentGameName = CurrentGameName.MACARON;
                break;
            case PageNumber.P003:
                m_CurrentGameName = CurrentGameName.DOLL_CAKE;
                break;
            case PageNumber.P004:
                m_CurrentGameName = CurrentGameName.CAKE_ROLL;
                break;
            case PageNumber.P005:
                m_CurrentGameName = CurrentGameName.CUP_CAKE;
                break;
            case PageNumber.P006:
                m_CurrentGameName = CurrentGameName.TART;
                break;
        }
    }
    /// <summary>
    /// These setups do not depend on each other, but InitMolds needs m_CurrentGameName from
    /// SuperAwake.
    /// </summary>
    void InitGameObjects()
    {
        InitOvenIconListener();
        InitPopup1();
        InitPopup2();
        InitMolds();
    }

    /// <summary>
    /// Dispatches on name with separate if blocks, so an unknown name does nothing and never calls
    /// callback. Each branch starts its visuals and then fires callback after a fixed delay (2 s, 1
    /// s, 1 s, 1.5 s or 3 s) rather than on an animation end event, so the delays have to match the
    /// animator clips and Spine animations.
    /// </summary>
    void PlayAnimation(string name, TweenCallback callback = null)
    {
        if (name == "ChangeOven")
        {
            // Shows the background and door that belong to the chosen popup and hides the other
            // pair.
            if (m_SelectedPopup.name == "popup1")
            {
                m_Background.transform.Find("bg1").gameObject.SetActive(true);
                m_Background.transform.Find("bg2").gameObject.SetActive(false);
                m_Door1.SetActive(true);
                m_Door2.SetActive(false);
                CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject, -1f);
            }
            if (m_SelectedPopup.name == "popup2")
            {
                m_Background.transform.Find("bg1").gameObject.SetActive(false);
                m_Background.transform.Find("bg2").gameObject.SetActive(true);
                m_Door2.SetActive(true);
                m_Door1.SetActive(false);
                CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject, -1f);
            }
            // The callback waits 2 s whichever popup was chosen.
            DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
        }
        if (name == "PopupIn")
        {
            m_SelectedPopup.SetActive(true);
            Transform maskPanel = HfUtils.GetChildByName(m_SelectedPopup.transform, "maskPanel");
            UIPanel panel = maskPanel.GetComponent<UIPanel>();
            if (m_SelectedPopup.name == "popup1")
            {
                // Restarts the scene animator's popup-in state from its first frame.
                m_SceneAnimator.Play("bgPanel_popup1In", 0, 0);
                // The knob hint appears 0.5 s after popup1 starts sliding in; Range(1, 4) picks
                // hint1, hint2 or hint3.
                DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
                {
                    //显示旋钮的提示动画
                    ShowKnobTips(UnityEngine.Random.Range(1, 4));
                });
            }
            if (m_SelectedPopup.name == "popup2") {
                // The keypad's idle hint loop starts at once for popup2.
                m_SceneAnimator.Play("bgPanel_popup2In", 0, 0);
                ShowPopup2Hint();
            }

            Common.PlaySoundEffect("P001:sfx_29");
        }
        if (name == "DoorOpen")
        {
            if (m_SelectedPopup.name == "popup1")
            {
                // Setting AnimationName on the SkeletonAnimation switches the Spine door to that
                // animation.
                m_Door1.GetComponent<SkeletonAnimation>().AnimationName = "aniOpen";
            }
            if (m_SelectedPopup.name == "popup2")
            {
                m_Door2.GetComponent<SkeletonAnimation>().AnimationName = "aniOpen";
            }
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
            Common.PlaySoundEffect("P001:sfx_13");
        }
        if (name == "DoorClose")
        {
            if (m_SelectedPopup.name == "popup1")
            {
                m_Door1.GetComponent<SkeletonAnimation>().AnimationName = "aniClose";
            }
            if (m_SelectedPopup.name == "popup2")
            {
                m_Door2.GetComponent<SkeletonAnimation>().AnimationName = "aniClose";
            }
            DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
            // The close sound is delayed 0.7 s so it lands inside the 1.5 s wait before callback.
            DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
            {
                Common.PlaySoundEffect("P001:sfx_013");
            });
        }
        if (name == "MoldsIn")
        {
            // Cream cake and cupcake play the sound twice more, at 0.2 s and 0.4 s, on top of the
            // one played at the end of this branch, three in all; the other games get only that
            // one.
            if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
            {
                m_MoldsAnimator.Play("moldLayer_CreamCakeIn", 0, 0);
                DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => { Common.PlaySoundEffect("P001:sfx_14"); })
                    .AppendInterval(0.2f).AppendCallback(()=> { Common.PlaySoundEffect("P001:sfx_14"); });
            }
            if (m_CurrentGameName == CurrentGameName.CUP_CAKE)
            {
                m_MoldsAnimator.Play("moldLayer_CupcakeIn", 0, 0);
                DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => { Common.PlaySoundEffect("P001:sfx_14"); })
                    .AppendInterval(0.2f).AppendCallback(() => { Common.PlaySoundEffect("P001:sfx_14"); });
            }
            if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
                m_MoldsAnimator.Play("moldLayer_DollCakeIn", 0, 0);
            if (m_CurrentGameName == CurrentGameName.CAKE_ROLL)
                m_MoldsAnimator.Play("moldLayer_CakeRollIn", 0, 0);
            if (m_CurrentGameName == CurrentGameName.MACARON)
                m_MoldsAnimator.Play("moldLayer_MacaronIn", 0, 0);
            if (m_CurrentGameName == CurrentGameName.TART)
                m_MoldsAnimator.Play("moldLayer_TartIn", 0, 0);
            // Callback runs after 1 s whatever the game, including NONE, where no mold animation
            // plays.
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
            Common.PlaySoundEffect("P001:sfx_14");
            
        }
        if (name == "CakeRaiseUp")
        {
            // speed is a duration in seconds, used both for the tweens and for the wait before
            // callback.
            float speed = 3f;
            //所有蛋糕恢复为原来的大小
            if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
            {
                Transform creamcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "creamcakePos");
                Transform cake1 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer1");
                // Tweens each layer back to the scale InitMolds saved before squashing it; for a
                // saved y of 1.0, the layer grows from 0.8 back to 1.0 over 3 s.
                cake1.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake1.gameObject), speed);

                Transform cake2 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer2");
                cake2.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake2.gameObject), speed);

                Transform cake3 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer3");
                cake3.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake3.gameObject), speed);
            }
            if (m_CurrentGameName == CurrentGameName.CUP_CAKE)
            {
                Transform cupcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "cupcakePos");
                Transform cake1 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer1");
                cake1.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake1.gameObject), speed);

                Transform cake2 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer2");
                cake2.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake2.gameObject), speed);

                Transform cake3 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer3");
                cake3.DOScale(DataManagerShortcuts.GetSavedLocalScale(cake3.gameObject), speed);
            }
            if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
            {
                Transform dollcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "dollcakePos");
                // Finds the same doll cake layer that InitMolds activated, using the first shape
                // number.
                Transform dollcake = HfUtils.GetChildByNameRecursion(dollcakePos, "Down_DollcakeLayer" + GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0].ToString());
                dollcake.DOScale(DataManagerShortcuts.GetSavedLocalScale(dollcake.gameObject), speed);
            }
            if (m_CurrentGameName == CurrentGameName.TART)
            {
                Transform tartPos = HfUtils.GetChildByName(m_MoldLayer.transform, "tartPos");
                // Reads the tart that InitMolds stored on tartPos; tarts fade their tartBefore
                // sprite from alpha 0 to 1 over the same 3 s instead of scaling.
                Transform selectedTart = (Transform)DataManagerShortcuts.GetUserData(tartPos.gameObject, "SelectedTart");
                Transform tartBefore = HfUtils.GetChildByNameRecursion(selectedTart, "tartBefore");
                UI2DSprite tartBeforeSp = tartBefore.GetComponent<UI2DSprite>();
                tartBeforeSp.alpha = 0;
                DOTween.To(() => tartBeforeSp.alpha, x => tartBeforeSp.alpha = x, 1, speed);
            }



            // Cake roll and macaron have no rise effect, but the 3 s wait still runs before
            // callback.
            DOTween.Sequence().AppendInterval(speed).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
        }
    }
    /// <summary>
    /// Shows the mold layout for m_CurrentGameName and prepares it; the other layouts keep whatever
    /// active state the scene gives them.
    /// </summary>
    void InitMolds()
    {
        if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
        {
            Transform creamcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "creamcakePos");
            creamcakePos.gameObject.SetActive(true);


            {
            Transform cake1 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer1");
            // The scale is saved before the squash because CakeRaiseUp tweens back to the saved
            // value.
            DataManagerShortcuts.SaveCurrentLocalScale(cake1.gameObject);
            // Squashes only the height to 80 %, e.g. y 1.0 becomes 0.8, so the cake looks unbaked
            // until it rises.
            cake1.localScale = new Vector3(cake1.localScale.x, cake1.localScale.y * 0.8f, cake1.localScale.z);

            Transform cake2 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer2");
            DataManagerShortcuts.SaveCurrentLocalScale(cake2.gameObject);
            cake2.localScale = new Vector3(cake2.localScale.x, cake2.localScale.y * 0.8f, cake2.localScale.z);

            Transform cake3 = HfUtils.GetChildByNameRecursion(creamcakePos, "CreamCakeLayer3");
            DataManagerShortcuts.SaveCurrentLocalScale(cake3.gameObject);
            cake3.localScale = new Vector3(cake3.localScale.x, cake3.localScale.y * 0.8f, cake3.localScale.z);
            }


            // Skipped in debug mode, which leaves the scene's default sprites and colors.
            if (!isDebug)
            {
                // Layer i uses entry i - 1 of p903_shapeNoList, p903_spriteNameList and
                // p903_spriteUpNameList, so each list needs at least three entries.
                for (int i = 1; i <= 3; i++)
                {
                    GameObject cake = HfUtils.GetChildByNameRecursion(creamcakePos, string.Format("CreamCakeLayer{0}", i)).gameObject;

                    GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();

                    List<Color32> mColorList;
                    // The color list is indexed 0 to 3 below, one color per cake part, so it needs
                    // at least four entries.
                    mColorList = CakeBase.GetCakeColorByFlourColorNo(miniGameInfo.p901_colorFlourNo);

                    int cakeShape = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[i - 1];

                    GameObject cake1 = WJUtils.FindGameObjectByNameInAllChildren(cake, "cake1");
                    // Sprite names combine shape and part, e.g. shape 2 gives cake2_1 through
                    // cake2_4, tinted with colors 0 to 3 in that order.
                    HfUtils.ChangeUISprite(cake1.GetComponent<UISprite>(), string.Format("cake{0}_1", cakeShape));
                    cake1.GetComponent<UISprite>().color = mColorList[0];

                    GameObject cake2 = WJUtils.FindGameObjectByNameInAllChildren(cake, "cake2");
                    HfUtils.ChangeUISprite(cake2.GetComponent<UISprite>(), string.Format("cake{0}_2", cakeShape));
                    cake2.GetComponent<UISprite>().color = mColorList[1];

                    GameObject cake3 = WJUtils.FindGameObjectByNameInAllChildren(cake, "cake3");
                    HfUtils.ChangeUISprite(cake3.GetComponent<UISprite>(), string.Format("cake{0}_3", cakeShape));
                    cake3.GetComponent<UISprite>().color = mColorList[2];

                    GameObject cake4 = WJUtils.FindGameObjectByNameInAllChildren(cake, "cake4");
                    HfUtils.ChangeUISprite(cake4.GetComponent<UISprite>(), string.Format("cake{0}_4", cakeShape));
                    cake4.GetComponent<UISprite>().color = mColorList[3];

                    //moldshape
                    //mold1_under
                    string spritename = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[i - 1];
                    // The layer's parent carries the lower mold sprite, and its child mold{i}up
                    // the upper one, e.g. mold2up for the second layer.
                    UISprite spriteUnder = cake.transform.parent.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(spriteUnder, spritename);

                    //mold1_up
                    string spritename1 = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[i - 1];
                    UISprite spriteUp = HfUtils.GetChildByName(cake.transform.parent, string.Format("mold{0}up", i)).GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(spriteUp, spritename1);
                }
            }
        }
        if (m_CurrentGameName == CurrentGameName.CUP_CAKE)
        {
            Transform cupcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "cupcakePos");
            cupcakePos.gameObject.SetActive(true);

            // Cupcake layers get the same save-then-squash treatment as the cream cake, but
            // outside the debug check, so they rise in debug mode as well.
            Transform cake1 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer1");
            DataManagerShortcuts.SaveCurrentLocalScale(cake1.gameObject);
            cake1.localScale = new Vector3(cake1.localScale.x, cake1.localScale.y * 0.8f, cake1.localScale.z);

            Transform cake2 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer2");
            DataManagerShortcuts.SaveCurrentLocalScale(cake2.gameObject);
            cake2.localScale = new Vector3(cake2.localScale.x, cake2.localScale.y * 0.8f, cake2.localScale.z);

            Transform cake3 = HfUtils.GetChildByNameRecursion(cupcakePos, "CupCakeLayer3");
            DataManagerShortcuts.SaveCurrentLocalScale(cake3.gameObject);
            cake3.localScale = new Vector3(cake3.localScale.x, cake3.localScale.y * 0.8f, cake3.localScale.z);

            if (!isDebug)
            {

                for (int i = 1; i <= 3; i++)
                {
                    GameObject cake = HfUtils.GetChildByNameRecursion(cupcakePos, string.Format("CupCakeLayer{0}", i)).gameObject;

                    //mold
                    string spritename = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[i - 1];
                    UISprite spriteUnder = cake.transform.parent.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(spriteUnder, spritename);

                    //mold1_up
                    string spritename1 = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[i - 1];
                    UISprite spriteUp = HfUtils.GetChildByName(cake.transform.parent, string.Format("mold{0}up", i)).GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(spriteUp, spritename1);

                    //cake1
                    int flourno = GameManager.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
                    // Cupcakes use one solid sprite per flour color rather than tinted parts, e.g.
                    // flour 3 gives cakesolid3, set through spriteName directly.
                    UISprite cakesp = cake.GetComponent<UISprite>();
                    cakesp.spriteName = string.Format("cakesolid{0}", flourno);
                }
            }
        }

        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {
            // Doll cakes have a single layer chosen by the first shape number, e.g. 2 activates
            // Down_DollcakeLayer2.
            int cakeno = GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];

            Transform dollcakePos = HfUtils.GetChildByName(m_MoldLayer.transform, "dollcakePos");
            dollcakePos.gameObject.SetActive(true);

            Transform dcake1 = HfUtils.GetChildByNameRecursion(dollcakePos, "Down_DollcakeLayer"+cakeno.ToString());
            dcake1.gameObject.SetActive(true);
            DataManagerShortcuts.SaveCurrentLocalScale(dcake1.gameObject);
            // Squashed to 90 % rather than the 80 % used for the cream cake and cupcake layers.
            dcake1.localScale = new Vector3(dcake1.localScale.x, dcake1.localScale.y * 0.9f, dcake1.localScale.z);

            if (!isDebug)
            {

                GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
                List<Color32> mColorList;
                mColorList = CakeBase.GetCakeColorByFlourColorNo(miniGameInfo.p901_colorFlourNo);

                GameObject cake1 = WJUtils.FindGameObjectByNameInAllChildren(dcake1.gameObject, "cake1");
                HfUtils.ChangeUISprite(cake1.GetComponent<UISprite>(), string.Format("cake{0}_1", cakeno));
                cake1.GetComponent<UISprite>().color = mColorList[0];

                GameObject cake2 = WJUtils.FindGameObjectByNameInAllChildren(dcake1.gameObject, "cake2");
                HfUtils.ChangeUISprite(cake2.GetComponent<UISprite>(), string.Format("cake{0}_2", cakeno));
                cake2.GetComponent<UISprite>().color = mColorList[1];

                GameObject cake3 = WJUtils.FindGameObjectByNameInAllChildren(dcake1.gameObject, "cake3");
                HfUtils.ChangeUISprite(cake3.GetComponent<UISprite>(), string.Format("cake{0}_3", cakeno));
                cake3.GetComponent<UISprite>().color = mColorList[2];

                //liquer
                UISprite liquor = HfUtils.GetChildByName(dcake1.transform.parent, "liquor").GetComponent<UISprite>();
                int flourno = GameManager.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
                // The liquor takes the first color for the flour number and a sprite named by the
                // shape, e.g. shape 2 gives cakeLiquor2.
                liquor.color = CakeBase.GetCakeColorByFlourColorNo(flourno)[0];
                HfUtils.ChangeUISprite(liquor, string.Format("cakeLiquor{0}",
                    GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0]));


                //mold0
                string spritename = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[0];
                UISprite spriteUnder = dcake1.transform.parent.GetComponent<UISprite>();
                HfUtils.ChangeUISprite(spriteUnder, spritename);

                //mold1_up
                string spritename1 = GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[0];
                UISprite spriteUp = HfUtils.GetChildByName(dcake1.transform.parent, string.Format("mold{0}up", 1)).GetComponent<UISprite>();
                HfUtils.ChangeUISprite(spriteUp, spritename1);
            }
        }
        // Cake roll and macaron only show their layout; no scale is saved, and CakeRaiseUp has no
        // branch for them.
        if (m_CurrentGameName == CurrentGameName.CAKE_ROLL)
        {
            Transform moldPos = HfUtils.GetChildByName(m_MoldLayer.transform, "cakerollPos");
            moldPos.gameObject.SetActive(true);
        }
        if (m_CurrentGameName == CurrentGameName.MACARON)
        {
            Transform moldPos = HfUtils.GetChildByName(m_MoldLayer.transform, "macaronPos");
            moldPos.gameObject.SetActive(true);
        }
        if (m_CurrentGameName == CurrentGameName.TART)
        {
            Transform tartPos = HfUtils.GetChildByName(m_MoldLayer.transform, "tartPos");
            tartPos.gameObject.SetActive(true);

            // Defaults to tart1 when isDebug is set, since MiniGameInfo is not read then.
            int cakeno = 1;
            if (!isDebug)
            {
                GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
                cakeno = miniGameInfo.p903_shapeNoList[0];
            }

            Transform tart = HfUtils.GetChildByNameRecursion(tartPos, string.Format("tart{0}",cakeno));
            tart.gameObject.SetActive(true);
            // Stores the chosen tart so CakeRaiseUp can find it again without repeating this
            // lookup.
            DataManagerShortcuts.SaveUserData(tartPos.gameObject, "SelectedTart", tart);

            if (!isDebug)
            {
                Transform tartB = HfUtils.GetChildByName(tart, "tartB");
                Transform tartBefore = HfUtils.GetChildByName(tart, "tartBefore");

                int flourno = GameManager.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;

                GameObject tartA = WJUtils.FindGameObjectByNameInAllChildren(tart.gameObject, "tartA");
                // The tartA, tartA1 and tartA2 children are optional; each present one loads a
                // sprite whose path ends in the shape number, the letter from
                // CakeBase.ConvertNoToLetter for the flour, and the suffix a, a1 or a2.
                if (tartA)
                {
                    UI2DSprite tartAnim2d = tartA.GetComponent<UI2DSprite>();
                    tartAnim2d.sprite2D = Resources.Load<Sprite>(string.Concat("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart", cakeno,
                        CakeBase.ConvertNoToLetter(flourno), "a"));
                }
                GameObject tartAnim1 = WJUtils.FindGameObjectByNameInAllChildren(tart.gameObject, "tartA1");
                if (tartAnim1)
                {
                    UI2DSprite tartAnim2d = tartAnim1.GetComponent<UI2DSprite>();
                    tartAnim2d.sprite2D = Resources.Load<Sprite>(string.Concat("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart", cakeno,
                        CakeBase.ConvertNoToLetter(flourno), "a1"));
                }
                GameObject tartAnim2 = WJUtils.FindGameObjectByNameInAllChildren(tart.gameObject, "tartA2");
                if (tartAnim2)
                {
                    UI2DSprite tartAnim2d = tartAnim2.GetComponent<UI2DSprite>();
                    tartAnim2d.sprite2D = Resources.Load<Sprite>(string.Concat("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart", cakeno,
                        CakeBase.ConvertNoToLetter(flourno), "a2"));
                }

                // tartBefore loads the sprite with suffix b; CakeRaiseUp later fades it in from
                // alpha 0.
                UI2DSprite tartBefore2d = tartBefore.GetComponent<UI2DSprite>();
                tartBefore2d.sprite2D = Resources.Load<Sprite>(string.Concat("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart", cakeno,
                        CakeBase.ConvertNoToLetter(flourno), "b"));
                // tartB uses an atlas sprite named by the flour number, e.g. tartBefore3 for flour
                // 3.
                tartB.GetComponent<UISprite>().spriteName = string.Format("tartBefore{0}",
                    flourno);
            }
        }

    }
    void InitOvenIconListener()
    {
        // Clicks stay blocked until OnFinishLoading's 0.5 s delay sets CanTouch back to true.
        DataManagerShortcuts.SaveUserData(m_SeclectTool.gameObject, "CanTouch", false);
        foreach (GameObject go in m_OvenIcon)
        {
            // All icons share one handler, which tells them apart by name.
            go.GetComponent<EventListener_NGUI>().onClick += OnOvenIconClick;
            LockObject lo = go.GetComponent<LockObject>();
            // Each lock key is built from the number HfUtils.GetNumberIntFromString reads from the
            // icon name, so icons need distinct numbers in their names; IapKey is the same for
            // every icon.
            lo.GetFreeKey = "905:oven:" + HfUtils.GetNumberIntFromString(go.name).ToString();
            lo.IapKey = "Tools";
        }
    }
    void InitPopup1()
    {
        /*
         * 尝试转动旋钮
         * 显示旋钮上的随机提示
         * 显示转动的终点
         * 当达到终点的误差之内时，完成小游戏
         */
        DataManagerShortcuts.SaveUserData(m_Popup1, "Popup1CanTouch", false);
        // Touch began gates the drag through Popup1CanTouch, touch moved turns the knob, and touch
        // ended checks it against the current hint.
        EventListener_NGUI eln = EventListener_NGUI.Get(m_Popup1);
        eln.onTouchBegan += OnPopup1TouchBegan;
        eln.onTouchMoved += OnPopup1TouchMoved;
        eln.onTouchEnded += OnPopup1TouchEnded;
    }
    void InitPopup2()
    {
        /*
         * 显示一个随机的两位数字
         * 显示按下按钮的记录的数字
         * 用户依次输入正确的数字时，完成小游戏
         */
        DataManagerShortcuts.SaveUserData(m_Popup2, "Popup2CanTouch", false);
        Transform hintNum = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "hintnum");
        // Range(10, 21) yields 10 to 20, and the 00 format keeps two digits, which OnPopup2Click
        // relies on when it reads the target one digit at a time.
        hintNum.GetComponent<UILabel>().text = string.Format("{0:00}", UnityEngine.Random.Range(10, 21));

        Transform screenNum = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "Label");
        // The display starts at 0, which OnPopup2Click treats as no digit entered yet.
        screenNum.GetComponent<UILabel>().text = "0";

        List<Transform> buttons = HfUtils.GetChildrenByNameStartsWithRecursion(m_Popup2.transform, "button");
        foreach (Transform button in buttons)
        {
            // Assigns rather than adds to onClick, so a repeat call replaces the handler instead
            // of stacking it.
            UIEventListener.Get(button.gameObject).onClick = OnPopup2Click;
        }
    }

    //工具箱点击后
    void OnOvenIconClick(GameObject go, EventData_NGUI data)
    {
        /*
         * 打开炉子
         * 切换背景
         * 露出所有的蛋糕
         * 隐藏炉子
         * 打开popup
         */
        if (!(bool)DataManagerShortcuts.GetUserData(m_SeclectTool.gameObject, "CanTouch"))
        {
            return;
        }
        // A locked tool stops here, after the touch check but before the flag is cleared, so the
        // other tool can still be picked.
        if (CandyUtils.CheckItemLock(go))
            return;
        Common.PlaySoundEffect("Common:01");
        // Clearing CanTouch makes any later click return at the first check, so one tool choice is
        // taken per page.
        DataManagerShortcuts.SaveUserData(m_SeclectTool.gameObject, "CanTouch", false);
        m_SeclectTool.GetComponent<Animator>().Play("SelectToolsOut", 0, 0f);

        // Only these two icon names choose a popup; ChangeOven reads m_SelectedPopup's name right
        // away.
        if (go.name == "icon_borad1Layer")
        {
            m_SelectedPopup = m_Popup1;
        }
        if (go.name == "icon_borad2Layer")
        {
            m_SelectedPopup = m_Popup2;
        }
        // Nested callbacks run the stages in order: ChangeOven (2 s), DoorOpen (1 s), MoldsIn (1
        // s), DoorClose (1.5 s), then PopupIn, so the popup appears about 5.5 s after the click.
        PlayAnimation("ChangeOven", () =>
        {
            PlayAnimation("DoorOpen", () =>
            {
                PlayAnimation("MoldsIn", () =>
                {
                    PlayAnimation("DoorClose",()=>
                    {
                        PlayAnimation("PopupIn");
                    });
                    
                });
            });
        });
    }

    /// <summary>
    /// Returns false with no side effects while Popup1CanTouch is false. Otherwise the flag is
    /// cleared so no new touch starts until OnPopup1TouchEnded sets it again, and the arrow hint
    /// loop starts.
    /// </summary>
    bool OnPopup1TouchBegan(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(m_Popup1, "Popup1CanTouch"))
        {
            return false;
        }
        DataManagerShortcuts.SaveUserData(m_Popup1, "Popup1CanTouch", false);
        ShowPopup1Hint();
        return true;
    }

    /// <summary>
    /// Rotates the knob by how far the touch swept around it since the last event, not to the
    /// absolute touch angle, so the knob never jumps to the finger.
    /// </summary>
    void OnPopup1TouchMoved(GameObject go, EventData_NGUI data)
    {
        Transform konb2 = HfUtils.GetChildByNameRecursion(go.transform, "konb2");

        Vector3 dir1 = data.touchWorldPosition - konb2.position;
        Vector3 dir2 = data.lastTouchWorldPosition - konb2.position;

        //角度是以0~180和0~-180计算的，所以需要先计算出新的 旋转角度
        float angle1 = Vector3.Angle(Vector3.right,dir1) * Mathf.Sign(dir1.y);
        // Vector3.Angle gives 0 to 180, and the sign of y turns it into a signed angle from -180
        // to 180 around the knob.
        float angle2 = Vector3.Angle(Vector3.right, dir2) * Mathf.Sign(dir2.y);
        // diff is wrapped into -180 to 180 so crossing the left side does not spin the knob; e.g.
        // angle2 170 and angle1 -170 give -340, which becomes +20.
        var diff = angle1 - angle2;
        //再使用新的角度计算旋转角度
        diff %= 360;
        if (diff < -180)
            diff += 360;
        else if (diff > 180)
            diff -= 360;
        // cur is the knob's new z wrapped into 0 to 360; e.g. z 95 with diff -10 gives 85.
        var cur = konb2.transform.eulerAngles.z + diff;
        cur %= 360;
        if (cur < 0) {
            cur += 360;
        } else if (cur > 360) {
            cur -= 360;
        }
        // The rotation is applied only for 90 to 360, so the knob cannot enter the 0 to 90
        // quarter; in the example above, 85 leaves it at 95.
        if (cur >= 90 && cur <= 360) {
            konb2.transform.eulerAngles = new Vector3(konb2.transform.eulerAngles.x, konb2.transform.eulerAngles.y, cur);
        }

        // The rustle sound plays when z differs from the previous event's z by more than 1 degree
        // and is not already playing, so blocked or very slow turns stay silent.
        if (DataManagerShortcuts.ContainsUserData(konb2.gameObject, "LastAngles"))
        {
            Vector3 lastAngles = (Vector3)DataManagerShortcuts.GetUserData(konb2.gameObject, "LastAngles");
            //发出沙沙声
            if (Mathf.Abs(konb2.transform.eulerAngles.z - lastAngles.z) > 1f)
            {
                if (!Common.IsPlaySoundEffect("P001:sfx_15"))
                {
                    Common.PlaySoundEffect("P001:sfx_15");
                }
            }  
        }
        // Saved on every move, including the first, so the next move has a value to compare with.
        DataManagerShortcuts.SaveUserData(konb2.gameObject, "LastAngles", konb2.transform.eulerAngles);
    }

    void OnPopup1TouchEnded(GameObject go, EventData_NGUI data)
    {
        Transform konb2 = HfUtils.GetChildByNameRecursion(go.transform, "konb2");

        // CurrentTips is the hint that ShowKnobTips stored when popup1 opened.
        Transform hintT = (Transform)DataManagerShortcuts.GetUserData(m_Popup1, "CurrentTips");
        // Success needs the knob's z strictly within 40 degrees of the hint's z, e.g. a hint at
        // 180 accepts anything above 140 and below 220; the comparison does not wrap at 0 or 360.
        if (konb2.eulerAngles.z > hintT.eulerAngles.z - 40)
        {
            if (konb2.eulerAngles.z < hintT.eulerAngles.z + 40)
            {
                Debug.Log("旋转完成");
                StopKnobTips();
                DataManagerShortcuts.SaveUserData(m_Popup1, "Popup1CanTouch", false);
                // The flag stays false so no further turns count; the popup-out animation starts
                // after 0.5 s and FinishedCallback follows 1 s later.
                DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
                {
                    //播放结束动画
                    HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimator, "bgPanel_popup1Out", () =>
                    {
                        m_Popup1.SetActive(false);
                    });
                }).AppendInterval(1f).AppendCallback(() =>
                {
                    FinishedCallback();
                });
                CandyUtils.ShowParticles("Particles/correctsmall", m_SceneAnimator.gameObject, -1f);
                HidePopup1Hint();
                return;
            }
        }
        // Any miss re-enables touch so the player can try again.
        DataManagerShortcuts.SaveUserData(m_Popup1, "Popup1CanTouch", true);
    }

    

    /// <summary>
    /// Shows hint{number}, records it as CurrentTips for the success check, and pulses its alpha
    /// between 0 and 1 every 0.5 s without end, under the id StopKnobTips uses to kill it.
    /// </summary>
    void ShowKnobTips(int number)
    {
        Transform hintT = HfUtils.GetChildByNameRecursion(m_Popup1.transform, string.Format("hint{0}", number));
        hintT.gameObject.SetActive(true);
        DataManagerShortcuts.SaveUserData(m_Popup1, "CurrentTips", hintT);

        UIWidget widght = hintT.GetComponent<UIWidget>();
        widght.alpha = 0;
        DOTween.To(() => widght.alpha, x => widght.alpha = x, 1, 0.5f).
            SetLoops(-1, LoopType.Yoyo).SetId("KnobTipsFade");
    }
    /// <summary>
    /// Kills the pulse by id and leaves the hint fully visible.
    /// </summary>
    void StopKnobTips()
    {
        Transform hintT = (Transform)DataManagerShortcuts.GetUserData(m_Popup1, "CurrentTips");
        DOTween.Kill("KnobTipsFade");
        hintT.GetComponent<UIWidget>().alpha = 1;
    }
    /// <summary>
    /// The id check keeps each new touch from starting a second loop. The loop shows the active
    /// hint's arrow 3 s after start, hides it 3 s later and repeats.
    /// </summary>
    void ShowPopup1Hint()
    {
        if (DOTween.IsTweening("Popup1Hint"))
            return;

        // Takes the first active child whose name starts with hint, which is the one ShowKnobTips
        // turned on, and uses its arrow child.
        List<Transform> hints = HfUtils.GetChildrenByNameStartsWithRecursion(m_Popup1.transform, "hint");
        Transform activeHint = null;
        foreach(Transform hint in hints)
        {
            if (hint.gameObject.activeSelf)
            {
                activeHint = hint;
                break;
            }
        }
        Transform arrow = activeHint.Find("arrow");
        DOTween.Sequence().AppendInterval(3f).AppendCallback(() =>
        {
            arrow.gameObject.SetActive(true);
        })
        .AppendInterval(3f).AppendCallback(() =>
        {
            arrow.gameObject.SetActive(false);
        }).SetLoops(-1, LoopType.Restart).SetId("Popup1Hint");
    }
    /// <summary>
    /// Finds the same active hint as ShowPopup1Hint, stops the arrow loop and hides the arrow
    /// wherever the loop had reached.
    /// </summary>
    void HidePopup1Hint()
    {
        List<Transform> hints = HfUtils.GetChildrenByNameStartsWithRecursion(m_Popup1.transform, "hint");
        Transform activeHint = null;
        foreach (Transform hint in hints)
        {
            if (hint.gameObject.activeSelf)
            {
                activeHint = hint;
                break;
            }
        }
        Transform arrow = activeHint.Find("arrow");
        DOTween.Kill("Popup1Hint");
        arrow.gameObject.SetActive(false);
    }
    /// <summary>
    /// Stopping first keeps a single loop; the loop replays popup2_pop2hint every 5 s, so an idle
    /// player gets a nudge 5 s after each press.
    /// </summary>
    void ShowPopup2Hint()
    {
        StopPopup2Hint();

        Animator anim = m_Popup2.GetComponent<Animator>();
        DOTween.Sequence().AppendInterval(5f).AppendCallback(() =>
        {
            anim.Play("popup2_pop2hint",0,0);
        }).SetLoops(-1, LoopType.Restart).SetId("Popup2Hint");
    }
    /// <summary>
    /// Returns the popup animator to New State as well as killing the loop, so a half-played hint
    /// does not stay on screen.
    /// </summary>
    void StopPopup2Hint()
    {
        Animator anim = m_Popup2.GetComponent<Animator>();
        anim.Play("New State",0,0);
        DOTween.Kill("Popup2Hint");
    }
    /// <summary>
    /// Digits are checked one at a time against hintnum; a wrong digit shows on screen and
    /// InputErrorAnimation resets it to 0 after 1 s. For target 15, pressing 1 then 5 completes;
    /// pressing 3 first shows 3, then 0 again.
    /// </summary>
    void OnPopup2Click(GameObject button)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(m_Popup2, "Popup2CanTouch"))
            return;
        StopPopup2Hint();
        // The pressed digit comes from the button's name via HfUtils.GetNumberIntFromString.
        int number = HfUtils.GetNumberIntFromString(button.name);
        Transform screen = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "Label");
        Transform hintText = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "hintnum");
        UILabel screenTxt = screen.GetComponent<UILabel>();
        UILabel hintTxt = hintText.GetComponent<UILabel>();
       
        if (screenTxt.text == "0")
        {
            // A display of 0 means nothing is entered yet, so the press is compared with the first
            // target digit; the digit is shown either way.
            if (number != int.Parse(hintTxt.text.Substring(0, 1)))
            {
                Debug.Log("重新输入");
                InputErrorAnimation();
            }
            else
            {
                Common.PlaySoundEffect("P001:sfx_16");
            }
            screenTxt.text = number.ToString();
            
        }
        else
        {
            // The entered length is the index of the next expected digit, e.g. after 1 has been
            // entered, Substring(1, 1) of 15 gives 5.
            if (number == int.Parse(hintTxt.text.Substring(screenTxt.text.Length, 1)))
            {
                screenTxt.text += number;
                // Once the display equals the two-digit target, input is closed, and the popup-out
                // and FinishedCallback follow as in the knob puzzle.
                if (screenTxt.text == hintTxt.text)
                {
                    Debug.Log("输入完成");
                    DataManagerShortcuts.SaveUserData(m_Popup2, "Popup2CanTouch", false);
                    DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
                    {
                        //播放结束动画
                        HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimator, "bgPanel_popup2Out", () =>
                        {
                            m_Popup2.SetActive(false);
                        });
                    }).AppendInterval(1f).AppendCallback(() =>
                    {
                        FinishedCallback();
                    });

                    CandyUtils.ShowParticles("Particles/correctsmall", m_SceneAnimator.gameObject, -1f);
                    
                    StopPopup2Hint();

                }
                Common.PlaySoundEffect("P001:sfx_16");
            }
            else
            {
                Debug.Log("重新输入");
                // The wrong digit is appended so the player sees it before the error animation
                // clears it.
                screenTxt.text += number;
                InputErrorAnimation();
            }
        }
        // Restarts the 5 s idle hint after every press that passes the touch check.
        ShowPopup2Hint();
    }

    /// <summary>
    /// Blocks input for 1 s while the display is red and the target blinks off, on and off, then
    /// restores the color, shows the target and resets the display to 0 so the next press is read
    /// as a first digit.
    /// </summary>
    void InputErrorAnimation()
    {
        Transform screen = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "Label");
        UILabel screenNumLabel = screen.GetComponent<UILabel>();
        // Captured before the label turns red so the last step can restore it.
        Color originalColor = screenNumLabel.color;
        List<Transform> buttons = HfUtils.GetChildrenByNameStartsWithRecursion(m_Popup2.transform, "button");
        Transform hintNum = HfUtils.GetChildByNameRecursion(m_Popup2.transform, "hintnum");
        UILabel hintNumLabel = hintNum.GetComponent<UILabel>();

        foreach (Transform button in buttons)
        {
            button.GetComponent<UIButton>().isEnabled = false;
        }
        screenNumLabel.color = Color.red;
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.25f).AppendCallback(() => { hintNumLabel.alpha = 0; })
            .AppendInterval(0.25f).AppendCallback(() => { hintNumLabel.alpha = 1; })
            .AppendInterval(0.25f).AppendCallback(() => { hintNumLabel.alpha = 0; })
            .AppendInterval(0.25f).AppendCallback(() =>
            {
                //颜色恢复，重新启用按钮
                foreach (Transform button in buttons)
                {
                    button.GetComponent<UIButton>().isEnabled = true;
                }
                screenNumLabel.color = originalColor;
                hintNumLabel.alpha = 1;
                screenNumLabel.text = "0";
            });
        Common.PlaySoundEffect("P001:sfx_016");
    }

    /// <summary>
    /// Runs the end of the step 0.2 s after a puzzle is solved: the oven animation and a looping
    /// sound, then CakeRaiseUp (3 s), then DoorOpen (1 s), then 2 s more before GoToNextStep, about
    /// 6.2 s in all.
    /// </summary>
    void FinishedCallback()
    {
        TweenCallback m_TweenCallback_FinishGame = () =>
        {
            // In debug mode the page stays put at the end.
            if (!isDebug)
                GoToNextStep();
        };
        TweenCallback m_TweenCallback_CakeRaiseUp = () =>
        {
            PlayAnimation("CakeRaiseUp", () =>
            {
                PlayAnimation("DoorOpen", () =>
                {
                    DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                    {
                        m_TweenCallback_FinishGame();
                    });
                    CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject, -1f);
                });
                // When the rise ends, the bake-done particles and sounds play while the door
                // opens, and the sound started with the oven animation below is stopped.
                CandyUtils.ShowParticles("Particles/P905_bakedone", m_SceneAnimator.gameObject, -1f, false);
                Common.PlaySoundEffect("P001:sfx_18");
                Common.StopSoundEffect("P001:sfx_17");
                Common.PlaySoundEffect("P001:sfx_018");
            });
            // The oven animation and its sound start at once, alongside the cakes beginning to
            // rise.
            m_SceneAnimator.Play("bgPanel_oven", 0, 0);

            Common.PlaySoundEffect("P001:sfx_17");
        };
        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
        {
            m_TweenCallback_CakeRaiseUp();
        });
    }
}

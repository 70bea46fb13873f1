/*
 * Runs a step where molds slide in on a scrolling layer and are flown one by one onto a dish until
 * every dish slot is filled. On Awake, InitSceneData maps the current mini-game page to a cake
 * kind, picks that kind's dish object and loads its atlas. Start then reskins the molds and waits
 * one frame before computing the layer's left, right and off-screen positions; it also starts
 * polling lock states every 0.1 s. MoldFly copies a mold's sprites into the next dish slot,
 * animates a clone there and advances FinishedCount. Once IsFinished holds, FinishedCallback plays
 * the dish exit and, outside debug mode, writes sprite and shape lists to the mini-game info
 * before moving on. Touch on the mold layer is gated through its CanTouch user data.
 */
using UnityEngine;
using System.Collections;
using CandyLib;
using DG.Tweening;
using System.Collections.Generic;

public class P903 : MainStepBase
{
    /// <summary>
    /// Cake kind for this step; it decides which dish, atlas, sprite names and config entries are
    /// used.
    /// </summary>
    public enum CurrentGameName
    {
        NONE,
        CREAM_CAKE,
        CUP_CAKE,
        DOLL_CAKE,
        TART
    }
    /// <summary>
    /// Kept as set here or in the inspector when the current page is none of P001, P003, P005 or
    /// P006.
    /// </summary>
    public CurrentGameName m_CurrentGameName = CurrentGameName.CUP_CAKE;
    /// <summary>
    /// When true, Awake skips InData and FinishedCallback neither writes results nor advances to
    /// the next step.
    /// </summary>
    public bool isDebug;
    public GameObject m_MoldsLayer;
    public GameObject m_Screen_Left;
    public GameObject m_Screen_Right;
    public GameObject m_Background;
    public Animator m_SceneAnimator;
    public ConfigTable_P903 m_ConfigTable;

    /// <summary>
    /// Dish whose children are the slots, filled in child order; it carries the TotalCakeCount and
    /// FinishedCount user data.
    /// </summary>
    GameObject m_DishCake;
    /// <summary>
    /// Own copy of the cake kind's atlas, which ChangeMoldsSprite applies to every mold, moldup and
    /// shadow sprite.
    /// </summary>
    UIAtlas m_UIAtlas;
    LockObject[] m_LockObjects;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P903;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        // Runs in Awake so the cake kind and atlas exist before SuperStart calls
        // ChangeMoldsSprite.
        InitSceneData();
        if (!isDebug)
        {
            InData();
        }
    }

    protected override void SuperStart()
    {
        base.SuperStart();

        InitGameObjects();

        // Collected after InitGameObjects has deactivated surplus molds, and
        // GetComponentsInChildren without includeInactive skips those, so hidden molds get no lock
        // refresh.
        m_LockObjects = m_MoldsLayer.transform.GetComponentsInChildren<LockObject>();
        foreach (var each in m_LockObjects)
        {
            // The key uses the fifth character of the mold's name, e.g. a child named mold3 gets
            // "903:mold:3"; a name shorter than five characters makes Substring throw.
            each.GetFreeKey = "903:mold:" + each.gameObject.name.Substring(4, 1);
        }
        // First refresh runs at once, then every 0.1 s for the life of this component.
        InvokeRepeating("RefreshLock", 0, 0.1f);
    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        // Runs only after the 2 s slide of Molds_Slow completes, so the dish enters once the molds
        // are in place.
        TweenCallback callback = () =>
        {
            m_SceneAnimator.Play("dishIn");
            Common.PlaySoundEffect("P001:sfx_08");
        };
        AnimationIn("Molds_Slow", callback);

        // The voice line depends only on whether this is the cup cake kind.
        if (m_CurrentGameName == CurrentGameName.CUP_CAKE)
        {
            Common.PlaySoundEffect("Candy:p005_vo04");
        }
        else
        {
            Common.PlaySoundEffect("Candy:p001_vo03");
        }
    }

    void RefreshLock()
    {
        foreach (var each in m_LockObjects)
        {
            each.SetState();
        }
    }

    void InitSceneData()
    {
        // The page number is tested against four values; any other page keeps the current
        // m_CurrentGameName.
        PageNumber curScene = GameManager.Instance.GetCurrentMiniGameInfo().gameNumber;
        if (curScene == PageNumber.P001)
        {
            m_CurrentGameName = CurrentGameName.CREAM_CAKE;
        }
        if (curScene == PageNumber.P003)
        {
            m_CurrentGameName = CurrentGameName.DOLL_CAKE;
        }
        if (curScene == PageNumber.P005)
        {
            m_CurrentGameName = CurrentGameName.CUP_CAKE;
        }
        if (curScene == PageNumber.P006)
        {
            m_CurrentGameName = CurrentGameName.TART;
        }

        // The kind is stored in scene data under CurrentGameName and the branches below read it
        // back from there.
        DataManager.GetInstance().SaveSceneData("CurrentGameName", m_CurrentGameName);
        CurrentGameName thisGameName = (CurrentGameName)DataManager.GetInstance().GetSceneData("CurrentGameName");
        // With NONE no branch runs, m_DishCake stays null and the user-data calls below have no
        // dish to write to.
        if (thisGameName == CurrentGameName.CREAM_CAKE)
        {
            m_DishCake = GameObject.Find("creamcakePos");
            // Object.Instantiate makes a separate atlas copy from the loaded asset, so later
            // changes to m_UIAtlas touch only this copy.
            m_UIAtlas = Object.Instantiate(Resources.Load<UIAtlas>(m_ConfigTable.m_CreamCake.atlasPath)) as UIAtlas;
        }
        if (thisGameName == CurrentGameName.CUP_CAKE)
        {
            m_DishCake = GameObject.Find("cupcakePos");
            m_UIAtlas = Object.Instantiate(Resources.Load<UIAtlas>(m_ConfigTable.m_CupCake.atlasPath)) as UIAtlas;
        }
        if (thisGameName == CurrentGameName.DOLL_CAKE)
        {
            m_DishCake = GameObject.Find("dollcakePos");
            m_UIAtlas = Object.Instantiate(Resources.Load<UIAtlas>(m_ConfigTable.m_DollCake.atlasPath)) as UIAtlas;
        }
        if (thisGameName == CurrentGameName.TART)
        {
            m_DishCake = GameObject.Find("tartPos");
            m_UIAtlas = Object.Instantiate(Resources.Load<UIAtlas>(m_ConfigTable.m_Tart.atlasPath)) as UIAtlas;
        }

        // Every child of the dish counts as one slot, e.g. 4 children means IsFinished turns true
        // after the fourth MoldFly.
        m_DishCake.SaveUserData("TotalCakeCount", m_DishCake.transform.childCount);
        m_DishCake.SaveUserData("FinishedCount", 0);

        // Exposes the chosen dish through this component's user data under DishCake.
        this.SaveUserData("DishCake", m_DishCake);
    }

    void InitGameObjects()
    {
        // Size 1 feeds the cream cake sprite names, e.g. the second mold gets "cup2_1A" and
        // "cup2_1B".
        ChangeMoldsSprite(1);
        // Position maths is deferred a frame so that Destroy calls made by ChangeMoldsSprite have
        // taken effect and the re-enabled UITable has laid the molds out.
        StartCoroutine(WaitForOneFrame());
    }

    void InData()
    {
    }

    void OutData()
    {
        // Only the shape list is replaced here; the two sprite-name lists are added to as they
        // already are.
        GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList = new List<int>();
        for (int i = 0; i < m_DishCake.transform.childCount; i++)
        {
            // Slots are looked up by name mold1, mold2 and so on, matching the order MoldFly fills
            // them.
            Transform thisMold = m_DishCake.transform.GetChildByName("mold" + (i + 1));//按盘里放入的顺序来寻找盘
            string spriteName = thisMold.GetComponent<UISprite>().spriteName;
            GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteNameList.Add(spriteName);
            Transform moldup = thisMold.GetChildByName("moldup");
            string spriteupName = moldup.GetComponent<UISprite>().spriteName;
            GameManager.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList.Add(spriteupName);
            // The digit is the fourth character of the moldup sprite name, e.g. "cup3A" or
            // "cup3_1A" gives 3; a non-digit there makes int.Parse throw.
            int shapeNo = int.Parse(spriteupName.Substring(3, 1));
            GameManager.Instance.GetCurrentMiniGameInfo().p903_shapeNoList.Add(shapeNo);
        }
    }

    IEnumerator WaitForOneFrame()
    {
        yield return null;
        // LeftPosition must be saved first because CaculateMoldsLayerRightPosition reads it back
        // for its y and z.
        m_MoldsLayer.SaveUserData("LeftPosition", CaculateMoldsLayerLeftPosition());
        m_MoldsLayer.SaveUserData("RightPosition", CaculateMoldsLayerRightPosition());
        // The off-screen spot is 1500 local units right of wherever the layer sits at this moment.
        m_MoldsLayer.SaveUserData("OutPosition", m_MoldsLayer.transform.localPosition + new Vector3(1500, 0));
        m_Background.SaveCurrentPosition();
        // The layer starts at RightPosition, and the Molds_Slow slide in OnFinishLoading later
        // carries it to LeftPosition.
        m_MoldsLayer.transform.localPosition = (Vector3)m_MoldsLayer.GetUserData("RightPosition");
        m_MoldsLayer.GetComponent<ParallaxScroll>().ExcuteUpdate();
    }

    Vector3 CaculateMoldsLayerLeftPosition()
    {
        //根据屏幕左侧的位置计算模具层左边位置
        Vector3 screenWorldPos = m_Screen_Left.transform.position;
        // The screen's left marker is converted into the layer parent's local space so the x can
        // be used as a localPosition; y and z stay as they are.
        float localX = (m_MoldsLayer.transform.parent).transform.InverseTransformPoint(screenWorldPos).x;
        Vector3 result = new Vector3(localX, m_MoldsLayer.transform.localPosition.y, m_MoldsLayer.transform.localPosition.z);

        return result;
    }

    Vector3 CaculateMoldsLayerRightPosition()
    {
        //根据最后一个模具与屏幕右侧位置计算模具层右边位置
        Vector3 screenWorldPos = m_Screen_Right.transform.position;
        float screenLocalX = (m_MoldsLayer.transform.parent).transform.InverseTransformPoint(screenWorldPos).x;
        int num = m_MoldsLayer.transform.childCount - 1;
        while (!m_MoldsLayer.transform.GetChild(num).gameObject.activeInHierarchy) num--;
        GameObject tempFirst = m_MoldsLayer.transform.GetChild(num).gameObject;
        Vector3 FirstStepLeftPosition = (Vector3)m_MoldsLayer.GetUserData("LeftPosition");
        Vector2 padding = m_MoldsLayer.GetComponent<UITable>().padding;
        Vector2 firstSize = tempFirst.GetComponent<UISprite>().localSize;
        // Puts the last mold's right edge plus half the padding on the screen's right marker,
        // treating the sprite as centered. Example: marker x 600, mold x 1000, width 200 at scale
        // 1, padding.x 20 gives 600 − (1000 + 100 + 10) = −510.
        float localX = screenLocalX - (tempFirst.transform.localPosition.x + firstSize.x * tempFirst.transform.localScale.x / 2 + padding.x / 2);
        Vector3 result = new Vector3(localX, FirstStepLeftPosition.y, FirstStepLeftPosition.z);

        return result;
    }

    /********** 动画 **********/
    public void AnimationIn(string name, TweenCallback callback = null)
    {
        if (name == "Molds")
        {
            // Passing true completes any running tween on the layer before killing it, so its
            // OnComplete still fires and the new slide starts from the end point.
            m_MoldsLayer.transform.DOKill(true);
            // Touch stays off for the 0.5 s slide and is switched back on only in OnComplete.
            m_MoldsLayer.SaveUserData("CanTouch", false);
            m_MoldsLayer.transform.DOLocalMove((Vector3)m_MoldsLayer.GetUserData("LeftPosition"), 0.5f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    m_MoldsLayer.SaveUserData("CanTouch", true);
                    m_MoldsLayer.GetComponent<ParallaxScroll>().enabled = true;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            // Parallax is off while the tween moves the layer and is turned back on when the slide
            // completes.
            m_MoldsLayer.GetComponent<ParallaxScroll>().enabled = false;
            // Returns the background to the position saved in WaitForOneFrame.
            m_Background.transform.DOMove(m_Background.GetSavedPositon(), 0.5f);
        }
        // The slow path kills no earlier tween, does not set CanTouch back to true, and enables
        // parallax at once rather than at the end.
        if (name == "Molds_Slow")
        {
            m_MoldsLayer.SaveUserData("CanTouch", false);
            m_MoldsLayer.transform.DOLocalMove((Vector3)m_MoldsLayer.GetUserData("LeftPosition"), 2f)
                .OnComplete(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            m_MoldsLayer.GetComponent<ParallaxScroll>().enabled = true;
        }
    }

    public void AnimationOut(string name, TweenCallback callback = null)
    {
        if (name == "Molds")
        {
            m_MoldsLayer.transform.DOKill(true);
            m_MoldsLayer.SaveUserData("CanTouch", false);
            // Slides to the OutPosition saved in WaitForOneFrame; touch is not re-enabled here, so
            // the layer stays untouchable afterwards.
            m_MoldsLayer.transform.DOLocalMove((Vector3)m_MoldsLayer.GetUserData("OutPosition"), 0.5f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            m_MoldsLayer.GetComponent<ParallaxScroll>().enabled = false;
        }
    }
    /********** 动画 **********/

    //更换模具层的显示（sprite，位置等等）
    public void ChangeMoldsSprite(int moldSize)
    {
        // Config comes from the scene object named ConfigTable rather than the m_ConfigTable
        // field.
        ConfigTable_P903 configTable = GameObject.Find("ConfigTable").GetComponent<ConfigTable_P903>();

        if (m_CurrentGameName == CurrentGameName.CREAM_CAKE)
        {
            for (int i = 0; i < m_MoldsLayer.transform.childCount; i++)
            {
                Transform thisMold = m_MoldsLayer.transform.GetChild(i);
                // Molds at indexes below the kind's count are shown and reskinned, the rest
                // hidden, e.g. a count of 6 with 8 children hides the last 2.
                if (i < configTable.m_CreamCake.moldTypeCount)
                {

                    thisMold.gameObject.SetActive(true);
                    Transform[] allChildren = thisMold.GetComponentsInChildren<Transform>();
                    foreach (var each in allChildren)
                    {
                        // GetComponentsInChildren also returns the mold itself, hence the first
                        // test; every other child not named moldup, Lock, GetFree or shadow is
                        // destroyed.
                        if (each.transform != thisMold && each.name != "moldup" && each.name != "Lock" && each.name != "GetFree" && each.name != "shadow")
                        {
                            Destroy(each.gameObject);
                        }
                        else if (each.name == "moldup")
                        {
                            UISprite moldup = each.GetComponent<UISprite>();
                            // For i = 1 and moldSize = 1 the names are "cup2_1A" here, "cup2_1B"
                            // for the base and "shadow2_1" for the shadow.
                            HfUtils.ChangeUISprite(moldup, "cup" + (i + 1) + "_" + moldSize + "A", m_UIAtlas);
                        }
                    }
                    UISprite moldSprite = thisMold.GetComponent<UISprite>();
                    BoxCollider2D boxCollider2D = thisMold.GetComponent<BoxCollider2D>();
                    HfUtils.ChangeUISprite(moldSprite, "cup" + (i + 1) + "_" + moldSize + "B", m_UIAtlas);
                    boxCollider2D.size = configTable.m_CreamCake.boxCollider2DSize;
                    boxCollider2D.offset = configTable.m_CreamCake.boxCollider2DOffset;

                    //修改阴影
                    Transform shadow = thisMold.Find("shadow");
                    UISprite shadowSprite = shadow.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(shadowSprite, "shadow" + (i + 1) + "_" + moldSize, m_UIAtlas);
                }
                else
                {
                    thisMold.gameObject.SetActive(false);
                }
            }
        }

        // For cup cakes only the base sprite's atlas is swapped, keeping its current sprite name;
        // children are neither destroyed nor renamed.
        if (m_CurrentGameName == CurrentGameName.CUP_CAKE)
        {
            for (int i = 0; i < m_MoldsLayer.transform.childCount; i++)
            {
                Transform thisMold = m_MoldsLayer.transform.GetChild(i);
                if (i < configTable.m_CupCake.moldTypeCount)
                {
                    thisMold.gameObject.SetActive(true);
                    UISprite moldSprite = thisMold.GetComponent<UISprite>();
                    BoxCollider2D boxCollider2D = thisMold.GetComponent<BoxCollider2D>();
                    moldSprite.atlas = m_UIAtlas;
                    boxCollider2D.size = configTable.m_CupCake.boxCollider2DSize;
                    boxCollider2D.offset = configTable.m_CupCake.boxCollider2DOffset;

                    //修改阴影
                    Transform shadow = thisMold.Find("shadow");
                    UISprite shadowSprite = shadow.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(shadowSprite, "shadow" + (i + 1), m_UIAtlas);
                }
                else
                {
                    thisMold.gameObject.SetActive(false);
                }
            }
        }

        // Same stripping as cream cake, but sprite names carry no size, e.g. i = 1 gives "cup2A",
        // "cup2B" and "shadow2".
        if (m_CurrentGameName == CurrentGameName.DOLL_CAKE)
        {
            for (int i = 0; i < m_MoldsLayer.transform.childCount; i++)
            {
                Transform thisMold = m_MoldsLayer.transform.GetChild(i);
                if (i < configTable.m_CreamCake.moldTypeCount)
                {
                    thisMold.gameObject.SetActive(true);
                    Transform[] allChildren = thisMold.GetComponentsInChildren<Transform>();
                    foreach (var each in allChildren)
                    {
                        if (each.transform != thisMold && each.name != "moldup" && each.name != "Lock" && each.name != "GetFree" && each.name != "shadow")
                        {
                            Destroy(each.gameObject);
                        }
                        else if (each.name == "moldup")
                        {
                            UISprite moldup = each.GetComponent<UISprite>();
                            HfUtils.ChangeUISprite(moldup, "cup" + (i + 1) + "A", m_UIAtlas);
                        }
                    }
                    UISprite moldSprite = thisMold.GetComponent<UISprite>();
                    BoxCollider2D boxCollider2D = thisMold.GetComponent<BoxCollider2D>();
                    HfUtils.ChangeUISprite(moldSprite, "cup" + (i + 1) + "B", m_UIAtlas);
                    boxCollider2D.size = configTable.m_CreamCake.boxCollider2DSize;
                    boxCollider2D.offset = configTable.m_CreamCake.boxCollider2DOffset;

                    //修改阴影
                    Transform shadow = thisMold.Find("shadow");
                    UISprite shadowSprite = shadow.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(shadowSprite, "shadow" + (i + 1), m_UIAtlas);
                }
                else
                {
                    thisMold.gameObject.SetActive(false);
                }
            }
        }

        if (m_CurrentGameName == CurrentGameName.TART)
        {
            for (int i = 0; i < m_MoldsLayer.transform.childCount; i++)
            {
                Transform thisMold = m_MoldsLayer.transform.GetChild(i);
                if (i < configTable.m_CreamCake.moldTypeCount)
                {
                    thisMold.gameObject.SetActive(true);
                    Transform[] allChildren = thisMold.GetComponentsInChildren<Transform>();
                    foreach (var each in allChildren)
                    {
                        if (each.transform != thisMold && each.name != "moldup" && each.name != "Lock" && each.name != "GetFree" && each.name != "shadow")
                        {
                            Destroy(each.gameObject);
                        }
                        else if (each.name == "moldup")
                        {
                            UISprite moldup = each.GetComponent<UISprite>();
                            string name = string.Empty;
                            // The sixth mold, index 5, uses the moldup sprite with the A2 suffix,
                            // i.e. "cup6A2".
                            if (i == 5)
                            {
                                name = "cup" + (i + 1) + "A2";
                            }
                            else
                            {
                                name = "cup" + (i + 1) + "A";
                            }
                            HfUtils.ChangeUISprite(moldup, name, m_UIAtlas);
                        }
                    }
                    UISprite moldSprite = thisMold.GetComponent<UISprite>();
                    BoxCollider2D boxCollider2D = thisMold.GetComponent<BoxCollider2D>();
                    moldSprite.atlas = m_UIAtlas;
                    moldSprite.spriteName = "cup" + (i + 1) + "B";
                    // The base sprite is resized to the atlas entry's pixel size; if the atlas has
                    // no such entry, tempSpriteData is null and the next line throws.
                    UISpriteData tempSpriteData = moldSprite.atlas.GetSprite("cup" + (i + 1) + "B");
                    moldSprite.width = tempSpriteData.width;
                    moldSprite.height = tempSpriteData.height;
                    boxCollider2D.size = configTable.m_CreamCake.boxCollider2DSize;
                    boxCollider2D.offset = configTable.m_CreamCake.boxCollider2DOffset;

                    //修改阴影
                    Transform shadow = thisMold.Find("shadow");
                    UISprite shadowSprite = shadow.GetComponent<UISprite>();
                    HfUtils.ChangeUISprite(shadowSprite, "shadow" + (i + 1), m_UIAtlas);
                }
                else
                {
                    thisMold.gameObject.SetActive(false);
                }
            }
        }
        UITable uiTable = m_MoldsLayer.GetComponent<UITable>();
        // Enabling the table lets it reposition the molds after the deactivations and destroys
        // above.
        uiTable.enabled = true;
        uiTable.padding = configTable.m_CreamCake.padding;
    }

    public void MoldFly(GameObject go, TweenCallback callback = null)
    {
        // Touch is blocked for the flight and restored in the completion only if slots remain.
        m_MoldsLayer.gameObject.SaveUserData("CanTouch", false);
        UISprite goSprite = go.GetComponent<UISprite>();
        UISprite goUpSprite = go.transform.GetChildByName("moldup").GetComponent<UISprite>();

        // The target slot is the dish child at FinishedCount, so the first call fills child 0;
        // calling once all slots are filled makes GetChild throw.
        Transform targetTransform = m_DishCake.transform.GetChild((int)m_DishCake.GetUserData("FinishedCount"));
        UISprite dishMold = targetTransform.GetComponent<UISprite>();
        // The slot's moldup is taken as its first child.
        UISprite dishMoldUp = dishMold.transform.GetChild(0).GetComponent<UISprite>();

        // The slot takes on the dragged mold's sprites now, but it only becomes visible once the
        // clone lands.
        HfUtils.ChangeUISprite(dishMold, goSprite.spriteName);
        HfUtils.ChangeUISprite(dishMoldUp, goUpSprite.spriteName);

        // The clone is parented under the slot's parent with its world position kept, so it starts
        // where the original mold is and its localPosition is in the slot's space.
        GameObject clone = Object.Instantiate(go, targetTransform.parent, true);

        Transform[] allChildren = clone.transform.GetComponentsInChildren<Transform>();
        foreach (var each in allChildren)
        {
            if (each.transform != clone.transform && each.gameObject.name != "moldup")
            {
                // Only the clone's base and moldup stay visible; lock, shadow and any other
                // children are hidden.
                each.gameObject.SetActive(false);
            }
        }

        // The clone draws at the slot's depths so the flight looks the same as the landed mold.
        clone.GetComponent<UISprite>().depth = dishMold.depth;
        clone.transform.GetChild(0).GetComponent<UISprite>().depth = dishMoldUp.depth;

        // One 300-unit-high jump to the slot's local position over 0.5 s with linear easing.
        Sequence sequence = clone.transform.DOLocalJump(targetTransform.localPosition, 300, 1, 0.5f).SetEase(Ease.Linear);
        sequence.onComplete = () =>
        {
            // Runs after the increment below, so the count already includes this mold.
            if (!IsFinished())
            {
                m_MoldsLayer.gameObject.SaveUserData("CanTouch", true);
            }
            m_SceneAnimator.Play("moldindish", 0, 0);
            targetTransform.gameObject.SetActive(true);
            if (callback != null)
            {
                callback();
            }
            // The clone is destroyed only after the slot is shown, so the hand-over has no empty
            // frame.
            Object.Destroy(clone);
        };

        // The original mold disappears from the layer as soon as the flight starts.
        go.SetActive(false);

        // The count rises at once, not at landing, so a second MoldFly during a flight targets the
        // next slot.
        m_DishCake.SaveUserData("FinishedCount", (int)m_DishCake.GetUserData("FinishedCount") + 1);

        Common.PlaySoundEffect("P001:sfx_09");
    }

    public bool IsFinished()
    {
        // Uses >= so a count that passes the total also reads as finished.
        if ((int)m_DishCake.GetUserData("FinishedCount") >= (int)m_DishCake.GetUserData("TotalCakeCount"))
        {
            return true;
        }
        return false;
    }

    public void FinishedCallback()
    {
        TweenCallback moveOutCallback = () =>
        {
            if (!isDebug)
            {
                OutData();
                GoToNextStep();
            }
        };

        // Waits 2 s, while dishOut and the particles play, before the data write and step change.
        DOTween.Sequence().AppendInterval(2f).AppendCallback(moveOutCallback);

        m_SceneAnimator.Play("dishOut");
        CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimator.gameObject);
    }
}

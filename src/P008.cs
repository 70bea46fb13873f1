/*
 * Runs a table-clearing mini-game in three stages. First the player moves cutlery, drinkware, and
 * plates or linens from a randomly chosen desk onto matching slots of a green plate. Next they
 * drag two bumf and two crumbs pieces into a trash target. Last they wipe three stain paintings
 * with a duster until each is mostly erased. SuperStart builds the randomized scene and wires the
 * touch handlers, and OnFinishLoading plays the intro and enables touch; the m_TouchEnabled flag
 * is cleared when a drag begins and set again when the resulting tweens finish, so only one object
 * moves at a time, while m_CurrentStep chooses which slots, targets and hints apply.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class P008 : PBase
{
    /// <summary>
    /// Stages in the order the code assigns them: TYPE1, TYPE2, TYPE3, TRASH, then STAIN. NONE is
    /// only the field's default before InitGameObjects sets TYPE1, and every stage check below
    /// treats it as matching nothing.
    /// </summary>
    public enum Step
    {
        NONE,
        TYPE1, // knife fork
        TYPE2, // cup glass
        TYPE3, // plate linen
        TRASH,
        STAIN,
    };
#region Data

    /// <summary>
    /// Used both as the clone panel's depth and in its name, so 2000 gives a container called
    /// "(depth_2000)". OnObjectTouchBegan finds that container again by rebuilding the same name,
    /// so the value must not change after CreateCloneObjectPanel runs.
    /// </summary>
    public int m_ClonePanelDepth = 2000;
    /// <summary>
    /// Advanced only inside animation callbacks. Handlers read it to choose the green-plate slot
    /// group, the trash target, the sound to play and the hint group.
    /// </summary>
    public Step m_CurrentStep;

    /// <summary>
    /// When true, SuperAwake skips InData.
    /// </summary>
    public bool isDebug = false;

#endregion

#region GameObject

    /// <summary>
    /// Plays the named states plateIn, plateOut, trashIn, trashOut and dusterIn. It also holds the
    /// clearUp desks, acts as the parent for trash clones and hosts the stain-erased particles.
    /// </summary>
    public Animator m_SceneAnimtor = null;
    /// <summary>
    /// Atlases are paired with the name prefixes in InitDeskAndGreenPlateObjects: knife, fork, cup,
    /// glass, linen, plate. Each chosen name must exist as a sprite in its atlas.
    /// </summary>
    public UIAtlas m_KnivesAtlas;
    public UIAtlas m_ForksAtlas;
    public UIAtlas m_CupsAtlas;
    public UIAtlas m_GlassesAtlas;
    public UIAtlas m_LinensAtlas;
    public UIAtlas m_PlatesAtlas;

    /// <summary>
    /// One of clearUp1 to clearUp3, picked at random. Its children type1 to type3, bumf, crumbs and
    /// stain hold every draggable or wipeable object for a round.
    /// </summary>
    GameObject m_ClearUp;
    /// <summary>
    /// Children carry a number in their names (typePos1 to typePos3), and ChangeGreenPlateType
    /// shows only one of them. The plate's own BoxCollider2D detects a drop on the plate but
    /// outside the matching slot.
    /// </summary>
    public GameObject m_GreenPlate;
    public GameObject m_Trash;
    public GameObject m_Duster;
    /// <summary>
    /// The plate counter resets each time ChangeGreenPlateType swaps layouts; the trash counter
    /// never resets. Both stages end when their counter reaches 4.
    /// </summary>
    int m_GreenPlateFinishedCount = 0;
    int m_TrashFinishedCount = 0;

    /// <summary>
    /// False while an animation or a drag is in progress, so a second object cannot be picked up.
    /// It starts false and becomes true only when the intro plateIn animation completes.
    /// </summary>
    private bool m_TouchEnabled = false;
    /// <summary>
    /// Both are remembered only so StopScaleHint can stop their pulses later.
    /// </summary>
    private GameObject m_CurrentScaleHintTarget = null;
    private GameObject m_CurrentTargetPosObj = null;
#endregion

#region PBase_Funs

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P008;
    }

    /// <summary>
    /// Scene data is set up before InData, and InData is skipped in debug mode.
    /// </summary>
    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitSceneData();
        if(isDebug == false)
        {
            InData();
        }
    }
    
    /// <summary>
    /// Builds the randomized desk here. Touch stays off until OnFinishLoading's intro animation
    /// completes.
    /// </summary>
    protected override void SuperStart()
    {
        base.SuperStart();
        InitGameObjects();
    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();
    }

    /// <summary>
    /// The voice line starts at once. After 0.3 s the plate slides in with its sound, and touch
    /// plus the first hint start only when that animation completes.
    /// </summary>
    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.3f).AppendCallback(() =>
        {
            HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "plateIn", () =>
            {
                m_TouchEnabled = true;
                ShowScaleHint();
            }, 0, 0f);
            Common.PlaySoundEffect("Common:menuin_02");
        });
        Common.PlaySoundEffect("Candy:p008_vo01");
    }
#endregion

#region Init&&IO

    private void InitSceneData()
    {
    }

    private void InData()
    {
    }

    private void OutData()
    {
    }

#endregion

#region Procedure

    /// <summary>
    /// The clone panel must exist before any drag, because OnObjectTouchBegan parents clones into
    /// it. InitDeskAndGreenPlateObjects disables the collider of every draggable, so only type1's
    /// colliders are turned back on here; later groups are enabled by the stage-change callbacks.
    /// </summary>
    private void InitGameObjects()
    {
        CreateCloneObjectPanel();
        InitDeskAndGreenPlateObjects();
        ChangeGreenPlateType(1);
        m_CurrentStep = Step.TYPE1;

        var cleanUp = m_ClearUp.transform.Find("type1");
        var posObjs =  HfUtils.GetChildren(cleanUp);
        foreach(var v in posObjs)
        {
            v.GetComponent<BoxCollider2D>().enabled = true;
        }

    }

    void PlayAnimation(string name,TweenCallback callback = null)
    {

    }

    /// <summary>
    /// Looks under bgPanel for a child named like "(depth_2000)" and creates a UIPanel with that
    /// depth only when none exists. Calling it again reuses the existing container.
    /// </summary>
    void CreateCloneObjectPanel()
    {
        GameObject bgPanel = GameObject.Find("bgPanel");
        Transform cloneContainer = HfUtils.GetChildByName(bgPanel.transform,string.Format("(depth_{0})",(m_ClonePanelDepth)));
        if(cloneContainer == null)
        {
            GameObject go = new GameObject(string.Format("(depth_{0})",(m_ClonePanelDepth)));
            go.transform.parent = bgPanel.transform;
            go.transform.localScale = Vector3.one;
            var panel = go.AddComponent<UIPanel>();
            panel.depth = m_ClonePanelDepth;
            panel.gameObject.layer = 5;
        }
    }

    /// <summary>
    /// Fills the chosen desk and all three green-plate layouts. For each type it picks four of
    /// eight names and gives the same sprite to desk typeN/posK and plate typePosN/posK, so a desk
    /// item and its slot share a spriteName. For example, if "fork3" is picked first for type 1,
    /// both type1/pos1 and typePos1/pos1 show fork3 from the forks atlas. It then sets the trash
    /// and stain variants, registers touch handlers and records each stain's starting pixel ratio.
    /// </summary>
    void InitDeskAndGreenPlateObjects()
    {
        List<EventListener_NGUI> touchEventObjs = new List<EventListener_NGUI>();
        // The integer overload's upper bound is exclusive, so the desk index is 1, 2 or 3.
        int deskIndex = UnityEngine.Random.Range(1,4);
        m_ClearUp = HfUtils.GetChildByName(m_SceneAnimtor.transform,"clearUp" + deskIndex.ToString()).gameObject;
        m_ClearUp.SetActive(true);
        List<string> candyObjNameSource;
        for(int typeCount = 1; typeCount <= 3; typeCount++)
        {
            var typeObj =HfUtils.GetChildByName(m_ClearUp.transform,string.Format("type{0}",typeCount));
            var plateTypePos = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("typePos{0}",typeCount));
            if(typeCount == 1)
            {
                candyObjNameSource = new List<string>{
                    "knife1","knife2","knife3","knife4",
                    "fork1","fork2","fork3","fork4",
                };
            }
            else if(typeCount == 2)
            {
                candyObjNameSource = new List<string>{
                    "glass1","glass2","glass3","glass4",
                    "cup1","cup2","cup3","cup4",
                };
            }
            else
            {
                candyObjNameSource = new List<string>{
                    "plate1","plate2","plate3","plate4",
                    "linen1","linen2","linen3","linen4",
                };
            }

            // Four names are drawn from this type's eight, and choiceCategory[K-1] then goes to
            // slot posK.
            var choiceCategory = HfUtils.GetRandomListFromList(candyObjNameSource,4);
            for(int objCount = 1; objCount <= 4; objCount ++)
            {
                var deskObj = HfUtils.GetChildByName(typeObj,string.Format("pos{0}",objCount));
                var plateObj = HfUtils.GetChildByName(plateTypePos,string.Format("pos{0}",objCount));

                var deskSprite = deskObj.GetComponent<UISprite>();
                var plateSprite = plateObj.GetComponent<UISprite>();

                var choiceObj = choiceCategory[objCount - 1];
                // The atlas follows the chosen name's prefix and is set before the sprite name, so
                // the name is looked up in the matching atlas.
                if(typeCount == 1)
                {
                    if(choiceObj.StartsWith("knife"))
                    {
                        deskSprite.atlas = m_KnivesAtlas;
                        plateSprite.atlas = m_KnivesAtlas;
                    }
                    else if(choiceObj.StartsWith("fork"))
                    {
                        deskSprite.atlas = m_ForksAtlas;
                        plateSprite.atlas = m_ForksAtlas;
                    }
                }
                else if(typeCount == 2)
                {
                    if(choiceObj.StartsWith("glass"))
                    {
                        deskSprite.atlas = m_GlassesAtlas;
                        plateSprite.atlas = m_GlassesAtlas;
                    }
                    else if(choiceObj.StartsWith("cup"))
                    {
                        deskSprite.atlas = m_CupsAtlas;
                        plateSprite.atlas = m_CupsAtlas;
                    }
                }
                else if(typeCount == 3)
                {
                    if(choiceObj.StartsWith("plate"))
                    {
                        deskSprite.atlas = m_PlatesAtlas;
                        plateSprite.atlas = m_PlatesAtlas;
                    }
                    else if(choiceObj.StartsWith("linen"))
                    {
                        deskSprite.atlas = m_LinensAtlas;
                        plateSprite.atlas = m_LinensAtlas;
                    }
                }
                // This shared spriteName is the only link between a desk object and its slot.
                // OnObjectTouchBegan, OnObjectTouchEnded and ShowScaleHint all match on it.
                HfUtils.ChangeUISprite(deskSprite,choiceObj);
                HfUtils.ChangeUISprite(plateSprite,choiceObj);

                // Only desk objects get listeners; plate slots are passive drop targets with
                // colliders.
                var touchTarget = EventListener_NGUI.Get(deskSprite.gameObject);
                touchEventObjs.Add(touchTarget);
            }
        }
        // The bumf and crumbs pieces keep their current atlas; only the sprite name is swapped to
        // one of two picks from four names.
        var bumpf1DeskObj = HfUtils.GetChildByNameRecursion(m_ClearUp.transform,"bumf1");
        var bumpf2DeskObj = HfUtils.GetChildByNameRecursion(m_ClearUp.transform,"bumf2");
        candyObjNameSource = new List<string>{
            "bumf1","bumf2","bumf3","bumf4",
        };
        var choicedBumpfs = HfUtils.GetRandomListFromList(candyObjNameSource,2);
        HfUtils.ChangeUISprite(bumpf1DeskObj.GetComponent<UISprite>(),choicedBumpfs[0]);
        HfUtils.ChangeUISprite(bumpf2DeskObj.GetComponent<UISprite>(),choicedBumpfs[1]);
        var bumpf1Touch = EventListener_NGUI.Get(bumpf1DeskObj.gameObject);
        touchEventObjs.Add(bumpf1Touch);
        var bumpf2Touch = EventListener_NGUI.Get(bumpf2DeskObj.gameObject);
        touchEventObjs.Add(bumpf2Touch);

        var crumbs1DeskObj = HfUtils.GetChildByNameRecursion(m_ClearUp.transform,"crumbs1");
        var crumbs2DeskObj = HfUtils.GetChildByNameRecursion(m_ClearUp.transform,"crumbs2");
        candyObjNameSource = new List<string>{
            "crumbs1","crumbs2","crumbs3","crumbs4",
        };
        var choicedCrumbss = HfUtils.GetRandomListFromList(candyObjNameSource,2);
        HfUtils.ChangeUISprite(crumbs1DeskObj.GetComponent<UISprite>(),choicedCrumbss[0]);
        HfUtils.ChangeUISprite(crumbs2DeskObj.GetComponent<UISprite>(),choicedCrumbss[1]);
        var crumbs1Touch = EventListener_NGUI.Get(crumbs1DeskObj.gameObject);
        touchEventObjs.Add(crumbs1Touch);
        var crumbs2Touch = EventListener_NGUI.Get(crumbs2DeskObj.gameObject);
        touchEventObjs.Add(crumbs2Touch);
        
        // All 16 draggables (12 typed items, 2 bumf, 2 crumbs) share the same three handlers.
        // Their colliders start disabled, so nothing can be picked up until its stage's callback
        // enables that group.
        foreach(var v in touchEventObjs)
        {
            v.onTouchBegan += OnObjectTouchBegan;
            v.onTouchMoved += OnObjectTouchMoved;
            v.onTouchEnded += OnObjectTouchEnded;

            v.GetComponent<BoxCollider2D>().enabled = false;
        }

        candyObjNameSource = new List<string>{
            "stain1","stain2","stain3","stain4",
        };
        // Three of the four stain textures are picked, one for each of the objects stain1 to
        // stain3, and each Painting is reset to show its texture.
        var choicedStains = HfUtils.GetRandomListFromList(candyObjNameSource,3);
        var paintingList = new List<Painting>();
        for(int stainCount = 1; stainCount <= 3; stainCount++)
        {
            var stainObj = HfUtils.GetChildByNameRecursion(m_ClearUp.transform,string.Format("stain{0}",stainCount));
            var stainPainting = stainObj.GetComponent<Painting>();
            stainPainting.ClearWithTexture(Resources.Load<Texture>("UI/Game/P008_ClearUp/stain/" + choicedStains[stainCount - 1]));
            paintingList.Add(stainPainting);
            //防止被清理后再纹理透明像素默认为0
            var targetRenderTexture = stainPainting.GetRenderTexture();
            var targetTexture2D  = HfUtils.GetTexture2DFromRenderTexture(targetRenderTexture);
            var originalRatio = HfUtils.GetTransparentPixelRatioFromTexture2D(targetTexture2D);
            DataManagerShortcuts.SaveUserData(stainObj.gameObject,"TransPixelOriginalRatio",originalRatio);
        }

        // The duster has its own handlers and its collider is never disabled. Touches on it are
        // still refused until m_TouchEnabled is true, which first happens in the STAIN stage.
        EventListener_NGUI el_nguiDeskObj = EventListener_NGUI.Get(m_Duster);
        el_nguiDeskObj.onTouchBegan += OnDusterTouchBegan;
        el_nguiDeskObj.onTouchMoved += OnDusterTouchMoved;
        el_nguiDeskObj.onTouchEnded += OnDusterTouchEnded;

        // The duster reads this list on every move to paint on all three stains at once.
        DataManagerShortcuts.SaveUserData(m_Duster,"PaintingList",paintingList);
    }

    /// <summary>
    /// Activates the child whose name contains the given number (typePos2 gives 2) and hides the
    /// other layouts. Every slot of the shown layout is set to alpha 0.5 to mark it empty, and a
    /// successful drop raises that slot to 1. The placed-item counter resets for the new layout.
    /// </summary>
    void ChangeGreenPlateType(int number)
    {
        var list = HfUtils.GetChildren(m_GreenPlate.transform);
        foreach(var v in list)
        {
            if(HfUtils.GetNumberIntFromString(v.gameObject.name) == number)
            {
                v.gameObject.SetActive(true);

                var posList = HfUtils.GetChildren(v);
                foreach(var obj in posList)
                {
                    var sprite = obj.GetComponent<UISprite>();
                    sprite.alpha = 0.5f;
                }
            }
            else
            {
                v.gameObject.SetActive(false);
            }
        }
        m_GreenPlateFinishedCount = 0;
    }

    /// <summary>
    /// Returns false without acting while touch is disabled. Otherwise it disables touch and stops
    /// the hint, then clones the object into the clone panel keeping its world position. The clone
    /// is stored on the original as "OutSprite" and the original is hidden, so all later movement
    /// happens on the clone. The clone's own listener collider is turned off.
    /// </summary>
    bool OnObjectTouchBegan(GameObject go,EventData_NGUI data)
    {
        if(m_TouchEnabled == false)
        {
            return false;
        }
        m_TouchEnabled = false;
        StopScaleHint();
        GameObject cloneGo = (GameObject)MonoBehaviour.Instantiate(go,GameObject.Find(string.Format("(depth_{0})",(m_ClonePanelDepth))).transform,true);
        DataManagerShortcuts.SaveUserData(go,"OutSprite",cloneGo);
        go.GetComponent<UISprite>().enabled = false;
        cloneGo.GetComponent<EventListener_NGUI>().isColliderEnabled = false;

        // The clone grows 10% and jumps toward the finger, offset by (-0.2, 0.2), or by (-0.2, 0)
        // for type2 items. For example, an object at (1, 1) touched at (1.5, 0.8) moves by (0.5,
        // -0.2) plus (-0.2, 0.2), which is (0.3, 0).
        cloneGo.transform.DOScale(cloneGo.transform.localScale * 1.1f,0.1f);
        var randVector = new Vector3(-0.2f,0.2f,0f);
        if(go.transform.parent.name == "type2")
        {
            randVector = new Vector3(-0.2f,0,0f);
        }
        cloneGo.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + randVector,0.1f);
       
        Common.PlaySoundEffect("Common:01");

        //推荐 GreenPlate
        var sourceTransform = string.Empty;
        // Pulses the plate slot whose sprite matches the grabbed item. In TRASH and STAIN the name
        // stays empty, so no slot is pulsed.
        if(m_CurrentStep == Step.TYPE1)
        {
            sourceTransform = "typePos1";

        }
        else if(m_CurrentStep == Step.TYPE2)
        {
            sourceTransform = "typePos2";
        }
        else if(m_CurrentStep == Step.TYPE3)
        {
            sourceTransform = "typePos3";
        }
        if(sourceTransform != string.Empty)
        {
            var plateContainer =  m_GreenPlate.transform.Find(sourceTransform);
            var plateObjs = HfUtils.GetChildren(plateContainer);
            foreach(var v in plateObjs)
            {
                var sprite = v.GetComponent<UISprite>();
                if(sprite.spriteName == go.GetComponent<UISprite>().spriteName)
                {
                    HfAnimationUtils.ShowScaleHint(v.gameObject,0.05f,0);
                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The clone follows the finger by the world-space delta. Only in the TRASH stage is the drop
    /// checked during the move: as soon as the clone's position lies inside trash2's collider, the
    /// piece is committed without waiting for release.
    /// </summary>
    void OnObjectTouchMoved(GameObject go,EventData_NGUI data)
    {
        GameObject cloneSprite = (GameObject)DataManagerShortcuts.GetUserData(go,"OutSprite");
        cloneSprite.transform.position += data.deltaInWorld;

        if(m_CurrentStep == Step.TRASH)
        {
            GameObject targetPosGo = null;
            #region Get trash target;
            var targetObj = HfUtils.GetChildByName(m_Trash.transform,"trash2");
            targetPosGo = targetObj.gameObject;
            #endregion

            if(targetPosGo != null && targetPosGo.GetComponent<BoxCollider2D>().OverlapPoint(cloneSprite.transform.position))
            {
                // Counted at once, before the tween, so the completion check below sees the final
                // total.
                go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
                m_TrashFinishedCount++;
                // Reparented under the scene and drawn one depth above trash2 so it appears over
                // the bin. ParentHasChanged lets NGUI pick up the new parent.
                cloneSprite.transform.parent = m_SceneAnimtor.transform;
                var panel = cloneSprite.GetComponent<UISprite>();
                panel.depth = HfUtils.GetChildByName(m_Trash.transform,"trash2").GetComponent<UISprite>().depth + 1;
                panel.ParentHasChanged();
                // Deactivating the original also removes it from ShowScaleHint's candidates, which
                // only take active children.
                go.SetActive(false);

                Sequence seq = DOTween.Sequence();
                // The clone aligns to the original's rotation and scale while moving 0.5 above
                // trash2, flips 180 degrees, pauses, then drops into the bin. That takes 0.1 +
                // 0.25 + 0.1 + 0.25 = 0.7 s.
                seq.Append(cloneSprite.transform.DORotateQuaternion(go.transform.rotation,0.1f))
                    .Join(cloneSprite.transform.DOScale(go.transform.localScale,0.1f))
                    .Join(cloneSprite.transform.DOMove(targetPosGo.transform.position + new Vector3(0,0.5f,0),0.1f))
                    .Append(cloneSprite.transform.DOLocalRotate(new Vector3(0,0,180),0.25f)).AppendInterval(0.1f)
                    .Append(cloneSprite.transform.DOMove(targetPosGo.transform.position,0.25f)).OnComplete(() =>
                     {
                         #region  OnComplete
                         Destroy(cloneSprite);
                        m_TouchEnabled = true;
                        ShowScaleHint();
                        if(m_TrashFinishedCount >= 4)
                        {
                            m_TouchEnabled = false;
                            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
                            {
                                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"trashOut",() => 
                                {
                                    m_CurrentStep = Step.STAIN;
                                    HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"dusterIn",() => 
                                    {
                                        m_TouchEnabled = true;
                                        ShowScaleHint();
                                    });
                                    Common.PlaySoundEffect("P008:sfx_03");
                                    Common.PlaySoundEffect("Candy:p008_vo03");
                                });
                            });
                            StopScaleHint();
                            CandyUtils.ShowParticles("Particles/correctsmall",targetPosGo.gameObject,-1,true);
                        }
                        Common.PlaySoundEffect("P008:sfx_05");
                         #endregion
                    });
            }
        }
    }

    /// <summary>
    /// Handles release for the typed stages. The clone either lands in the slot whose sprite
    /// matches, shakes back if dropped elsewhere on the green plate, or flies home. In TRASH no
    /// slot is looked up, so a release that did not reach trash2 takes one of the last two paths.
    /// </summary>
    void OnObjectTouchEnded(GameObject go,EventData_NGUI data)
    {
        GameObject cloneSprite = (GameObject)DataManagerShortcuts.GetUserData(go,"OutSprite");

        var spriteName = go.GetComponent<UISprite>().spriteName;

        GameObject targetPosGo = null;
        #region Get target
        if(m_CurrentStep == Step.TYPE1)
        {
            // The format builds the same name as elsewhere: "type{0}" with "Pos1" gives
            // "typePos1".
            var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("type{0}","Pos" + 1));
            for(int i = 1; i <= 4 ; i ++)
            {
                var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                {
                    targetPosGo = plateObj.gameObject;
                    break;
                }
            }
        }
        else if(m_CurrentStep == Step.TYPE2)
        {
            var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("type{0}","Pos" + 2));
            for(int i = 1; i <= 4 ; i ++)
            {
                var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                {
                    targetPosGo = plateObj.gameObject;
                    break;
                }
            }
        }
        else if(m_CurrentStep == Step.TYPE3)
        {
            var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("type{0}","Pos" + 3));
            for(int i = 1; i <= 4 ; i ++)
            {
                var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                {
                    targetPosGo = plateObj.gameObject;
                    break;
                }
            }
        }
        #endregion

        // A drop succeeds only when the clone's position is inside the matching slot's collider.
        // Landing on another slot of the same plate counts as a wrong drop.
        if(targetPosGo != null && targetPosGo.GetComponent<BoxCollider2D>().OverlapPoint(cloneSprite.transform.position))
        {
            if(m_CurrentStep == Step.TYPE1 || m_CurrentStep == Step.TYPE2 || m_CurrentStep == Step.TYPE3)
            {
                // Incremented before the 0.1 s move finishes, so the completion sees the count
                // including this item. Rotation, scale and move run together.
                m_GreenPlateFinishedCount++;
                cloneSprite.transform.DORotateQuaternion(targetPosGo.transform.rotation,0.1f);
                cloneSprite.transform.DOScale(targetPosGo.transform.localScale,0.1f);
                cloneSprite.transform.DOMove(targetPosGo.transform.position,0.1f).OnComplete(() => 
                {
                    #region OnComplete
                    Destroy(cloneSprite);
                    targetPosGo.GetComponent<UISprite>().alpha = 1f;
                    m_TouchEnabled = true;
                    ShowScaleHint();
                    // On the fourth item, touch stays off. After 0.5 s plateOut plays, and only
                    // its completion advances m_CurrentStep, swaps the plate layout, plays plateIn
                    // and enables the next group's colliders. Until then m_CurrentStep still names
                    // the finished stage, which is why the branch below reads it.
                    if(m_GreenPlateFinishedCount >= 4)
                    {
                        m_TouchEnabled = false;
                        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
                        {
                            if(m_CurrentStep == Step.TYPE1)
                            {
                                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"plateOut",() =>
                                {
                                    m_CurrentStep = Step.TYPE2;
                                    ChangeGreenPlateType(2);
                                    HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"plateIn",() =>
                                    {
                                        m_TouchEnabled = true;
                                        ShowScaleHint();
                                    });
                                    Common.PlaySoundEffect("Common:menuin_02");

                                    #region 开启type2的 collider;
                                    // The type2 desk colliders are enabled only after plateOut, so
                                    // those items cannot be dragged before their stage.
                                    var ct = m_ClearUp.transform.Find("type2");
                                    var posObjs =  HfUtils.GetChildren(ct);
                                    foreach(var v in posObjs)
                                    {
                                        v.GetComponent<BoxCollider2D>().enabled = true;
                                    }
                                    #endregion
                                });
                            }
                            else if(m_CurrentStep == Step.TYPE2)
                            {
                                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"plateOut",() =>
                                {
                                    m_CurrentStep = Step.TYPE3;
                                    ChangeGreenPlateType(3);
                                    HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"plateIn",() =>
                                    {
                                        m_TouchEnabled = true;
                                        ShowScaleHint();
                                    });
                                    Common.PlaySoundEffect("Common:menuin_02");

                                        #region 开启type3的 collider;
                                        var ct = m_ClearUp.transform.Find("type3");
                                        var posObjs =  HfUtils.GetChildren(ct);
                                        foreach(var v in posObjs)
                                        {
                                            v.GetComponent<BoxCollider2D>().enabled = true;
                                        }
                                        #endregion
                                });
                            }
                            else if(m_CurrentStep == Step.TYPE3)
                            {
                                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"plateOut",() =>
                                {
                                    // After the third plate the game moves to trash, and both the
                                    // bumf and crumbs groups become draggable.
                                    m_CurrentStep = Step.TRASH;
                                    HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"trashIn",() =>
                                    {
                                        m_TouchEnabled = true;
                                        ShowScaleHint();
                                    });
                                    Common.PlaySoundEffect("P008:sfx_02");
                                    Common.PlaySoundEffect("Candy:p008_vo02");

                                    #region 开启trash的 collider;
                                    var bumpfct = m_ClearUp.transform.Find("bumf");
                                    var bumpfposObjs =  HfUtils.GetChildren(bumpfct);
                                    foreach(var v in bumpfposObjs)
                                    {
                                        v.GetComponent<BoxCollider2D>().enabled = true;
                                    }

                                    var crumbsct = m_ClearUp.transform.Find("crumbs");
                                    var crumbsposObjs =  HfUtils.GetChildren(crumbsct);
                                    foreach(var v in crumbsposObjs)
                                    {
                                        v.GetComponent<BoxCollider2D>().enabled = true;
                                    }
                                    #endregion
                                });
                            }
                        });
                        StopScaleHint();
                    }
                    // The particles and sound use the stage at completion time, which is still the
                    // stage the item belonged to.
                    CandyUtils.ShowParticles("Particles/correctsmall",targetPosGo.gameObject,-1,true);
                    if(m_CurrentStep == Step.TYPE1)
                    {
                        Common.PlaySoundEffect("P008:sfx_07");
                    }
                    else if(m_CurrentStep == Step.TYPE2 || m_CurrentStep == Step.TYPE3)
                    {
                        if(spriteName.StartsWith("linen"))
                        {
                            Common.PlaySoundEffect("Common:touch");
                        }
                        else
                        {
                            Common.PlaySoundEffect("P008:sfx_08");
                        }
                    }
                    #endregion
                });
                // The original is hidden right away, without waiting for the clone's tween.
                go.SetActive(false);
            }
        }
        else if(m_GreenPlate.GetComponent<BoxCollider2D>().OverlapPoint(cloneSprite.transform.position))
        {
            // A wrong slot on the plate shakes the clone by +15, -30, +15 degrees, 0.4 s per pass
            // with a net rotation of 0. It then returns to the original and restores it.
            Sequence seq = DOTween.Sequence();
            seq.Append(cloneSprite.transform.DOBlendableLocalRotateBy(new Vector3(0,0,15),0.1f).SetEase(Ease.Linear))
                .Append(cloneSprite.transform.DOBlendableLocalRotateBy(new Vector3(0,0,-30),0.2f).SetEase(Ease.Linear))
                .Append(cloneSprite.transform.DOBlendableLocalRotateBy(new Vector3(0,0,15),0.1f).SetEase(Ease.Linear));
            // Restart loops play the whole shake twice, 0.8 s in all, before onComplete runs.
            seq.SetLoops(2,LoopType.Restart);
            seq.onComplete = () =>
            {
                #region OnComplete
                cloneSprite.transform.DORotateQuaternion(go.transform.rotation,0.1f);
                cloneSprite.transform.DOScale(go.transform.localScale,0.1f);
                cloneSprite.transform.DOMove(go.transform.position,0.1f).OnComplete(() => 
                {
                    Destroy(cloneSprite);
                    go.GetComponent<UISprite>().enabled = true;
                    DataManagerShortcuts.RemoveUserData(go,"OutSprite");
                    m_TouchEnabled = true;
                    ShowScaleHint();
                });
                #endregion
            };

            Common.PlaySoundEffect("P008:sfx_09");
        }
        else
        {
            // Dropped away from the plate: the clone shrinks and rotates back onto the original
            // over 0.1 s. The original is then shown again, its "OutSprite" entry removed and
            // touch re-enabled.
            cloneSprite.transform.DORotateQuaternion(go.transform.rotation,0.1f);
            cloneSprite.transform.DOScale(go.transform.localScale,0.1f);
            cloneSprite.transform.DOMove(go.transform.position,0.1f).OnComplete(() => 
            {
                Destroy(cloneSprite);
                go.GetComponent<UISprite>().enabled = true;
                DataManagerShortcuts.RemoveUserData(go,"OutSprite");
                m_TouchEnabled = true;
                ShowScaleHint();
            });
        }

        #region 移除绿盘Pos推荐.
        // Stops the slot pulse started in OnObjectTouchBegan whatever the drop result. The
        // original's spriteName can still be read even when the original was just deactivated.
        var removeSourceTransform = string.Empty;
        if(m_CurrentStep == Step.TYPE1)
        {
            removeSourceTransform = "typePos1";
        }
        else if(m_CurrentStep == Step.TYPE2)
        {
            removeSourceTransform = "typePos2";
        }
        else if(m_CurrentStep == Step.TYPE3)
        {
            removeSourceTransform = "typePos3";
        }
        if(removeSourceTransform != string.Empty)
        {
            var plateContainer =  m_GreenPlate.transform.Find(removeSourceTransform);
            var plateObjs = HfUtils.GetChildren(plateContainer);
            foreach(var v in plateObjs)
            {
                var sprite = v.GetComponent<UISprite>();
                if(sprite.spriteName == go.GetComponent<UISprite>().spriteName)
                {
                    HfAnimationUtils.StopScaleHint(v.gameObject);
                    break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Refused while touch is disabled. The duster's home scale and position are saved only on the
    /// first grab, so every release returns it to where it started. It grows to 1.05 times that
    /// saved scale and moves toward the finger, offset 0.25 upward.
    /// </summary>
    bool OnDusterTouchBegan(GameObject go,EventData_NGUI data)
    {
        if(m_TouchEnabled == false)
        {
            return false;
        }
        m_TouchEnabled = false;
        StopScaleHint();
        if(DataManagerShortcuts.ContainsSavedLocalScale(go) == false)
        {
            DataManagerShortcuts.SaveCurrentLocalScale(go);
            DataManagerShortcuts.SaveCurrentPosition(go);
        }

        go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go) * 1.05f,0.2f);
        go.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0,0.25f,go.transform.position.z),0.2f);
        Common.PlaySoundEffect("Common:01");
        return true;
    }

    /// <summary>
    /// Each move paints at the duster's position on all three stains. Coverage is measured only on
    /// frames where frameCount is a multiple of 30, because each check reads the render texture
    /// back into a Texture2D. The erased count is also gathered only on those frames, so the finish
    /// can be detected only then.
    /// </summary>
    void OnDusterTouchMoved(GameObject go,EventData_NGUI data)
    {
        go.transform.position += data.deltaInWorld;
        List<Painting> paintingList = (List<Painting>)DataManagerShortcuts.GetUserData(m_Duster,"PaintingList");
        int eraseFinishCount = 0;
        foreach(var p in paintingList)
        {
            p.Draw(go.transform.position);
            if(Time.frameCount % 30 == 0)
            {
                if(p.gameObject.activeSelf)
                {
                    // The unboxing cast requires the baseline saved in
                    // InitDeskAndGreenPlateObjects to be a boxed float.
                    var originalRatio = (float)DataManagerShortcuts.GetUserData(p.gameObject,"TransPixelOriginalRatio");
                    var targetRenderTexture = p.GetRenderTexture();
                    var targetTexture2D  = HfUtils.GetTexture2DFromRenderTexture(targetRenderTexture);
                    var newRatio = HfUtils.GetTransparentPixelRatioFromTexture2D(targetTexture2D);
                    MonoBehaviour.DestroyImmediate(targetTexture2D);
                    // The stain is finished once the current ratio drops below 20% of the
                    // baseline. For example, a baseline of 0.6 and a current value of 0.1 give
                    // about 0.167, so it is cleared.
                    var leftRatio = (newRatio / originalRatio);
                    if(leftRatio < 0.2f)
                    {
                        // The canvas is cleared to fully transparent and the object deactivated.
                        // Deactivation is what counts toward completion and removes the stain from
                        // hints.
                        p.SetCanvasColor(new Color(0,0,0,0));
                        p.gameObject.SetActive(false);
                        var particle = CandyUtils.ShowParticles("Particles/correctsmall",m_SceneAnimtor.gameObject,-1f,true);
                        particle.transform.position = p.transform.position; 
                    }
                }

                if(p.gameObject.activeSelf == false)
                {
                    eraseFinishCount ++;
                }
            }

        }

        // With all three stains gone, further drag events are broken off and touch disabled. The
        // duster fades to alpha 0 over 0.5 s, and then FinishTheGame runs.
        if(eraseFinishCount >= 3)
        {
            Debug.Log("EraseFinish");
            go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
            m_TouchEnabled = false;
            var sp = m_Duster.GetComponent<UISprite>();
            DOTween.To(()=>sp.alpha,x=>sp.alpha = x,0,0.5f).onComplete = () => 
            {
                FinishTheGame();
            };;
            StopScaleHint();
            Common.StopSoundEffect("P008:sfx_06");
        }

        // Starts the wiping sound whenever it is not already playing, so it repeats for as long as
        // the drag continues.
        if(Common.IsPlaySoundEffect("P008:sfx_06") == false)
        {
            Common.PlaySoundEffect("P008:sfx_06");
        }
    }

    /// <summary>
    /// Returns the duster to the scale and position saved on its first grab over 0.2 s, and touch
    /// and hints resume when the move completes.
    /// </summary>
    void OnDusterTouchEnded(GameObject go,EventData_NGUI data)
    {
        DOTween.Kill(go);
        go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go),0.2f);
        go.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go),0.2f).onComplete = () =>
        {
            m_TouchEnabled = true;
            ShowScaleHint();
        };
        Common.StopSoundEffect("P008:sfx_06");
    }

    /// <summary>
    /// Runs a looping hint under the id "ScaleHint". Each cycle picks one random active object from
    /// the current stage's desk group and pulses it; in the typed stages it also pulses the plate
    /// slot with the same spriteName. It then waits 6.5 s and restarts, so a fresh random target is
    /// chosen each time.
    /// </summary>
    void ShowScaleHint()
    {
        StopScaleHint();
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => 
        {
            List<GameObject> posGoList = new List<GameObject>();
            var targetTransform = string.Empty;
            if(m_CurrentStep == Step.TYPE1)
            {
                targetTransform = "type1";
            }
            else if(m_CurrentStep == Step.TYPE2)
            {
                targetTransform = "type2";
            }
            else if(m_CurrentStep == Step.TYPE3)
            {
                targetTransform = "type3";
            }
            else if(m_CurrentStep == Step.STAIN)
            {
                targetTransform = "stain";
            }
            else if(m_CurrentStep == Step.TRASH)
            {
                // The trash stage draws candidates from both the bumf and crumbs groups;
                // targetTransform is then reused for crumbs by the shared loop below.
                targetTransform = "bumf";

                var bumfObj = m_ClearUp.transform.Find(targetTransform);
                var bumfPosObjs = HfUtils.GetChildren(bumfObj);
                foreach(var v in bumfPosObjs)
                {
                    if(v.gameObject.activeSelf)
                    {
                        posGoList.Add(v.gameObject);
                    }
                }

                targetTransform = "crumbs";
            }
            var targetObj = m_ClearUp.transform.Find(targetTransform);
            var gos = HfUtils.GetChildren(targetObj);
            foreach(var v in gos)
            {
                if(v.gameObject.activeSelf)
                {
                    posGoList.Add(v.gameObject);
                }
            }

            // Nothing is pulsed when every object in the group is inactive. In TRASH and STAIN no
            // slot search runs, so targetPosObj stays null.
            if(posGoList.Count > 0)
            {
                var target = HfUtils.GetRandomListFromList(posGoList,1);
                HfAnimationUtils.ShowScaleHint(target[0],0.05f,5f,false,5);
                m_CurrentScaleHintTarget = target[0];

                #region 推荐 GreenPlate
                var sourceTransform = string.Empty;
                var spriteName = string.Empty;
                UISprite currentScaleHintTargetSprite = m_CurrentScaleHintTarget.GetComponent<UISprite>();
                if(currentScaleHintTargetSprite != null)
                {
                    spriteName = currentScaleHintTargetSprite.spriteName;
                }
                GameObject targetPosObj = null;
                #region lookfor target;
                if(m_CurrentStep == Step.TYPE1)
                {
                    var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("typePos{0}",1));
                    for(int i = 1; i <= 4; i ++)
                    {
                        var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                        if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                        {
                            targetPosObj = plateObj.gameObject;
                            break;
                        }
                    }
                }
                else if(m_CurrentStep == Step.TYPE2)
                {
                    var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("typePos{0}",2));
                    for(int i = 1; i <= 4; i ++)
                    {
                        var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                        if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                        {
                            targetPosObj = plateObj.gameObject;
                            break;
                        }
                    }
                }
                else if(m_CurrentStep == Step.TYPE3)
                {
                    var plateContainer = HfUtils.GetChildByName(m_GreenPlate.transform,string.Format("typePos{0}",3));
                    for(int i = 1; i <= 4; i ++)
                    {
                        var plateObj = HfUtils.GetChildByName(plateContainer,string.Format("pos{0}",i));
                        if(plateObj.GetComponent<UISprite>().spriteName == spriteName)
                        {
                            targetPosObj = plateObj.gameObject;
                            break;
                        }
                    }
                }
                #endregion

                HfAnimationUtils.ShowScaleHint(targetPosObj,0.05f,5,false,5);
                m_CurrentTargetPosObj = targetPosObj;
                #endregion
            }
        }).AppendInterval(6.5f).AppendCallback(() => 
        {
            // Restarting re-runs the first callback, choosing a new target after each 6.5 s wait.
            seq.Restart();
        });

        // StopScaleHint kills the loop through this id.
        seq.SetId("ScaleHint");
    }
    /// <summary>
    /// Stops the two remembered pulses through HfAnimationUtils and kills the looping sequence by
    /// id.
    /// </summary>
    void StopScaleHint()
    {
        HfAnimationUtils.StopScaleHint(m_CurrentScaleHintTarget);
        HfAnimationUtils.StopScaleHint(m_CurrentTargetPosObj);

        DOTween.Kill("ScaleHint");
    }
#endregion

#region Event

    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();
    }

    /// <summary>
    /// Plays the finish particles, hides the game menu, blocks scene touch and shows the level UI.
    /// After 0.5 s it sets the heart count, then after another 0.5 s animates the hearts. Once that
    /// animation ends it reports the finish, resets the day's dirty-sit fields and loads the P101
    /// scene through the "P251_Loading" loading scene.
    /// </summary>
    void FinishTheGame()
    {
        CandyUtils.ShowParticles("Particles/finish",m_SceneAnimtor.gameObject,-1f,true);
        GameObject levelUILayerContainer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "LevelUILayer");
        LevelUI levelUI = levelUILayerContainer.GetComponent<LevelUI>();

        mGameMenu.SetActive(false);
        SetSceneTouchEnable(false);
        levelUILayerContainer.SetActive(true);
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(delegate()
        {
            int heartNum = 3;
            GameManager.MiniGameInfo currentMiniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
            GameManager.ModelInfo modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
            GameManager.DayInfo dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
            
            // A bonus day doubles the reward, from 3 hearts to 6.
            if (dayInfo.isBounsDay)
            {
                heartNum *= 2;
            }
            
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                // AddHeart's return value is used as a duration with 1 s added. A return of 1.5
                // makes the scene change wait 2.5 s.
                float heartAnimationTime = levelUI.AddHeart(Vector3.zero, heartNum) + 1f;
                Sequence seq2 = DOTween.Sequence();
                seq2.AppendInterval(heartAnimationTime);
                seq2.AppendCallback(() =>
                {
                    UmengGameFinish();
                    // These day fields are reset to -1 and 0 just before leaving the scene.
                    dayInfo.dirtySitNo = -1;
                    dayInfo.dirtySitGameCount = 0;
                    GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101), "P251_Loading");
                });
            });
        });
    }

#endregion

}

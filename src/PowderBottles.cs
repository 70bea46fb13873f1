/*
 * Runs a slide-in shelf of twelve powder bottles that the user drags onto a cake to sprinkle
 * powder sprites on it. Awake finds the bottles, the shelf scroll view and the hint finger; Start
 * wires the touch handlers, creates the top drawing panel, slides the shelf in and starts polling
 * lock states. Touch handlers share state through DataManagerShortcuts keys: "CanTouch" on the
 * scroll view lets only one bottle be dragged at a time, and per-bottle "DragOutLeft" and
 * "OutSprite" keys track the floating copy being dragged. While that copy is over
 * m_TargetPowderLayer, CreatePowder or CreatePowder_Planform fling powder clones that are kept
 * only if they land on an opaque part of a cake sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PowderBottles : MonoBehaviour
{
    /// <summary>
    /// Snapshot of one kept powder clone, taken after it is reparented to m_TargetPowderLayer, so
    /// position, rotation and scale are local to that layer and depth is the layer widget's depth
    /// plus one.
    /// </summary>
    public struct PowderInfo
    {
        public string spriteName;
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;
        public int depth;
    }

    /// <summary>
    /// Selects CreatePowder_Planform over CreatePowder, and cuts each emission to a single clone.
    /// </summary>
    public bool m_IsPlanform;
    /// <summary>
    /// Cake sprites that powder must land on; their positions are also averaged to aim the hint
    /// finger.
    /// </summary>
    public List<UISprite> m_CakeSpriteList;
    public GameObject m_TargetPowderLayer;

    /// <summary>
    /// Depth of the top panel, which is also found by name as "(depth_2000)" under bgPanel, so the
    /// creation step and the lookup in OnBottleTouchMoved must build the same name.
    /// </summary>
    public int m_ClonePanelDepth = 2000;
    /// <summary>
    /// Cap on kept powders; past it, the oldest is faded out and destroyed.
    /// </summary>
    public int m_MaxPowderCount = 300;

    private GameObject[] m_Bottles;
    private UIScrollView m_ScrollView;
    private GameObject m_PowderOriginal;
    /// <summary>
    /// Kept powder objects, added in step with m_PowderInfoList, so index 0 of both is always the
    /// same oldest powder.
    /// </summary>
    private List<GameObject> m_PowderList;
    private LockObject[] m_LockObjects;

    private UISprite m_FingerSp;

    public List<PowderInfo> m_PowderInfoList;

    private void Awake()
    {
        this.InitSceneData();
    }

    private void Start()
    {
        this.InitGameObjects();

        // Index i-1 holds the bottle named "powder{i}" and is filled in Awake, so Awake must run
        // first.
        this.m_LockObjects = new LockObject[12];
        for (int i = 1; i <= 12; i++)
        {
            LockObject temp = this.m_Bottles[i - 1].GetComponent<LockObject>();
            this.m_LockObjects[i - 1] = temp;
            string goName = temp.gameObject.name;
            // The first six characters of the name are dropped, so "powder3" gives the suffix "3"
            // for the key.
            temp.GetFreeKey = "908:powder:" + goName.Substring(6, goName.Length - 6);
        }
        // Polls every 0.1 s, starting at once, so lock visuals follow state changes made
        // elsewhere.
        this.InvokeRepeating("RefreshLock", 0f, 0.1f);
    }

    private void RefreshLock()
    {
        foreach (LockObject temp in this.m_LockObjects)
        {
            temp.SetState();
        }
    }

    private void InitSceneData()
    {
        this.m_Bottles = new GameObject[12];
        for (int i = 1; i <= 12; i++)
        {
            // Every bottle child "powder1" to "powder12" must exist under this object, since the
            // result is dereferenced with no null check.
            this.m_Bottles[i - 1] = HfUtils.GetChildByNameRecursion(this.transform, string.Format("powder{0}", i)).gameObject;
        }
        this.m_ScrollView = HfUtils.GetChildByNameRecursion(this.transform, "shelf").GetComponent<UIScrollView>();
        // The finger is optional, so m_FingerSp stays null when no "(finger)" child exists.
        Transform findTemp = HfUtils.GetChildByNameRecursion(this.transform, "(finger)");
        if(null != findTemp)
        {
            this.m_FingerSp = findTemp.GetComponent<UISprite>();
        }
        this.m_PowderList = new List<GameObject>();

        this.m_PowderInfoList = new List<PowderInfo>();
    }

    private void InitGameObjects()
    {
        InitPowderBottlesListener();

        // Touch stays off until AnimationIn's tween ends, which also gives "CanTouch" a stored
        // value before any handler casts it to bool.
        DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", false);
        this.m_ScrollView.enabled = false;

        this.m_PowderOriginal = HfUtils.GetChildByNameRecursion(this.transform,"(powderOriginal)").gameObject;

        // "InPosition" is the placed position; the shelf is then pushed 564 units right and that
        // spot is saved as "OutPosition", so AnimationIn slides in from off to the side.
        DataManagerShortcuts.SaveUserData(this.gameObject, "InPosition", this.gameObject.transform.localPosition);
        this.gameObject.transform.localPosition += new Vector3(564, 0, 0);
        DataManagerShortcuts.SaveUserData(this.gameObject, "OutPosition", this.gameObject.transform.localPosition);
        this.AnimationIn();
    }

    private void InitPowderBottlesListener()
    {
        // Bottles without an EventListener_NGUI are skipped and get no drag behaviour.
        foreach (GameObject go in this.m_Bottles)
        {
            EventListener_NGUI listen = go.GetComponent<EventListener_NGUI>();
            if (listen)
            {
                listen.onTouchBegan += this.OnBottleTouchBegan;
                listen.onTouchMoved += this.OnBottleTouchMoved;
                listen.onTouchEnded += this.OnBottleTouchEnded;
                listen.onClick += this.OnBottleClick;
            }
        }

        // bgPanel must exist in the scene. The top panel is made only once, so several shelves
        // using the same depth share one panel.
        GameObject bgPanel = GameObject.Find("bgPanel");
        Transform topPanelTransform = HfUtils.GetChildByName(bgPanel.transform, string.Format("(depth_{0})", this.m_ClonePanelDepth));
        if(null == topPanelTransform)
        {
            GameObject topPanel = new GameObject(string.Format("(depth_{0})", this.m_ClonePanelDepth));
            topPanel.transform.parent = bgPanel.transform;
            topPanel.transform.localScale = Vector3.one;
            UIPanel panel = topPanel.AddComponent<UIPanel>();
            panel.depth = this.m_ClonePanelDepth;
            panel.gameObject.layer = 5;
            panel.useSortingOrder = true;
            panel.sortingOrder = 5;
        }
    }

    /// <summary>
    /// Returning false refuses the touch while another bottle is in use or the shelf is animating.
    /// Accepting it clears "CanTouch" until the touch ends, and resets the inside-target flag for
    /// the new drag.
    /// </summary>
    private bool OnBottleTouchBegan(GameObject go, EventData_NGUI data)
    {
        if (false == (bool)DataManagerShortcuts.GetUserData(this.m_ScrollView.gameObject, "CanTouch")) 
        {
            return false;
        }

        DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", false);
        DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "LastMoveInCollider", false);
        HfAnimationUtils.HideMoveHint(this.m_FingerSp);
        return true;
    }

    private void OnBottleTouchMoved(GameObject go, EventData_NGUI data)
    {
        // Two phases: until the bottle has been dragged out to the left, only that gesture is
        // watched; afterwards each move drags the floating copy.
        if(false == DataManagerShortcuts.ContainsUserData(go, "DragOutLeft"))
        {
            // 滑动
            if (data.IsDragOutLeft())
            {
                this.m_ScrollView.enabled = false;
                // A locked bottle ends the gesture here, so "CanTouch" and the scroll view are
                // restored here directly, since no copy was made for the end handler to put back.
                if(CandyUtils.CheckItemLock(go))
                {
                    go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();

                    DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", true);
                    this.m_ScrollView.enabled = true;
                    return;
                }

                DataManagerShortcuts.SaveUserData(go, "DragOutLeft", true);
                // Position, rotation and scale are saved so OnBottleTouchEnded can tween the copy
                // back to where the bottle stood.
                DataManagerShortcuts.SaveCurrentPosition(go);
                DataManagerShortcuts.SaveCurrentRotation(go);
                DataManagerShortcuts.SaveCurrentLocalScale(go);

                // 放入最上层图层
                GameObject outSprite = Instantiate(go,GameObject.Find(string.Format("(depth_{0})",this.m_ClonePanelDepth)).transform,true);
                DataManagerShortcuts.SaveUserData(go, "OutSprite", outSprite);
                go.GetComponent<UISprite>().enabled = false;
                outSprite.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
                outSprite.transform.DOScale(outSprite.transform.localScale * 1.1f, 0.1f);
                // Moves the copy by the gap from the bottle to the finger, plus a small up-left
                // offset, so the bottle sits just beside the touch point.
                outSprite.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(-0.2f, 0.2f, 0), 0.1f);

                Common.PlaySoundEffect("Common:01");                
            }
        }
        else
        {
            // 拖动
            if (false == DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
            {
                return;
            }

            GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
            // The copy follows the finger by the world delta of each move event.
            outSprite.transform.position += data.deltaInWorld;

            UIWidget bs = null;
            if(null != this.m_TargetPowderLayer)
            {
                bs = this.m_TargetPowderLayer.GetComponent<UIWidget>();
            }            

            if (null != bs)
            {
                // Only the target layer's widget rectangle is tested here; the cake's opacity is
                // checked later per powder.
                if(HfUtils.IsPointInUIWidght(this.m_TargetPowderLayer,outSprite.transform.position))
                {
                    // "LastMoveInCollider" marks the edge of entering the target: only the first
                    // move inside kills running tweens and tilts the copy 135 degrees, tagged
                    // "Rotate".
                    if(false == (bool)DataManagerShortcuts.GetUserData(this.m_ScrollView.gameObject,"LastMoveInCollider"))
                    {
                        
                        Debug.Log("BottleIn");
                        outSprite.transform.DOKill();
                        outSprite.transform.DOLocalRotate(new Vector3(0, 0, 135), 0.2f).SetId("Rotate");                    
                    }

                    DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "LastMoveInCollider", true);
                    
                    // Tween ids are global, so a shake starts only after the tilt and any earlier
                    // shake have finished. The sequence reads eulerAngles once when built,
                    // wobbling +5 then -5 degrees around the angle of that moment.
                    if (false == DOTween.IsTweening("Rotate") && false == DOTween.IsTweening("Shake"))
                    {
                        // 抖动效果
                        DOTween.Sequence().
                            Append(outSprite.transform.DORotate(outSprite.transform.eulerAngles + new Vector3(0,0,5), 0.1f)).
                            Append(outSprite.transform.DORotate(outSprite.transform.eulerAngles + new Vector3(0,0,-5), 0.2f)).
                            Append(outSprite.transform.DORotate(outSprite.transform.eulerAngles, 0.1f)).
                            SetId("Shake");

                    }

                    // Integer Random.Range excludes its maximum, so each move inside the target
                    // has a 1-in-2 chance to pour. count is 0 to 2, giving 1 to 3 clones, or
                    // always 0 (one clone) when m_IsPlanform is set.
                    int rand = UnityEngine.Random.Range(0, 2);
                    if (rand == 0)
                    {
                        int count = UnityEngine.Random.Range(0, 3);
                        if(this.m_IsPlanform)
                        {
                            count = UnityEngine.Random.Range(0, 1);
                        }
                        for (int i = 0; i <= count; i++)
                        {
                            if(this.m_IsPlanform)
                            {
                                this.CreatePowder_Planform(outSprite);
                            }
                            else
                            {
                                this.CreatePowder(outSprite);
                            }                            
                        }
                    }

                    // The pour sound restarts only once it has finished, so rapid moves don't
                    // stack copies of it.
                    if (false == Common.IsPlaySoundEffect("P001:sfx_25"))
                    {
                        Common.PlaySoundEffect("P001:sfx_25");
                    }
                }
                else
                {
                    // On the move that leaves the target, the shake is killed by id and the copy
                    // is turned upright again.
                    if (true == (bool)DataManagerShortcuts.GetUserData(this.m_ScrollView.gameObject, "LastMoveInCollider"))
                    {
                        Debug.Log("BottleOut");

                        DOTween.Kill("Shake");
                        outSprite.transform.DOKill();
                        outSprite.transform.DOLocalRotate(new Vector3(0,0,0), 0.2f);
                    }
                    DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "LastMoveInCollider", false);
                }
            }
        }
    }

    private void OnBottleTouchEnded(GameObject go, EventData_NGUI data)
    {
        // 当没放下任何粉末时进行引导操作
        if(this.m_CakeSpriteList.Count > 0 && this.m_PowderList.Count == 0)
        {
            Vector3 temp;
            temp = new Vector3();
            foreach(UISprite target in this.m_CakeSpriteList)
            {
                temp += target.transform.position;
            }

            Vector3 targetPoint = temp / this.m_CakeSpriteList.Count;

            HfAnimationUtils.ShowMoveHint(this.m_FingerSp, this.transform.Find("fingerPoint").position, targetPoint, 5, true, 5);
        }

        // A release before any drag-out made no copy, so only touch needs restoring.
        if (false == DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
        {
            DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", true);
            return;
        }

        GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");

        // The three tweens take the saved values when created, so deleting the saved keys just
        // below is done only after they are read.
        outSprite.transform.DORotateQuaternion(DataManagerShortcuts.GetSavedRotation(go), 0.1f);
        outSprite.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.1f);
        Tweener tweenTemp = outSprite.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.1f);
        // Clean-up waits for the 0.1 s return move: the copy is destroyed, the real bottle shown
        // again, the keys cleared so the next touch starts in the drag-out phase, and touch turned
        // back on.
        tweenTemp.OnComplete(()=> 
        {
            GameObject.Destroy(outSprite);
            go.GetComponent<UISprite>().enabled = true;
            this.m_ScrollView.GetComponent<UIScrollView>().enabled = true;
            DataManagerShortcuts.RemoveUserData(go, "OutSprite");
            DataManagerShortcuts.RemoveUserData(go,"DragOutLeft");
            DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", true);
        });
        
        DataManagerShortcuts.DeleteSavedRotation(go);
        DataManagerShortcuts.DeleteSavedPositon(go);
        DataManagerShortcuts.DeleteSavedLocalScale(go);
    }

    private void OnBottleClick(GameObject go, EventData_NGUI data)
    {
        if (false == (bool)DataManagerShortcuts.GetUserData(this.m_ScrollView.gameObject, "CanTouch"))
        {
            return;
        }

        if (CandyUtils.CheckItemLock(go))
        {
            return;
        }
    }

    /// <summary>
    /// Picks a landing point below the bottle mouth, drops the attempt if no cake rectangle holds
    /// it, then flings a clone there with a jump, spin and scale change of equal length. On landing
    /// it is kept or faded out.
    /// </summary>
    private void CreatePowder(GameObject bottle)
    {
        UISprite bottleSp = bottle.GetComponent<UISprite>();
        Vector3 pointTemp = HfUtils.GetChildByName(bottle.transform, "bottleMouthPoint").transform.position;
        // x lies from 0.3 left to 0.1 right of the mouth and y from the mouth down to 1.5 below
        // it; z is flattened to 0.
        Vector3 targetPoint = new Vector3(UnityEngine.Random.Range(pointTemp.x - 0.3f, pointTemp.x + 0.1f), UnityEngine.Random.Range(pointTemp.y, pointTemp.y - 1.5f), 0);
        bool isPointInCake = false;
        foreach (UISprite cakeSp in this.m_CakeSpriteList)
        {
            if (HfUtils.IsPointInUIWidght(cakeSp.gameObject, targetPoint))
            {
                isPointInCake = true;
                break;
            }
        }
        if(false == isPointInCake)
        {
            return;
        }

        GameObject clonePowder = Instantiate(this.m_PowderOriginal, bottle.transform.parent, true);
        // Starts within 0.03 of the mouth and draws one depth above the bottle it came from.
        clonePowder.transform.position = pointTemp + new Vector3(UnityEngine.Random.Range(-0.03f, 0.03f), UnityEngine.Random.Range(-0.03f, 0.03f), 0);
        UISprite clonePowderSp = clonePowder.GetComponent<UISprite>();
        clonePowderSp.depth = bottleSp.depth + 1;
        clonePowderSp.atlas = bottleSp.atlas;


        // The bottle passed in is the dragged copy, named with Unity's 7-character "(Clone)"
        // suffix, so both the prefix and that suffix are cut: "powder9(Clone)" has length 14 and
        // gives Substring(6, 1) = "9".
        int bottleID = int.Parse(bottle.name.Substring(6, bottle.name.Length - 6 - 7));
        string spriteName = string.Empty;
        // Bottles 7, 10 and 12 pick one of two sprite variants and bottle 9 one of six, since the
        // integer Random.Range excludes its maximum; other bottles use one sprite.
        if(bottleID == 7)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else if(bottleID == 9)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 7));
        }
        else if (bottleID == 10)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else if (bottleID == 12)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else
        {
            spriteName = string.Format("powder{0}", bottleID);
        }

        clonePowderSp.spriteName = spriteName;
        // Widget size is taken from the atlas entry so each variant draws at its native pixel
        // size.
        clonePowderSp.width = clonePowderSp.atlas.GetSprite(spriteName).width;
        clonePowderSp.height = clonePowderSp.atlas.GetSprite(spriteName).height;

        TweenCallback powderCallback = () =>
        {
            bool isOutCake = false;
            // The powder is kept when any cake sprite is non-transparent at its landing point;
            // isOutCake is true in exactly that case.
            foreach (UISprite cakeSp in this.m_CakeSpriteList)
            {
                if (false == HfUtils.IsUISpriteTransparentAtPoint(cakeSp, clonePowder.transform.position))
                {
                    isOutCake = true;
                    break;
                }
            }
            if (isOutCake)
            {
                // Moving the clone into the target layer puts it one depth above that layer's
                // widget; ParentHasChanged lets NGUI re-pick the panel that draws it.
                clonePowder.transform.parent = this.m_TargetPowderLayer.transform;
                clonePowderSp.depth = this.m_TargetPowderLayer.GetComponent<UIWidget>().depth + 1;
                clonePowderSp.ParentHasChanged();

                this.m_PowderList.Add(clonePowder);

                PowderInfo info = new PowderInfo();
                info.spriteName = clonePowderSp.spriteName;
                info.localPosition = clonePowder.transform.localPosition;
                info.localScale = clonePowder.transform.localScale;
                info.localRotation = clonePowder.transform.localRotation;
                info.depth = clonePowderSp.depth;

                this.m_PowderInfoList.Add(info);

                // Only one powder is added per landing, so at most one is over the cap: the oldest
                // entry goes from both lists at once, keeping them in step, and fades to zero
                // alpha over 0.3 s before it is destroyed.
                if (this.m_PowderList.Count > this.m_MaxPowderCount)
                {
                    this.m_PowderInfoList.RemoveAt(0);

                    GameObject go = this.m_PowderList[0];
                    this.m_PowderList.RemoveAt(0);
                    UISprite sp = go.GetComponent<UISprite>();
                    DOTween.To(()=> 
                        {
                            return sp.alpha;
                        },(float a)=>
                        {
                            sp.alpha = a;
                        }, 0, 0.3f).SetEase(Ease.Linear).
                        OnComplete(() =>
                        {
                            GameObject.Destroy(go);
                        }
                    );                    
                }
            }
            else
            {
                // A powder landing outside the opaque cake fades over 0.3 s and is destroyed
                // without being recorded.
                DOTween.To(() =>
                {
                    return clonePowderSp.alpha;
                }, (float a) =>
                {
                    clonePowderSp.alpha = a;
                }, 0, 0.3f).SetEase(Ease.Linear).
                OnComplete(() =>
                {
                    GameObject.Destroy(clonePowder);
                }
                );
            }
        };

        // Flight time grows with distance: the distance is divided by about 1.005, the length of
        // (-0.1, -1), then scaled by 0.5 to 0.75, so a point 1.005 away takes 0.5 to 0.75 s.
        float time = ((targetPoint - pointTemp).magnitude / new Vector3(-0.1f, -1f, 0).magnitude) * UnityEngine.Random.Range(0.5f, 0.75f);
        clonePowder.transform.DOJump(targetPoint, 0.1f, 1, time).OnComplete(powderCallback);
        // The spin and the scale change of 0.8 to 1.2 run for the same time as the jump, so they
        // end as it lands.
        clonePowder.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)), time);

        float scale = UnityEngine.Random.Range(0.8f, 1.2f);
        clonePowder.transform.DOScale(new Vector3(scale, scale, clonePowder.transform.localScale.z), time);
    }

    /// <summary>
    /// Same steps as CreatePowder, with a smaller landing box reaching 0.4 left of and below the
    /// mouth, a near-flat jump of 0.01 high and 1.5 times the flight time.
    /// </summary>
    private void CreatePowder_Planform(GameObject bottle)
    {
        UISprite bottleSp = bottle.GetComponent<UISprite>();
        Vector3 pointTemp = HfUtils.GetChildByName(bottle.transform, "bottleMouthPoint").transform.position;
        Vector3 targetPoint = new Vector3(UnityEngine.Random.Range(pointTemp.x - 0.4f, pointTemp.x), UnityEngine.Random.Range(pointTemp.y - 0.4f, pointTemp.y), 0);
        bool isPointInCake = false;
        foreach (UISprite cakeSp in this.m_CakeSpriteList)
        {
            if (HfUtils.IsPointInUIWidght(cakeSp.gameObject, targetPoint))
            {
                isPointInCake = true;
                break;
            }
        }
        if (false == isPointInCake)
        {
            return;
        }

        GameObject clonePowder = Instantiate(this.m_PowderOriginal, bottle.transform.parent, true);
        clonePowder.transform.position = pointTemp + new Vector3(UnityEngine.Random.Range(-0.03f, 0.03f), UnityEngine.Random.Range(-0.03f, 0.03f), 0);
        UISprite clonePowderSp = clonePowder.GetComponent<UISprite>();
        clonePowderSp.depth = bottleSp.depth + 1;
        clonePowderSp.atlas = bottleSp.atlas;


        int bottleID = int.Parse(bottle.name.Substring(6, bottle.name.Length - 6 - 7));
        string spriteName = string.Empty;
        if (bottleID == 7)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else if (bottleID == 9)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 7));
        }
        else if (bottleID == 10)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else if (bottleID == 12)
        {
            spriteName = string.Format("powder{0}_{1}", bottleID, UnityEngine.Random.Range(1, 3));
        }
        else
        {
            spriteName = string.Format("powder{0}", bottleID);
        }

        clonePowderSp.spriteName = spriteName;
        clonePowderSp.width = clonePowderSp.atlas.GetSprite(spriteName).width;
        clonePowderSp.height = clonePowderSp.atlas.GetSprite(spriteName).height;

        TweenCallback powderCallback = () =>
        {
            bool isOutCake = false;
            foreach (UISprite cakeSp in this.m_CakeSpriteList)
            {
                if (false == HfUtils.IsUISpriteTransparentAtPoint(cakeSp, clonePowder.transform.position))
                {
                    isOutCake = true;
                    break;
                }
            }
            if (isOutCake)
            {
                // Reparented before the info is recorded, as in CreatePowder, so the stored
                // values are relative to m_TargetPowderLayer.
                clonePowder.transform.parent = this.m_TargetPowderLayer.transform;
                clonePowderSp.depth = this.m_TargetPowderLayer.GetComponent<UIWidget>().depth + 1;
                clonePowderSp.ParentHasChanged();

                this.m_PowderList.Add(clonePowder);

                PowderInfo info = new PowderInfo();
                info.spriteName = clonePowderSp.spriteName;
                info.localPosition = clonePowder.transform.localPosition;
                info.localScale = clonePowder.transform.localScale;
                info.localRotation = clonePowder.transform.localRotation;
                info.depth = clonePowderSp.depth;

                this.m_PowderInfoList.Add(info);

                if (this.m_PowderList.Count > this.m_MaxPowderCount)
                {
                    this.m_PowderInfoList.RemoveAt(0);

                    GameObject go = this.m_PowderList[0];
                    this.m_PowderList.RemoveAt(0);
                    UISprite sp = go.GetComponent<UISprite>();
                    DOTween.To(() =>
                    {
                        return sp.alpha;
                    }, (float a) =>
                    {
                        sp.alpha = a;
                    }, 0, 0.3f).SetEase(Ease.Linear).
                    OnComplete(() =>
                    {
                        GameObject.Destroy(go);
                    }
                    );
                }
            }
            else
            {
                DOTween.To(() =>
                {
                    return clonePowderSp.alpha;
                }, (float a) =>
                {
                    clonePowderSp.alpha = a;
                }, 0, 0.3f).SetEase(Ease.Linear).
                OnComplete(() =>
                {
                    GameObject.Destroy(clonePowder);
                }
                );
            }
        };

        // With the extra factor 1.5, a point 1.005 away takes 0.75 to 1.125 s.
        float time = ((targetPoint - pointTemp).magnitude / new Vector3(-0.1f, -1f, 0).magnitude) * UnityEngine.Random.Range(0.5f, 0.75f) * 1.5f;
        clonePowder.transform.DOJump(targetPoint, 0.01f, 1, time).OnComplete(powderCallback);
        clonePowder.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)), time);

        float scale = UnityEngine.Random.Range(0.8f, 1.2f);
        clonePowder.transform.DOScale(new Vector3(scale, scale, clonePowder.transform.localScale.z), time);
    }

    /// <summary>
    /// Fresh lists are made, so powders kept earlier stay in the scene but no longer count toward
    /// m_MaxPowderCount and are never faded by the cap.
    /// </summary>
    public void ChangeTargetCake(GameObject targetLayer,List<UISprite> cakeSpriteList)
    {
        this.m_CakeSpriteList = cakeSpriteList;
        this.m_TargetPowderLayer = targetLayer;

        this.m_PowderList = new List<GameObject>();

        this.m_PowderInfoList = new List<PowderInfo>();
    }

    /// <summary>
    /// Kills any running slide, blocks touch while moving to "InPosition" over 0.5 s, and only on
    /// arrival re-enables touch, then runs the callback.
    /// </summary>
    public void AnimationIn(TweenCallback callback = null)
    {
        this.transform.DOKill();
        DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", false);
        this.m_ScrollView.enabled = false;
        Tweener tween = this.transform.DOLocalMove((Vector3)DataManagerShortcuts.GetUserData(this.gameObject, "InPosition"),0.5f);
        tween.OnComplete(() =>
        {
            DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", true);
            this.m_ScrollView.enabled = true;

            if (null != callback)
            {
                callback();
            }

            // The SpringPanel is added once and reused; it springs the scroll view to a fixed
            // local y with its x and z unchanged.
            SpringPanel panel = this.m_ScrollView.transform.GetComponent<SpringPanel>();
            if(null == panel)
            {
                panel = this.m_ScrollView.gameObject.AddComponent<SpringPanel>();
            }
            panel.target = new Vector3(this.m_ScrollView.transform.localPosition.x, 384, this.m_ScrollView.transform.localPosition.z);
            panel.strength = 3;

            // An empty cake list skips the hint, which also avoids dividing by zero.
            if(this.m_CakeSpriteList.Count > 0)
            {
                Vector3 temp;
                temp = new Vector3();
                foreach (UISprite target in this.m_CakeSpriteList)
                {
                    temp += target.transform.position;
                }

                Vector3 targetPoint = temp / this.m_CakeSpriteList.Count;

                HfAnimationUtils.ShowMoveHint(this.m_FingerSp, this.transform.Find("fingerPoint").position, targetPoint, 5, true, 5);
            }
        }
        );

        Common.PlaySoundEffect("Common:menuin_02");
    }

    /// <summary>
    /// Touch stays off after this slide out; only a later AnimationIn turns it back on.
    /// </summary>
    public void AnimationOut(TweenCallback callback = null)
    {
        this.transform.DOKill();
        DataManagerShortcuts.SaveUserData(this.m_ScrollView.gameObject, "CanTouch", false);
        this.m_ScrollView.enabled = false;
        Tweener tween = this.transform.DOLocalMove((Vector3)DataManagerShortcuts.GetUserData(this.gameObject, "OutPosition"), 0.5f);
        tween.OnComplete(() =>
        {
            if (null != callback)
            {
                callback();
            }
        }
        );

        HfAnimationUtils.HideMoveHint(this.m_FingerSp);
    }
}

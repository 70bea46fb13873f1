/*
 * Runs a shelf of twelve bottles in an NGUI scroll view, where taking a bottle out lets the player
 * trace its numbered dot figure. A bottle comes out either by dragging it left, where the original
 * bottle's own touch events move the clone, or by a click, where the clone gets its own touch
 * handlers. Either way the bottle is cloned into a high-depth panel and the figure with the same
 * number is shown. Moving the clone's "drawPos" child over the dots in sequence adds green
 * segments, and reaching every dot enlarges and fades the figure, then raises onDrawFinish with
 * the bottle number. A "CanTouch" flag stored on the scroll view, m_OutBottle and the three graph
 * fields are the shared state. Awake must collect the bottles before Start wires them and slides
 * the shelf in.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shelf component; Awake and Start must run before AnimationIn, AnimationOut or isTouchEnabled are
/// used, since those read m_ScrollView and the positions saved in Start.
/// </summary>
public class CreamBottles : MonoBehaviour
{
    /// <summary>
    /// Template cloned by AddLine and DisplayLine; its UISprite width and height set the scale that
    /// stretches a copy between two points.
    /// </summary>
    public GameObject m_LineOriginal;   // 画连线用的。

    /// <summary>
    /// Optional; holds children named draw{N}, each with dots named dot1..dotK. When unset, every
    /// graph, tip and line step is skipped.
    /// </summary>
    public GameObject m_GraphsParent;
    /// <summary>
    /// Optional overlay that fades in while a bottle is out and fades out when it returns or the
    /// figure is finished.
    /// </summary>
    public GameObject m_Mask;
    /// <summary>
    /// Depth of the panel "(depth_N)" under "bgPanel" that receives every clone. The clone panel is
    /// looked up by this name, so changing the value at runtime after Start would miss the created
    /// panel.
    /// </summary>
    public int m_ClonePanleDepth = 2000;

    /// <summary>
    /// cream1..cream12 stored at indexes 0..11.
    /// </summary>
    private GameObject[] m_Bottles;
    private UIScrollView m_ScrollView;
    /// <summary>
    /// Clone currently out of the shelf; pulling a new one first ends the one stored here.
    /// </summary>
    private GameObject m_OutBottle;
    /// <summary>
    /// The draw{N} object now shown; set by ShowGraph, cleared when a hide or finish fade
    /// completes.
    /// </summary>
    private GameObject m_CurrentGraph;

    /// <summary>
    /// Every direct "dot" child of the current figure, in hierarchy order; its Count is the dot
    /// total K used for the end dot and for completion.
    /// </summary>
    private List<GameObject> m_CurrentEndPointList;
    /// <summary>
    /// Dot numbers reached so far, in order. A first entry of 1 means tracing upward (1,2,3…); any
    /// other first entry means tracing downward from K.
    /// </summary>
    private List<int> m_FinishedEndPointNumList;


    /// <summary>
    /// Receives the number taken from the finished bottle's name, e.g. 7 for "cream7".
    /// </summary>
    public delegate void DrawFinishDelegate(int type);
    public event DrawFinishDelegate onDrawFinish;


    /// <summary>
    /// Filled in Awake so the bottle array and scroll view exist before this or any other
    /// component's Start touches them.
    /// </summary>
    void Awake()
    {
        InitSceneData();
    }

    private void Start()
    {
        // Must come before AnimationIn, which tweens to the "InPosition" value that
        // InitGameObjects saves.
        InitGameObjects();

        AnimationIn();
    }

    private void InitSceneData()
    {
        // The count is fixed at twelve, and each name cream1..cream12 must resolve, since
        // .gameObject is read straight off the lookup result.
        m_Bottles = new GameObject[12];
        for (int index = 1; index <= 12; ++index)
        {
            m_Bottles[index - 1] = HfUtils.GetChildByNameRecursion(transform, string.Format("cream{0}", index)).gameObject;
        }
        m_ScrollView = HfUtils.GetChildByNameRecursion(transform, "shelf").GetComponent<UIScrollView>();
    }

    private void InitGameObjects()
    {
        InitCreamBottlesListener();

        // "CanTouch" lives as user data on the scroll view object; the touch-began and click
        // handlers read it as a lock so only one bottle is taken out at a time.
        DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
        m_ScrollView.enabled = true;

        // Saves the in-scene position as "InPosition", then shifts 564 units right and saves that
        // as "OutPosition". For example, a shelf at (0,0,0) stores Out (564,0,0) and stays there
        // until AnimationIn slides it back.
        DataManagerShortcuts.SaveUserData(gameObject, "InPosition", gameObject.transform.localPosition);
        gameObject.transform.localPosition += new Vector3(564f, 0f, 0f);
        DataManagerShortcuts.SaveUserData(gameObject, "OutPosition", gameObject.transform.localPosition);

        if (m_GraphsParent)
        {
            // Draws the yellow guide lines for every figure once. Dots are looked up by name, so
            // they must be numbered consecutively from dot1.
            List<Transform> draws = HfUtils.GetChildrenByNameStartsWith(m_GraphsParent.transform, "draw");
            for (int drawsIndex = 0; drawsIndex < draws.Count; ++drawsIndex)
            {
                Transform draw = draws[drawsIndex];
                List<Transform> dots = HfUtils.GetChildrenByNameStartsWith(draw, "dot");
                // Starts at 1 and stops before Count, so K dots give K-1 segments: with 4 dots,
                // dot1→dot2, dot2→dot3 and dot3→dot4. Each segment sits two depth steps under its
                // first dot and is named "yellowLine", so ResetGraph keeps it.
                for (int dotsIndex = 1; dotsIndex < dots.Count; ++dotsIndex)
                {
                    Transform dot = HfUtils.GetChildByName(draw, string.Format("dot{0}", dotsIndex));
                    Transform nextDot = HfUtils.GetChildByName(draw, string.Format("dot{0}", dotsIndex + 1));
                    AddLine(draw.gameObject, dot.position, nextDot.position, dot.GetComponent<UISprite>().depth - 2, new Color(1, 1, 0, 1), "yellowLine");
                }
            }
        }
    }


    // ====================================================================================================
    #region Events
    // ====================================================================================================


    private void InitCreamBottlesListener()
    {
        // Bottles without an EventListener_NGUI get no touch handlers, but every bottle must carry
        // a LockObject.
        for (int index = 0; index < m_Bottles.Length; ++index)
        {
            var bottle = m_Bottles[index];

            var listener = bottle.GetComponent<EventListener_NGUI>();
            if (listener)
            {
                listener.onTouchBegan += OnBottleTouchBegan;
                listener.onTouchMoved += OnBottleTouchMoved;
                listener.onTouchEnded += OnBottleTouchEnded;
                listener.onClick += OnBottleClick;
            }

            LockObject lockObject = bottle.GetComponent<LockObject>();
            // The key is built from the digits in the bottle's name, e.g. "cream7" gives
            // "922:cream:7".
            lockObject.GetFreeKey = string.Format("922:cream:{0}", bottle.name.GetNumberIntFromString());
        }

        // Ensures one panel named "(depth_N)" exists under "bgPanel" on Unity's built-in UI layer
        // 5. Clones are later found with GameObject.Find by this same name, so "bgPanel" must be
        // active in the scene.
        GameObject rootDepthBgPanel = GameObject.Find("bgPanel");
        Transform tsmaxBgPanel = rootDepthBgPanel.transform.GetChildByName(string.Format("(depth_{0})", m_ClonePanleDepth));
        if (tsmaxBgPanel == null)
        {
            GameObject maxBgPanel = new GameObject(string.Format("(depth_{0})", m_ClonePanleDepth));
            maxBgPanel.transform.parent = rootDepthBgPanel.transform;
            maxBgPanel.transform.localScale = Vector3.one;
            UIPanel maxUIPanel = maxBgPanel.AddComponent<UIPanel>();
            maxUIPanel.depth = m_ClonePanleDepth;
            maxUIPanel.gameObject.layer = 5;
        }
    }

    /// <summary>
    /// Returns false while "CanTouch" is cleared. Otherwise it clears the flag itself, so a touch
    /// on a second bottle is refused until the first one's ended handler or return animation sets
    /// it back.
    /// </summary>
    private bool OnBottleTouchBegan(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "CanTouch"))
        {
            return false;
        }

        DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
        return true;
    }

    /// <summary>
    /// Works in two phases keyed on the bottle's "DragOutLeft" flag. Until it is set, the handler
    /// only watches for a leftward drag-out. Once it is set, the handler moves the clone with the
    /// finger and checks the dots.
    /// </summary>
    private void OnBottleTouchMoved(GameObject go, EventData_NGUI data)
    {
        if (!DataManagerShortcuts.ContainsUserData(go, "DragOutLeft"))
        {
            if (data.IsDragOutLeft(0.052083336f, 0.13020834f, 0.026041668f))
            {
                // The scroll view is turned off as soon as the drag reads as a drag-out, so the
                // same finger movement does not also scroll the shelf.
                m_ScrollView.enabled = false;

                // A locked bottle cancels the gesture and gives the shelf back at once;
                // "DragOutLeft" stays unset, so a later drag is checked again.
                if (CandyUtils.CheckItemLock(go))
                {
                    var listener = go.GetComponent<EventListener_NGUI>();
                    listener.BreakMovedAndEnded();

                    DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
                    m_ScrollView.enabled = true;

                    return;
                }

                // Setting the flag first means the next moved event takes the follow-the-finger
                // branch even while the tweens below are running.
                DataManagerShortcuts.SaveUserData(go, "DragOutLeft", true);

                // 克隆UI。
                GameObject outBottle = UnityEngine.Object.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanleDepth)).transform, true);
                // The clone is kept as "OutSprite" on the original bottle, and the original's
                // sprite is hidden so only the clone shows.
                DataManagerShortcuts.SaveUserData(go, "OutSprite", outBottle);
                go.GetComponent<UISprite>().enabled = false;

                // In this path the clone is moved by the original bottle's moved events, so its
                // own listener is not used for touches.
                outBottle.GetComponent<EventListener_NGUI>().isColliderEnabled = false;

                // Over 0.2 s the clone turns to 90°, grows by 1.1 and shifts so it sits 0.2 world
                // units right of the finger. The move is blendable, so the per-frame position adds
                // below combine with it instead of being overwritten.
                float rotateAngle = 90f;
                float a = 1.1f;
                outBottle.transform.DORotate(new Vector3(0, 0, rotateAngle), 0.2f);
                outBottle.transform.DOScale(outBottle.transform.localScale * a, 0.2f);

                outBottle.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0.2f, 0f, 0f), 0.2f);

                // Ends any earlier clone through its listener and marks it untouchable, so
                // m_OutBottle only ever tracks the newest one.
                if (m_OutBottle)
                {
                    DataManagerShortcuts.SaveUserData(m_OutBottle, "OutCanTouch", false);
                    m_OutBottle.GetComponent<EventListener_NGUI>().ExecuteEnded();
                }
                m_OutBottle = outBottle;

                if (m_GraphsParent)
                {
                    // Drops the five-character prefix and parses the rest, e.g. "cream7" → 7 →
                    // draw7. A name without trailing digits makes int.Parse throw.
                    int graphType = int.Parse(go.name.Substring(5, go.name.Length - 5));
                    ShowGraph(graphType);
                    ShowEndPointTips();
                }

                if (m_Mask)
                {
                    ShowMask();
                }

                // The "DrawHintVo" flag on this component's object lets the hint voice play once,
                // shared by the drag and click paths; the click sound plays every time.
                if (!DataManagerShortcuts.ContainsUserData(gameObject, "DrawHintVo"))
                {
                    DataManagerShortcuts.SaveUserData(gameObject, "DrawHintVo", true);
                    Common.PlaySoundEffect("Candy:p005_vo09");   // 按下，拖出渐变瓶子可以画答案哦！
                }
                Common.PlaySoundEffect("Common:01");

                outBottle.GetComponent<UIButtonScale>().enabled = false;
            }
        }
        // 可以拖动。
        else
        {
            // Second phase: the clone follows the finger's world delta each event.
            m_ScrollView.enabled = false;

            if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
            {
                return;
            }

            GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
            outSprite.transform.position += data.deltaInWorld;

            if (m_GraphsParent && m_CurrentGraph)
            {
                Transform drawPos = outSprite.transform.GetChildByName("drawPos");
                foreach (var endPoint in m_CurrentEndPointList)
                {
                    // Drops the three-character "dot" prefix, e.g. "dot12" → 12; matching uses
                    // this number, not the list order.
                    int endPointNum = int.Parse(endPoint.name.Substring(3, endPoint.name.Length - 3));

                    // Hit-tests the clone's "drawPos" point against each dot widget; the loop
                    // breaks after the first dot accepted, so at most one dot advances per event.
                    if (endPoint.IsPointInUIWidght(drawPos.position))
                    {
                        // 起始。
                        if (m_FinishedEndPointNumList.Count == 0)
                        {
                            // The first dot may be either end. With K = 5, only dot1 or dot5
                            // starts a trace; touching dot3 first does nothing.
                            if (endPointNum == 1 || endPointNum == m_CurrentEndPointList.Count)
                            {
                                Debug.Log("Point" + endPointNum);
                                GameObject touchParticleOriginal = Resources.Load<GameObject>("Particles/p005touch");
                                GameObject touchParticle = GameObject.Instantiate(touchParticleOriginal, endPoint.transform, false);
                                touchParticle.transform.position = endPoint.transform.position;
                                touchParticle.GetComponent<ParticleSystem>().Play();
                                // A start always plays sound 1 and stops the pulsing end hints.
                                Common.PlaySoundEffect(string.Format("P005:sfx_11_{0}", 1));
                                endPoint.GetComponent<UISprite>().spriteName = "dotB";
                                m_FinishedEndPointNumList.Add(endPointNum);
                                HideEndPointTips();
                                break;
                            }
                        }
                        // 结束。
                        else if (m_FinishedEndPointNumList[0] == 1 && endPointNum == m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] + 1 || m_FinishedEndPointNumList[0] != 1 && endPointNum == m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] - 1)
                        {
                            // The condition takes && before ||, so it reads as two cases:
                            // ascending from 1 needs last+1, otherwise descending needs last-1.
                            // With [5,4] recorded, only dot3 is accepted next.
                            Debug.Log("Point" + endPointNum);

                            GameObject touchParticleOriginal = Resources.Load<GameObject>("Particles/p005touch");
                            GameObject touchParticle = GameObject.Instantiate(touchParticleOriginal, endPoint.transform, false);
                            touchParticle.transform.position = endPoint.transform.position;
                            touchParticle.GetComponent<ParticleSystem>().Play();
                            // The sound index is the dot's position in the trace, e.g. the third
                            // dot reached plays sfx_11_3.
                            Common.PlaySoundEffect(string.Format("P005:sfx_11_{0}", m_FinishedEndPointNumList.Count + 1));
                            endPoint.GetComponent<UISprite>().spriteName = "dotB";

                            Transform lastEndpoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
                            // A solid green segment from the previously reached dot to this one,
                            // one depth step under the dot. It is a lasting child of the figure
                            // until ResetGraph clears it.
                            AddLine(m_CurrentGraph, lastEndpoint.position, endPoint.transform.position, endPoint.GetComponent<UISprite>().depth - 1, new Color(0, 1, 0, 1), "addLine");

                            m_FinishedEndPointNumList.Add(endPointNum);

                            // Finished when all K dots are recorded. The rubber-band line is
                            // removed, and the clone animates back and is destroyed. Clearing
                            // "OutSprite" and "DragOutLeft" lets the next drag begin from the
                            // drag-out phase again.
                            if (m_FinishedEndPointNumList.Count == m_CurrentEndPointList.Count)
                            {
                                Debug.Log("DrawFinish");
                                DestroyDisplayLine(outSprite.transform.parent.gameObject);

                                var listener = go.GetComponent<EventListener_NGUI>();
                                // The finish path runs its own return animation and figure fade in
                                // place of OnBottleTouchEnded's return-and-hide steps.
                                listener.BreakMovedAndEnded();
                                outSprite.transform.DORotateQuaternion(go.transform.rotation, 0.2f);
                                outSprite.transform.DOScale(go.transform.localScale, 0.2f);
                                outSprite.transform.DOMove(go.transform.position, 0.2f).OnComplete(() =>
                                {
                                    Destroy(outSprite);
                                    go.GetComponent<UISprite>().enabled = true;
                                    go.RemoveUserData("OutSprite");
                                    go.RemoveUserData("DragOutLeft");
                                });

                                // onDrawFinish fires only after the 0.5 s enlarge-and-fade
                                // completes and the graph state has been cleared.
                                GraphLargenFade(() =>
                                {
                                    int type = go.name.GetNumberIntFromString();
                                    if (onDrawFinish != null)
                                    {
                                        onDrawFinish.Invoke(type);
                                    }
                                });
                                HideMask();
                            }
                            break;
                        }
                    }
                }

                // While a trace is under way (at least one dot but not all), redraws the
                // translucent line from the last reached dot to "drawPos". The null check covers a
                // hide or finish fade having already cleared the list.
                if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
                {
                    Transform lastEndpoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
                    DisplayLine(outSprite.transform.parent.gameObject, lastEndpoint.position, drawPos.position, outSprite.GetComponent<UISprite>().depth - 1, new Color(0, 1, 0, 0.5f));
                }
            }
        }
    }

    /// <summary>
    /// A touch that never produced a clone only has to undo the "CanTouch" lock taken in
    /// OnBottleTouchBegan.
    /// </summary>
    private void OnBottleTouchEnded(GameObject go, EventData_NGUI data)
    {
        if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
        {
            DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
            return;
        }

        // The clone turns, shrinks and moves back onto the original over 0.2 s. Only afterwards is
        // the original shown again, the flags removed and the shelf unlocked, so a new bottle
        // cannot be taken while the clone is still flying back.
        GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
        outSprite.transform.DORotateQuaternion(go.transform.rotation, 0.2f);
        outSprite.transform.DOScale(go.transform.localScale, 0.2f);
        outSprite.transform.DOMove(go.transform.position, 0.2f).OnComplete(() =>
        {
            Destroy(outSprite);
            go.GetComponent<UISprite>().enabled = true;
            m_ScrollView.enabled = true;
            go.RemoveUserData("OutSprite");
            go.RemoveUserData("DragOutLeft");
            DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
        });

        if (m_GraphsParent)
        {
            HideGraph();
        }

        if (m_Mask)
        {
            HideMask();
        }

        // The rubber-band line lives under the clone's parent panel, not the clone, so it is
        // removed here directly.
        DestroyDisplayLine(outSprite.transform.parent.gameObject);
    }

    /// <summary>
    /// Click path. Here the clone keeps its own collider and gets its own touch handlers, and the
    /// player drags the clone itself.
    /// </summary>
    private void OnBottleClick(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(m_ScrollView.gameObject, "CanTouch"))
        {
            return;
        }
        if (CandyUtils.CheckItemLock(go))
        {
            return;
        }

        // 克隆UI。
        GameObject outSprite = UnityEngine.Object.Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanleDepth)).transform, true);
        // The clone is made at the same world position, since worldPositionStays is true. Any
        // earlier clone is ended first so only this one stays tracked.
        if (m_OutBottle)
        {
            DataManagerShortcuts.SaveUserData(m_OutBottle, "OutCanTouch", false);
            m_OutBottle.GetComponent<EventListener_NGUI>().ExecuteEnded();
        }
        m_OutBottle = outSprite;

        if (m_GraphsParent)
        {
            int graphType = int.Parse(go.name.Substring(5, go.name.Length - 5));
            ShowGraph(graphType);
            ShowEndPointTips();
        }

        if (m_Mask)
        {
            ShowMask();
        }

        // The original is hidden only after ShowGraph has picked the figure from its name.
        go.GetComponent<UISprite>().enabled = false;

        // 轮流变大旋转。
        {
            UISprite outBottleSprite = outSprite.GetComponent<UISprite>();
            float rotateAngle = 90f;
            float scale = 1.1f;

            outSprite.transform.DORotate(new Vector3(0, 0, rotateAngle), 0.2f);
            outSprite.transform.DOScale(outSprite.transform.localScale * scale, 0.2f);

            // When a figure is shown, the target is dot1; otherwise it is the clone's own
            // "drawPos", so movePos1 is zero. The pivot used is the fourth point returned by
            // GetSides relative to the root's parent.
            Vector3 dot1 = m_CurrentGraph ? m_CurrentGraph.transform.GetChildByName("dot1").position : outSprite.transform.GetChildByName("drawPos").transform.position;
            Vector3 outSpriteDrawPos = outSprite.transform.GetChildByName("drawPos").transform.position;
            Vector3 bottleLeftWorldPosition = outBottleSprite.GetSides(transform.root.parent)[3];

            // The total shift moves "drawPos" onto dot1 (movePos1) and offsets the turn (movePos3)
            // and the 1.1 growth (movePos5) about the pivot. With an offset d = (1,0), current z =
            // 0 and a 90° turn, R·d = (0,1), so movePos3 = (1,-1). The scaled d is (1.1,0), giving
            // R·scaled d = (0,1.1), so movePos5 = (0,-0.1).
            Vector3 movePos1 = dot1 - outSpriteDrawPos;
            Vector3 originalDistance = outSpriteDrawPos - bottleLeftWorldPosition;
            Quaternion rotation = Quaternion.AngleAxis(rotateAngle - outSprite.transform.eulerAngles.z, new Vector3(0, 0, 1));
            Vector3 movePos2 = rotation * originalDistance;
            Vector3 movePos3 = originalDistance - movePos2;
            Vector3 scaleDistance = originalDistance * scale;
            Quaternion scaleRotation = Quaternion.AngleAxis(rotateAngle - outSprite.transform.eulerAngles.z, new Vector3(0, 0, 1));
            Vector3 movePos4 = rotation * scaleDistance;
            Vector3 movePos5 = movePos2 - movePos4;

            outSprite.transform.DOBlendableMoveBy(movePos1 + movePos3 + movePos5, 0.2f);
        }

        // Turning off UIDragScrollView keeps drags on the clone from scrolling the shelf.
        outSprite.GetComponent<UIDragScrollView>().enabled = false;

        var listener = outSprite.GetComponent<EventListener_NGUI>();
        listener.onTouchBegan += OnOutBottleTouchBegan;
        listener.onTouchMoved += OnOutBottleTouchMoved;
        listener.onTouchEnded += OnOutBottleTouchEnded;

        // "OutCanTouch" lets the clone accept one touch. "Original" links back to the shelf bottle
        // for the return animation.
        DataManagerShortcuts.SaveUserData(outSprite, "OutCanTouch", true);
        DataManagerShortcuts.SaveUserData(outSprite, "Original", go);

        if (!DataManagerShortcuts.ContainsUserData(gameObject, "DrawHintVo"))
        {
            DataManagerShortcuts.SaveUserData(gameObject, "DrawHintVo", true);
            Common.PlaySoundEffect("Candy:p005_vo09");   // 按下，拖出渐变瓶子可以画答案哦！
        }
        Common.PlaySoundEffect("Common:01");

        outSprite.GetComponent<UIButtonScale>().enabled = false;
    }

    /// <summary>
    /// Accepts only the first touch on a clone and clears "OutCanTouch". The clone then snaps
    /// toward the finger over 0.1 s. The tween's id lets OnOutBottleTouchEnded kill it, and its
    /// onUpdate keeps the rubber-band line attached while it moves.
    /// </summary>
    private bool OnOutBottleTouchBegan(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(go, "OutCanTouch"))
        {
            return false;
        }
        DataManagerShortcuts.SaveUserData(go, "OutCanTouch", false);

        var tweener = go.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0.2f, 0f, 0f), 0.1f);
        tweener.SetId("OutSpriteBeganMove");

        if (m_GraphsParent && m_CurrentGraph)
        {
            tweener.onUpdate = () =>
            {
                if (m_GraphsParent && m_CurrentGraph)
                {
                    Transform drawPos = go.transform.GetChildByName("drawPos");
                    if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
                    {
                        Transform lastEndpoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
                        DisplayLine(go.transform.parent.gameObject, lastEndpoint.position, drawPos.position, go.GetComponent<UISprite>().depth - 1, new Color(0, 1, 0, 0.5f));
                    }
                }
            };

            // In this path the trace always begins at dot1. It is marked reached here without any
            // hit test, so the later checks follow the ascending rule.
            Transform startPoint = HfUtils.GetChildByName(m_CurrentGraph.transform, "dot1");
            int pointNum = int.Parse(startPoint.name.Substring(3, startPoint.name.Length - 3));
            startPoint.GetComponent<UISprite>().spriteName = "dotB";
            m_FinishedEndPointNumList.Add(pointNum);

            HideEndPointTips();

            GameObject touchParticleOriginal = Resources.Load<GameObject>("Particles/p005touch");
            GameObject touchParticle = GameObject.Instantiate(touchParticleOriginal, startPoint.transform, false);
            touchParticle.transform.position = startPoint.transform.position;
            touchParticle.GetComponent<ParticleSystem>().Play();
            Common.PlaySoundEffect(string.Format("P005:sfx_11_{0}", 1));
        }

        return true;
    }

    /// <summary>
    /// Same dot logic as the drag path, but driven by the clone's own moved events. The "Original"
    /// user data replaces the go parameter there.
    /// </summary>
    private void OnOutBottleTouchMoved(GameObject outSprite, EventData_NGUI data)
    {
        // The clone follows the finger by the world-space delta of this event.
        outSprite.transform.position += data.deltaInWorld;

        if (m_GraphsParent && m_CurrentGraph)
        {
            Transform drawPos = outSprite.transform.GetChildByName("drawPos");
            foreach (var endPoint in m_CurrentEndPointList)
            {
                int endPointNum = int.Parse(endPoint.name.Substring(3, endPoint.name.Length - 3));

                if (endPoint.IsPointInUIWidght(drawPos.position))
                {
                    // 起始。
                    if (m_FinishedEndPointNumList.Count == 0)
                    {
                        // Normally skipped, since OnOutBottleTouchBegan already recorded dot1
                        // whenever a figure was shown.
                        if (endPointNum == 1 || endPointNum == m_CurrentEndPointList.Count)
                        {
                            Debug.Log("Point" + endPointNum);
                            GameObject touchParticleOriginal = Resources.Load<GameObject>("Particles/p005touch");
                            GameObject touchParticle = GameObject.Instantiate(touchParticleOriginal, endPoint.transform, false);
                            touchParticle.transform.position = endPoint.transform.position;
                            touchParticle.GetComponent<ParticleSystem>().Play();
                            Common.PlaySoundEffect(string.Format("P005:sfx_11_{0}", 1));
                            endPoint.GetComponent<UISprite>().spriteName = "dotB";
                            m_FinishedEndPointNumList.Add(endPointNum);
                            HideEndPointTips();
                            break;
                        }
                    }
                    // 结束。
                    else if (m_FinishedEndPointNumList[0] == 1 && endPointNum == m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] + 1 || m_FinishedEndPointNumList[0] != 1 && endPointNum == m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1] - 1)
                    {
                        // Accepts the next dot in the running direction, draws the solid segment
                        // and plays the sound for its position in the trace.
                        Debug.Log("Point" + endPointNum);

                        GameObject touchParticleOriginal = Resources.Load<GameObject>("Particles/p005touch");
                        GameObject touchParticle = GameObject.Instantiate(touchParticleOriginal, endPoint.transform, false);
                        touchParticle.transform.position = endPoint.transform.position;
                        touchParticle.GetComponent<ParticleSystem>().Play();
                        Common.PlaySoundEffect(string.Format("P005:sfx_11_{0}", m_FinishedEndPointNumList.Count + 1));
                        endPoint.GetComponent<UISprite>().spriteName = "dotB";

                        Transform lastEndpoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
                        AddLine(m_CurrentGraph, lastEndpoint.position, endPoint.transform.position, endPoint.GetComponent<UISprite>().depth - 1, new Color(0, 1, 0, 1), "addLine");

                        m_FinishedEndPointNumList.Add(endPointNum);

                        if (m_FinishedEndPointNumList.Count == m_CurrentEndPointList.Count)
                        {
                            Debug.Log("DrawFinish");

                            // The clone's "Original" entry gives the shelf bottle the clone must
                            // return to.
                            GameObject go = (GameObject)DataManagerShortcuts.GetUserData(outSprite, "Original");

                            DestroyDisplayLine(outSprite.transform.parent.gameObject);

                            var listener = outSprite.GetComponent<EventListener_NGUI>();
                            listener.BreakMovedAndEnded();

                            // Locks the shelf through the isTouchEnabled setter, so no bottle can
                            // be taken while the finished figure fades; nothing in this path sets
                            // it back.
                            this.isTouchEnabled = false;
                            outSprite.transform.DORotateQuaternion(go.transform.rotation, 0.2f);
                            outSprite.transform.DOScale(go.transform.localScale, 0.2f);
                            outSprite.transform.DOMove(go.transform.position, 0.2f).OnComplete(() =>
                            {
                                Destroy(outSprite);
                                go.GetComponent<UISprite>().enabled = true;
                                go.RemoveUserData("OutSprite");
                                go.RemoveUserData("DragOutLeft");
                            });

                            GraphLargenFade(() =>
                            {
                                int type = go.name.GetNumberIntFromString();
                                if (onDrawFinish != null)
                                {
                                    onDrawFinish.Invoke(type);
                                }
                            });

                            HideMask();
                        }
                        break;
                    }
                }
            }

            // Same rubber-band redraw as in the drag path, from the last reached dot to "drawPos".
            if (m_FinishedEndPointNumList != null && m_FinishedEndPointNumList.Count > 0 && m_FinishedEndPointNumList.Count < m_CurrentEndPointList.Count)
            {
                Transform lastEndpoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", m_FinishedEndPointNumList[m_FinishedEndPointNumList.Count - 1]));
                DisplayLine(outSprite.transform.parent.gameObject, lastEndpoint.position, drawPos.position, outSprite.GetComponent<UISprite>().depth - 1, new Color(0, 1, 0, 0.5f));
            }
        }
    }

    /// <summary>
    /// Removes "Original" at once, so a repeated ended call would find no original to return to.
    /// </summary>
    private void OnOutBottleTouchEnded(GameObject go, EventData_NGUI data)
    {
        GameObject original = (GameObject)DataManagerShortcuts.GetUserData(go, "Original");
        DataManagerShortcuts.RemoveUserData(go, "Original");

        // Kills the snap-to-finger tween so it does not fight the return move below.
        DOTween.Kill("OutSpriteBeganMove");

        go.transform.DORotateQuaternion(original.transform.rotation, 0.2f);
        go.transform.DOScale(original.transform.localScale, 0.2f);
        // After the 0.2 s return, the shelf is unlocked only if no bottle still holds a drag-path
        // "OutSprite", so a clone from the other path keeps the lock.
        go.transform.DOMove(original.transform.position, 0.2f).OnComplete(() =>
        {
            Destroy(go);
            original.GetComponent<UISprite>().enabled = true;
            go.RemoveUserData("OutCanTouch");

            bool containsOutSprite = false;
            foreach (var bottle in m_Bottles)
            {
                if (DataManagerShortcuts.ContainsUserData(bottle, "OutSprite"))
                {
                    containsOutSprite = true;
                    break;
                }
            }
            if (!containsOutSprite)
            {
                m_ScrollView.enabled = true;
                DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
            }
        });

        if (m_GraphsParent)
        {
            HideGraph();
        }

        if (m_Mask)
        {
            HideMask();
        }

        DestroyDisplayLine(go.transform.parent.gameObject);

        // Cleared so a later drag-out or click does not try to end this destroyed clone.
        m_OutBottle = null;
    }

    #endregion


    // ====================================================================================================
    #region Animation
    // ====================================================================================================


    public void AnimationIn(TweenCallback callback = null)
    {
        // Stops any running slide first, so repeated in/out calls do not stack tweens on this
        // transform.
        transform.DOKill();

        // The shelf stays locked for the 0.5 s slide. On arrival it is unlocked, the callback
        // runs, and a SpringPanel eases the scroll view to local y 384 with strength 3, adding the
        // component if missing.
        DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
        m_ScrollView.enabled = false;
        transform.DOLocalMove((Vector3)DataManagerShortcuts.GetUserData(gameObject, "InPosition"), 0.5f).OnComplete(() =>
        {
            DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
            m_ScrollView.enabled = true;

            if (callback != null)
            {
                callback();
            }

            SpringPanel springPanel = m_ScrollView.transform.GetComponent<SpringPanel>();
            if (springPanel == null)
            {
                springPanel = m_ScrollView.gameObject.AddComponent<SpringPanel>();
            }
            springPanel.target = new Vector3(m_ScrollView.transform.localPosition.x, 384, m_ScrollView.transform.localPosition.z);
            springPanel.strength = 3f;

        });

        Common.PlaySoundEffect("Common:menuin_02");
    }

    /// <summary>
    /// Locks the shelf and slides it to "OutPosition"; only the callback runs on arrival, and the
    /// shelf stays locked until AnimationIn or isTouchEnabled.
    /// </summary>
    public void AnimationOut(TweenCallback callback = null)
    {
        transform.DOKill();

        DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", false);
        m_ScrollView.enabled = false;
        transform.DOLocalMove((Vector3)DataManagerShortcuts.GetUserData(gameObject, "OutPosition"), 0.5f).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }


    #endregion


    // ====================================================================================================
    #region Graph
    // ====================================================================================================


    public bool isTouchEnabled
    {
        // Setter only; writes the "CanTouch" flag and the scroll view's enabled state together so
        // both stay in step.
        set
        {
            DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", value);
            m_ScrollView.enabled = value;
        }
    }

    /// <summary>
    /// Shows the figure draw{type} and turns off any other figure still active. ResetGraph then
    /// clears its progress, and the whole graph group fades from 0 to 1 over 0.5 s.
    /// </summary>
    private void ShowGraph(int type)
    {
        Debug.Log("Graph" + type);

        m_GraphsParent.SetActive(true);

        Transform newTransform = HfUtils.GetChildByName(m_GraphsParent.transform, string.Format("draw{0}", type));
        newTransform.gameObject.SetActive(true);
        if (m_CurrentGraph && m_CurrentGraph != newTransform.gameObject)
        {
            m_CurrentGraph.SetActive(false);
        }
        m_CurrentGraph = newTransform.gameObject;

        ResetGraph(m_CurrentGraph);

        {
            var graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
            graphsWidget.alpha = 0;

            float duration = 0.5f;

            // Killing the tweens with the "ShowGraph" and "HideGraph" ids stops a pending hide's
            // OnComplete from later deactivating the group and nulling the figure just shown.
            DOTween.Kill("ShowGraph");
            DOTween.Kill("HideGraph");
            DOTween.To(() => graphsWidget.alpha, x => graphsWidget.alpha = x, 1, duration).SetId("ShowGraph");
        }
    }

    /// <summary>
    /// Fades the group to 0 over 0.5 s, starting from 1. The current figure and both lists stay
    /// usable until the fade completes, then all are cleared.
    /// </summary>
    private void HideGraph()
    {
        float duration = 0.5f;

        var graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
        graphsWidget.alpha = 1;
        DOTween.To(() => graphsWidget.alpha, x => graphsWidget.alpha = x, 0, duration).OnComplete(() =>
        {
            m_GraphsParent.SetActive(false);
            if (m_CurrentGraph)
            {
                m_CurrentGraph.SetActive(false);
            }
            m_CurrentGraph = null;

            m_CurrentEndPointList = null;
            m_FinishedEndPointNumList = null;
        }).SetId("HideGraph");
    }

    /// <summary>
    /// Fades the group out over 0.5 s while scaling the figure to three times its saved scale; the
    /// callback runs after the state is cleared.
    /// </summary>
    private void GraphLargenFade(TweenCallback callback = null)
    {
        float duration = 0.5f;
        float scale = 3;

        var graphsWidget = m_GraphsParent.GetComponent<UIWidget>();
        graphsWidget.alpha = 1;
        DOTween.To(() => graphsWidget.alpha, x => graphsWidget.alpha = x, 0, duration).OnComplete(() =>
        {
            m_GraphsParent.SetActive(false);
            if (m_CurrentGraph)
            {
                m_CurrentGraph.SetActive(false);
            }
            m_CurrentGraph = null;

            m_CurrentEndPointList = null;
            m_FinishedEndPointNumList = null;

            if (callback != null)
            {
                callback();
            }
        });

        // The scale is saved only the first time, so repeated finishes grow from the same base,
        // e.g. saved (1,1,1) always tweens to (3,3,3). ResetGraph restores this value when the
        // figure is shown again.
        if (!DataManagerShortcuts.ContainsSavedLocalScale(m_CurrentGraph))
        {
            DataManagerShortcuts.SaveCurrentLocalScale(m_CurrentGraph);
        }
        Vector3 savedScale = DataManagerShortcuts.GetSavedLocalScale(m_CurrentGraph);
        m_CurrentGraph.transform.DOScale(savedScale * scale, duration);
    }

    /// <summary>
    /// Fades the mask from 0 to 1 over 0.5 s. Killing "HideMask" first keeps a pending hide from
    /// deactivating the mask just shown.
    /// </summary>
    private void ShowMask()
    {
        if (m_Mask)
        {
            m_Mask.SetActive(true);

            var maskWidget = m_Mask.GetComponent<UIWidget>();
            maskWidget.alpha = 0;

            float duration = 0.5f;

            DOTween.Kill("ShowMask");
            DOTween.Kill("HideMask");
            DOTween.To(() => maskWidget.alpha, x => maskWidget.alpha = x, 1, duration).SetId("ShowMask");
        }
    }

    /// <summary>
    /// Fades the mask from 1 to 0 over 0.5 s and deactivates it when done.
    /// </summary>
    private void HideMask()
    {
        if (m_Mask)
        {
            float duration = 0.5f;

            var maskWidget = m_Mask.GetComponent<UIWidget>();
            maskWidget.alpha = 1;
            DOTween.To(() => maskWidget.alpha, x => maskWidget.alpha = x, 0, duration).OnComplete(() =>
            {
                m_Mask.SetActive(false);
            }).SetId("HideMask");
        }
    }

    /// <summary>
    /// Keeps one reusable child named "displayLine" under targetParent, creating it from the
    /// template on first use. The child is placed at the midpoint and stretched to the distance
    /// between the two points.
    /// </summary>
    private void DisplayLine(GameObject targetParent, Vector3 worldPosition1, Vector3 worldPosition2, int depth, Color color)
    {
        Transform displayLine = HfUtils.GetChildByName(targetParent.transform, "displayLine");
        if (!displayLine)
        {
            GameObject displayLineObject = UnityEngine.Object.Instantiate(m_LineOriginal, targetParent.transform, true);
            displayLineObject.SetActive(true);
            displayLineObject.name = "displayLine";
            displayLine = displayLineObject.transform;
        }

        var lineSprite = displayLine.GetComponent<UISprite>();
        lineSprite.depth = depth;
        lineSprite.color = color;

        // Scale x = length / sprite width, so the drawn width matches the distance; scale y works
        // out to 1. For example, a 10-unit gap with a 2-unit-wide sprite gives x scale 5.
        Vector3 unitSize = new Vector3(1f / lineSprite.width, 1f / lineSprite.height, 1);
        Vector3 localPosition1 = targetParent.transform.InverseTransformPoint(worldPosition1);
        Vector3 localPosition2 = targetParent.transform.InverseTransformPoint(worldPosition2);

        displayLine.localPosition = (localPosition1 + localPosition2) / 2;
        Vector3 distance = localPosition2 - localPosition1;
        float magnitude = distance.magnitude;
        displayLine.localScale = new Vector3(unitSize.x * magnitude, unitSize.y * lineSprite.height, 1);
        // Vector3.Angle is unsigned (0–180), so the sign of y picks the direction. A segment from
        // (0,0) to (0,-10) gives 90 × -1 = -90°, and Mathf.Sign(0) is 1, so level segments get a
        // positive angle.
        var angle = Vector3.Angle(Vector3.right, distance) * Mathf.Sign(distance.y);
        displayLine.eulerAngles = new Vector3(0, 0, (float)angle);
    }

    /// <summary>
    /// Removes the rubber-band child if present; with none present it does nothing.
    /// </summary>
    private void DestroyDisplayLine(GameObject targetParent)
    {
        Transform displayLine = HfUtils.GetChildByName(targetParent.transform, "displayLine");
        if (displayLine)
        {
            GameObject.Destroy(displayLine.gameObject);
        }
    }

    /// <summary>
    /// Same placement math as DisplayLine, but it makes a new named object on every call. These
    /// lines stay until ResetGraph destroys children not named "dot" or "yellowLine".
    /// </summary>
    private void AddLine(GameObject targetParent, Vector3 worldPosition1, Vector3 worldPosition2, int depth, Color color, string lineName)
    {
        GameObject displayLine = UnityEngine.Object.Instantiate(m_LineOriginal, targetParent.transform, true);
        displayLine.SetActive(true);
        displayLine.name = lineName;

        var lineSprite = displayLine.GetComponent<UISprite>();
        lineSprite.depth = depth;
        lineSprite.color = color;

        Vector3 unitSize = new Vector3(1f / lineSprite.width, 1f / lineSprite.height, 1);
        Vector3 localPosition1 = targetParent.transform.InverseTransformPoint(worldPosition1);
        Vector3 localPosition2 = targetParent.transform.InverseTransformPoint(worldPosition2);

        var displayLineTransform = displayLine.transform;
        displayLineTransform.localPosition = (localPosition1 + localPosition2) / 2;
        Vector3 distance = localPosition2 - localPosition1;
        float magnitude = distance.magnitude;
        displayLineTransform.localScale = new Vector3(unitSize.x * magnitude, unitSize.y * lineSprite.height, 1);
        var angle = Vector3.Angle(Vector3.right, distance) * Mathf.Sign(distance.y);
        displayLineTransform.eulerAngles = new Vector3(0, 0, (float)angle);
    }

    /// <summary>
    /// Walks the direct children of m_CurrentGraph, not the parameter. Dots are collected and set
    /// back to the "dot" sprite, guide lines named "yellowLine" are kept, and every other child,
    /// such as the green "addLine" segments, is destroyed.
    /// </summary>
    private void ResetGraph(GameObject targetGraph)
    {
        List<GameObject> newEndPointsList = new List<GameObject>();
        for (int index = 0; index < m_CurrentGraph.transform.childCount; ++index)
        {
            Transform child = m_CurrentGraph.transform.GetChild(index);

            if (child.name.StartsWith("dot"))
            {
                newEndPointsList.Add(child.gameObject);

                child.GetComponent<UISprite>().spriteName = "dot";
            }
            else if (!child.name.StartsWith("yellowLine"))
            {
                Destroy(child.gameObject);
            }
        }
        m_CurrentEndPointList = newEndPointsList;

        // A fresh empty list means the next trace may start from either end again.
        m_FinishedEndPointNumList = new List<int>();

        // Undoes GraphLargenFade's threefold scale if it ever ran on this figure.
        if (DataManagerShortcuts.ContainsSavedLocalScale(m_CurrentGraph))
        {
            m_CurrentGraph.transform.localScale = DataManagerShortcuts.GetSavedLocalScale(m_CurrentGraph);
        }
    }

    /// <summary>
    /// Starts the pulsing hint on the two legal starting dots: dot1 and dotK, where K is the number
    /// of "dot" children.
    /// </summary>
    private void ShowEndPointTips()
    {
        List<Transform> endpoints = HfUtils.GetChildrenByNameStartsWith(m_CurrentGraph.transform, "dot");
        Transform startPoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", 1));
        Transform endPoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", endpoints.Count));

        startPoint.gameObject.ShowScaleHint(0.2f, 0, true, 5);
        endPoint.gameObject.ShowScaleHint(0.2f, 0, true, 5);
    }

    /// <summary>
    /// Stops both end hints once the first dot of a trace is reached; the same dot1 and dotK lookup
    /// as ShowEndPointTips.
    /// </summary>
    private void HideEndPointTips()
    {
        List<Transform> endpoints = HfUtils.GetChildrenByNameStartsWith(m_CurrentGraph.transform, "dot");
        Transform startPoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", 1));
        Transform endPoint = HfUtils.GetChildByName(m_CurrentGraph.transform, string.Format("dot{0}", endpoints.Count));

        startPoint.gameObject.StopScaleHint();
        endPoint.gameObject.StopScaleHint();
    }


    #endregion
}

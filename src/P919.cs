/*
 * Runs one stage of a cake-making mini game. The player drags two cream knives, presses next after
 * the powder stage, drags fruit bowls onto four target markers in each of two rounds, then swipes
 * upward to roll a cake mesh. At the end it captures the mesh to a texture and stores that texture
 * and the chosen fruit numbers in the shared mini-game info. m_CurrentStep is the shared state
 * that the touch handlers and hint methods read to choose which objects, tables and clips to use.
 * Per-object flags and positions live in DataManagerShortcuts user data, and looping hint tweens
 * carry DOTween ids so later calls can kill them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Page controller reported as PageNumber.P919; setup runs in SuperAwake, SuperStart and
/// OnFinishLoading, in that order of use, before any touch is accepted.
/// </summary>
public class P919 : MainStepBase
{
    /// <summary>
    /// Stages in play order; the current value selects the hint objects, the fruit table number and
    /// the show animation.
    /// </summary>
    public enum Step
    {
        NONE, ADD_CREAM_1, ADD_CREAM_2, POWDER, ADD_FRUIT_1, ADD_FRUIT_2, ROLL
    }
    /// <summary>
    /// Set to ADD_CREAM_1 in OnFinishLoading and advanced only inside animation or tween callbacks,
    /// so it lags behind the visible action by the length of those animations.
    /// </summary>
    public Step m_CurrentStep;
    /// <summary>
    /// When true, InData is skipped so the random color from InitSceneData stays, and
    /// FinishedCallback neither writes OutData nor calls GoToNextStep.
    /// </summary>
    public bool isDebug;

    public Animator m_SceneAnimtor;
    public Animator m_FruitShelfAnimtor;

    /// <summary>
    /// Both elements are required: index 0 is the touch child named "knife" and index 1 the one
    /// named "knife2"; the handlers move each element's parent, not the element itself.
    /// </summary>
    public GameObject[] m_CreamKnives;
    public GameObject m_PowderShelf;
    public GameObject m_FruitShelf;
    public GameObject m_Plate;

    /// <summary>
    /// Cake roll mesh that OnPlateTouchMoved raises and stretches toward m_cakeRollMeshEndPoint
    /// while m_ClipPanel's clip offset follows it.
    /// </summary>
    public GameObject m_CakeRollMesh;
    public MeshRenderer m_CakeRollMeshRenderer;
    public UIPanel m_ClipPanel;
    public GameObject m_cakeRollMeshEndPoint;

    /// <summary>
    /// Number appended to the cakeSolid resource path for both the mesh material and the 2D sprite.
    /// </summary>
    private int m_CakeColorNumber;

    public Camera m_CaptureCamera;
    /// <summary>
    /// Replaced in InitCapture by a new 768x768 texture, so any value assigned in the scene is not
    /// used.
    /// </summary>
    public RenderTexture m_CaptureRT;

    /// <summary>
    /// Depth of the panel CreateCloneObjectPanel makes under bgPanel; it is also part of that
    /// panel's name, which the fruit drag code looks up with GameObject.Find.
    /// </summary>
    public int m_ClonePanelDepth = 2000;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P919;
    }
    /// <summary>
    /// InitSceneData runs first so the list exists and a color is always set; InData then
    /// overwrites the color from the game info unless isDebug is on.
    /// </summary>
    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitSceneData();
        if (!isDebug)
        {
            InData();
        }
    }

    /// <summary>
    /// Runs after SuperAwake, so InitCake already sees the final color number when it loads the
    /// sprite.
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
    /// The step is set synchronously here, before introIn finishes, so ShowAddCreamHint in the
    /// callback picks the first knife's arrow and finger; the callback is deferred through a
    /// DOTween sequence rather than called directly.
    /// </summary>
    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "introIn", () =>
        {
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                //开启动画后开启第一个奶油刀的点击事件
                DataManagerShortcuts.SaveUserData(m_CreamKnives[0], "TouchEnabled", true);
                ShowAddCreamHint();
            });
        });
        m_CurrentStep = Step.ADD_CREAM_1;
        // The sound effect and voice start together with the intro animation, not after it.
        Common.PlaySoundEffect("P004:sfx_07");
        Common.PlaySoundEffect("Candy:p004_vo03");
    }

    /// <summary>
    /// Receives one fruit number for each completed fruit round; OutData stores this list object
    /// itself in the game info.
    /// </summary>
    List<int> m_AddFruitNoList;

    //生成颜色数和添加水果ID的数组
    private void InitSceneData()
    {
        //随机生成一下颜色
        m_CakeColorNumber = Random.Range(1, 9);

        m_AddFruitNoList = new List<int>();
    }

    /// <summary>
    /// The color comes from p901_colorFlourNo and is used for the resource path; the drawn cream
    /// texture from p918 goes to material 1 only when it is not null, otherwise material 1 keeps
    /// its existing texture.
    /// </summary>
    private void InData()
    {
        //取出面糊颜色
        m_CakeColorNumber = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
        var path = string.Format("UI/Game/P913/cakesolid/cakeSolid{0}", m_CakeColorNumber);

        // Reading Renderer.materials gives this renderer its own material instances, so changing
        // the texture here does not alter the shared material asset.
        m_CakeRollMeshRenderer.GetComponent<MeshRenderer>().materials[0].mainTexture = Resources.Load(path) as Texture;

        //拿到p918生成的图片
        Texture drawImage = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p918_drawCreamTexture;

        if (drawImage != null)
        {
            m_CakeRollMeshRenderer.transform.GetComponent<MeshRenderer>().materials[1].mainTexture = drawImage;
        }
    }

    /// <summary>
    /// Must run after the roll has finished, since GetCaptureTexture renders the mesh in whatever
    /// state it is in at that moment.
    /// </summary>
    private void OutData()
    {
        //拿到cake的图片
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p919_rollMeshTexture = GetCaptureTexture();
        //储存道具编号是为了player重置
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p919_fruitNoList = m_AddFruitNoList;
    }

    /// <summary>
    /// The clone panel must exist before any fruit drag, because OnFruitBowlTouchMoved finds it by
    /// name to parent the dragged copy.
    /// </summary>
    private void InitGameObjects()
    {
        CreateCloneObjectPanel();

        InitCreamKnives();

        InitFruitShelf();

        InitPlateListener();

        InitCake();

        InitCapture();
    }

    /// <summary>
    /// Handles only "CremeKnife1Out" and "CremeKnife2Out"; any other name starts no tween and the
    /// callback never runs. The blendable move shifts the knife's parent 1000 local units to the
    /// right over 1 second and calls back when it completes.
    /// </summary>
    private void PlayAnimation(string name,System.Action callback=null)
    {
        if (name=="CremeKnife1Out")
        {
           m_CreamKnives[0].transform.parent.DOBlendableLocalMoveBy(new Vector3(1000, 0, 0), 1f).OnComplete(()=> 
           {
               if (callback!=null)
               {
                   callback();
               }
           });
        }

        if (name=="CremeKnife2Out")
        {
            m_CreamKnives[1].transform.parent.DOBlendableLocalMoveBy(new Vector3(1000, 0, 0), 1f).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// Looks for an existing child named "(depth_2000)" (with the default depth) under bgPanel and
    /// creates one only when none is found, so repeated setup does not add a second panel.
    /// </summary>
    private void CreateCloneObjectPanel()
    {
        GameObject bgNGUIPanel = GameObject.Find("bgPanel");
        var child = HfUtils.GetChildByName(bgNGUIPanel.transform, string.Format("(depth_{0})", m_ClonePanelDepth));

        if (child == null)
        {
            GameObject highestPanel = new GameObject(string.Format("(depth_{0})", m_ClonePanelDepth));
            highestPanel.transform.parent = bgNGUIPanel.transform;
            // Assigning transform.parent keeps the world scale, so the local scale is reset to one
            // afterwards.
            highestPanel.transform.localScale = Vector3.one;
            UIPanel panel = highestPanel.AddComponent<UIPanel>();
            panel.depth = m_ClonePanelDepth;
            panel.gameObject.layer = 5;//Layer UI
        }
    }

    /// <summary>
    /// Loads the same cakeSolid path as InData, but as a Sprite for the UI2DSprite named
    /// "cakesolid" under the scene animator.
    /// </summary>
    private void InitCake()
    {
        var cakeSprite = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "cakesolid");
        var path = string.Format("UI/Game/P913/cakesolid/cakeSolid{0}", m_CakeColorNumber);
        cakeSprite.GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>(path);
    }

    private void InitCapture()
    {
        // 24-bit depth buffer; GetCaptureTexture reads this texture's full width and height.
        m_CaptureRT = new RenderTexture(768, 768, 24);
        m_CaptureCamera.targetTexture = m_CaptureRT;
    }

    //凡是渲染部分制作完成后都需要在这边保存成图片
    private Texture2D GetCaptureTexture()
    {
        // Puts the roll mesh on the layer named "cake" just before the manual render.
        m_CakeRollMesh.layer = LayerMask.NameToLayer("cake");
        // Renders into m_CaptureRT immediately, outside the normal camera cycle.
        m_CaptureCamera.Render();
        // ReadPixels copies from the active RenderTexture, so this assignment must come before it.
        RenderTexture.active = m_CaptureRT;
        var outTexture = new Texture2D(m_CaptureRT.width, m_CaptureRT.height, TextureFormat.ARGB32, false);
        outTexture.ReadPixels(new Rect(0, 0, m_CaptureRT.width, m_CaptureRT.height), 0, 0);
        // Apply uploads the copied pixels so the texture can be used when it is drawn.
        outTexture.Apply();
        return outTexture;
    }

    /// <summary>
    /// Every knife gets the same three handlers and starts with TouchEnabled false; the first knife
    /// is enabled by the intro callback and the second after the first finishes.
    /// </summary>
    private void InitCreamKnives()
    {
        foreach (var p in m_CreamKnives)
        {
            var listener = EventListener_NGUI.Get(p);
            listener.onTouchBegan += OnCreamKnifeTouchBegan;
            listener.onTouchMoved += OnCreamKnifeTouchMoved;
            listener.onTouchEnded += OnCreamKnifeTouchEnded;
            //要在动画出现后才显示点击
            DataManagerShortcuts.SaveUserData(p, "TouchEnabled", false);
        }

        // Each knife carries its own clip panel and finish x, so the shared handlers can serve
        // both knives: panel_100 and knifeEndPos1 for the first, panel_101 and knifeEndPos2 for
        // the second.
        DataManagerShortcuts.SaveUserData(m_CreamKnives[0], "ClipPanel", GameObject.Find("panel_100").GetComponent<UIPanel>());
        DataManagerShortcuts.SaveUserData(m_CreamKnives[0], "EndPointX", GameObject.Find("knifeEndPos1").transform.position.x);

        DataManagerShortcuts.SaveUserData(m_CreamKnives[1], "ClipPanel", GameObject.Find("panel_101").GetComponent<UIPanel>());
        DataManagerShortcuts.SaveUserData(m_CreamKnives[1], "EndPointX", GameObject.Find("knifeEndPos2").transform.position.x);
    }

    /// <summary>
    /// The bool cast relies on TouchEnabled having been saved in InitCreamKnives; the handler
    /// returns false while the flag is off and true after hiding the hint.
    /// </summary>
    private bool OnCreamKnifeTouchBegan(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(go, "TouchEnabled"))
        {
            return false;
        }
        //拖拽开始隐藏奶油刀的提示,并显示拖拽音效
        HideAddCreamHint();
        Common.PlaySoundEffect("Common:01");
        return true;
    }

    /// <summary>
    /// Only rightward motion moves the knife; leftward deltas are ignored but the bounds and finish
    /// checks below still run on every move.
    /// </summary>
    private void OnCreamKnifeTouchMoved(GameObject go, EventData_NGUI data)
    {
        var knife = go.transform.parent;

        if (data.deltaInWorld.x > 0)
        {
            var addPosition = new Vector3(data.deltaInWorld.x, 0);
            knife.transform.position += addPosition;

            var clip = (UIPanel)DataManagerShortcuts.GetUserData(go, "ClipPanel");
            // The clip offset grows by the world x delta times 768 times 0.5 and is clamped to
            // [-1000, 0]; for example a 0.01 world-unit move adds 3.84, taking -1000 to -996.16.
            var clipOffset = clip.clipOffset + new Vector2(addPosition.x * 768 * 0.5f, 0);
            clip.clipOffset = new Vector2(Mathf.Clamp(clipOffset.x, -1000, 0), clipOffset.y);

            // Starts the scraping sound only if it is not already playing, so each move event does
            // not restart it.
            if (!Common.IsPlaySoundEffect("P004:sfx_08"))
            {
                Common.PlaySoundEffect("P004:sfx_08");
            }
        }

        //出碗有效拖拽范围
        if (!HfUtils.IsPointInUIWidght(go, data.touchWorldPosition))
        {
            //如果抹刀移动到面糊碗以外移动结束
            go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
            // Leaving the bowl ends the drag without progress; the knife stays where it is and can
            // be dragged again.
            ShowAddCreamHint();
            Common.StopSoundEffect("P004:sfx_08");
        }
        else
        {
            // Completion compares the touch object's own world x with the stored EndPointX, not
            // the moved parent's.
            if (go.transform.position.x >= (float)DataManagerShortcuts.GetUserData(go, "EndPointX"))
            {
                Debug.Log(go.name + "完成");

                // Turned off so further moves on this knife cannot trigger the finish branch
                // again.
                DataManagerShortcuts.SaveUserData(go, "TouchEnabled", false);

                //奶油移动到碗沿停止touch，标记进入下一步
                go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();

                // The knife is told apart by GameObject name, so renaming "knife" or "knife2" in
                // the scene breaks the step chain.
                if (go.name == "knife")
                {
                    //出覆盖图片
                    PlayAnimation("CremeKnife1Out", ()=> 
                    {
                        //播放第二把奶油刀入场动画
                        HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "knifeIn2", () =>
                        {
                            //开启第二个抹刀检听
                            DataManagerShortcuts.SaveUserData(m_CreamKnives[1], "TouchEnabled", true);
                            // The step changes before ShowAddCreamHint so the hint uses arrowHit2
                            // and finger2 for the second knife.
                            m_CurrentStep = Step.ADD_CREAM_2;
                            ShowAddCreamHint();
                        });
                        // Plays when the first knife's slide-out completes, alongside the knifeIn2
                        // animation.
                        Common.PlaySoundEffect("P004:sfx_07");
                    });
                }

                if (go.name == "knife2")
                {
                    //出覆盖图片
                    PlayAnimation("CremeKnife2Out", () =>
                    {
                        //播放铺粉动画
                        m_PowderShelf.SetActive(true);

                        // Powder stage starts: the shelf is shown, the plate animates, the next
                        // button appears 1 second later and the step becomes POWDER; the next
                        // button is the only way forward from here.
                        HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "plateMove", null);

                        var showNextSeq = DOTween.Sequence();
                        showNextSeq.AppendInterval(1f);
                        showNextSeq.AppendCallback(() =>
                        {
                            ShowNextBtn();
                        });
                        m_CurrentStep = Step.POWDER;
                        Common.PlaySoundEffect("Candy:p005_vo10");
                    });
                    // The particles appear as soon as the second knife finishes, without waiting
                    // for its slide-out.
                    CandyUtils.ShowParticles("Particles/correctsmall", m_Plate);
                }
                // Stops the loop in both finish branches, since the drag was broken off before a
                // touch end.
                Common.StopSoundEffect("P004:sfx_08");
            }
        }
    }

    private void OnCreamKnifeTouchEnded(GameObject go, EventData_NGUI data)
    {
        // Each release brings back the hint for the current cream step and stops the scraping
        // loop.
        ShowAddCreamHint();
        Common.StopSoundEffect("P004:sfx_08");
    }

    /// <summary>
    /// Picks arrowHit2 and finger2 for ADD_CREAM_2 and arrowHit and finger for every other step,
    /// sets them almost transparent, then loops forever: wait 1 s, play the hint clip, wait 1 s, so
    /// the clip restarts every 2 s.
    /// </summary>
    private void ShowAddCreamHint()
    {
        //添加奶油提示出现
        if (m_CurrentStep == Step.ADD_CREAM_2)
        {
            var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
            hintAnim.Stop();

            var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit2");
            var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger2");

            t1.gameObject.SetActive(true);
            t2.gameObject.SetActive(true);

            t1.GetComponent<UIWidget>().alpha = 0.01f;
            t2.GetComponent<UIWidget>().alpha = 0.01f;

            // Killing by id first keeps at most one AddCreamHint loop alive when the hint is shown
            // again.
            DOTween.Kill("AddCreamHint");
            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                hintAnim.Play("addCreamHit2");
            });
            seq.AppendInterval(1f);
            seq.SetLoops(-1);
            seq.SetId("AddCreamHint");
        }
        else
        {
            var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
            hintAnim.Stop();

            var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit");
            var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger");

            t1.gameObject.SetActive(true);
            t2.gameObject.SetActive(true);

            t1.GetComponent<UIWidget>().alpha = 0.01f;
            t2.GetComponent<UIWidget>().alpha = 0.01f;

            DOTween.Kill("AddCreamHint");
            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                hintAnim.Play("addCreamHit1");
            });
            seq.AppendInterval(1f);
            seq.SetLoops(-1);
            seq.SetId("AddCreamHint");
        }
    }

    /// <summary>
    /// Mirrors ShowAddCreamHint's step choice, so it must be called before the step changes or it
    /// hides the other knife's hint objects.
    /// </summary>
    private void HideAddCreamHint()
    {
        if (m_CurrentStep == Step.ADD_CREAM_2)
        {
            DOTween.Kill("AddCreamHint");

            var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
            hintAnim.Stop();

            var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit2");
            var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger2");

            t1.gameObject.SetActive(false);
            t2.gameObject.SetActive(false);
        }
        else
        {
            DOTween.Kill("AddCreamHint");

            var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
            hintAnim.Stop();

            var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit");
            var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger");

            t1.gameObject.SetActive(false);
            t2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Bowls are found by the "fruitBowl" name prefix; each lock key is "919:fruit:" followed by
    /// the integer HfUtils.GetNumberIntFromString returns for the bowl's name.
    /// </summary>
    private void InitFruitShelf()
    {
        var fruits = HfUtils.GetChildrenByNameStartsWithRecursion(m_FruitShelf.transform, "fruitBowl");

        foreach (var fruit in fruits)
        {
            var listener = EventListener_NGUI.Get(fruit.gameObject);
            listener.onTouchBegan += OnFruitBowlTouchBegan;
            listener.onTouchMoved += OnFruitBowlTouchMoved;
            listener.onTouchEnded += OnFruitBowlTouchEnded;
            listener.onClick += OnFruitBowlClick;

            LockObject lockObj = fruit.GetComponent<LockObject>();
            lockObj.GetFreeKey = "919:fruit:" + HfUtils.GetNumberIntFromString(fruit.name).ToString();
        }
        //要在动画出现后才显示点击
        DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", false);
    }

    /// <summary>
    /// One flag on m_FruitShelf gates all bowls; it stays false from setup until the powder step's
    /// next press.
    /// </summary>
    private bool OnFruitBowlTouchBegan(GameObject go, EventData_NGUI data)
    {
        if (!(bool)DataManagerShortcuts.GetUserData(m_FruitShelf, "TouchEnabled"))
        {
            return false;
        }

        // Clearing the shared flag blocks the other bowls until this drag ends, is cancelled by a
        // lock, or the round's show animation finishes.
        DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", false);

        //拿到第几组奶油的层级值
        int number = 0;
        // ADD_FRUIT_1 selects Table1 and ADD_FRUIT_2 Table2 under the "arrow" object; the
        // FinishedCount saved on that table is reset to 0, so every new drag starts again from the
        // first marker.
        if (m_CurrentStep == Step.ADD_FRUIT_1)
        {
            number = 1;
        }
        else if (m_CurrentStep == Step.ADD_FRUIT_2)
        {
            number = 2;
        }
        //拿到奶油层下面放置相应水果得到总表
        var table = HfUtils.GetChildByName(HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrow"), string.Format("Table{0}", number));
        //通过dataManager设置完成的长度值
        DataManagerShortcuts.SaveUserData(table.gameObject, "FinishedCount", 0);

        // Also resets the table's marker sprites to arrow1, matching the zeroed count.
        ShowAddFruitHint();
        return true;
    }

    /// <summary>
    /// Two phases keyed by DragOutLeft: until the drag leaves the shelf to the left nothing moves,
    /// and once it has, a clone follows the finger and is tested against the markers.
    /// </summary>
    private void OnFruitBowlTouchMoved(GameObject go, EventData_NGUI data)
    {
        //出碗
        if (!DataManagerShortcuts.ContainsUserData(go, "DragOutLeft"))
        {
            // The scroll view is disabled first so the drag does not scroll the shelf; if the bowl
            // is locked it is re-enabled together with the shelf flag and the drag is broken off.
            if (data.IsDragOutLeft())
            {
                go.GetComponent<UIDragScrollView>().scrollView.enabled = false;
                if (CandyUtils.CheckItemLock(go) == true)
                {
                    //终止
                    go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
                    DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", true);
                    go.GetComponent<UIDragScrollView>().scrollView.enabled = true;
                    return;
                }

                // Position, rotation and local scale are saved before the clone is made so the
                // clone can later tween back to them.
                DataManagerShortcuts.SaveUserData(go, "DragOutLeft", true);
                DataManagerShortcuts.SaveCurrentPosition(go);
                DataManagerShortcuts.SaveCurrentRotation(go);
                DataManagerShortcuts.SaveCurrentLocalScale(go);

                // worldPositionStays true keeps the clone at the bowl's world placement after
                // reparenting it to the clone panel.
                var spriteMove = Instantiate(go, GameObject.Find(string.Format("(depth_{0})", m_ClonePanelDepth)).transform, true);//同时也把event注销了
                DataManagerShortcuts.SaveUserData(go, "OutSprite", spriteMove);

                // The original stays in the shelf invisible while its copy is dragged; its alpha
                // is restored when the copy is destroyed.
                go.GetComponent<UIWidget>().alpha = 0;

                spriteMove.GetComponent<EventListener_NGUI>().isColliderEnabled = false;

                // The clone grows 10% over 0.1 s while moving by the gap between touch and bowl
                // plus (-0.2, 0.2) world units, so it ends up left of and above the finger.
                spriteMove.transform.DOScale(spriteMove.transform.localScale * 1.1f, 0.1f);

                //先进行偏移再抬手移动到被摆放的位置
                spriteMove.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(-0.2f, 0.2f), 0.1f);

                // The voice line plays only on the first drag-out during the life of this object,
                // since the flag is never removed.
                if (!DataManagerShortcuts.ContainsUserData(this.gameObject, "DrawHintVo"))
                {
                    DataManagerShortcuts.SaveUserData(this.gameObject, "DrawHintVo", true);
                    Common.PlaySoundEffect("Candy:p004_vo05");
                }
                Common.PlaySoundEffect("Common:01");
            }
        }
        else
        {
            // When no clone exists the move is ignored.
            if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
            {
                return;
            }

            var outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
            // The clone follows the finger by the world delta, keeping the offset given at
            // drag-out.
            outSprite.transform.position += data.deltaInWorld;

            //拿到准备添加的哪一层值
            int number = 0;
            if (m_CurrentStep == Step.ADD_FRUIT_1)
            {
                number = 1;
            }
            else if (m_CurrentStep == Step.ADD_FRUIT_2)
            {
                number = 2;
            }

            var table = HfUtils.GetChildByName(HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrow"), string.Format("Table{0}", number));
            //拿到通过dataManager存取的完成数
            if ((int)DataManagerShortcuts.GetUserData(table.gameObject, "FinishedCount") < 4)
            {
                // Markers must be hit in order: with FinishedCount 2 only arrow3 is tested, and a
                // hit is counted when that marker's position lies inside the clone's widget.
                var dstArrow = HfUtils.GetChildByName(table, string.Format("arrow{0}", (int)DataManagerShortcuts.GetUserData(table.gameObject, "FinishedCount") + 1));

                if (HfUtils.IsPointInUIWidght(outSprite, dstArrow.position))
                {
                    //更新图片 spriteToUp
                    dstArrow.GetComponent<UISprite>().spriteName = "arrow2";
                    //记录完成的数量 SpriteFinished++
                    DataManagerShortcuts.SaveUserData(table.gameObject, "FinishedCount", (int)DataManagerShortcuts.GetUserData(table.gameObject, "FinishedCount") + 1);
                    // On the fourth hit the count reaches 4, which completes the round and stops
                    // further marker checks for this table.
                    if ((int)DataManagerShortcuts.GetUserData(table.gameObject, "FinishedCount") >= 4)
                    {
                        Debug.Log("AddFruit" + number + "完成");

                        //记录水果的编号数
                        m_AddFruitNoList.Add(HfUtils.GetNumberIntFromString(go.name));

                        //摆完停止移动并回归原位，监听事件处理完换层显示动画
                        var listener = go.GetComponent<EventListener_NGUI>();
                        // Stops this drag so the touch end handler does not also tween the clone
                        // back.
                        listener.BreakMovedAndEnded();

                        // The clone returns over 0.2 s; the completion callback restores the bowl,
                        // clears its drag flags and hides the hint, which still finds the right
                        // table because the step only changes after a 0.5 s wait plus the show
                        // clip.
                        outSprite.transform.DORotateQuaternion(DataManagerShortcuts.GetSavedRotation(go), 0.2f);
                        outSprite.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.2f);
                        var moveBack = outSprite.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.2f);
                        moveBack.OnComplete(() =>
                        {
                            Destroy(outSprite);
                            go.GetComponent<UIWidget>().alpha = 1;
                            DataManagerShortcuts.RemoveUserData(go, "OutSprite");
                            DataManagerShortcuts.RemoveUserData(go, "DragOutLeft");

                            HideAddFruitHint();
                        });

                        // Deleting the saved transforms here is fine because the tweens above
                        // already received the values as arguments.
                        DataManagerShortcuts.DeleteSavedRotation(go);
                        DataManagerShortcuts.DeleteSavedPositon(go);
                        DataManagerShortcuts.DeleteSavedLocalScale(go);

                        // Every sprite whose name starts with "fruit" under fruitUp is switched to
                        // fruit plus the bowl number and sized to that atlas sprite's own width
                        // and height.
                        if (m_CurrentStep == Step.ADD_FRUIT_1)
                        {
                            var fruitsUp = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "fruitUp");
                            var spriteToLerps = HfUtils.GetChildrenByNameStartsWithRecursion(fruitsUp, "fruit");

                            foreach (var t in spriteToLerps)
                            {
                                //图片对应
                                var sprite = t.GetComponent<UISprite>();
                                sprite.spriteName = string.Format("fruit{0}", HfUtils.GetNumberIntFromString(go.name));
                                sprite.width = sprite.atlas.GetSprite(sprite.spriteName).width;
                                sprite.height = sprite.atlas.GetSprite(sprite.spriteName).height;
                            }

                            // After 0.5 s fruitUp is shown and fruitShow1 played; once the clip's
                            // length has passed, the scroll view and shelf touch come back and the
                            // step moves to ADD_FRUIT_2.
                            var seq = DOTween.Sequence();
                            seq.AppendInterval(0.5f);
                            seq.AppendCallback(() =>
                            {
                                fruitsUp.gameObject.SetActive(true);

                                var anim = m_SceneAnimtor.GetComponent<Animation>();
                                anim.Play("fruitShow1");

                                var seq2 = DOTween.Sequence();
                                seq2.AppendInterval(anim.GetClip("fruitShow1").length);
                                seq2.AppendCallback(() =>
                                {
                                    //打开拖拽
                                    go.GetComponent<UIDragScrollView>().scrollView.enabled = true;

                                    DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", true);
                                    m_CurrentStep = Step.ADD_FRUIT_2;
                                });
                                // The id lets OnClickNextButton kill this pending callback before
                                // it re-enables the shelf.
                                seq2.SetId("FruitShowCallback");

                                var soundSeq = DOTween.Sequence();
                                soundSeq.AppendCallback(() =>
                                {
                                    Common.PlaySoundEffect("P004:sfx_11");
                                });
                                soundSeq.AppendInterval(0.15f);
                                // Four restarts of a play-then-wait-0.15 s sequence give four
                                // sounds 0.15 s apart.
                                soundSeq.SetLoops(4, LoopType.Restart);
                            });
                        }


                        // The step is only changed inside the delayed callback above, so this
                        // second check cannot also run for a first-round completion.
                        if (m_CurrentStep == Step.ADD_FRUIT_2)
                        {
                            var fruitsUp = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "fruitDown");
                            var spriteToLerps = HfUtils.GetChildrenByNameStartsWithRecursion(fruitsUp, "fruit");

                            foreach (var t in spriteToLerps)
                            {
                                //图片对应
                                var sprite = t.GetComponent<UISprite>();
                                sprite.spriteName = string.Format("fruit{0}", HfUtils.GetNumberIntFromString(go.name));
                                sprite.width = sprite.atlas.GetSprite(sprite.spriteName).width;
                                sprite.height = sprite.atlas.GetSprite(sprite.spriteName).height;
                            }

                            var seq = DOTween.Sequence();
                            seq.AppendInterval(0.5f);
                            seq.AppendCallback(() =>
                            {
                                fruitsUp.gameObject.SetActive(true);

                                var anim = m_SceneAnimtor.GetComponent<Animation>();
                                // Same layout as round one using fruitDown and fruitShow2, but
                                // after the clip AddFruitFinishedCallback closes the fruit stage
                                // instead of reopening the shelf.
                                anim.Play("fruitShow2");

                                var seq2 = DOTween.Sequence();
                                seq2.AppendInterval(anim.GetClip("fruitShow2").length);
                                seq2.AppendCallback(() =>
                                {
                                    AddFruitFinishedCallback();
                                });
                                seq2.SetId("FruitShowCallback");

                                var soundSeq = DOTween.Sequence();
                                soundSeq.AppendCallback(() =>
                                {
                                    Common.PlaySoundEffect("P004:sfx_11");
                                });
                                soundSeq.AppendInterval(0.15f);
                                soundSeq.SetLoops(4, LoopType.Restart);
                            });

                            // The next button is hidden because this round continues to the roll
                            // stage on its own.
                            HideNextBtn();
                        }
                    }

                    // Plays on every marker hit, including the fourth.
                    Common.PlaySoundEffect("P004:sfx_10");
                }
            }
        }
    }

    /// <summary>
    /// 松手
    /// </summary>
    private void OnFruitBowlTouchEnded(GameObject go, EventData_NGUI data)
    {
        // The hint is hidden on every release, also when no clone was made.
        HideAddFruitHint();

        //如果点击事件没有创建Sprite则直接返回
        if (!DataManagerShortcuts.ContainsUserData(go, "OutSprite"))
        {
            // No clone means the drag never left the shelf or was cancelled by a lock, so the
            // shelf flag is simply restored.
            DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", true);
            return;
        }

        var outSprite = (GameObject)DataManagerShortcuts.GetUserData(go, "OutSprite");
        //回溯初始状态
        outSprite.transform.DORotateQuaternion(DataManagerShortcuts.GetSavedRotation(go), 0.1f);
        // Unlike round completion, this return takes 0.1 s and also re-enables the scroll view and
        // the shelf flag when it finishes.
        outSprite.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.1f);
        var moveBack = outSprite.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.1f);
        moveBack.OnComplete(() =>
        {
            Destroy(outSprite);
            go.GetComponent<UIWidget>().alpha = 1;
            go.GetComponent<UIDragScrollView>().scrollView.enabled = true;
            DataManagerShortcuts.RemoveUserData(go, "OutSprite");
            DataManagerShortcuts.RemoveUserData(go, "DragOutLeft");

            DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", true);
        });

        DataManagerShortcuts.DeleteSavedRotation(go);
        DataManagerShortcuts.DeleteSavedPositon(go);
        DataManagerShortcuts.DeleteSavedLocalScale(go);
    }

    /// <summary>
    /// 点击水果筒
    /// </summary>
    private void OnFruitBowlClick(GameObject go, EventData_NGUI data)
    {
        // The lock check below is reached only while the shelf flag is on.
        if ((bool)DataManagerShortcuts.GetUserData(m_FruitShelf, "TouchEnabled") == false)
        {
            return;
        }

        if (CandyUtils.CheckItemLock(go) == true)
        {
            return;
        }
    }

    /// <summary>
    /// Resets every child of the current table whose name starts with "arrow" to an active, almost
    /// transparent arrow1 sprite, then loops: wait 0.1 s, play addFruitHit1 or addFruitHit2, wait 2
    /// s, repeating every 2.1 s.
    /// </summary>
    private void ShowAddFruitHint()
    {
        int stepNumber = 0;
        if (m_CurrentStep == Step.ADD_FRUIT_1)
        {
            stepNumber = 1;
        }
        else if (m_CurrentStep == Step.ADD_FRUIT_2)
        {
            stepNumber = 2;
        }
        
        var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
        hintAnim.Stop();

        var table = HfUtils.GetChildByName(HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrow"), string.Format("Table{0}", stepNumber));
        var arrows = HfUtils.GetChildrenByNameStartsWith(table, "arrow");

        foreach (var arrow in arrows)
        {
            arrow.gameObject.SetActive(true);
            arrow.GetComponent<UIWidget>().alpha = 0.01f;
            arrow.GetComponent<UISprite>().spriteName = "arrow1";
        }

        DOTween.Kill("AddFruitHint");
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            hintAnim.Play(string.Format("addFruitHit{0}", stepNumber));
        });
        seq.AppendInterval(2f);
        seq.SetLoops(-1);
        seq.SetId("AddFruitHint");
    }

    /// <summary>
    /// Reads the step to find the table, so it must run before the step moves on; the markers are
    /// switched back to arrow1 before being hidden so the next show starts clean.
    /// </summary>
    private void HideAddFruitHint()
    {
        int stepNumber = 0;
        if (m_CurrentStep == Step.ADD_FRUIT_1)
        {
            stepNumber = 1;
        }
        else if (m_CurrentStep == Step.ADD_FRUIT_2)
        {
            stepNumber = 2;
        }

        DOTween.Kill("AddFruitHint");

        var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
        hintAnim.Stop();

        var table = HfUtils.GetChildByName(HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrow"), string.Format("Table{0}", stepNumber));
        var arrows = HfUtils.GetChildrenByNameStartsWith(table, "arrow");

        foreach (var arrow in arrows)
        {
            //把角标重置再关闭
            arrow.gameObject.SetActive(false);
            arrow.GetComponent<UISprite>().spriteName = "arrow1";
        }
    }

    /// <summary>
    /// Unlike HideAddFruitHint, this leaves the markers active and fully opaque, keeping whichever
    /// sprite each marker currently shows.
    /// </summary>
    private void StopAddFruitHint()
    {
        int stepNumber = 0;
        if (m_CurrentStep == Step.ADD_FRUIT_1)
        {
            stepNumber = 1;
        }
        else if (m_CurrentStep == Step.ADD_FRUIT_2)
        {
            stepNumber = 2;
        }
        DOTween.Kill("AddFruitHint");

        var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
        hintAnim.Stop();

        var table = HfUtils.GetChildByName(HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrow"), string.Format("Table{0}", stepNumber));
        var arrows = HfUtils.GetChildrenByNameStartsWith(table, "arrow");

        foreach (var arrow in arrows)
        {
            //停止张合动画
            arrow.gameObject.SetActive(true);
            arrow.GetComponent<UIWidget>().alpha = 1;
        }
    }

    /// <summary>
    /// The plate's collider starts disabled and is enabled only in AddFruitFinishedCallback.
    /// Distance is the mesh's full rise in its parent's space: an end point at local y 300 with the
    /// mesh at 100 gives 200. The mesh's starting local scale is saved for the stretch formula.
    /// </summary>
    private void InitPlateListener()
    {
        //初始化涂抹盘子事件
        var listener = EventListener_NGUI.Get(m_Plate);
        listener.isColliderEnabled = false;
        listener.onTouchBegan += OnPlateTouchBegan;
        listener.onTouchMoved += OnPlateTouchMoved;
        listener.onTouchEnded += OnPlateTouchEnded;

        var mesh = m_CakeRollMesh.transform.parent.InverseTransformPoint(m_cakeRollMeshEndPoint.transform.position);
        var distance = mesh.y - m_CakeRollMesh.transform.localPosition.y;
        DataManagerShortcuts.SaveUserData(m_Plate, "Distance", distance);
        DataManagerShortcuts.SaveCurrentLocalScale(m_CakeRollMesh);
    }

    /// <summary>
    /// Accepts every touch; the disabled collider is what keeps the plate inert before the fruit
    /// stage ends.
    /// </summary>
    private bool OnPlateTouchBegan(GameObject go, EventData_NGUI data)
    {
        HideRollCakeHint();
        return true;
    }

    /// <summary>
    /// All points are converted into the mesh parent's space and the finger's delta is halved, so
    /// the mesh moves half as far as the finger.
    /// </summary>
    private void OnPlateTouchMoved(GameObject go, EventData_NGUI data)
    {
        var currentLocalPoint = m_CakeRollMesh.transform.parent.InverseTransformPoint(data.touchWorldPosition);
        var lastPoint = m_CakeRollMesh.transform.parent.InverseTransformPoint(data.lastTouchWorldPosition);
        var endPoint = m_CakeRollMesh.transform.parent.InverseTransformPoint(m_cakeRollMeshEndPoint.transform.position);

        var offSetPoint = currentLocalPoint - lastPoint;
        offSetPoint *= 0.5f;
        Vector3 newPosition = m_CakeRollMesh.transform.localPosition;
        if (newPosition.y + offSetPoint.y > endPoint.y)
        {
            Debug.Log("滚动完成");
            var listener = EventListener_NGUI.Get(go);
            listener.BreakMovedAndEnded();
            go.GetComponent<EventListener_NGUI>().isColliderEnabled = false;

            //由于有时位置会稍有误差，这里让他停在固定位置
            m_CakeRollMesh.transform.localPosition = endPoint;
            // The end state is fixed: scale one and both texture offsets at -0.7, the same totals
            // the incremental branch approaches at full distance.
            m_CakeRollMesh.transform.localScale = Vector3.one;

            m_CakeRollMeshRenderer.materials[0].mainTextureOffset = new Vector2(0, -0.7f);
            m_CakeRollMeshRenderer.materials[1].mainTextureOffset = new Vector2(0, -0.7f);

            // Roll complete: starts the delayed output and scene change.
            FinishedCallback();

            HideRollCakeHint();
            Common.StopSoundEffect("P004:sfx_12");
        }
        else
        {
            //向上滑动且未到终点时继续卷动
            if (m_CakeRollMesh.transform.position.y < m_cakeRollMeshEndPoint.transform.position.y && data.deltaOnScreen.y > 0)
            {
                // Progress fraction is the step over Distance. With Distance 200, saved scale y
                // 0.4 and a 10-unit step, the fraction is 0.05, scale y and z grow by 0.03, and
                // texture offsets drop by 0.035; over the full 200 units that adds 0.6 to reach
                // scale 1 and -0.7 offset.
                var distance = (float)DataManagerShortcuts.GetUserData(go, "Distance");
                var offset = offSetPoint.y / distance;

                m_CakeRollMesh.transform.localPosition += new Vector3(0, offSetPoint.y);
                m_CakeRollMesh.transform.localScale += new Vector3(0, (1 - DataManagerShortcuts.GetSavedLocalScale(m_CakeRollMesh).y) * offset, (1 - DataManagerShortcuts.GetSavedLocalScale(m_CakeRollMesh).y) * offset);
                // The clip panel scrolls by the same local step as the mesh.
                m_ClipPanel.clipOffset += new Vector2(0, offSetPoint.y);

                m_CakeRollMeshRenderer.materials[0].mainTextureOffset -= new Vector2(0, 0.7f * offset);
                m_CakeRollMeshRenderer.materials[1].mainTextureOffset -= new Vector2(0, 0.7f * offset);

                if (!Common.IsPlaySoundEffect("P004:sfx_12"))
                {
                    // Started only when not already playing, and stopped on release or on
                    // completion.
                    Common.PlaySoundEffect("P004:sfx_12");
                }
            }
        }
    }

    private void OnPlateTouchEnded(GameObject go, EventData_NGUI data)
    {
        // Each release brings the roll hint back and stops the rolling sound.
        ShowRollCakeHint();
        Common.StopSoundEffect("P004:sfx_12");
    }

    /// <summary>
    /// Same almost-transparent start and 1 s wait, play, 1 s wait loop as the cream hint, using
    /// arrowHit3, finger3 and the RollCakeHint id.
    /// </summary>
    private void ShowRollCakeHint()
    {
        var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
        hintAnim.Stop();

        var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit3");
        var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger3");

        t1.gameObject.SetActive(true);
        t2.gameObject.SetActive(true);

        t1.GetComponent<UIWidget>().alpha = 0.01f;
        t2.GetComponent<UIWidget>().alpha = 0.01f;

        DOTween.Kill("RollCakeHint");
        var seq = DOTween.Sequence();
        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            hintAnim.Play("rollCakeHint");
        });
        seq.AppendInterval(1f);
        seq.SetLoops(-1);
        seq.SetId("RollCakeHint");
    }

    /// <summary>
    /// Kills the loop before stopping the clip so the sequence cannot restart it.
    /// </summary>
    private void HideRollCakeHint()
    {
        DOTween.Kill("RollCakeHint");

        var hintAnim = m_SceneAnimtor.GetComponent<Animation>();
        hintAnim.Stop();

        var t1 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "arrowHit3");
        var t2 = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "finger3");

        t1.gameObject.SetActive(false);
        t2.gameObject.SetActive(false);
    }

    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();

        // From POWDER the shelf's touch flag, the fruit shelf entry animation, the next button
        // after 1 s, the NPC request and the step change all wait for PowderBottles.AnimationOut
        // to call back; both particle calls run at once.
        if (m_CurrentStep == Step.POWDER)
        {
            m_PowderShelf.GetComponent<PowderBottles>().AnimationOut(() =>
            {
                //开启水果拖拽
                DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", true);

                // After fruitIn the shelf's scroll view is eased to local y 1258 by a SpringPanel
                // with strength 3, reusing an existing SpringPanel if there is one.
                HfAnimationUtils.PlayAnimatorAnimation(m_FruitShelfAnimtor, "fruitIn", () =>
                {
                    var scrollView = m_FruitShelf.transform.GetComponentInChildren<UIScrollView>();
                    var cmp = scrollView.transform.GetComponent<SpringPanel>();

                    if (cmp == null)
                    {
                        cmp = scrollView.gameObject.AddComponent<SpringPanel>();
                    }
                    cmp.target = new Vector3(scrollView.transform.localPosition.x, 1258, scrollView.transform.localPosition.z);
                    cmp.strength = 3;
                });

                var seq = DOTween.Sequence();
                seq.AppendInterval(1f);
                seq.AppendCallback(() =>
                {
                    ShowNextBtn();
                });

                NpcWantLayer.ShowNpcWant();

                // Set inside the callback, so ShowAddFruitHint and the fruit touch handlers see
                // ADD_FRUIT_1 only after the powder animation ends.
                m_CurrentStep = Step.ADD_FRUIT_1;

                Common.PlaySoundEffect("P004:sfx_09");
                Common.PlaySoundEffect("Candy:p004_vo04");
            });
            CandyUtils.ShowParticles("Particles/correctsmall", m_Plate.gameObject);
            CandyUtils.ShowParticles("Particles/correctsmall", m_Plate.gameObject);
        }

        // Pressing next during a fruit round skips the remaining placement: the pending show
        // callback is killed so it cannot reopen the shelf, the hint is hidden only while its loop
        // is running, and the stage closes.
        if (m_CurrentStep == Step.ADD_FRUIT_1 || m_CurrentStep == Step.ADD_FRUIT_2)
        {
            DOTween.Kill("FruitShowCallback");

            if (DOTween.IsTweening("AddFruitHint"))
            {
                HideAddFruitHint();
            }

            AddFruitFinishedCallback();
        }
    }

    private void AddFruitFinishedCallback()
    {
        //水果办完以后不能拖拽
        DataManagerShortcuts.SaveUserData(m_FruitShelf, "TouchEnabled", false);

        // Shelf touch is turned off first; once fruitOut ends the plate collider is enabled and
        // the roll hint starts, while plateMove2 and the particles run right away.
        HfAnimationUtils.PlayAnimatorAnimation(m_FruitShelfAnimtor, "fruitOut", () =>
        {
            EventListener_NGUI.Get(m_Plate).isColliderEnabled = true;
            ShowRollCakeHint();
            Common.PlaySoundEffect("Candy:p004_vo06");
        });

        HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "plateMove2", null);
        CandyUtils.ShowParticles("Particles/correctsmall", m_Plate.gameObject);
    }

    /// <summary>
    /// OutData runs before GoToNextStep after a 2 s wait, so the capture and fruit list are stored
    /// before the scene moves on; in debug mode neither happens.
    /// </summary>
    private void FinishedCallback()
    {
        var seq = DOTween.Sequence();
        seq.AppendInterval(2f);
        seq.AppendCallback(() =>
        {
            if (!isDebug)
            {
                OutData();
                GoToNextStep();
            }
        });

        var par = CandyUtils.ShowParticles("Particles/correctsmall", m_Plate.gameObject);
        // The returned particle object is shifted 100 local units back on z from the position
        // ShowParticles gave it.
        par.transform.localPosition -= new Vector3(0, 0, 100);
    }
}

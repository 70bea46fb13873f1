/*
 * Runs a cooking scene in stages: two eggs are dragged into a bowl and split with a sliding
 * divider, then a stirring tool is picked and a progress bar is filled, then flour, sugar and an
 * egg cup are dragged in, and finally one of eight coloured flours is poured. SuperStart wires
 * every stage up front by adding NGUIEventDelegate touch handlers to scene objects. Each stage
 * hands over to the next through DOTween sequence callbacks and Animator states on the background
 * panel. Fields such as preTouchPos, mStartTouchPos, mProgressSprite and correctSmallPos are
 * shared between stages, and input is switched off with SetSceneTouchEnable while animations run.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Scene controller for page P901; the drag, drop and stir handlers below are all members of this
/// one class and share its fields.
/// </summary>
public class P901SepareteEgg : MainStepBase
{
    /// <summary>
    /// Stages in the order they are assigned to mStep as the scene moves on.
    /// </summary>
    private enum P901Step
    {
        SepareteEgg,
        ChooseStir,
        Stir,
        DropFlour,
        DropColorFlour
    }

    /// <summary>
    /// Holds the current stage; each transition method sets it as the flow reaches that stage.
    /// </summary>
    private P901Step mStep;

    private Animator bgAnimator;

    private Collider2D mEggDragToCollider;
    private GameObject mEggPos1Go;
    private GameObject mEggPos2Go;
    private GameObject mDividerGo;
    /// <summary>
    /// Object position at the start of a divider or blender drag.
    /// </summary>
    private Vector3 mStartTouchPos;
    /// <summary>
    /// Horizontal divider travel gathered since the last egg animation step; it is reset to zero
    /// each time it passes 0.15 and one step is taken.
    /// </summary>
    private float mSepareteDistance;
    /// <summary>
    /// Raised in EggAnimationComplete when an egg reaches the divider; OnDividerTouchEnd reads it,
    /// and a value below 2 means another egg is still to come.
    /// </summary>
    private int mSepareteEggCount;
    /// <summary>
    /// World point of the previous touch event, so that drag handlers move objects by the change
    /// between events rather than jumping to the finger.
    /// </summary>
    private Vector3 preTouchPos;
    /// <summary>
    /// Eggs not yet dropped into the bowl; the egg finger tip picks one of these, and a dropped egg
    /// is removed.
    /// </summary>
    private List<GameObject> freeEggList;

    private GameObject dividerTipGo;

    private GameObject mCurrentEgg;
    private SkeletonAnimation mCurrentEggSk;
    private float mEgg3AniTotalTime;

    private GameObject mSelectToolGo;
    private Animator mSelectToolAnimator;
    private GameObject mBoard1Go;
    private GameObject mBoard2Go;
    /// <summary>
    /// Either 1 or 2; it is put into the Animator state name "Blender{0}Out" when the first blender
    /// finishes.
    /// </summary>
    private int mChooseToolNo = 1;
    private GameObject mBlender1Go;
    private GameObject mBlender2Go;
    private GameObject mBlender2Btn;
    private GameObject mBlenderTool;
    private GameObject mBlenderTool2;
    /// <summary>
    /// True while the first blender is held; Update only adds progress for that tool while this is
    /// set.
    /// </summary>
    private bool mIsBlenderTouch;
    /// <summary>
    /// Set by Update when OnBlender1Moving has stamped a move in the last 0.1 s; it doubles the
    /// progress rate.
    /// </summary>
    private bool mIsBlenderMove;
    /// <summary>
    /// True while the blender tool's collider touches the bowl collider; progress for the first
    /// blender only builds up while this is set.
    /// </summary>
    private bool mIsBlenderInBowl;
    /// <summary>
    /// Realtime stamp of the last blender drag event, compared against in Update to tell moving
    /// from holding still.
    /// </summary>
    private float lastBlenderMoveTime;
    /// <summary>
    /// True from the second blender's button press until its progress reaches 1; Update fills the
    /// bar on its own while set.
    /// </summary>
    private bool mIsBlender2Start;
    private Collider2D mBlenerToolCollider;
    private Collider2D mBowlCollider;

    /// <summary>
    /// Flour, egg cup and sugar objects, found by name in InitDropFlour; OnFlourTouchEnd tells them
    /// apart by object name.
    /// </summary>
    [HideInInspector]
    public GameObject mFlourGo;
    [HideInInspector]
    public GameObject mEggCupGo;
    [HideInInspector]
    public GameObject mSugarGo;
    /// <summary>
    /// Each flag is set when its ingredient has finished pouring; CheckFinishFlourStep needs all
    /// three before it leaves the stage.
    /// </summary>
    private bool isFinishFlour;
    private bool isFinishEggYolk;
    private bool isFinishSugar;


    private GameObject mProgressGo;
    /// <summary>
    /// Fill amount from 0 to 1 shared by both blender tools; reaching 1 ends the stir stage.
    /// </summary>
    private UISprite mProgressSprite;
    private ParticleSystem stirParticle;

    private List<GameObject> mColorFlourGoList;
    private List<LockObject> mColorFlourLockObjectList;
    private int mChooseColorFlourNo;

    private GameObject fingerMoveTipGo;
    private GameObject fingerClickTipGo;

    private GameObject correctSmallPos;

    /// <summary>
    /// Initialises all four stages at once, so every handler and reference is in place before the
    /// Animator brings the later stages into view.
    /// </summary>
    protected override void SuperStart()
    {
        base.SuperStart();
        InitSeparateEgg();
        InitStir();
        InitDropFlour();
        InitDropColorFlour();
        Common.PlaySoundEffect("Common:movein");
    }

    /// <summary>
    /// After loading, sets the render queue of each egg's material to 2913 + i, so egg1 gets 2914
    /// and egg2 gets 2915 and egg2 draws after egg1.
    /// </summary>
    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        //鸡蛋材质的renderqueue
        for (int i = 1; i <= 2; i++)
        {
            GameObject eggGo = WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/eggdishLayer/eggdish"), "egg" + i);
            eggGo.GetComponent<MeshRenderer>().material.renderQueue = 2913 + i;
        }

        Common.PlaySoundEffect("Candy:p001_vo01");
    }

    /// <summary>
    /// Fills the stir progress bar each frame, for the first blender while it is held and for the
    /// second once its button is pressed.
    /// </summary>
    private void Update()
    {
        if (mIsBlenderTouch)
        {
            // A drag event stamped less than 0.1 s ago counts as moving; holding still longer than
            // that falls back to the slow rate.
            float checkMoveDeltaTime = Time.realtimeSinceStartup - lastBlenderMoveTime;
            if (checkMoveDeltaTime < 0.1f)
            {
                mIsBlenderMove = true;
            }
            else
            {
                mIsBlenderMove = false;
            }

            if (mIsBlenderInBowl)
            {
                // Idle in the bowl fills at 1/5 per second, so 5 s fill the bar; moving doubles
                // this to 2.5 s. At 60 fps that is about 0.0033 or 0.0067 per frame.
                float deltaProgress = Time.deltaTime / 5f;
                if (mIsBlenderMove)
                {
                    deltaProgress *= 2f;
                }
                mProgressSprite.fillAmount += deltaProgress;
            }
        }

        // The second blender needs no drag: its base rate of 1/2.5 per second fills the bar in 2.5
        // s, or half that when mIsBlenderMove is set.
        if (mIsBlender2Start)
        {
            float deltaProgress = Time.deltaTime / 2.5f;
            if (mIsBlenderMove)
            {
                deltaProgress *= 2f;
            }
            mProgressSprite.fillAmount += deltaProgress;

            // On reaching 1 the tool animation and scale tween stop, the button sprite changes
            // back, and the button's delegate is destroyed so it cannot start again; clearing
            // mIsBlender2Start keeps this branch from running twice.
            if (mProgressSprite.fillAmount >= 1f)
            {
                mBlenderTool.GetComponent<UISpriteAnimationEx>().Pause();
                mBlender2Go.GetComponent<TweenScale>().ResetToBeginning();
                mBlender2Go.GetComponent<TweenScale>().enabled = false;
                mBlender2Btn.GetComponent<UIButton>().normalSprite = "blender2buttonA";
                UnityEngine.Object.Destroy(mBlender2Btn.GetComponent<NGUIEventDelegate>());
                mIsBlender2Start = false;
                stirParticle.Stop();
                Common.StopSoundEffect("P001:sfx_04");
                // The returned delay from the success particle is waited out before the second
                // blender's exit animation plays.
                float delayTime = PlayCorrectSmallParticle(correctSmallPos);
                Sequence mySequence = DOTween.Sequence();
                mySequence
                    .AppendInterval(delayTime)
                    .OnComplete(() =>
                    {
                        bgAnimator.Play("Blender2Out");
                    });
            }
        }
    }

    /// <summary>
    /// Finds the bowl drop zone and egg targets, and makes both eggs draggable with their own
    /// materials and Spine completion listeners.
    /// </summary>
    private void InitSeparateEgg()
    {
        bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
        mEggDragToCollider =
            WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "eggDragLayer")
                .GetComponent<Collider2D>();
        mEggPos1Go = WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/bowlLayer/bowl"), "eggPos1");
        mEggPos2Go = WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/bowlLayer/bowl"), "eggPos2");

        freeEggList = new List<GameObject>();
        // Each egg gets drag handlers and a new Spine material that takes over its texture, so
        // later render-queue changes affect that egg alone; queues start at 2912 and 2913 and the
        // name gets the egg number.
        for (int i = 1; i <= 2; i++)
        {
            GameObject eggGo =
                WJUtils.FindGameObjectByName(GameObject.Find("bgPanel/eggdishLayer/eggdish"), "egg" + i);
            NGUIEventDelegate nguiEventDelegate = eggGo.AddComponent<NGUIEventDelegate>();
            nguiEventDelegate.OnTouchBegin += OnEggTouchBegin;
            nguiEventDelegate.OnMoving += OnEggMoving;
            nguiEventDelegate.OnTouchEnd += OnEggTouchEnd;

            //材质
            Material mat = new Material(Shader.Find("Spine/Skeleton"));
            mat.mainTexture = eggGo.GetComponent<MeshRenderer>().material.mainTexture;
            mat.renderQueue = 2911 + i;
            mat.name = mat.name + i;
            eggGo.GetComponent<MeshRenderer>().material = mat;

            // Spine completion events from both eggs go to EggAnimationComplete, which reacts only
            // to the second crack animation.
            eggGo.GetComponent<SkeletonAnimation>().state.Complete += new Spine.AnimationState.TrackEntryDelegate(EggAnimationComplete);
            freeEggList.Add(eggGo);
        }
        mDividerGo = GameObject.Find("bgPanel/dividerLayer/divider");
        NGUIEventDelegate nguiEventDelegate2 = mDividerGo.AddComponent<NGUIEventDelegate>();
        nguiEventDelegate2.OnTouchBegin += OnDividerTouchBegin;
        nguiEventDelegate2.OnMoving += OnDividerMoving;
        nguiEventDelegate2.OnTouchEnd += OnDividerTouchEnd;
        // Saves the divider's start local position; the world position that drag limits use is
        // saved again in EggAnimationComplete.
        DataManagerShortcuts.SaveCurrentLocalPosition(mDividerGo);

        SetSceneTouchEnable(true);
        mStep = P901Step.SepareteEgg;

        // Saves the tip object's position as found, before PlayDividerTip moves its start and end
        // points.
        dividerTipGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dividerTip");
        DataManagerShortcuts.SaveCurrentPosition(dividerTipGo);

        correctSmallPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "correctSmallPos");
    }

    /// <summary>
    /// Hints a drag from a random free egg to the bowl's second egg spot; freeEggList must not be
    /// empty, which holds because this is only called while an egg is still left.
    /// </summary>
    public void PlayEggFingerTip()
    {
        GameObject eggGo = CandyUtils.RandomList(freeEggList);
        PlayFingerMoveTip(eggGo.transform.position + new Vector3(0, 0.1f, 0), mEggPos2Go.transform.position);
    }

    /// <summary>
    /// Shows a swipe hint from 0.4 above the divider to 0.3 to its right, to prompt the separating
    /// drag.
    /// </summary>
    private void PlayDividerTip()
    {
        P901DivderTip divderTip = dividerTipGo.GetComponent<P901DivderTip>();
        divderTip.startDelay = 0f;
        divderTip.startPos = mDividerGo.transform.position + new Vector3(0f, 0.4f, 0f);
        divderTip.endPos = mDividerGo.transform.position + new Vector3(0.3f, 0.4f, 0f);
        divderTip.PlayTip();
    }

    private void StopDividerTip()
    {
        dividerTipGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dividerTip");
        P901DivderTip divderTip = dividerTipGo.GetComponent<P901DivderTip>();
        divderTip.StopTip();
    }

    /// <summary>
    /// Starts a divider drag by recording where it began and hiding the swipe hint.
    /// </summary>
    private void OnDividerTouchBegin(NGUIEventDelegate sender)
    {
        mStartTouchPos = sender.transform.position;
        preTouchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelTouchBeginPos);
        StopDividerTip();
    }


    /// <summary>
    /// Moves the divider sideways only, within 0.2 of its saved position, and steps the frozen
    /// crack animation as it goes. Every 0.15 units of travel moves the track on by 0.0667 s, so 12
    /// steps reach 0.8 s; as travel is capped at ±0.2, the drag has to rub back and forth about 1.8
    /// units in total.
    /// </summary>
    private void OnDividerMoving(NGUIEventDelegate sender)
    {
        var lastTouchPos = preTouchPos;
        var touchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelLastTouchPos);
        var deltaPos = touchPos - lastTouchPos;
        preTouchPos = touchPos;
        // Vertical motion is dropped so the divider slides along one line.
        deltaPos.y = 0;
        float divderStartPosX = DataManagerShortcuts.GetSavedPositon(mDividerGo).x;
        var targetPos = sender.transform.position + deltaPos;
        // Travel only counts while the target stays inside the range; a move beyond it is ignored
        // entirely.
        if (Mathf.Abs(divderStartPosX - targetPos.x) < 0.2f)
        {
            sender.transform.position = targetPos;
            //根据位移乘以一个系数得到鸡蛋动画的值
            mSepareteDistance += Mathf.Abs(deltaPos.x);
            if (mSepareteDistance > 0.15f)
            {
                TrackEntry trackEntry = mCurrentEgg.GetComponent<SkeletonAnimation>().state.GetCurrent(0);
                // The track is held at timeScale 0; it is set to 1 for a moment so that the state
                // Update shows the new time, then frozen again.
                trackEntry.timeScale = 1;
                trackEntry.trackTime += 0.06666667f;
                mCurrentEggSk.state.Update(Time.deltaTime);
                trackEntry.timeScale = 0;
                mSepareteDistance = 0f;
                // At 0.8 s the animation is left to play out at normal speed, the touch ends, and
                // input is switched off until the release logic runs.
                if (trackEntry.trackTime >= 0.8f)
                {
                    trackEntry.timeScale = 1;
                    CandyUtils.EndCurrentTouch();
                    SetSceneTouchEnable(false);
                    Common.PlaySoundEffect("P001:sfx_03");
                }
            }
        }
    }

    /// <summary>
    /// On release, checks whether the crack animation reached 0.8 s; if not, the swipe hint is
    /// shown again and nothing else changes.
    /// </summary>
    private void OnDividerTouchEnd(NGUIEventDelegate sender)
    {
        TrackEntry trackEntry = mCurrentEgg.GetComponent<SkeletonAnimation>().state.GetCurrent(0);
        if (trackEntry.trackTime >= 0.8f)
        {
            // Time left in the animation, waited out before the divider moves away; for example a
            // 1.2 s clip stopped at 0.8 s waits 0.4 s.
            float overTime = trackEntry.animation.duration - trackEntry.trackTime;
            float delayTime = PlayCorrectSmallParticle(correctSmallPos);
            SetSceneTouchEnable(false);
            mDividerGo.GetComponent<Collider2D>().enabled = false;
            // The count is 1 after the first egg and 2 after the second, so this branch resets for
            // the next egg and the other one ends the stage.
            if (mSepareteEggCount < 2)
            {
                // The egg is parented to the divider, so pushing the divider 2 units left carries
                // the egg; the egg is then hidden and the divider goes back to its saved spot.
                Sequence mySequence = DOTween.Sequence();
                mySequence
                    .AppendInterval(overTime)
                    .Append(mDividerGo.transform.DOMove(mDividerGo.transform.position + new Vector3(-2, 0), 0.3f))
                    .AppendCallback(() =>
                    {
                        mCurrentEgg.SetActive(false);
                    })
                    .Append(mDividerGo.transform.DOMove(DataManagerShortcuts.GetSavedPositon(mDividerGo), 0.3f))
                    .OnComplete(() =>
                    {
                        SetSceneTouchEnable(true);
                        PlayEggFingerTip();
                    });
            }
            else
            {
                // After the second egg, waits for the success particle and then plays the stage
                // exit and opens the tool picker.
                Sequence mySequence = DOTween.Sequence();
                mySequence
                    .PrependInterval(delayTime)
                    .OnComplete(() =>
                    {
                        bgAnimator.Play("SeparateEggOut");
                        ShowSelectTool();
                    });
            }
        }
        else
        {
            PlayDividerTip();
        }
    }

    /// <summary>
    /// Saves the egg's render queue and position so a failed drop can put both back, then lifts it
    /// to queue 3000 and slides it under the finger.
    /// </summary>
    private void OnEggTouchBegin(NGUIEventDelegate sender)
    {
        StopFingerMoveTip();
        DataManagerShortcuts.SaveUserData(sender, "renderQueue", sender.GetComponent<MeshRenderer>().material.renderQueue);
        DataManagerShortcuts.SaveCurrentPosition(sender.gameObject);
        sender.GetComponent<MeshRenderer>().material.renderQueue = 3000;
        sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f); //位置居中
        Common.PlaySoundEffect("Common:01");
    }

    /// <summary>
    /// DOKill stops the 0.1 s centring tween so that the direct placement below wins. Entering the
    /// drop zone turns the collider off as a marker and ends the touch.
    /// </summary>
    private void OnEggMoving(NGUIEventDelegate sender)
    {
        sender.transform.DOKill();
        sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        if (mEggDragToCollider.OverlapPoint(sender.transform.position))
        {
            sender.GetComponent<Collider2D>().enabled = false;
            CandyUtils.EndCurrentTouch();
        }
    }

    /// <summary>
    /// A collider that is still on means the egg was released outside the bowl; it goes back and
    /// touch is turned on again when it gets there.
    /// </summary>
    private void OnEggTouchEnd(NGUIEventDelegate sender)
    {
        if (sender.GetComponent<Collider2D>().enabled)
        {
            SetSceneTouchEnable(false);
            sender.GetComponent<MeshRenderer>().material.renderQueue = (int) DataManagerShortcuts.GetUserData(sender, "renderQueue");
            sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
            {
                SetSceneTouchEnable(true);
                PlayEggFingerTip();
            });
        }
        else
        {
            // A successful drop removes the egg from the free list and chains the crack
            // animations: the egg tilts into the first spot, plays aniEggout01, moves to the
            // second spot, plays aniEggout02, and then waits frozen on aniEggout03.
            sender.transform.DOMove(mEggPos1Go.transform.position, 0.2f);
            sender.transform.DORotate(mEggPos1Go.transform.eulerAngles, 0.2f);
            freeEggList.Remove(sender.gameObject);
            SetSceneTouchEnable(false);
            Sequence mySequence = DOTween.Sequence();
            mySequence
                .Append(sender.transform.DOMove(mEggPos1Go.transform.position, 0.2f))
                .Append(sender.transform.DORotate(mEggPos1Go.transform.eulerAngles, 0.2f))
                .OnComplete(() =>
                {
                    Common.PlaySoundEffect("P001:sfx_01");
                    TrackEntry trackEntry1 = sender.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniEggout01", false);
                    float overTime = trackEntry1.animation.duration;
                    //切换造型
                    Sequence mySequence2 = DOTween.Sequence();
                    // PrependInterval waits for aniEggout01 to finish, and both tweens inserted at
                    // that time run together.
                    mySequence2.PrependInterval(overTime)
                        .Insert(overTime, sender.transform.DOMove(mEggPos2Go.transform.position, 0.2f))
                        .Insert(overTime, sender.transform.DORotate(mEggPos2Go.transform.eulerAngles, 0.2f))
                        .OnComplete(() =>
                        {
                            Common.PlaySoundEffect("P001:sfx_02");
                            sender.GetComponent<MeshRenderer>().material.renderQueue = (int) DataManagerShortcuts.GetUserData(sender, "renderQueue");
                            TrackEntry trackEntry2 = sender.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniEggout02", false);
                            float overTime2 = trackEntry2.animation.duration;
                            //切换造型
                            Sequence mySequence3 = DOTween.Sequence();
                            mySequence3.AppendInterval(overTime2)
                                .OnComplete(() =>
                                {
                                    // Parenting the egg to the divider lets the divider drag carry
                                    // it, and aniEggout03 starts at timeScale 0 so that only
                                    // OnDividerMoving moves it on.
                                    sender.gameObject.transform.parent = mDividerGo.transform;
                                    mCurrentEgg = sender.gameObject;
                                    mCurrentEggSk = sender.GetComponent<SkeletonAnimation>();
                                    TrackEntry trackEntry3 = mCurrentEggSk.state.SetAnimation(0, "aniEggout03", false);
                                    mEgg3AniTotalTime = trackEntry3.trackTime;
                                    trackEntry3.timeScale = 0;
                                });
                        });
                });
        }
    }

    /// <summary>
    /// Runs when the egg's second crack animation completes: the divider is turned on, its world
    /// position becomes the drag baseline, travel is reset, and the egg is counted.
    /// </summary>
    private void EggAnimationComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == "aniEggout02")
        {
            SetSceneTouchEnable(true);
            mDividerGo.GetComponent<Collider2D>().enabled = true;
            DataManagerShortcuts.SaveCurrentPosition(mDividerGo);
            mSepareteDistance = 0f;
            mSepareteEggCount++;
            //这里播放可动动画
            PlayDividerTip();
        }
    }


    /// <summary>
    /// Sets up both stirring tools, the lockable tool icons, the bowl collider, the progress bar
    /// and the stir particle.
    /// </summary>
    private void InitStir()
    {
        mSelectToolGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "SelectTool");
        mSelectToolAnimator = mSelectToolGo.GetComponent<Animator>();
        mBoard1Go = WJUtils.FindGameObjectByNameInAllChildren(mSelectToolGo, "icon_borad1Layer");
        mBoard2Go = WJUtils.FindGameObjectByNameInAllChildren(mSelectToolGo, "icon_borad2Layer");

        mBoard1Go.AddComponent<NGUIEventDelegate>().OnSingleClick += OnToolIconClick;
        mBoard2Go.AddComponent<NGUIEventDelegate>().OnSingleClick += OnToolIconClick;


        // Each icon is given its own free key, "Tool:Stir:1" or "Tool:Stir:2", and a shared
        // "Tools" purchase key, and is marked as controlled by the manager.
        LockObject lockObject1 = mBoard1Go.GetComponent<LockObject>();
        lockObject1.GetFreeKey = string.Format("Tool:Stir:{0}", 1);
        lockObject1.IapKey = "Tools";
        lockObject1.isControlByManager = true;
        LockObject lockObject2 = mBoard2Go.GetComponent<LockObject>();
        lockObject2.GetFreeKey = string.Format("Tool:Stir:{0}", 2);
        lockObject2.IapKey = "Tools";
        lockObject2.isControlByManager = true;

        // The first blender is dragged by hand, while the second is started by one press on its
        // button.
        mBlender1Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender1");
        NGUIEventDelegate nguiEventDelegate = mBlender1Go.AddComponent<NGUIEventDelegate>();
        nguiEventDelegate.OnTouchBegin += OnBlender1TouchBegin;
        nguiEventDelegate.OnMoving += OnBlender1Moving;
        nguiEventDelegate.OnTouchEnd += OnBlender1TouchEnd;



        mBlender2Go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender2up");
        mBlender2Btn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "blender2Btn");
        NGUIEventDelegate nguiEventDelegateBlender2 = mBlender2Btn.AddComponent<NGUIEventDelegate>();
        nguiEventDelegateBlender2.OnTouchBegin += OnBlender2TouchBegin;


        mBowlCollider = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "bowl").GetComponent<Collider2D>();


        mProgressGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_Top"), "progress");
        mProgressSprite = mProgressGo.GetComponent<UISprite>();
        // The bar starts empty; both tools add to this one value.
        mProgressSprite.fillAmount = 0f;

        stirParticle = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/bowlLayer"), "P901_StirEffect").GetComponent<ParticleSystem>();
        // Setting the queue on the shared material changes every renderer that uses that material,
        // not only this particle.
        stirParticle.GetComponent<Renderer>().sharedMaterial.renderQueue = 2002;
    }

    /// <summary>
    /// Opens the tool picker once both eggs are done and turns input back on.
    /// </summary>
    private void ShowSelectTool()
    {

        mSelectToolGo.SetActive(true);
        mStep = P901Step.ChooseStir;
        SetSceneTouchEnable(true);
        Common.PlaySoundEffect("Candy:p005_vo02");
    }

    /// <summary>
    /// Goes on only when CandyUtils.CheckItemLock returns false for the icon. The first icon brings
    /// in the blender1 layer with two animated parts and the collider used for bowl checks; the
    /// second brings in the blender2 layer with one part.
    /// </summary>
    private void OnToolIconClick(NGUIEventDelegate sender)
    {
        if (!CandyUtils.CheckItemLock(sender.gameObject))
        {
            mSelectToolAnimator.SetTrigger("SelectToolsOut");
            if (sender.gameObject.name == "icon_borad1Layer")
            {
                bgAnimator.Play("Blender1In");
                mBlenderTool =
                    WJUtils.FindGameObjectByNameInAllChildren(
                        GameObject.Find("bgPanel/blender1Layer"), "blendertool");
                mBlenderTool2 =
                    WJUtils.FindGameObjectByNameInAllChildren(
                        GameObject.Find("bgPanel/blender1Layer"), "blendertool2");
                mBlenerToolCollider = mBlenderTool.GetComponent<Collider2D>();
                mChooseToolNo = 1;
                Common.PlaySoundEffect("Common:movein");
            }
            else
            {
                bgAnimator.Play("Blender2In");
                mBlenderTool =
                   WJUtils.FindGameObjectByNameInAllChildren(
                       GameObject.Find("bgPanel/blender2Layer"), "blendertool");
                mChooseToolNo = 2;
                Common.PlaySoundEffect("Common:movein");
            }

            mStep = P901Step.Stir;
            Common.PlaySoundEffect("Common:01");
        }
    }

    /// <summary>
    /// Starts the first blender's animations and scale pulse and records the drag start; from here
    /// Update starts adding progress.
    /// </summary>
    private void OnBlender1TouchBegin(NGUIEventDelegate sender)
    {
        mBlenderTool.GetComponent<UISpriteAnimationEx>().enabled = true;
        mBlenderTool.GetComponent<UISpriteAnimationEx>().Play();
        mBlenderTool2.GetComponent<UISpriteAnimationEx>().enabled = true;
        mBlenderTool2.GetComponent<UISpriteAnimationEx>().Play();
        mBlender1Go.GetComponent<TweenScale>().PlayForward();
        mStartTouchPos = sender.transform.position;
        preTouchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelTouchBeginPos);
        mIsBlenderTouch = true;
        StopFingerMoveTip();
        Common.PlaySoundEffect("P001:sfx_04");
    }

    /// <summary>
    /// Moves the blender by the change since the last event, clamped on each axis to 0.17 in x and
    /// 0.205 in y from its saved position. An axis that would go past its limit keeps its current
    /// value, so with saved x 0, current x 0.16 and delta 0.03 the x stays at 0.16 while y can
    /// still move.
    /// </summary>
    private void OnBlender1Moving(NGUIEventDelegate sender)
    {
        var lastTouchPos = preTouchPos;
        var touchPos = UICamera.mainCamera.ScreenToWorldPoint(sender.PixelLastTouchPos);
        var deltaPos = touchPos - lastTouchPos;
        preTouchPos = touchPos;
        //Y不能超过 X不能超过
        float divderStartPosX = DataManagerShortcuts.GetSavedPositon(mBlender1Go).x;
        float divderStartPosY = DataManagerShortcuts.GetSavedPositon(mBlender1Go).y;
        Vector3 curPos = sender.transform.position;
        var targetPos = sender.transform.position + deltaPos;
        if (Mathf.Abs(divderStartPosX - targetPos.x) > 0.17)
        {
            targetPos.x = curPos.x;
        }

        if (Mathf.Abs(divderStartPosY - targetPos.y) > 0.205)
        {
            targetPos.y = curPos.y;
        }

        sender.transform.position = targetPos;
        // Stamps the move so that Update treats the blender as moving for the next 0.1 s.
        lastBlenderMoveTime = Time.realtimeSinceStartup;

        // Progress and the stir particle depend on the tool's collider touching the bowl collider,
        // not on where the finger is.
        if (mBlenerToolCollider.IsTouching(mBowlCollider))
        {
            mIsBlenderInBowl = true;
            if (!stirParticle.isPlaying)
            {
                stirParticle.Play();
            }
        }
        else
        {
            mIsBlenderInBowl = false;
            if (stirParticle.isPlaying)
            {
                stirParticle.Stop();
            }
        }

        // A full bar ends the touch so the release handler can finish the stage.
        if (mProgressSprite.fillAmount >= 1f)
        {
            CandyUtils.EndCurrentTouch();
        }
    }

    /// <summary>
    /// Stops all motion, sound and particles on release. A full bar destroys the blender's collider
    /// and delegate so it cannot be dragged again, then plays the progress and tool exit animations
    /// after the success particle.
    /// </summary>
    private void OnBlender1TouchEnd(NGUIEventDelegate sender)
    {
        mBlenderTool.GetComponent<UISpriteAnimationEx>().Pause();
        mBlenderTool2.GetComponent<UISpriteAnimationEx>().Pause();
        mBlender1Go.GetComponent<TweenScale>().ResetToBeginning();
        mBlender1Go.GetComponent<TweenScale>().enabled = false;
        mIsBlenderTouch = false;
        stirParticle.Stop();
        Common.StopSoundEffect("P001:sfx_04");
        if (mProgressSprite.fillAmount >= 1f)
        {
            float delayTime = PlayCorrectSmallParticle(correctSmallPos);
            UnityEngine.Object.Destroy(mBlender1Go.GetComponent<Collider2D>());
            UnityEngine.Object.Destroy(mBlender1Go.GetComponent<NGUIEventDelegate>());
            Sequence mySequence = DOTween.Sequence();
            mySequence
                .AppendInterval(delayTime)
                .OnComplete(() =>
                {
                    GameObject progressGo =
                        WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_Top"),
                            "BlenderPogress");
                    progressGo.GetComponent<Animator>().Play("ProgressOut");
                    bgAnimator.Play(string.Format("Blender{0}Out", mChooseToolNo));

                });
            mStep = P901Step.DropFlour;
        }
        else
        {
            //出现提示
            if (mProgressSprite.fillAmount == 0f)
            {
                PlayBlender1FingerTip();
            }
        }
    }

    /// <summary>
    /// Hints a drag from the first blender to just above the bowl.
    /// </summary>
    public void PlayBlender1FingerTip()
    {
        PlayFingerMoveTip(mBlender1Go.transform.position, mBowlCollider.gameObject.transform.position + new Vector3(0f, 0.3f, 0f));
        Debug.Log("blender finger tip");
    }

    /// <summary>
    /// Hints a tap on the second blender's button.
    /// </summary>
    public void PlayBlender2FingerClickTip()
    {
        PlayFingerClickTip(mBlender2Btn.transform.position);
    }


    /// <summary>
    /// One press starts the automatic stir: the button's collider is turned off so the press cannot
    /// repeat, and Update takes over until the bar is full.
    /// </summary>
    private void OnBlender2TouchBegin(NGUIEventDelegate sender)
    {
        StopFingerClickTip();
        mBlenderTool.GetComponent<UISpriteAnimationEx>().enabled = true;
        mBlenderTool.GetComponent<UISpriteAnimationEx>().Play();
        mBlender2Go.GetComponent<TweenScale>().PlayForward();
        mBlender2Btn.GetComponent<UIButton>().normalSprite = "blender2buttonB";
        mIsBlender2Start = true;
        stirParticle.Play();
        mBlender2Btn.GetComponent<BoxCollider2D>().enabled = false;
        Common.PlaySoundEffect("P001:sfx_04");
        Common.PlaySoundEffect("P001:sfx_16");
    }



    /// <summary>
    /// The three ingredients share one set of handlers; OnFlourTouchEnd picks the pour behaviour
    /// from each object's name.
    /// </summary>
    private void InitDropFlour()
    {
        mFlourGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "flour");
        mEggCupGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "eggCup");
        mSugarGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "sugar");
        NGUIEventDelegate flourDelegate = mFlourGo.AddComponent<NGUIEventDelegate>();
        flourDelegate.OnTouchBegin += OnFlourTouchBegin;
        flourDelegate.OnMoving += OnFlourMoving;
        flourDelegate.OnTouchEnd += OnFlourTouchEnd;
        NGUIEventDelegate eggCupDelegate = mEggCupGo.AddComponent<NGUIEventDelegate>();
        eggCupDelegate.OnTouchBegin += OnFlourTouchBegin;
        eggCupDelegate.OnMoving += OnFlourMoving;
        eggCupDelegate.OnTouchEnd += OnFlourTouchEnd;
        NGUIEventDelegate sugarDelegate = mSugarGo.AddComponent<NGUIEventDelegate>();
        sugarDelegate.OnTouchBegin += OnFlourTouchBegin;
        sugarDelegate.OnMoving += OnFlourMoving;
        sugarDelegate.OnTouchEnd += OnFlourTouchEnd;
    }

    /// <summary>
    /// Hints a drag from a random ingredient that has not finished; the list is not empty because
    /// callers only hint while at least one is left.
    /// </summary>
    public void PlayDropFlourFingerTip()
    {
        List<GameObject> goList = new List<GameObject>();

        if (!isFinishSugar)
        {
            goList.Add(mSugarGo);
        }

        if (!isFinishFlour)
        {
            goList.Add(mFlourGo);
        }

        if (!isFinishEggYolk)
        {
            goList.Add(mEggCupGo);
        }
        GameObject go = CandyUtils.RandomList(goList);
        PlayFingerMoveTip(go.transform.position + new Vector3(0, 0.1f, 0), mEggPos2Go.transform.position);
    }

    /// <summary>
    /// Saves the parent and moves the ingredient under "dragPanel" while it is dragged;
    /// MarkParentAsChanged makes NGUI widgets find their panel again after the move.
    /// </summary>
    private void OnFlourTouchBegin(NGUIEventDelegate sender)
    {
        DataManagerShortcuts.SaveUserData(sender, "parent", sender.transform.parent);
        sender.transform.parent = GameObject.Find("dragPanel").transform;
        NGUITools.MarkParentAsChanged(sender.gameObject);
        sender.DOKill();
        sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f);
        StopFingerMoveTip();
        Common.PlaySoundEffect("Common:01");
    }

    /// <summary>
    /// Same drop-zone test as the eggs: turning the collider off marks a drop and ends the touch.
    /// </summary>
    private void OnFlourMoving(NGUIEventDelegate sender)
    {
        sender.transform.DOKill();
        sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        if (mEggDragToCollider.OverlapPoint(sender.transform.position))
        {
            sender.GetComponent<Collider2D>().enabled = false;
            CandyUtils.EndCurrentTouch();
        }
    }

    /// <summary>
    /// A collider that is still on sends the ingredient back to its saved position and restores its
    /// parent; otherwise it is poured.
    /// </summary>
    private void OnFlourTouchEnd(NGUIEventDelegate sender)
    {
        if (sender.GetComponent<Collider2D>().enabled)
        {
            sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
            {
                sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
                NGUITools.MarkParentAsChanged(sender.gameObject);
                SetSceneTouchEnable(true);
                PlayDropFlourFingerTip();
            });
        }
        else
        {
            sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
            NGUITools.MarkParentAsChanged(sender.gameObject);

            // Removing the collider stops the ingredient from being dragged again after a drop.
            Destroy(sender.gameObject.GetComponent<BoxCollider2D>());
            // The pour spot is found by name as the object name plus "Pos", for example "flourPos"
            // or "eggCupPos".
            GameObject posGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),
                sender.name + "Pos");
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(sender.transform.DOMove(posGo.transform.position, 0.2f))
                .Append(sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f))
                .OnComplete(() =>
                {
                    // Flour and sugar pour for 3 s through a child particle named after them, then
                    // set their flag, check for stage end, and slide off to x 4 before being
                    // destroyed.
                    if (sender.name == "flour" || sender.name == "sugar")
                    {
                        ParticleSystem particle = WJUtils.FindGameObjectByName(sender.gameObject, sender.name + "Particle").GetComponent<ParticleSystem>();
                        particle.GetComponent<Renderer>().material.renderQueue = 2003;
                        particle.Play();
                        Common.PlaySoundEffect("P001:sfx_05");
                        Sequence mySequence2 = DOTween.Sequence();
                        mySequence2.PrependInterval(3f)
                            .AppendCallback(() =>
                            {
                                Destroy(sender.gameObject.GetComponent<BoxCollider2D>());
                                SetSceneTouchEnable(true);
                                if (sender.name == "flour")
                                {
                                    isFinishFlour = true;
                                }
                                else
                                {
                                    isFinishSugar = true;
                                }
                                CheckFinishFlourStep();
                            })
                            .Append(sender.transform.DORotate(Vector3.zero, 0.2f))
                            .Append(sender.transform.DOMove(new Vector3(4, 0), 1f))
                            .OnComplete(() =>
                            {
                                Destroy(sender.gameObject, 0.1f);
                            });
                    }
                    else if (sender.name == "eggCup")
                    {

                        // The two yolks inside the cup follow a curved local path 0.2 s apart and
                        // are destroyed when they land; their sounds play 0.4 s into each one.
                        for (int i = 1; i <= 2; i++)
                        {
                            GameObject eggYolkGo = WJUtils.FindGameObjectByNameInAllChildren(sender.gameObject, "egg" + i);
                            var posList = new Vector3[2];
                            posList[0] = new Vector3(-141, 183, 0);
                            posList[1] = new Vector3(-340, 183, 0);
                            Sequence mySequence3 = DOTween.Sequence();
                            mySequence3.AppendInterval((i - 1) * 0.2f)
                                .Append(eggYolkGo.transform.DOLocalPath(posList, 0.8f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine))
                                .OnComplete(() =>
                                {
                                    Destroy(eggYolkGo);
                                });
                            Sequence mySequence4 = DOTween.Sequence();
                            mySequence4.AppendInterval((i - 1) * 0.2f + 0.4f);
                            // A for-loop variable is shared by all closures, so without this copy
                            // both callbacks would see i as 3 and ask for "P001:sfx_007" instead
                            // of sfx_005 and sfx_006.
                            int tempNo = i;
                            mySequence4.OnComplete(() =>
                                {
                                    Common.PlaySoundEffect(string.Format("P001:sfx_00{0}", 4 + tempNo));
                                });
                        }

                        // After 1.2 s the cup turns upright and slides away, and touch comes back
                        // when it is destroyed.
                        sender.transform.DORotate(Vector3.zero, 0.1f).SetDelay(1.2f);
                        sender.transform.DOMove(new Vector3(4, 0), 1f).SetDelay(1.2f).OnComplete(() =>
                        {
                            Destroy(sender.gameObject, 0.1f);

                            SetSceneTouchEnable(true);
                        });

                        // The egg-yolk flag is set at 1.2 s, in step with the cup leaving.
                        Sequence mySequence5 = DOTween.Sequence();
                        mySequence5.AppendInterval(1.2f)
                            .OnComplete(() =>
                            {
                                isFinishEggYolk = true;
                                CheckFinishFlourStep();
                            });
                    }
                });
        }
    }

    /// <summary>
    /// Called once per finished ingredient, so the third one ends the stage: after the success
    /// particle, the NPC request shows and the flour dish exits. The first two calls only hint at
    /// what is left.
    /// </summary>
    private void CheckFinishFlourStep()
    {
        if (isFinishEggYolk && isFinishFlour && isFinishSugar)
        {
            float delayTime = PlayCorrectSmallParticle(correctSmallPos);
            Sequence mySequence = DOTween.Sequence();
            mySequence
                .AppendInterval(delayTime)
                .OnComplete(() =>
                {
                    NpcWantLayer.ShowNpcWant();
                    HfAnimationUtils.PlayAnimatorAnimation(bgAnimator, "FlourDishOut", () =>
                    {
                        Common.PlaySoundEffect("Common:movein");
                        Common.PlaySoundEffect("Candy:p003_vo04");
                    });
                });
            mStep = P901Step.DropColorFlour;
        }
        else
        {
            PlayDropFlourFingerTip();
        }
    }

    /// <summary>
    /// Finds the eight coloured flour jars colorpour01 to colorpour08 and gives each one drag
    /// handlers and its own free-unlock key "901:colorFlour:N".
    /// </summary>
    private void InitDropColorFlour()
    {
        mColorFlourGoList = new List<GameObject>();
        mColorFlourLockObjectList = new List<LockObject>();
        for (int i = 1; i <= 8; i++)
        {
            GameObject go =
                WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/shelfLayer"), "colorpour0" + i);
            LockObject lockObject = go.GetComponent<LockObject>();
            NGUIEventDelegate nguiEventDelegate = go.AddComponent<NGUIEventDelegate>();
            nguiEventDelegate.OnTouchBegin += OnColorFlourTouchBegin;
            nguiEventDelegate.OnMoving += OnColorFlourMoving;
            nguiEventDelegate.OnTouchEnd += OnColorFlourTouchEnd;

            lockObject.GetFreeKey = "901:colorFlour:" + i;
            mColorFlourGoList.Add(go);
            mColorFlourLockObjectList.Add(lockObject);
        }
    }

    /// <summary>
    /// Random.Range with int bounds leaves out the upper bound, so this picks a jar from 1 to 8.
    /// </summary>
    public void PlayDropColorFlourTip()
    {
        GameObject go =
            WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/shelfLayer"),
                "colorpour0" + UnityEngine.Random.Range(1, 9));
        PlayFingerMoveTip(go.transform.position, mEggPos2Go.transform.position);
    }

    /// <summary>
    /// Saves parent, position and scale before the lock check so the return path can restore them.
    /// A locked jar ends the touch at once; an unlocked one moves to "dragPanel", grows to scale
    /// one and follows the finger.
    /// </summary>
    private void OnColorFlourTouchBegin(NGUIEventDelegate sender)
    {
        DataManagerShortcuts.SaveUserData(sender, "parent", sender.transform.parent);
        DataManagerShortcuts.SaveCurrentPosition(sender.gameObject);
        DataManagerShortcuts.SaveCurrentLocalScale(sender.gameObject);
        if (!CandyUtils.CheckItemLock(sender.gameObject))
        {
            sender.transform.parent = GameObject.Find("dragPanel").transform;
            NGUITools.MarkParentAsChanged(sender.gameObject);
            sender.transform.DOScale(Vector3.one, 0.1f); //变大
            sender.transform.DOMove(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos), 0.1f); //位置居中
            StopFingerMoveTip();
            Common.PlaySoundEffect("Common:01");
        }
        else
        {
            CandyUtils.EndCurrentTouch();
        }

    }

    /// <summary>
    /// Same drop-zone test as the other draggables.
    /// </summary>
    private void OnColorFlourMoving(NGUIEventDelegate sender)
    {
        sender.transform.DOKill();
        sender.transform.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        if (mEggDragToCollider.OverlapPoint(sender.transform.position))
        {
            sender.GetComponent<Collider2D>().enabled = false;
            CandyUtils.EndCurrentTouch();
        }
    }

    /// <summary>
    /// A jar released outside the bowl shrinks and goes back to the shelf; a dropped jar pours and
    /// ends the scene step.
    /// </summary>
    private void OnColorFlourTouchEnd(NGUIEventDelegate sender)
    {
        if (sender.GetComponent<Collider2D>().enabled)
        {
            SetSceneTouchEnable(false);
            sender.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(sender.gameObject), 0.2f);
            sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.2f).OnComplete(() =>
            {
                sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
                NGUITools.MarkParentAsChanged(sender.gameObject);
                SetSceneTouchEnable(true);
                PlayDropColorFlourTip();
            });
        }
        else
        {
            // The jar number is the last character of its name, so "colorpour03" gives 3, and it
            // is stored in the current mini-game info.
            mChooseColorFlourNo = int.Parse(sender.name.Substring(sender.name.Length - 1));
            GameManager.MiniGameInfo mininfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
            int prevTouchNo = mininfo.p901_colorFlourNo;
            mininfo.p901_colorFlourNo = mChooseColorFlourNo;
            SetSceneTouchEnable(false);

            sender.transform.parent = (Transform)DataManagerShortcuts.GetUserData(sender, "parent");
            NGUITools.MarkParentAsChanged(sender.gameObject);

            // Input stays off from here through the exit animation, and the dropped jar's collider
            // is never turned back on.
            GameObject posGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "colorFlourPos");
            sender.transform.DOMove(posGo.transform.position, 0.2f);
            sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f);

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(sender.transform.DOMove(posGo.transform.position, 0.2f))
                .Append(sender.transform.DORotate(posGo.transform.eulerAngles, 0.2f))
                .OnComplete(() =>
                {
                    Common.PlaySoundEffect("P001:sfx_05");
                    GameObject particlePos = WJUtils.FindGameObjectByName(sender.gameObject, "particlePos");
                    // Spawns the particle prefab that matches the jar number under the jar's
                    // "particlePos" child, and puts it in queue 2003.
                    GameObject particleGo = Common.InstantiateDump("Particles/P901_colorpour0" + mChooseColorFlourNo, particlePos);
                    particleGo.GetComponent<Renderer>().material.renderQueue = 2003;

                    // After 3 s of pouring the jar goes back to its shelf position and scale, then
                    // the success particle plays before ColorFlourOut.
                    Sequence mySequence2 = DOTween.Sequence();
                    mySequence2
                        .PrependInterval(3f)
                        .Append(sender.transform.DORotate(Vector3.zero, 0.2f))
                        .Append(sender.transform.DOMove(DataManagerShortcuts.GetSavedPositon(sender.gameObject), 0.5f))
                        .Join(sender.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(sender.gameObject), 0.2f))
                        .OnComplete(() =>
                        {
                            float delayTime = PlayCorrectSmallParticle(correctSmallPos);
                            Sequence mySequence3 = DOTween.Sequence();
                            mySequence3
                                .PrependInterval(delayTime)
                                .OnComplete(() =>
                                {
                                    bgAnimator.Play("ColorFlourOut");
                                });
                        });
                });
        }
    }

    /// <summary>
    /// Identifies this scene as page P901 to the base class.
    /// </summary>
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P901;
    }


    /// <summary>
    /// Uses one finger move tip, created under "UI Root" the first time it is needed. Any running
    /// tip is stopped before new end points are set; it waits 5 s, shows 2 moves, and repeats every
    /// 5 s until stopped.
    /// </summary>
    private void PlayFingerMoveTip(Vector3 startPos, Vector3 endPos)
    {
        StopFingerMoveTip();
        if (fingerMoveTipGo == null)
        {
            fingerMoveTipGo = Common.InstantiateDump("UI/Tip/FingerMoveTip", GameObject.Find("UI Root"));
        }

        FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
        fingerMoveTip.startDelay = 5f;
        fingerMoveTip.tipCount = 2;
        fingerMoveTip.restartDelay = 5f;
        fingerMoveTip.repeatForver = true;
        fingerMoveTip.startPos = startPos;
        fingerMoveTip.endPos = endPos;
        fingerMoveTip.PlayFingerTip();
    }

    /// <summary>
    /// Does nothing if no move tip has been created yet.
    /// </summary>
    private void StopFingerMoveTip()
    {
        if (fingerMoveTipGo != null)
        {
            FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
            fingerMoveTip.StopFingerTip();
        }
    }

    /// <summary>
    /// Creates the click tip once and keeps its prefab scale, because setting transform.parent
    /// keeps the world scale and would otherwise change the local scale under "UI Root".
    /// </summary>
    private void PlayFingerClickTip(Vector3 clickPos)
    {
        if (fingerClickTipGo == null)
        {
            fingerClickTipGo = WJUtils.InstantiatePrefab("UI/Tip/FingerClickTip");
            Vector3 tempScale = fingerClickTipGo.transform.localScale;
            fingerClickTipGo.transform.parent = GameObject.Find("UI Root").transform;
            fingerClickTipGo.transform.localScale = tempScale;
        }

        FingerClickTip fingerClickTip = fingerClickTipGo.GetComponent<FingerClickTip>();
        fingerClickTip.startDelay = 5f;
        fingerClickTip.restartDelay = 5f;
        fingerClickTip.repeatForver = true;
        fingerClickTip.clickPos = clickPos;
        fingerClickTip.PlayClickTip();
    }

    /// <summary>
    /// Does nothing if no click tip has been created yet.
    /// </summary>
    private void StopFingerClickTip()
    {
        if (fingerClickTipGo != null)
        {
            FingerClickTip fingerClickTip = fingerClickTipGo.GetComponent<FingerClickTip>();
            fingerClickTip.StopClickTip();
        }
    }
}

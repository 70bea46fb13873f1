/*
 * Runs the judging walk, in which one judge character walks past five cake slots in order, eats at
 * each one and waits for a happy or unhappy tap before moving on. SuperAwake builds the judge face
 * board, the judge and the cake slots, with one random slot holding the player's match cake. It
 * then pans the camera in and starts the first walk. Control then cycles through WalkTo, the end
 * of the eating animation (OnNpcAniComplete), OnJudgeBtnClick and back to WalkTo until slot 5 is
 * judged, and then P106 loads. currentCakeNo and makeCakeNo are shared by these callbacks and
 * decide when the match bubble shows and hides.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Spine.Unity;
using Spine;

public class P105Match2 : PBase
{
    Camera mCamera2;
    GameObject mBgPanel;

    GameObject judgeNpcGo;

    GameObject npcPosGo;

    SkeletonAnimation judegNpcSk;

    GameObject mJudgeLayerGo;
    Animator mJudgeAnimator;

    MatchBubble mMatchBubble;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P105;
    }

    /// <summary>
    /// Given in UI units and multiplied by NGUI_SCALE_X in WalkTo, so at a scale of 0.0026 the
    /// judge stops 0.52 world units left of the cake's centre.
    /// </summary>
    public float STAND_OFFSET_FROM_CAKE = -200f;

    /// <summary>
    /// Only a default; SuperAwake replaces it with the UI root's x scale before any position is
    /// computed.
    /// </summary>
    float NGUI_SCALE_X = 0.0026f;

    float walkSpeed;

    /// <summary>
    /// The 1-based slot the judge is heading to or standing at. It runs 1 to 5 during the walk, and
    /// 6 means every slot is done.
    /// </summary>
    int currentCakeNo = 1;
    /// <summary>
    /// The slot (1 to 5) that holds the match cake, set by InitCake; -1 until then.
    /// </summary>
    int makeCakeNo = -1;

    protected override void SuperAwake()
    {
        base.SuperAwake();

        NGUI_SCALE_X = WJNGUITools.GetActiveUIRoot().transform.localScale.x;
        // 300 UI units per second turned into world units, e.g. 300 × 0.0026 = 0.78 per second.
        walkSpeed = 300f * NGUI_SCALE_X;

        mBgPanel = GameObject.Find("bgPanel");
        mCamera2 = GameObject.Find("Camera2").GetComponent<Camera>();
        // The camera starts 4 units right and slides to the origin over 1.5 s; the first walk
        // waits for that tween to finish.
        mCamera2.transform.position = new Vector3(4f, 0, 0);
        mCamera2.transform.DOMove(Vector3.zero, 1.5f).OnComplete(delegate()
        {
            WalkTo(currentCakeNo);
        });

        // All three run synchronously, long before the pan completes, so the judge, mMatchBubble
        // and makeCakeNo are set by the time WalkTo first runs.
        InitJudgeLayer();
        InitNpc();
        InitCake();

        // Taps stay off until the judge finishes eating at the first slot.
        SetSceneTouchEnable(false);
    }


    void InitNpc()
    {
        GameManager.DayInfo dayInfo = GameManager.Instance.GetDayInfo();
        // Index 1 of judgesName and judgesClothNo, so this scene always uses the second judge of
        // the day.
        string judgeName = NpcBase.GetModelNameStr(dayInfo.judgesName[1]);
        npcPosGo = WJUtils.FindGameObjectByNameInAllChildren(mBgPanel, "npcLayer");
        GameObject judgeNpcPosGo = WJUtils.FindGameObjectByName(npcPosGo, judgeName);
        judgeNpcGo = WJUtils.InstantiatePrefab(string.Format("Spine/npc/Perfabs/{0}Animation", judgeName), judgeNpcPosGo);
        judgeNpcGo.ResetTransform();
        judegNpcSk = judgeNpcGo.GetComponent<SkeletonAnimation>();
        judegNpcSk.state.SetAnimation(0, "aniIdle", true);
        judegNpcSk.Skeleton.FlipX = true;
        // Complete fires for every animation on the track, including the queued idle; only the end
        // of aniEat02 is acted on.
        judegNpcSk.state.Complete += OnNpcAniComplete;
        judgeNpcGo.GetComponent<NpcModel>().ChangeCloth(dayInfo.judgesClothNo[1]);
    }

    void OnNpcAniComplete(TrackEntry trackEntry)
    {
        string aniName = trackEntry.Animation.name;
        // The face board appears and touch is re-enabled only after tasting, so a verdict can't be
        // given before the judge has eaten.
        if (aniName == "aniEat02")
        {
            mJudgeAnimator.Play("FaceBoardIn");
            Common.PlaySoundEffect("P101:sfx_13");
            SetSceneTouchEnable(true);
        }
    }

    void InitJudgeLayer()
    {
        mJudgeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "judgeLayer");
        mJudgeAnimator = mJudgeLayerGo.GetComponent<Animator>();
        GameObject unhappyGo = WJUtils.FindGameObjectByName(mJudgeLayerGo, "unhappy");
        // Both buttons share one handler, which tells them apart by object name.
        unhappyGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnJudgeBtnClick;

        GameObject happyGo = WJUtils.FindGameObjectByName(mJudgeLayerGo, "happy");
        happyGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnJudgeBtnClick;
    }

    void OnJudgeBtnClick(NGUIEventDelegate sender)
    {
        // Ignores repeat taps on the "judge" key that come within 0.5 s.
        if (WJUtils.CanClick("judge", 0.5f))
        {
            string btnName = sender.name;
            // Stays 0 if the sender is neither button, in which case the next step starts without
            // waiting.
            float totalAniDuration = 0f;
            if (btnName == "happy")
            {
                mJudgeAnimator.Play("FaceBoardHappy");
                TrackEntry trackEntry = judegNpcSk.state.SetAnimation(0, "aniHappy", false);
                totalAniDuration = trackEntry.Animation.Duration;
                Common.PlaySoundEffect(judegNpcSk.gameObject.GetComponent<NpcModel>().GetModelNameUpperStr() + ":happy");
                judegNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
                Common.PlaySoundEffect("P101:sfx_14");
            }
            else if (btnName == "unhappy")
            {
                mJudgeAnimator.Play("FaceBoardUnhappy");
                Common.PlaySoundEffect(judegNpcSk.gameObject.GetComponent<NpcModel>().GetModelNameUpperStr() + ":unhappy");
                TrackEntry trackEntry = judegNpcSk.state.SetAnimation(0, "aniSad", false);
                totalAniDuration = trackEntry.Animation.Duration;
                judegNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
                Common.PlaySoundEffect("P101:sfx_15");
            }
            // Waits out the reaction animation before advancing, so the judge doesn't walk off
            // mid-reaction.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(totalAniDuration);
            seq.OnComplete(delegate()
            {
                currentCakeNo++;
                // After judging slot 5, currentCakeNo becomes 6 and the scene moves to P106
                // instead of walking again.
                if (currentCakeNo < 6)
                {
                    // True only when the slot just judged is the match slot, so the bubble shown
                    // on arrival there is hidden on leaving.
                    if (makeCakeNo + 1 == currentCakeNo)
                    {
                        mMatchBubble.HideBubble();
                    }
                    WalkTo(currentCakeNo);
                }
                else
                {
                    if (makeCakeNo + 1 == currentCakeNo)
                    {
                        mMatchBubble.HideBubble();
                    }
                    LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P106), "P251_Loading", 1f);
                }
            });
            // Blocks further taps until the next eating animation ends.
            SetSceneTouchEnable(false);

        }
    }

    void WalkTo(int cakeNo)
    {
        GameObject targetCakeGo = WJUtils.FindGameObjectByNameInAllChildren(mBgPanel, "cake" + cakeNo);
        judegNpcSk.state.SetAnimation(0, "aniWalk", true);
        Common.PlaySoundEffect("Common:14");
        Vector3 targetPos = targetCakeGo.transform.position + new Vector3(STAND_OFFSET_FROM_CAKE, 0f, 0f) * NGUI_SCALE_X;
        // A signed x distance that the camera also moves by, so the judge keeps the same screen
        // position while walking.
        float directionOffset = (targetPos.x - judegNpcSk.transform.position.x);
        float distance = Vector3.Distance(targetPos, judegNpcSk.transform.position);
        // E.g. a 1.56-unit distance at 0.78 units/s takes 2 s. The camera tween below uses the
        // same time and linear ease, so the two stay in step.
        float timeToTarget = distance / walkSpeed;
        judegNpcSk.transform.DOMoveX(targetPos.x, timeToTarget).OnComplete(delegate()
        {
            TrackEntry trackEntry = judegNpcSk.state.SetAnimation(0, "aniEat02", false);
            Common.PlaySoundEffect(judegNpcSk.gameObject.GetComponent<NpcModel>().GetModelNameUpperStr() + ":eat");
            judegNpcSk.state.AddAnimation(0, "aniIdle", true, 0f);
            // currentCakeNo equals cakeNo on every call here, so the bubble shows when the judge
            // arrives at the match slot.
            if (currentCakeNo == makeCakeNo)
            {
                mMatchBubble.ShowBubble();
            }
            // Ends the walking sound started above once the judge arrives.
            Common.StopSoundEffect("Common:14");
        }).SetEase(Ease.Linear);
        // The judge reaches slot 1 without the camera following.
        if (cakeNo != 1)
        {
            mCamera2.transform.DOMoveX(mCamera2.transform.position.x + directionOffset, timeToTarget).SetEase(Ease.Linear);
        }

    }

    void InitCake()
    {
        GameManager.DayInfo dayInfo = GameManager.Instance.GetDayInfo();
        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)dayInfo.matchGameNumber);
        List<int> cakeNoList = new List<int> { 1, 2, 3, 4, 5 };
        // The int overload excludes 5, so the index is 0 to 4.
        int removeCakeNoIndex = UnityEngine.Random.Range(0, 5);
        GameManager.Instance.GetCurrentMiniGameInfo().matchRemovedCakeNo = cakeNoList[removeCakeNoIndex];
        // The 0 marks the match slot. E.g. index 2 stores cake 3 as removed, the list becomes
        // {1,2,0,4,5}, and the reshuffle moves the 0 to a random slot.
        cakeNoList[removeCakeNoIndex] = 0;
        cakeNoList.Reshuffle();
        for (int i = 0; i < cakeNoList.Count; i++)
        {
            int cakeNo = cakeNoList[i];
            // Slots are found by position i+1, unrelated to the cake number placed there.
            GameObject cakeGo = WJUtils.FindGameObjectByNameInAllChildren(mBgPanel, "cake" + (i + 1));
            if (cakeNo == 0)
            {
                GameObject matchCakeGo = WJUtils.FindGameObjectByNameInAllChildren(mBgPanel, "cakeMatch");
                // Only x is taken from the slot; the match cake keeps its own height and depth.
                matchCakeGo.transform.position = new Vector3(cakeGo.transform.position.x, matchCakeGo.transform.position.y, matchCakeGo.transform.position.z);
                cakeGo.SetActive(false);
                matchCakeGo.GetComponent<UI2DSprite>().sprite2D = CandyUtils.GetSprite("MatchCake");
                matchCakeGo.GetComponent<UI2DSprite>().width = 494;
                matchCakeGo.GetComponent<UI2DSprite>().height = 535;
                matchCakeGo.transform.localScale = Vector3.one * 0.8f;
                mMatchBubble = WJUtils.FindGameObjectByName(matchCakeGo, "matchbubble").GetComponent<MatchBubble>();
                // The slot number, not the cake number, is stored, because WalkTo and the judge
                // handler compare it with currentCakeNo.
                makeCakeNo = i + 1;
            }
            else
            {
                // The sprite name is the lower-cased cake type name followed by the cake number,
                // e.g. a name ending in 4.
                cakeGo.GetComponent<UISprite>().spriteName = cakeName.ToLower() + cakeNo;
                cakeGo.GetComponent<UISprite>().MakePixelPerfect();
            }
        }
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }


    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        // The next button lets the player skip the rest of the walk and go straight to P106.
        ShowNextBtn();
        judgeNpcGo.GetComponent<NpcModel>().WearSunGlass();
    }

    protected override void OnClickNextButton()
    {
        if (WJUtils.CanClick("next", 0.5f))
        {
            base.OnClickNextButton();
            LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P106), "P251_Loading", 1f);
        }
    }
}

/*
 * Runs a popup that pays out hearts at most once per calendar day, keyed by a date-stamped
 * PlayerPrefs flag. ShowBonusLayer checks and sets that flag before it instantiates and shows the
 * layer. Once the intro has run, AniInFinish plays the candy's give animation, places a
 * placeholder heart and turns on the full-screen click layer. The first touch in OnScreenClick
 * flies several hearts into the counter, bumping GameManager's heart count once per heart. It then
 * plays the outro, and AniOutFinish hides the popup with the callback from SetCloseEvent.
 * UpdateAnchor keeps the layer's top-right anchor matched to the root UI's top-right anchor for as
 * long as the layer lives.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Spine.Unity;

public class DailyBonusLayer : PopupBoxBase
{
    /// <summary>
    /// Returns null when today's bonus has already been claimed, so callers must null-check before
    /// calling SetCloseEvent on the result.
    /// </summary>
    public static DailyBonusLayer ShowBonusLayer()
    {
        if (CheckCanShowDaily() == false)
        {
            return null;
        }

        GameObject instGo = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/DailyBonusLayer", GameObject.Find("UI Root"), true);
        DailyBonusLayer script = instGo.GetComponent<DailyBonusLayer>();
        script.Show(null, PopupMode.PopupByAnimation);

        Common.PlaySoundEffect("P101:sfx_03");
        Common.PlaySoundEffect("Candy:p101_vo06");

        return script;
    }

    public static bool CheckCanShowDaily()
    {
        // The key is "DailyBonus" followed by the string WJUtils.GetSystemYMD returns, so a new
        // date string gives a fresh key that reads 0.
        int value = PlayerPrefs.GetInt("DailyBonus" + WJUtils.GetSystemYMD(), 0);
        if (value == 0)
        {
            // The flag is written here, so the check itself uses up the day's bonus: a second call
            // on the same day returns false, even if no layer was shown.
            PlayerPrefs.SetInt("DailyBonus" + WJUtils.GetSystemYMD(), 1);

            return true;
        }

        return false;
    }

    private GameObject mCandyLayer;
    private GameObject mCandyGo;
    private SkeletonAnimation mCandySk;
    private GameObject mHeartIconGo;
    private UILabel mHeartNumLbl;
    private ED_Void mOnclosed;
    private Animator mAnimator;
    private GameObject mClickLayer;
    private UISprite mDefaultHeartGo;
    private UIAnchor mTopRightAnchor;
    private UIAnchor mRootTopRightAnchor;

    protected override void SuperAwake()
    {
        base.SuperAwake();

        mCandyLayer = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "candyLayer");
        mCandyGo = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "candy");
        mCandySk = mCandyGo.GetComponent<SkeletonAnimation>();

        mHeartIconGo = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "icon");
        mHeartNumLbl = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "num").GetComponent<UILabel>();
        mAnimator = this.gameObject.GetComponent<Animator>();

        mClickLayer = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "clickLayer");
        NGUIEventDelegate clickCandyScript = mClickLayer.AddComponent<NGUIEventDelegate>();
        clickCandyScript.OnTouchBegin += this.OnScreenClick;

        // Touches stay off until AniInFinish has created mDefaultHeartGo, which OnScreenClick
        // reads, so the handler never runs with that field unset.
        mClickLayer.GetComponent<BoxCollider2D>().enabled = false;

        RefreshHeart();

        mTopRightAnchor = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "Screen_TopRight").GetComponent<UIAnchor>();
        mRootTopRightAnchor = GameObject.Find("UI Root/Screen_TopRight").GetComponent<UIAnchor>();
        // Re-syncs the anchor every 0.03 s, starting 0.03 s after awake, for as long as the
        // component exists.
        InvokeRepeating("UpdateAnchor", 0.03f, 0.03f);
    }

    private void OnScreenClick(NGUIEventDelegate sender)
    {
        // Turned off first so that further touches can't start a second payout while this one is
        // running.
        mClickLayer.GetComponent<BoxCollider2D>().enabled = false;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            GameObject dishGo = WJUtils.FindGameObjectByNameInAllChildren(mCandyGo, "dish");
            // The int overload of Random.Range excludes its upper bound, so 5, 6 or 7 hearts fly;
            // dt is the time until the last one lands.
            float dt = AddHeart(dishGo.transform.position, UnityEngine.Random.Range(5, 8));
            mDefaultHeartGo.gameObject.SetActive(false);

            Sequence seq2 = DOTween.Sequence();
            // Holds the give-end animation until every heart has landed, then waits another 0.5 s
            // before the outro.
            seq2.AppendInterval(dt);
            seq2.AppendCallback(() =>
            {
                mCandySk.state.SetAnimation(0, "aniGiveend", false);
                mCandySk.state.AddAnimation(0, "aniIdle", true, 0);
            });
            seq2.AppendInterval(0.5f);
            seq2.AppendCallback(() =>
            {
                mAnimator.Play("DailyBonusOut");
                Common.PlaySoundEffect("P101:sfx_03");
                Common.PlaySoundEffect("Candy:p101_vo07");
            });
        });
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    public void AniInFinish()
    {
        var ani = mCandySk.state.SetAnimation(0, "aniGivestart", false);
        mCandySk.state.AddAnimation(0, "aniGiveidle", true, 0);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.7f);
        seq.AppendCallback(() =>
        {
            mDefaultHeartGo = WJNGUITools.AddSprite(mCandyLayer, mHeartIconGo.GetComponent<UISprite>().atlas, "heart_Get", 99);
            GameObject dishGo = WJUtils.FindGameObjectByNameInAllChildren(mCandyGo, "dish");
            mDefaultHeartGo.transform.position = dishGo.transform.position + new Vector3(0, 0.1f, 0);
            mDefaultHeartGo.transform.localScale = Vector3.zero;
            mDefaultHeartGo.transform.DOScale(Vector3.one, 0.1f);

            mClickLayer.GetComponent<BoxCollider2D>().enabled = true;
        });
    }

    public void AniOutFinish()
    {
        this.gameObject.GetComponent<DailyBonusLayer>().Hide(mOnclosed, true);
    }

    private void RefreshHeart()
    {
        int cur = Singleton<GameManager>.Instance.GetHeartNum();
        mHeartNumLbl.text = cur.ToString();
    }

    /// <summary>
    /// Spawns heartNum hearts at startPos, each flying to the heart icon, and returns the longest
    /// sequence length. Heart t waits t*0.3 s, scales in over 0.1 s, waits t*0.1 s and jumps for
    /// 0.8 s, so it takes 0.4t+0.9 s. With 7 hearts the last one (t=6) lands at 3.3 s, which is the
    /// value returned.
    /// </summary>
    private float AddHeart(Vector3 startPos, int heartNum)
    {
        float dt = 0;
        Vector3 pos = mHeartIconGo.transform.position;

        for (int t = 0; t < heartNum; t++)
        {
            UISprite heartSp = WJNGUITools.AddSprite(mCandyLayer, mHeartIconGo.GetComponent<UISprite>().atlas, "heart_Get", 99);
            ParticleSystem particle = WJUtils.InstantiatePrefab("Particles/heartfly", heartSp.gameObject).GetComponent<ParticleSystem>();
            CandyUtils.ResetTransform(particle.gameObject);
            particle.GetComponent<Renderer>().sortingOrder = 6;

            heartSp.transform.position = startPos + new Vector3(0, 0.1f, 0);
            heartSp.transform.localScale = Vector3.zero;

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(t * 0.3f);
            seq.Append(heartSp.transform.DOScale(Vector3.one, 0.1f));
            seq.AppendInterval(t * 0.1f);
            // heartSp and particle are declared inside the loop, so each callback works on its own
            // heart and not on the last one created.
            seq.AppendCallback(() =>
            {
                particle.Play();
                Common.PlaySoundEffect("Common:fly");
            });
            seq.Append(heartSp.transform.DOJump(pos, UnityEngine.Random.Range(-0.5f, 0.5f), 1, 0.8f, false));
            seq.AppendCallback(() =>
            {
                Common.PlaySoundEffect("Common:heartfly");
                // Each landing adds exactly one heart to the stored count and refreshes the label,
                // so the total rises step by step until it has grown by heartNum.
                int level = Singleton<GameManager>.Instance.GetHeartNum();
                level++;
                Singleton<GameManager>.Instance.SetHeartNum(level);
                DOTween.ToAlpha(() => heartSp.color, x => heartSp.color = x, 0, 0.1f);
                particle.Stop();
                RefreshHeart();
                UnityEngine.Object.Destroy(heartSp.gameObject);
            });
            dt = Mathf.Max(seq.Duration(), dt);
        }

        return dt;
    }

    public void SetCloseEvent(ED_Void onclosed)
    {
        mOnclosed = onclosed;
    }

    private void UpdateAnchor()
    {
        // Copies the offset only when it differs, then sets enabled again so the anchor re-applies
        // its position with the new offset.
        if (mTopRightAnchor.pixelOffset != mRootTopRightAnchor.pixelOffset)
        {
            mTopRightAnchor.pixelOffset = mRootTopRightAnchor.pixelOffset;
            mTopRightAnchor.enabled = true;
        }
    }
}

/*
 * Shows a house level-up popup and commits the level change to GameManager as soon as it is
 * created, in Awake. Awake shows the current level's star, the next level's house icon and the
 * matching "levelN" group, then moves the surplus level-up count over. ChangeStar swaps the star
 * and animates the progress bar to the new fraction. A mask click plays the out state that matches
 * whichever idle state is active. OnLevelUpFinish raises OnLevelUpEnd and destroys the popup.
 */
using UnityEngine;
using System;
using DG.Tweening;
using TORVILOR;

public class LevelupLayer : MonoBehaviour
{
    public delegate void EventParams();
    public event EventParams OnLevelUpEnd;

    public static LevelupLayer Show()
    {
        GameObject ins = WJUtils.InstantiatePrefab("UI/Game/P101_MainUI/Prefabs/LevelupLayer", GameObject.Find("UI Root/Screen_Center"));
        CandyUtils.ResetTransform(ins);
        CandyUtils.AutoSetLabel(ins);

        Common.PlaySoundEffect("Candy:p101_vo08");

        return ins.GetComponent<LevelupLayer>();
    }

    private int mCurrentLevel;
    private int mNextLevel;

    private UISprite mProgressSp;
    private UISprite mStarSp;
    private Animator mAnimator;

    private void Awake()
    {
        mCurrentLevel = Singleton<GameManager>.Instance.GetHouseLevel();
        mNextLevel = mCurrentLevel + 1;

        mProgressSp = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "progress").GetComponent<UISprite>();
        mProgressSp.fillAmount = 1;
        mStarSp = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "star").GetComponent<UISprite>();
        mStarSp.spriteName = "levelicon" + mCurrentLevel;
        mStarSp.MakePixelPerfect();

        UISprite currentIconSp = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "houseicon").GetComponent<UISprite>();
        currentIconSp.spriteName = "houseicon" + mNextLevel;
        currentIconSp.MakePixelPerfect();

        UISprite textSp = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "text").GetComponent<UISprite>();
        string language = SettingReader.ScriptableObject.Language.ToString().ToLower();
        if (language == "chinese")
        {
            textSp.spriteName = "levelup_cn";
        }
        else
        {
            textSp.spriteName = "levelup";
        }
        textSp.MakePixelPerfect();

        // Only the child named after the next level is kept active; when the next level is outside
        // 2 to 5, all four are hidden.
        for (int t = 2; t <= 5; t++)
        {
            GameObject oneGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "level" + t);
            if (t == mNextLevel)
            {
                oneGo.SetActive(true);
            }
            else
            {
                oneGo.SetActive(false);
            }
        }

        int houseLevelNum = Singleton<GameManager>.Instance.GetLevelUpNum();
        int needLevelUpNum = Singleton<GameManager>.Instance.GetNeedLevelUpNum();
        // The surplus carries over to the next level: for example, 12 accumulated against 10
        // needed leaves 2.
        int levelNumRemainder = houseLevelNum - needLevelUpNum;

        // The level and remainder are saved in Awake, before any animation plays, so the upgrade
        // stands even if the popup is closed early.
        Singleton<GameManager>.Instance.SetHouseLevel(mNextLevel);
        Singleton<GameManager>.Instance.SetLevelUpNum(levelNumRemainder);

        NGUIEventDelegate btnScript = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "mask").AddComponent<NGUIEventDelegate>();
        btnScript.OnSingleClick += this.OnMaskClick;

        mAnimator = gameObject.GetComponent<Animator>();

        Common.PlaySoundEffect("P101:sfx_30");
    }

    public void ChangeStar()
    {
        mStarSp.spriteName = "levelicon" + mNextLevel;
        mStarSp.MakePixelPerfect();

        // Multiplying by 1.0f forces float division, so 2 of 10 gives 0.2 rather than 0. The
        // divisor is read after SetHouseLevel, so it is whatever GameManager reports at this
        // point.
        float f = 1.0f * Singleton<GameManager>.Instance.GetLevelUpNum() / Singleton<GameManager>.Instance.GetNeedLevelUpNum();
        mProgressSp.fillAmount = 0;
        DOTween.To(() => mProgressSp.fillAmount, x => mProgressSp.fillAmount = x, f, 0.2f);
    }

    private void OnMaskClick(NGUIEventDelegate sender)
    {
        // Clicks in any state other than the two idle states are ignored, so the mask does nothing
        // while an animation is playing.
        AnimatorStateInfo info = mAnimator.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("LevelupLayerIdle"))
        {
            mAnimator.Play("LevelupLayerOut");
        }
        else if (info.IsName("LevelupRewardIdle"))
        {
            mAnimator.Play("LevelupRewardOut");
        }
    }

    public void OnLevelUpFinish()
    {
        // Subscribers run before the object is destroyed.
        if (OnLevelUpEnd != null)
        {
            OnLevelUpEnd();
        }

        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void PlayRewardSound()
    {
        Common.PlaySoundEffect("P101:sfx_27");
        Common.PlaySoundEffect("Candy:p101_vo09");
    }
}

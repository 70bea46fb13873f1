/*
 * Shows a poster layer once loading ends, with its text sprite swapped for the current language.
 * Tapping OK blocks touch, plays the poster's exit animation, and 0.5 s later loads P101 behind a
 * white loading screen.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class P107MainPoster : PBase
{
    GameObject mPosterLayer;
    Animator mPosterAnimator;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P107;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        mPosterLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "PosterLayer");
        mPosterAnimator = mPosterLayer.GetComponent<Animator>();
        UISprite okSp = WJUtils.FindGameObjectByNameInAllChildren(mPosterLayer, "text").GetComponent<UISprite>();
        // The sprite's current name is passed in to get its language-specific counterpart.
        okSp.spriteName = CandyUtils.GetSpriteNameByLang(okSp.spriteName);
        okSp.MakePixelPerfect();
        GameObject okGo = WJUtils.FindGameObjectByNameInAllChildren(mPosterLayer, "ok");
        okGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnOkClick;
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        mPosterLayer.SetActive(true);
        Common.PlaySoundEffect("Common:movein");
    }

    void OnOkClick(NGUIEventDelegate sender)
    {
        // Touch stays off for the 0.5 s before the scene changes, so OK can't be triggered twice.
        SetSceneTouchEnable(false);
        mPosterAnimator.Play("PosterOut");
        Common.PlaySoundEffect("Common:01");
        Common.PlaySoundEffect("Common:movein");
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.OnComplete(delegate()
        {
            LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P101), "LoadingWhiteScene", 1f);
        });
    }
}

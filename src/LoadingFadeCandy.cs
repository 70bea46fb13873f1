/*
 * Animator-driven loading curtain. Init raises the panel's sorting order, tints bg1 to bg5 with
 * one random color and gives icon1 to icon4 distinct sprites. FadeIn and FadeOut play the introIn
 * and introOut states and call back after a fixed 0.5 seconds. The four PlaySoundIcon methods
 * share one counter, so at most four sounds play over this component's life.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class LoadingFadeCandy : LoadingFade
{
    protected UIPanel mPanel;
    protected Animator mBgAnimator;
    private int soundCount;

    public override void Init()
    {
        mBgAnimator = gameObject.GetComponent<Animator>();

        mPanel = gameObject.GetComponent<UIPanel>();
        // A sorting order of 9999 with useSortingOrder draws this panel over panels with lower
        // orders.
        mPanel.sortingOrder = 9999;
        mPanel.useSortingOrder = true;

        Color32 currentBgColor;
        // Random.Range with int arguments excludes the upper bound, so only cases 1 to 4 occur and
        // the default white is never picked.
        switch (Random.Range(1, 5))
        {
            case 1:
                currentBgColor = new Color32(255, 231, 45, 255); // yellow
                break;
            case 2:
                currentBgColor = new Color32(182, 130, 229, 255); // purple
                break;
            case 3:
                currentBgColor = new Color32(255, 147, 187, 255); // pink
                break;
            case 4:
                currentBgColor = new Color32(181, 219, 63, 255); // green
                break;
            default:
                currentBgColor = new Color32(255, 255, 255, 255);
                break;
        }

        for (int i = 1; i <= 5; i++)
        {
            GameObject bg = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bg" + i);
            UISprite bgSprite = bg.GetComponent<UISprite>();
            bgSprite.color = currentBgColor;
        }

        // The list holds six distinct values, so the first four after CandyUtils.Reshuffle give
        // icon1 to icon4 different sprites. For example, an order of [5, 2, 6, 1, 3, 4] yields
        // icon5, icon2, icon6, icon1.
        List<int> allListInt = new List<int> { 1, 2, 3, 4, 5, 6 };
        CandyUtils.Reshuffle<int>(allListInt);

        for (int i = 1; i <= 4; i++)
        {
            GameObject iBg = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "icon" + i);
            UISprite icon = iBg.GetComponent<UISprite>();
            icon.spriteName = "icon" + allListInt[i - 1];
            icon.MakePixelPerfect();
        }
    }

    public override void FadeIn(ED_Void callback)
    {
        mBgAnimator.Play("introIn");
        Sequence s = DOTween.Sequence();
        // The callback runs 0.5 seconds after the state starts rather than at the animation's end,
        // so the next step can begin while introIn is still playing.
        s.AppendInterval(0.5f);
        s.AppendCallback(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public override void FadeOut(ED_Void callback)
    {
        mBgAnimator.Play("introOut");
        Sequence s = DOTween.Sequence();
        s.AppendInterval(0.5f);
        s.AppendCallback(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void PlaySoundIcon1()
    {
        // soundCount is shared by all four PlaySoundIcon methods and isn't reset in this class, so
        // after four plays from any mix of them the rest are silent.
        if (soundCount < 4)
        {
            Common.PlaySoundEffect("P251:sfx_01", 0f, false, 1f, true, null);
            soundCount++;
        }
    }

    public void PlaySoundIcon2()
    {
        if (soundCount < 4)
        {
            Common.PlaySoundEffect("P251:sfx_02", 0f, false, 1f, true, null);
            soundCount++;
        }
    }

    public void PlaySoundIcon3()
    {
        if (soundCount < 4)
        {
            Common.PlaySoundEffect("P251:sfx_03", 0f, false, 1f, true, null);
            soundCount++;
        }
    }

    public void PlaySoundIcon4()
    {
        if (soundCount < 4)
        {
            Common.PlaySoundEffect("P251:sfx_04", 0f, false, 1f, true, null);
            soundCount++;
        }
    }
}

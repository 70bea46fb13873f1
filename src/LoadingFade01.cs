/*
 * Fades the child UIWidget named "Widget". Init makes it transparent, FadeIn tweens its alpha to 1
 * and FadeOut to 0, each over 0.6 seconds, calling a non-null callback when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingFade01 : LoadingFade
{
    protected UIWidget mWidget;

    public override void Init()
    {
        mWidget = WJUtils.FindComponent<UIWidget>(gameObject, "Widget");
        mWidget.alpha = 0;
    }

    public override void FadeIn(ED_Void callback)
    {
        DOTween.To(() => { return mWidget.alpha; }, (a) => { mWidget.alpha = a; }, 1, 0.6f).OnComplete(() => { if (callback != null) callback(); });
    }

    public override void FadeOut(ED_Void callback)
    {
        DOTween.To(() => { return mWidget.alpha; }, (a) => { mWidget.alpha = a; }, 0, 0.6f).OnComplete(() => { if (callback != null) callback(); });
    }
}

/*
 * A hint sprite fades in, moves to endPos and back three times, then fades out. The base class's
 * loop count and restart settings decide how often that runs. StopTip kills its tweens and returns
 * it hidden to startPos.
 */
using DG.Tweening;
using UnityEngine;
public class P901DivderTip : TipActionBase
{

    private UISprite sp;
    public Vector3 startPos;
    public Vector3 endPos;
    private void Awake()
    {
        // The sprite starts invisible at startPos so nothing shows before MainAction runs.
        sp = gameObject.GetComponent<UISprite>();
        sp.alpha = 0;
        gameObject.transform.position = startPos;
    }

    protected override void MainAction()
    {
        s2 = DOTween.Sequence();
        s2.AppendCallback(
                () =>
                {
                    // Each pass first resets position and alpha, so a restarted or looped sequence
                    // starts from the same state.
                    gameObject.transform.position = startPos;
                    sp.alpha = 0;
                });
        s2.Append(DOTween.ToAlpha(() => sp.color,
                               x => sp.color = x, 1, 0.2f));
        s2.Append(gameObject.transform.DOMove(endPos, duration));
        s2.Append(gameObject.transform.DOMove(startPos, duration));
        s2.Append(gameObject.transform.DOMove(endPos, duration));
        s2.Append(gameObject.transform.DOMove(startPos, duration));
        s2.Append(gameObject.transform.DOMove(endPos, duration));
        s2.Append(gameObject.transform.DOMove(startPos, duration));
        s2.Append(DOTween.ToAlpha(() => sp.color,
                               x => sp.color = x, 0, 0.2f));
        s2.OnComplete(delegate
        { //完成单次循环，需要时重启动画，否则结束
            // When repeating, a fresh sequence waits restartDelay and then rebuilds the whole tip
            // by calling MainAction again.
            if (repeatForver)
            {
                s3 = DOTween.Sequence();
                s3.AppendInterval(restartDelay);
                s3.OnComplete(delegate
                {
                    MainAction();
                    s3 = null;
                });
            }
            else
            {
                s2.Kill();
                s2 = null;
            }
        });
        // tipCount loops the entire sequence, and OnComplete runs only after the last loop, so the
        // restart logic runs once per full set.
        s2.SetLoops(tipCount);
    }

    public override void StopTip()
    {
        base.StopTip();
        // Tweens targeting the transform and the sprite are killed before the reset, so a running
        // move or fade does not overwrite the reset values.
        gameObject.transform.DOKill();
        sp.DOKill();
        sp.alpha = 0;
        gameObject.transform.position = startPos;
    }
}

using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Animation helpers: an Animator state with a callback at its end, and the hints that show the
/// player what to do (a finger moving from one point to another, an object pulsing). A hint waits
/// startDelay, then plays, and with repeatForever plays again after each restartDelay until stopped.
/// </summary>
public static class HfAnimationUtils
{
    private const float MoveHintTime = 1f;
    private const float FadeTime = 0.2f;
    private const float PulseTime = 0.25f;

    private static readonly Dictionary<GameObject, Vector3> sScaleHintBase = new Dictionary<GameObject, Vector3>();

    /// <summary>
    /// Plays stateName on layer from normalizedTime; onComplete runs once the rest of the state
    /// has played.
    /// </summary>
    public static void PlayAnimatorAnimation(this Animator animator, string stateName, System.Action onComplete = null, int layer = 0, float normalizedTime = 0f)
    {
        animator.Play(stateName, layer, normalizedTime);
        if (onComplete != null)
        {
            float length = animator.GetCurrentAnimatorStateInfo(layer).length * (1f - normalizedTime);
            DOTween.Sequence().AppendInterval(length).AppendCallback(() =>
            {
                if (animator != null)
                {
                    onComplete();
                }
            });
        }
    }

    public static void ShowMoveHint(this UISprite finger, Vector3 startPos, Vector3 endPos, float startDelay = 0f, bool repeatForever = true, float restartDelay = 0f)
    {
        HideMoveHint(finger);
        Transform trans = finger.transform;
        DOTween.Sequence().SetId(finger).AppendInterval(startDelay).AppendCallback(() =>
        {
            Sequence move = DOTween.Sequence().SetId(finger);
            move.AppendCallback(() => trans.position = startPos);
            move.Append(DOTween.To(() => finger.alpha, a => finger.alpha = a, 1f, FadeTime));
            move.Append(trans.DOMove(endPos, MoveHintTime));
            move.Append(DOTween.To(() => finger.alpha, a => finger.alpha = a, 0f, FadeTime));
            if (repeatForever)
            {
                move.AppendInterval(restartDelay).SetLoops(-1);
            }
        });
    }

    public static void HideMoveHint(this UISprite finger)
    {
        DOTween.Kill(finger);
        finger.alpha = 0f;
    }

    /// <summary>
    /// Pulses go twice to (1 + scale) times its size.
    /// </summary>
    public static void ShowScaleHint(this GameObject go, float scale, float startDelay, bool repeatForever = true, float restartDelay = 0f)
    {
        if (go == null)
        {
            return;
        }
        StopScaleHint(go);
        Transform trans = go.transform;
        Vector3 baseScale = trans.localScale;
        sScaleHintBase[go] = baseScale;
        DOTween.Sequence().SetId(go).AppendInterval(startDelay).AppendCallback(() =>
        {
            Sequence pulse = DOTween.Sequence().SetId(go);
            for (int i = 0; i < 2; i++)
            {
                pulse.Append(trans.DOScale(baseScale * (1f + scale), PulseTime));
                pulse.Append(trans.DOScale(baseScale, PulseTime));
            }
            if (repeatForever)
            {
                pulse.AppendInterval(restartDelay).SetLoops(-1);
            }
        });
    }

    public static void StopScaleHint(this GameObject go)
    {
        if (go == null)
        {
            return;
        }
        DOTween.Kill(go);
        Vector3 baseScale;
        if (sScaleHintBase.TryGetValue(go, out baseScale))
        {
            go.transform.localScale = baseScale;
            sScaleHintBase.Remove(go);
        }
    }
}

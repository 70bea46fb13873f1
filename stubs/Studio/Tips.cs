// Stand-in for the studio's hint components TipActionBase, FingerMoveTip and FingerClickTip (the studio's shared
// library, not shipped with the project): tips run on DOTween sequences: wait startDelay, play, and when repeatForver
// play again after restartDelay, until stopped.
using DG.Tweening;
using UnityEngine;

/// <summary>Base of the hint actions: subclasses build their animation in MainAction (in s2, restarts in s3).</summary>
public class TipActionBase : MonoBehaviour
{
    public float startDelay = 0f;
    public float duration = 0.5f;
    public float restartDelay = 3f;
    public bool repeatForver = true;
    public int tipCount = 1;

    protected Sequence s1;   // the start delay
    protected Sequence s2;   // one run of the action
    protected Sequence s3;   // the wait before the next run

    public virtual void PlayTip()
    {
        KillSequences();
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        if (startDelay <= 0f) { MainAction(); return; }
        s1 = DOTween.Sequence();
        s1.AppendInterval(startDelay);
        s1.AppendCallback(() => { s1 = null; if (this != null) MainAction(); });
    }

    public virtual void StopTip()
    {
        KillSequences();
    }

    protected virtual void MainAction() { }

    void KillSequences()
    {
        if (s1 != null) s1.Kill();
        if (s2 != null) s2.Kill();
        if (s3 != null) s3.Kill();
        s1 = s2 = s3 = null;
    }

    void OnDestroy() { KillSequences(); }
}

/// <summary>Shared run loop of the finger hints: hidden for the delay, one run, again after restartDelay or hidden.</summary>
public abstract class FingerTipBase : MonoBehaviour
{
    public float startDelay = 0f;
    public float restartDelay = 3f;
    public bool repeatForver = true;

    Sequence mSeq;
    public bool IsPlaying { get { return mSeq != null; } }

    protected abstract void AppendRun(Sequence seq);

    protected void Play()
    {
        Kill();
        Run(startDelay);
    }

    protected void Stop()
    {
        Kill();
        gameObject.SetActive(false);
    }

    void Run(float delay)
    {
        mSeq = DOTween.Sequence();
        if (delay > 0f)
        {
            gameObject.SetActive(false);
            mSeq.AppendInterval(delay);
        }
        mSeq.AppendCallback(() => gameObject.SetActive(true));
        AppendRun(mSeq);
        mSeq.AppendCallback(() =>
        {
            mSeq = null;
            if (this == null) return;
            if (repeatForver) Run(restartDelay);
            else gameObject.SetActive(false);
        });
    }

    void Kill()
    {
        if (mSeq != null) mSeq.Kill();
        mSeq = null;
    }

    void OnDestroy() { Kill(); }
}

/// <summary>A finger that moves from startPos to endPos tipCount times per run.</summary>
public class FingerMoveTip : FingerTipBase
{
    public Vector3 startPos;
    public Vector3 endPos;
    public float moveDuration = 1f;
    public int tipCount = 1;

    public void PlayFingerTip()
    {
        transform.position = startPos;
        Play();
    }

    public void StopFingerTip() { Stop(); }

    protected override void AppendRun(Sequence seq)
    {
        for (int i = 0; i < Mathf.Max(1, tipCount); i++)
        {
            seq.AppendCallback(() => transform.position = startPos);
            seq.Append(transform.DOMove(endPos, moveDuration).SetEase(Ease.InSine));
        }
    }
}

/// <summary>A finger that taps at clickPos (a short press of its scale) clickCount times per run.</summary>
public class FingerClickTip : FingerTipBase
{
    public Vector3 clickPos;
    /// <summary>When set, the finger is placed so that its tip (fingerOffset from its pivot) is on clickPos.</summary>
    public bool isOffsetToFinger;
    public Vector3 fingerOffset = new Vector3(0.05f, -0.1f, 0f);
    public int clickCount = 2;

    Vector3 mScale;
    bool mScaleSaved;

    public void PlayClickTip()
    {
        if (!mScaleSaved) { mScaleSaved = true; mScale = transform.localScale; }
        transform.localScale = mScale;
        transform.position = isOffsetToFinger ? clickPos - fingerOffset : clickPos;
        Play();
    }

    public void StopClickTip()
    {
        Stop();
        if (mScaleSaved) transform.localScale = mScale;
    }

    protected override void AppendRun(Sequence seq)
    {
        for (int i = 0; i < Mathf.Max(1, clickCount); i++)
        {
            seq.Append(transform.DOScale(mScale * 0.85f, 0.15f));
            seq.Append(transform.DOScale(mScale, 0.15f));
        }
    }
}

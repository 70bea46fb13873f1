// NGUI's plain stand-in (plug-in not shipped here): UITweener/TweenPosition/TweenScale run in Update on Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;
    float mDelayLeft = -1f;

    static UITweener() { EngineLoop.Resetting += () => current = null; }

    void OnEnable() { mDelayLeft = delay; }

    void Update()
    {
        // This stub always uses scaled Time.deltaTime; NGUI's tweener runs on unscaled real time
        // when ignoreTimeScale is set, which is its default.
        float dt = Time.deltaTime;
        if (mDelayLeft > 0f) { mDelayLeft -= dt; if (mDelayLeft > 0f) return; dt = -mDelayLeft; }
        mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
        bool finished = false;
        if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
        }
        else if (mFactor >= 1f || mFactor <= 0f) { mFactor = Mathf.Clamp01(mFactor); finished = true; }
        Sample(mFactor, finished);
        if (!finished) return;
        enabled = false;
        UITweener before = current;
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = before; }
    }

    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        // The eased methods are quadratic curves in this stub; NGUI's UITweener shapes them with
        // sine curves and then passes the value through its animationCurve.
        if (method == Method.EaseIn) v = v * v;
        else if (method == Method.EaseOut) v = 1f - (1f - v) * (1f - v);
        else if (method == Method.EaseInOut) v = v < 0.5f ? 2f * v * v : 1f - 2f * (1f - v) * (1f - v);
        OnUpdate(v, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
        mDelayLeft = delay;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    /// <summary>Back to the start of the current direction, sampled at once.</summary>
    public void ResetToBeginning()
    {
        mFactor = mDirection < 0f ? 1f : 0f;
        mDelayLeft = delay;
        Sample(mFactor, false);
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T t = go.GetComponent<T>();
        if (t == null) t = go.AddComponent<T>();
        t.style = Style.Once;
        t.duration = duration;
        t.mFactor = 0f;
        t.mDirection = 1f;
        t.mDelayLeft = t.delay;
        t.enabled = true;
        return t;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition t = Begin<TweenPosition>(go, duration);
        t.from = t.value;
        t.to = pos;
        if (duration <= 0f) { t.Sample(1f, true); t.enabled = false; }
        return t;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale t = Begin<TweenScale>(go, duration);
        t.from = t.value;
        t.to = scale;
        if (duration <= 0f) { t.Sample(1f, true); t.enabled = false; }
        return t;
    }
}

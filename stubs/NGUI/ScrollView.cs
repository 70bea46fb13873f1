// NGUI's plain stand-in (plug-in not shipped here): scroll view moves its panel; SpringPanel/SpringPosition glide on the frame clock.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public bool restrictWithinPanel = true;

    Vector3 mStartPos;
    Vector2 mStartOffset;
    bool mStartKnown;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { RememberStart(); }

    void RememberStart()
    {
        if (mStartKnown) return;
        mStartKnown = true;
        mStartPos = transform.localPosition;
        UIPanel p = panel;
        mStartOffset = p != null ? p.clipOffset : Vector2.zero;
    }

    /// <summary>Moves the content: the transform goes by the offset, the panel's clip offset the other way.</summary>
    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    /// <summary>Back to where the content was when the scroll view woke up.</summary>
    public void ResetPosition()
    {
        RememberStart();
        DisableSpring();
        MoveRelative(mStartPos - transform.localPosition);
        UIPanel p = panel;
        if (p != null) p.clipOffset = mStartOffset;
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }
}

/// <summary>Marks an object whose drags would scroll the given view (kept as set; no forwarding).</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>Glides a panel's transform to target (clip offset following), then disables itself and calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    static SpringPanel() { EngineLoop.Resetting += () => current = null; }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = SpringStep.Toward(before, target, strength);
        bool done = after == target;
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        if (!done) return;
        enabled = false;
        if (onFinished != null) { current = this; onFinished(); current = null; }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Glides a transform (local or world position) to target, then disables itself and calls onFinished.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPosition current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace;
    public OnFinished onFinished;

    static SpringPosition() { EngineLoop.Resetting += () => current = null; }

    void Update()
    {
        Vector3 now = worldSpace ? transform.position : transform.localPosition;
        Vector3 next = SpringStep.Toward(now, target, strength);
        if (worldSpace) transform.position = next; else transform.localPosition = next;
        if (next != target) return;
        enabled = false;
        if (onFinished != null) { current = this; onFinished(); current = null; }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

static class SpringStep
{
    /// <summary>One frame of an exponential approach (time constant 1/strength s); snaps when within 0.01.</summary>
    public static Vector3 Toward(Vector3 from, Vector3 to, float strength)
    {
        float k = 1f - Mathf.Exp(-Mathf.Max(strength, 0.01f) * Time.deltaTime);
        Vector3 next = from + (to - from) * k;
        return (to - next).magnitude < 0.01f ? to : next;
    }
}

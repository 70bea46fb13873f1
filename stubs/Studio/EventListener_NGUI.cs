// Stand-in for the studio's EventListener_NGUI / EventData_NGUI (the studio's shared library, not shipped with the
// project): turns the NGUI messages OnPress(bool) / OnDrag(Vector2) / OnClick() into touch began / moved / ended /
// click callbacks that carry the touch positions in screen and world space.
using UnityEngine;

public class EventListener_NGUI : MonoBehaviour
{
    /// <summary>Answers whether the listener takes the touch; moved/ended follow only a taken touch.</summary>
    public delegate bool TouchBeganDelegate(GameObject go, EventData_NGUI data);
    public delegate void TouchDelegate(GameObject go, EventData_NGUI data);

    public event TouchBeganDelegate onTouchBegan;
    public event TouchDelegate onTouchMoved;
    public event TouchDelegate onTouchEnded;
    public event TouchDelegate onClick;

    readonly EventData_NGUI mData = new EventData_NGUI();
    bool mTracking;
    bool mColliderEnabled = true;
    StudioTouch.Owner mOwner;

    public static EventListener_NGUI Get(GameObject go)
    {
        EventListener_NGUI l = go.GetComponent<EventListener_NGUI>();
        return l != null ? l : go.AddComponent<EventListener_NGUI>();
    }

    public EventData_NGUI eventData { get { return mData; } }
    public bool isTouching { get { return mTracking; } }

    /// <summary>Off: the object's colliders are off and no new touch or click is taken.</summary>
    public bool isColliderEnabled
    {
        get { return mColliderEnabled; }
        set { mColliderEnabled = value; StudioTouch.SetColliders(gameObject, value); }
    }

    /// <summary>Drops the current touch: no more moved or ended callbacks for it.</summary>
    public void BreakMovedAndEnded() { mTracking = false; }

    /// <summary>Ends the current touch now (runs the ended callbacks) whether or not a touch is going on.</summary>
    public void ExecuteEnded()
    {
        mTracking = false;
        if (onTouchEnded != null) onTouchEnded(gameObject, mData);
    }

    void Awake()
    {
        if (StudioTouch.IsCopy(ref mOwner, this))
        {
            onTouchBegan = null; onTouchMoved = onTouchEnded = onClick = null;
            mTracking = false;
            mData.Begin(mData.touchScreenPosition);
        }
    }

    bool CanTouch() { return mColliderEnabled && StudioTouch.Touchable(gameObject); }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (!CanTouch()) return;
            mData.Begin(StudioTouch.ScreenPos(mData.touchScreenPosition));
            mTracking = true;
            if (onTouchBegan != null && !onTouchBegan(gameObject, mData)) mTracking = false;
        }
        else
        {
            if (!mTracking) return;
            mTracking = false;
            mData.MoveTo(StudioTouch.ScreenPos(mData.touchScreenPosition));
            if (onTouchEnded != null) onTouchEnded(gameObject, mData);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!mTracking) return;
        mData.MoveTo(StudioTouch.ScreenPos(mData.touchScreenPosition + delta));
        if (onTouchMoved != null) onTouchMoved(gameObject, mData);
    }

    void OnClick()
    {
        if (!CanTouch()) return;
        if (onClick != null) onClick(gameObject, mData);
    }
}

/// <summary>Where the touch began, where it was last time and where it is now (screen pixels and world).</summary>
public class EventData_NGUI
{
    public Vector2 touchBeganScreenPosition, lastTouchScreenPosition, touchScreenPosition, deltaOnScreen;
    public Vector3 touchBeganWorldPosition, lastTouchWorldPosition, touchWorldPosition, deltaInWorld;

    internal void Begin(Vector2 screen)
    {
        touchBeganScreenPosition = lastTouchScreenPosition = touchScreenPosition = screen;
        touchBeganWorldPosition = lastTouchWorldPosition = touchWorldPosition = StudioTouch.ToWorld(screen);
        deltaOnScreen = Vector2.zero;
        deltaInWorld = Vector3.zero;
    }

    internal void MoveTo(Vector2 screen)
    {
        lastTouchScreenPosition = touchScreenPosition;
        lastTouchWorldPosition = touchWorldPosition;
        touchScreenPosition = screen;
        touchWorldPosition = StudioTouch.ToWorld(screen);
        deltaOnScreen = touchScreenPosition - lastTouchScreenPosition;
        deltaInWorld = touchWorldPosition - lastTouchWorldPosition;
    }

    /// <summary>
    /// True once the finger has gone left from where the touch began by at least minDistance, has strayed up or down
    /// by at most maxCross, and has gone left by at least margin more than it strayed. Distances are shares of the
    /// screen width (0.052 is 100 px of 1920).
    /// </summary>
    public bool IsDragOutLeft(float minDistance = 0.052083336f, float maxCross = 0.13020834f, float margin = 0.026041668f)
    {
        Vector2 d = Travel();
        return DragOut(-d.x, d.y, minDistance, maxCross, margin);
    }

    /// <summary>As IsDragOutLeft, upwards: up by minDistance, sideways by at most maxCross.</summary>
    public bool IsDragOutUp(float minDistance = 0.078125f, float maxCross = 0.13020834f, float margin = 0.026041668f)
    {
        Vector2 d = Travel();
        return DragOut(d.y, d.x, minDistance, maxCross, margin);
    }

    Vector2 Travel()
    {
        float w = Screen.width > 0 ? Screen.width : 1920f;
        return (touchScreenPosition - touchBeganScreenPosition) / w;
    }

    static bool DragOut(float along, float cross, float minDistance, float maxCross, float margin)
    {
        cross = Mathf.Abs(cross);
        return along >= minDistance && cross <= maxCross && along - cross >= margin;
    }
}

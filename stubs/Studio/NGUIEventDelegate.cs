// Stand-in for the studio's NGUIEventDelegate (the studio's shared library, not shipped with the project): turns the
// NGUI messages OnPress(bool) / OnDrag(Vector2) / OnClick() that UICamera.Notify sends into C# events.
using UnityEngine;

public class NGUIEventDelegate : MonoBehaviour
{
    public delegate void EventParams(NGUIEventDelegate sender);

    public event EventParams OnSingleClick;
    public event EventParams OnTouchBegin;
    public event EventParams OnMoving;
    public event EventParams OnTouchEnd;

    /// <summary>Screen position (pixels) where the current touch began, and its latest one.</summary>
    public Vector2 PixelTouchBeginPos { get; private set; }
    public Vector2 PixelLastTouchPos { get; private set; }
    public bool IsPressed { get { return mPressed; } }

    bool mPressed;
    StudioTouch.Owner mOwner;

    void Awake()
    {
        // A copy made by Instantiate starts with no handlers and no touch, as C# events are not serialized in Unity.
        if (StudioTouch.IsCopy(ref mOwner, this))
        {
            OnSingleClick = OnTouchBegin = OnMoving = OnTouchEnd = null;
            mPressed = false;
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (!StudioTouch.Touchable(gameObject)) return;
            mPressed = true;
            PixelTouchBeginPos = PixelLastTouchPos = StudioTouch.ScreenPos(PixelLastTouchPos);
            if (OnTouchBegin != null) OnTouchBegin(this);
        }
        else
        {
            if (!mPressed) return;
            mPressed = false;
            PixelLastTouchPos = StudioTouch.ScreenPos(PixelLastTouchPos);
            if (OnTouchEnd != null) OnTouchEnd(this);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!mPressed) return;
        PixelLastTouchPos = StudioTouch.ScreenPos(PixelLastTouchPos + delta);
        if (OnMoving != null) OnMoving(this);
    }

    void OnClick()
    {
        if (!StudioTouch.Touchable(gameObject)) return;
        if (OnSingleClick != null) OnSingleClick(this);
    }
}

/// <summary>Touch helpers shared by the studio's NGUI listeners.</summary>
internal static class StudioTouch
{
    internal sealed class Owner { internal object component; }

    /// <summary>True when the component was copied (Instantiate) from another one; then records it as its own.</summary>
    internal static bool IsCopy(ref Owner owner, object self)
    {
        bool copy = owner != null && !ReferenceEquals(owner.component, self);
        owner = new Owner { component = self };
        return copy;
    }

    /// <summary>The current NGUI touch position, else the given fallback.</summary>
    internal static Vector2 ScreenPos(Vector2 fallback)
    {
        return UICamera.currentTouch != null ? UICamera.currentTouch.pos : fallback;
    }

    internal static Vector3 ToWorld(Vector2 screen)
    {
        Camera cam = UICamera.mainCamera;
        return cam != null ? cam.ScreenToWorldPoint(screen) : (Vector3)screen;
    }

    /// <summary>NGUI only hits objects whose collider is on: a disabled collider blocks new presses and clicks.</summary>
    internal static bool Touchable(GameObject go)
    {
        Collider2D c2 = go.GetComponent<Collider2D>();
        if (c2 != null && !c2.enabled) return false;
        Collider c3 = go.GetComponent<Collider>();
        if (c3 != null && !c3.enabled) return false;
        return true;
    }

    /// <summary>Turns the object's colliders on or off.</summary>
    internal static void SetColliders(GameObject go, bool on)
    {
        foreach (Collider2D c in go.GetComponents<Collider2D>()) c.enabled = on;
        foreach (Collider c in go.GetComponents<Collider>()) c.enabled = on;
    }
}

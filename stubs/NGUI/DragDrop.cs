// NGUI's plain stand-in (plug-in not shipped here): drag-and-drop item driven by Notify'd press/drag events, with NGUI's protected fields and hooks.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, Horizontal, Vertical, PressAndHold }

    public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag;
    public bool interactable = true;
    public float pressAndHoldDelay = 1f;

    [System.NonSerialized] protected Transform mTrans;
    [System.NonSerialized] protected Transform mParent;
    [System.NonSerialized] protected Collider mCollider;
    [System.NonSerialized] protected Collider2D mCollider2D;
    [System.NonSerialized] protected UIButton mButton;
    [System.NonSerialized] protected UIRoot mRoot;
    [System.NonSerialized] protected UIGrid mGrid;
    [System.NonSerialized] protected UITable mTable;
    [System.NonSerialized] protected UIDragScrollView mDragScrollView;
    [System.NonSerialized] protected UICamera.Touch mTouch;
    [System.NonSerialized] protected bool mPressed;
    [System.NonSerialized] protected bool mDragging;
    [System.NonSerialized] protected float mPressTime;

    static UIDragDropItem() { EngineLoop.Resetting += () => draggedItems.Clear(); }

    /// <summary>Caches the item's own components (safe to call again, e.g. by hand on a fresh clone).</summary>
    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mCollider2D = GetComponent<Collider2D>();
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    /// <summary>Press records the touch; release ends a drag in progress (dropped on UICamera.hoveredObject).</summary>
    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        if (isPressed)
        {
            if (mPressed) return;
            mTouch = UICamera.currentTouch;
            mPressed = true;
            mPressTime = Time.time;
        }
        else if (mPressed && OwnsCurrentTouch())
        {
            mPressed = false;
            if (mDragging) StopDragging(UICamera.hoveredObject);
            mTouch = null;
        }
    }

    bool OwnsCurrentTouch() { return mTouch == null || UICamera.currentTouch == null || mTouch == UICamera.currentTouch; }

    /// <summary>Starts the drag unless the restriction forbids it for this touch.</summary>
    protected virtual void OnDragStart()
    {
        if (!interactable || !enabled || !mPressed || !OwnsCurrentTouch()) return;
        Vector2 d = UICamera.currentTouch != null ? UICamera.currentTouch.totalDelta : Vector2.zero;
        if (restriction == Restriction.Horizontal && Mathf.Abs(d.x) < Mathf.Abs(d.y)) return;
        if (restriction == Restriction.Vertical && Mathf.Abs(d.y) < Mathf.Abs(d.x)) return;
        if (restriction == Restriction.PressAndHold && Time.time - mPressTime < pressAndHoldDelay) return;
        StartDragging();
    }

    /// <summary>The first drag of a press starts dragging; every drag while dragging moves the item.</summary>
    protected virtual void OnDrag(Vector2 delta)
    {
        if (!interactable || !mPressed || !OwnsCurrentTouch()) return;
        if (!mDragging) OnDragStart();
        if (mDragging) OnDragDropMove(delta);
    }

    protected virtual void OnDragEnd()
    {
        if (!interactable || !OwnsCurrentTouch()) return;
        StopDragging(UICamera.hoveredObject);
    }

    /// <summary>Drags the item itself, or (cloneOnDrag) a copy that takes over the touch.</summary>
    public virtual void StartDragging()
    {
        if (!interactable || mDragging) return;
        if (!cloneOnDrag)
        {
            mDragging = true;
            OnDragDropStart();
            return;
        }
        mPressed = false;
        GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
        clone.transform.localPosition = transform.localPosition;
        clone.transform.localRotation = transform.localRotation;
        clone.transform.localScale = transform.localScale;
        if (mTouch != null && mTouch.pressed == gameObject)
        {
            mTouch.current = clone;
            mTouch.pressed = clone;
            mTouch.dragged = clone;
            mTouch.last = clone;
        }
        UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
        item.mTouch = mTouch;
        item.mPressed = true;
        item.mDragging = true;
        item.Start();
        item.OnClone(gameObject);
        item.OnDragDropStart();
        if (UICamera.currentTouch == null) UICamera.currentTouch = mTouch;
        mTouch = null;
        UICamera.Notify(gameObject, "OnPress", false);
        UICamera.Notify(gameObject, "OnHover", false);
    }

    public virtual void StopDragging(GameObject go = null)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(go);
    }

    protected virtual void OnClone(GameObject original) { }

    /// <summary>Lifts the item out of its parent (to UIDragDropRoot.root if any) and switches off what would catch events.</summary>
    protected virtual void OnDragDropStart()
    {
        if (!draggedItems.Contains(this)) draggedItems.Add(this);
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        else if (mCollider2D != null) mCollider2D.enabled = false;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null) tp.enabled = false;
        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null) sp.enabled = false;
        NGUITools.MarkParentAsChanged(gameObject);
    }

    /// <summary>Moves the item by the screen delta converted to world space through the UI camera.</summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        Camera cam = UICamera.currentCamera != null ? UICamera.currentCamera : UICamera.mainCamera;
        if (cam != null && UICamera.currentTouch != null)
        {
            Vector2 now = UICamera.currentTouch.pos;
            mTrans.position += cam.ScreenToWorldPoint(now) - cam.ScreenToWorldPoint(now - delta);
        }
        else
        {
            float k = mRoot != null ? mRoot.pixelSizeAdjustment : 1f;
            mTrans.localPosition += new Vector3(delta.x * k, delta.y * k, 0f);
        }
    }

    /// <summary>Puts a dragged item back under its parent (a clone is destroyed), restores its collider and asks the grid/table to reposition.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        // The surface argument is not used here, so the item always goes back under its old
        // parent; NGUI instead puts it under a UIDragDropContainer found in the surface's parents,
        // when there is one.
        if (!cloneOnDrag)
        {
            if (mButton != null) mButton.isEnabled = true;
            else if (mCollider != null) mCollider.enabled = true;
            else if (mCollider2D != null) mCollider2D.enabled = true;
            mTrans.parent = mParent;
            mGrid = NGUITools.FindInParents<UIGrid>(mParent);
            mTable = NGUITools.FindInParents<UITable>(mParent);
            if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);
            NGUITools.MarkParentAsChanged(gameObject);
            if (mTable != null) mTable.repositionNow = true;
            if (mGrid != null) mGrid.repositionNow = true;
        }
        else NGUITools.Destroy(gameObject);
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd() { draggedItems.Remove(this); }

    protected void EnableDragScrollView()
    {
        if (mDragScrollView != null && enabled) mDragScrollView.enabled = true;
    }
}

/// <summary>While enabled, dragged items are moved under this transform.</summary>
public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    static UIDragDropRoot() { EngineLoop.Resetting += () => root = null; }

    void OnEnable() { root = transform; }
    void OnDisable() { if (root == transform) root = null; }
}

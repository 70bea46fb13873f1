// Stand-in for the studio's RotateScaleBox (the studio's shared library, not shipped with the project): an edit box
// that sits on a placed item (targetGo); dragging the box moves the item, and releasing it raises OnMoveEnd.
using UnityEngine;

public class RotateScaleBox : MonoBehaviour
{
    public delegate void EventMoveEnd(RotateScaleBox script);
    public event EventMoveEnd OnMoveEnd;

    public GameObject targetGo;
    public float minScale = 0.5f;
    public float maxScale = 2f;

    bool mPressed;
    StudioTouch.Owner mOwner;

    /// <summary>Puts a new box (named "RotateScaleBox", beside the target) on the target; an earlier box goes away.</summary>
    public static RotateScaleBox CreateRotateScaleBox(GameObject target)
    {
        foreach (RotateScaleBox old in FindObjectsOfType<RotateScaleBox>()) Destroy(old.gameObject);
        GameObject go = new GameObject("RotateScaleBox");
        go.layer = target.layer;
        go.transform.SetParent(target.transform.parent, false);
        go.transform.position = target.transform.position;
        RotateScaleBox box = go.AddComponent<RotateScaleBox>();
        box.targetGo = target;
        return box;
    }

    protected virtual void Awake()
    {
        if (StudioTouch.IsCopy(ref mOwner, this)) { OnMoveEnd = null; mPressed = false; }
    }

    protected virtual void Start() { Follow(); }

    void LateUpdate() { Follow(); }

    /// <summary>Removes the item and its box.</summary>
    public virtual void Remove()
    {
        if (targetGo != null) Destroy(targetGo);
        Destroy(gameObject);
    }

    void Follow()
    {
        if (targetGo != null) transform.position = targetGo.transform.position;
    }

    void OnPress(bool pressed)
    {
        if (pressed) { mPressed = true; return; }
        if (!mPressed) return;
        mPressed = false;
        if (OnMoveEnd != null) OnMoveEnd(this);
    }

    void OnDrag(Vector2 delta)
    {
        if (!mPressed || targetGo == null) return;
        Vector2 now = StudioTouch.ScreenPos(delta);
        targetGo.transform.position += StudioTouch.ToWorld(now) - StudioTouch.ToWorld(now - delta);
        Follow();
    }
}

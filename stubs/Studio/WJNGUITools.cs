// Stand-in for the studio's WJNGUITools helpers over NGUI (not shipped with the project): plain
// work on the NGUI stand-in's widgets; nothing is drawn.
using DG.Tweening;
using UnityEngine;

public static class WJNGUITools
{
    // The first active UIRoot, or null.
    public static UIRoot GetActiveUIRoot() { return Object.FindObjectOfType<UIRoot>(); }

    // A new child of parent named after the sprite, holding a pixel-perfect UISprite.
    public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName, int depth)
    {
        GameObject go = new GameObject(spriteName);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        sprite.depth = depth;
        sprite.MakePixelPerfect();
        return sprite;
    }

    // Raises the depth of every widget under go (go included) by depthOffset.
    public static void SetChildrenZOrder(GameObject go, int depthOffset)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += depthOffset;
    }

    // Every widget under go fades to alpha 0 over duration; then go is destroyed if asked.
    public static void FadeOutChildren(GameObject go, float duration, bool destroyWhenDone, bool includeInactive)
    {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(includeInactive);
        foreach (UIWidget w in widgets)
        {
            UIWidget widget = w;
            DOTween.To(() => widget.alpha, a => { if (widget != null) widget.alpha = a; }, 0f, duration).SetId(go);
        }
        if (destroyWhenDone)
            StudioClock.After(duration, () => { if (go != null) Object.Destroy(go); });
    }

    // The hint scroll of a list: no content moves here; the view is put back to its start once
    // the scroll would have ended.
    public static void ScrollViewAutoScroll(UIScrollView scrollView, float duration, float delay)
    {
        StudioClock.After(delay + duration, () => { if (scrollView != null) scrollView.ResetPosition(); });
    }

    // Scroll to a relative position (0..1) over duration: no content layout here, so nothing moves.
    public static void MoveScrollView(UIScrollView scrollView, float relative, float duration) { }
}

// NGUI's plain stand-in (plug-in not shipped here): NGUITools hierarchy helpers on the engine stand-in's real hierarchy.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child with a reset local transform on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>A copy of the prefab under the parent, local transform reset, on the parent's layer.
    /// It keeps the prefab's name: the drag items read their number from their copy's name.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) throw new System.ArgumentException("The Object you want to instantiate is null.");
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>A new child named after T carrying a T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    /// <summary>A new child widget of type T at the given depth (default: above every widget under go).</summary>
    public static T AddWidget<T>(GameObject go, int depth = int.MaxValue) where T : UIWidget
    {
        if (depth == int.MaxValue) depth = CalculateNextDepth(go);
        T w = AddChild<T>(go);
        w.width = 100;
        w.height = 100;
        w.depth = depth;
        return w;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth = int.MaxValue)
    {
        UISprite sp = AddWidget<UISprite>(go, depth);
        sp.name = "Sprite";
        sp.atlas = atlas;
        sp.spriteName = spriteName;
        sp.MakePixelPerfect();
        return sp;
    }

    /// <summary>Gives the object a 2D box collider the size of its widget.</summary>
    public static BoxCollider2D AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        if (box == null) box = go.AddComponent<BoxCollider2D>();
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) w.ResizeCollider();
        return box;
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    /// <summary>One more than the highest widget depth under go (0 when there is none).</summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        if (go != null) foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static T FindInParents<T>(GameObject go) where T : Component { return go != null ? FindInParents<T>(go.transform) : null; }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>Widgets and panels under go forget their cached panel after a reparent.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        foreach (UIRect r in go.GetComponentsInChildren<UIRect>(true)) r.ParentHasChanged();
    }

    public static void MakePixelPerfect(Transform t)
    {
        if (t == null) return;
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true)) w.MakePixelPerfect();
    }

    /// <summary>Destroys the object at the end of the frame; a GameObject leaves its parent at once.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>The camera's view rectangle at its own z plane: bottom-left, top-left, top-right, bottom-right.</summary>
    public static Vector3[] GetWorldCorners(Camera cam)
    {
        float w = Screen.width, h = Screen.height;
        return new[]
        {
            cam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)),
            cam.ScreenToWorldPoint(new Vector3(0f, h, 0f)),
            cam.ScreenToWorldPoint(new Vector3(w, h, 0f)),
            cam.ScreenToWorldPoint(new Vector3(w, 0f, 0f)),
        };
    }
}

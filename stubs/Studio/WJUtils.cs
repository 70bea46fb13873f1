// Stand-in for the studio's shared WJUtils (not shipped with the project): finders, click gates and small helpers.
// The SDK services (ads, purchase, video, analytics, share...) are in Services.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class WJUtils
{
    // ---- finders ----

    // A direct child (or a "a/b" path below the parent), null when there is none.
    public static GameObject FindGameObjectByName(GameObject parent, string name)
    {
        if (parent == null || name == null) return null;
        Transform t = parent.transform.Find(name);
        return t != null ? t.gameObject : null;
    }

    // Depth-first among all descendants (active or not); the parent itself is not tested.
    public static GameObject FindGameObjectByNameInAllChildren(GameObject parent, string name)
    {
        if (parent == null || name == null) return null;
        Transform t = FindInChildren(parent.transform, name);
        return t != null ? t.gameObject : null;
    }

    static Transform FindInChildren(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name) return child;
            Transform found = FindInChildren(child, name);
            if (found != null) return found;
        }
        return null;
    }

    // The component T on the descendant named name, null when either is missing.
    public static T FindComponent<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = FindGameObjectByNameInAllChildren(parent, name);
        return go != null ? go.GetComponent<T>() : null;
    }

    // Resources.Load(path) copied under parent, keeping the prefab's local transform and name.
    public static GameObject InstantiatePrefab(string path, GameObject parent = null)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("WJUtils.InstantiatePrefab: no prefab at " + path);
            return null;
        }
        GameObject go = parent != null
            ? UnityEngine.Object.Instantiate(prefab, parent.transform, false) as GameObject
            : UnityEngine.Object.Instantiate(prefab) as GameObject;
        go.name = prefab.name;
        if (parent != null) go.layer = parent.layer;
        return go;
    }

    // ---- click gates ----
    // A key may click once per interval (on the frame clock); the key-less forms share one gate.
    public const float DefaultClickInterval = 0.5f;
    static readonly Dictionary<string, float> sLastClick = new Dictionary<string, float>();

    public static bool CanClick() { return CanClick(string.Empty, DefaultClickInterval); }
    public static bool CanClick(float interval) { return CanClick(string.Empty, interval); }
    public static bool CanClick(string key) { return CanClick(key, DefaultClickInterval); }
    public static bool CanClick(string key, float interval)
    {
        StudioClock.Init();
        key = key ?? string.Empty;
        float now = Time.time;
        float last;
        if (sLastClick.TryGetValue(key, out last) && now >= last && now - last < interval) return false;
        sLastClick[key] = now;
        return true;
    }

    // ---- helpers ----
    public static string GetSystemYMD() { return DateTime.Now.ToString("yyyyMMdd"); }
    public static string GetThisAppVerName() { return "1.0"; }
    public static string GetPlatformStoreName() { return "GooglePlay"; }

    internal static void ResetState()
    {
        sLastClick.Clear();
        ResetServices();
    }
}

// Extension forms of the finders that src/ calls on a GameObject.
public static class WJUtilsExtensions
{
    public static GameObject FindGameObjectByName(this GameObject parent, string name)
    { return WJUtils.FindGameObjectByName(parent, name); }

    public static GameObject FindGameObjectByNameInAllChildren(this GameObject parent, string name)
    { return WJUtils.FindGameObjectByNameInAllChildren(parent, name); }
}

// The studio code's own small timer on the engine's frame clock (delayed callbacks such as the
// watermark step); cleared when the engine resets.
internal static class StudioClock
{
    static bool sInit;
    static readonly List<KeyValuePair<float, Action>> sPending = new List<KeyValuePair<float, Action>>();

    public static void Init()
    {
        if (sInit) return;
        sInit = true;
        EngineLoop.FrameTick += Tick;
        EngineLoop.Resetting += () =>
        {
            sPending.Clear();
            WJUtils.ResetState();
            WJSound2D.ResetState();
            DataManager.ResetState();
        };
    }

    public static void After(float seconds, Action action)
    {
        Init();
        sPending.Add(new KeyValuePair<float, Action>(Time.time + Mathf.Max(0f, seconds), action));
    }

    static void Tick()
    {
        if (sPending.Count == 0) return;
        float now = Time.time;
        var due = sPending.FindAll(p => p.Key <= now);
        sPending.RemoveAll(p => p.Key <= now);
        foreach (var p in due)
        {
            try { p.Value(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}

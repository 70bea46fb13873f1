// Stand-in for the studio's DataManager / DataManagerShortcuts (not shipped with the project):
// values kept per GameObject (user data and saved position/scale/rotation) and per scene.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataManager
{
    internal class ObjectData
    {
        public readonly Dictionary<string, object> user = new Dictionary<string, object>();
        public Vector3? position, localPosition, localScale;
        public Quaternion? rotation;
    }

    static DataManager sInstance;
    public static DataManager GetInstance()
    {
        StudioClock.Init();
        return sInstance ?? (sInstance = new DataManager());
    }

    // ---- scene data: forgotten when another scene is active ----
    readonly Dictionary<string, object> mSceneData = new Dictionary<string, object>();
    string mSceneName;

    Dictionary<string, object> SceneData()
    {
        string scene = SceneManager.GetActiveScene().name;
        if (scene != mSceneName) { mSceneData.Clear(); mSceneName = scene; }
        return mSceneData;
    }
    public void SaveSceneData(string key, object value) { SceneData()[key] = value; }
    public object GetSceneData(string key) { object v; return SceneData().TryGetValue(key, out v) ? v : null; }

    // ---- per-object data (dies with the object; copies made by Instantiate start empty) ----
    readonly ConditionalWeakTable<GameObject, ObjectData> mObjects = new ConditionalWeakTable<GameObject, ObjectData>();

    internal ObjectData Of(GameObject go, bool create)
    {
        if (go is null) return null;
        ObjectData d;
        if (mObjects.TryGetValue(go, out d)) return d;
        if (!create) return null;
        d = new ObjectData();
        mObjects.Add(go, d);
        return d;
    }

    internal static void ResetState() { sInstance = null; }
}

public static class DataManagerShortcuts
{
    static DataManager.ObjectData Data(GameObject go, bool create = false) { return DataManager.GetInstance().Of(go, create); }
    static GameObject Go(Component c) { return c is null ? null : c.gameObject; }

    // ---- user data ----
    public static void SaveUserData(this GameObject go, string key, object value) { Data(go, true).user[key] = value; }
    public static object GetUserData(this GameObject go, string key)
    {
        var d = Data(go); object v;
        return d != null && d.user.TryGetValue(key, out v) ? v : null;
    }
    public static bool ContainsUserData(this GameObject go, string key) { var d = Data(go); return d != null && d.user.ContainsKey(key); }
    public static void RemoveUserData(this GameObject go, string key) { var d = Data(go); if (d != null) d.user.Remove(key); }

    public static void SaveUserData(this Component c, string key, object value) { SaveUserData(Go(c), key, value); }
    public static object GetUserData(this Component c, string key) { return GetUserData(Go(c), key); }
    public static bool ContainsUserData(this Component c, string key) { return ContainsUserData(Go(c), key); }
    public static void RemoveUserData(this Component c, string key) { RemoveUserData(Go(c), key); }

    // ---- saved transform values ----
    public static void SaveCurrentPosition(this GameObject go) { Data(go, true).position = go.transform.position; }
    public static void SaveCurrentLocalPosition(this GameObject go) { Data(go, true).localPosition = go.transform.localPosition; }
    public static void SaveCurrentLocalScale(this GameObject go) { Data(go, true).localScale = go.transform.localScale; }
    public static void SaveCurrentRotation(this GameObject go) { Data(go, true).rotation = go.transform.rotation; }

    // Nothing saved: a warning, and the current value.
    static T Saved<T>(GameObject go, T? value, T current, string what) where T : struct
    {
        if (value.HasValue) return value.Value;
        Debug.LogWarning("DataManagerShortcuts: no saved " + what + " on " + (go is null ? "null" : go.name));
        return current;
    }
    public static Vector3 GetSavedPositon(this GameObject go) { var d = Data(go); return Saved(go, d?.position, go.transform.position, "position"); }
    public static Vector3 GetSavedLocalPositon(this GameObject go) { var d = Data(go); return Saved(go, d?.localPosition, go.transform.localPosition, "local position"); }
    public static Vector3 GetSavedLocalScale(this GameObject go) { var d = Data(go); return Saved(go, d?.localScale, go.transform.localScale, "local scale"); }
    public static Quaternion GetSavedRotation(this GameObject go) { var d = Data(go); return Saved(go, d?.rotation, go.transform.rotation, "rotation"); }

    public static bool ContainsSavedLocalScale(this GameObject go) { var d = Data(go); return d != null && d.localScale.HasValue; }

    public static void DeleteSavedPositon(this GameObject go) { var d = Data(go); if (d != null) d.position = null; }
    public static void DeleteSavedLocalScale(this GameObject go) { var d = Data(go); if (d != null) d.localScale = null; }
    public static void DeleteSavedRotation(this GameObject go) { var d = Data(go); if (d != null) d.rotation = null; }

    public static void SaveCurrentPosition(this Component c) { SaveCurrentPosition(Go(c)); }
    public static void SaveCurrentLocalPosition(this Component c) { SaveCurrentLocalPosition(Go(c)); }
    public static void SaveCurrentLocalScale(this Component c) { SaveCurrentLocalScale(Go(c)); }
    public static void SaveCurrentRotation(this Component c) { SaveCurrentRotation(Go(c)); }
    public static Vector3 GetSavedPositon(this Component c) { return GetSavedPositon(Go(c)); }
    public static Vector3 GetSavedLocalPositon(this Component c) { return GetSavedLocalPositon(Go(c)); }
    public static Vector3 GetSavedLocalScale(this Component c) { return GetSavedLocalScale(Go(c)); }
    public static Quaternion GetSavedRotation(this Component c) { return GetSavedRotation(Go(c)); }
    public static bool ContainsSavedLocalScale(this Component c) { return ContainsSavedLocalScale(Go(c)); }

    // Local position zero, no rotation, scale one.
    public static void ResetTransform(this GameObject go)
    {
        Transform t = go.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }
}

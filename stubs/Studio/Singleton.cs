// Stand-in for the studio's Singleton<T> (not shipped with the project): one T per game, found in
// the scene or created on a GameObject named after T that survives scene loads.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T sInstance;
    static GameObject sCreating;

    static Singleton()
    {
        EngineLoop.Resetting += () => { sInstance = null; sCreating = null; };
    }

    public static T Instance
    {
        get
        {
            if (sInstance != null) return sInstance;
            // T's Awake runs inside AddComponent; a call back to Instance from there gets that one.
            if (sCreating != null) return sCreating.GetComponent<T>();
            sInstance = FindObjectOfType<T>();
            if (sInstance != null) return sInstance;
            GameObject go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);
            sCreating = go;
            try { sInstance = go.AddComponent<T>(); }
            finally { sCreating = null; }
            return sInstance;
        }
    }
}

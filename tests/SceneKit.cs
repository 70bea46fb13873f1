// Builders shared by the scene tests: the prefabs that scripts load (Resources.Table) and what every
// page (PBase) loads and finds. Scene objects are made with Host.Add, as the host's scenes are.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class SceneKit
{
    static GameObject sHolder;
    /// A prefab: built under an inactive holder kept across loads, put where Resources.Load finds it.
    public static GameObject Prefab(string path, Action<GameObject> build = null, params Type[] comps)
    {
        if (sHolder == null) { sHolder = new GameObject("prefabs"); sHolder.SetActive(false); UnityEngine.Object.DontDestroyOnLoad(sHolder); }
        var root = Host.Add(sHolder, path.Substring(path.LastIndexOf('/') + 1));
        build?.Invoke(root);
        foreach (Type ty in comps) root.AddComponent(ty);
        Resources.Table[path] = root;
        return root;
    }

    /// What every page (PBase) loads and finds: cameras, the UI root and its anchors, the base prefabs.
    public static GameObject PageBase()
    {
        Prefab("UI/Base/Perfabs/Snapshot", null, typeof(Snapshot));
        Prefab("UI/Base/Perfabs/CaptureFlash", null, typeof(UISprite));
        Prefab("UI/Base/Perfabs/SnapshotWaterMark", p => { Host.Add(p, "WatermarkIcon", typeof(UISprite)); Host.Add(p, "WatermarkAnc", typeof(UIAnchor)); });
        Prefab("UI/Base/Perfabs/BackAndCamera", p => { Host.Add(p, "Back", typeof(UIButton)); Host.Add(p, "Camera", typeof(UIButton)); });
        Prefab("UI/Base/Perfabs/NextBtn", p => Host.Add(p, "Next", typeof(UIButton), typeof(BoxCollider2D)));
        Host.Add(null, "Main Camera", typeof(Camera), typeof(UICamera)).tag = "MainCamera";
        var root = Host.Add(null, "UI Root", typeof(UIRoot));
        foreach (var a in new[] { "Screen_Top", "Screen_Bottom", "Screen_TopRight", "Screen_TopLeft" }) Host.Add(root, a, typeof(UIAnchor));
        return root;
    }

    /// A new game of the given dessert, its modules passed up to the one named.
    public static GameManager.MiniGameInfo NewGame(PageNumber game, PageNumber upTo)
    {
        GameManager gm = Singleton<GameManager>.Instance;
        gm.SetMiniGameNumber(game);
        while (gm.GetNextModule() != upTo) { }
        return gm.GetCurrentMiniGameInfo();
    }

    public static void LoadAndRun(string scene, float seconds)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.Run(seconds);
    }

    public static void Click(GameObject go) => UICamera.Notify(go, "OnClick", null);
}

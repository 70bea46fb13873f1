// Builders shared by the scene tests: the prefabs that scripts load (Resources.Table) and what every
// page (PBase) loads and finds. Scene objects are made with Host.Add, as the host's scenes are.
using System;
using System.IO;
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

    /// The photo step's (P910) finish boards under the UI root: without and with a recipe unlocked.
    public static void FinishLayers(GameObject root)
    {
        foreach (var name in new[] { "FinishLayer1", "FinishLayer2" })
        {
            var layer = Host.Add(root, name);
            layer.SetActive(false);
            Host.Add(layer, "screenshot", typeof(UITexture));
            var board = Host.Add(layer, "board");
            Host.Add(board, "btnShare", typeof(NGUIEventDelegate));
            Host.Add(board, "btnPhoto", typeof(NGUIEventDelegate));
            if (name == "FinishLayer2") Host.Add(board, "recipeName", typeof(UILabel));
            layer.AddComponent<P910Finish>();
        }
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
    public static void Click(string path) => Click(GameObject.Find(path));

    /// The page's next button (PBase puts the NextBtn prefab under Screen_TopRight).
    public static GameObject NextButton() => GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject;

    /// A lockable item: its Lock and GetFree marks, the given components and a LockObject.
    public static GameObject Locked(GameObject parent, string name, params Type[] comps)
    {
        var go = Host.Add(parent, name);
        Host.Add(go, "Lock");
        Host.Add(go, "GetFree");
        foreach (var t in comps) go.AddComponent(t);
        go.AddComponent<LockObject>();
        return go;
    }

    // ---- a finger held across frames: pressed at a world point, moved, let go
    static UICamera.Touch sFinger;
    public static void Press(GameObject go, Vector3 at)
    {
        sFinger = new UICamera.Touch { pos = UICamera.mainCamera.WorldToScreenPoint(at), pressed = go, dragged = go };
        UICamera.currentTouch = sFinger;
        UICamera.Notify(go, "OnPress", true);
    }
    /// The drag goes to what holds the touch (a drag copy takes it over), unless the step ended it.
    public static void MoveTo(Vector3 to)
    {
        if (sFinger.pressed == null) return;
        UICamera.currentTouch = sFinger;
        Vector2 p = UICamera.mainCamera.WorldToScreenPoint(to);
        sFinger.delta = p - sFinger.pos;
        sFinger.pos = p;
        UICamera.Notify(sFinger.pressed, "OnDrag", sFinger.delta);
    }
    public static void Release()
    {
        UICamera.currentTouch = sFinger;
        if (sFinger.pressed != null) UICamera.Notify(sFinger.pressed, "OnPress", false);
        UICamera.currentTouch = null;
    }

    /// What the game logs (Debug.Log writes to standard output) while act runs.
    public static string Logged(Action act)
    {
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try { act(); } finally { Console.SetOut(stdout); }
        return log.ToString();
    }
}

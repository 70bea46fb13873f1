// The Unity player's part and no more: the scene table (what each scene of the Unity project
// holds that the scripts need), loading the first scene, the frame loop for the given seconds.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;

public static class Host
{
    public const string FirstScene = "ApplicationScene";

    public static void RegisterScenes()
    {
        SceneManager.SceneTable[FirstScene] = () =>
        {
            // The splash logos start at zero scale; ApplicationScene finds them by name in Awake.
            new GameObject("Libiigame").transform.localScale = Vector3.zero;
            new GameObject("Libiigame_1").transform.localScale = Vector3.zero;
            new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
        };

        // The home screen: its UI Root, the title skeleton and the start button; P201Scene on "PBase".
        SceneManager.SceneTable["P201_Home"] = () =>
        {
            GameObject root = UIRoot();
            Add(Add(root, "bgLayer", typeof(UIPanel)), "title", typeof(SkeletonAnimation));
            Add(Add(root, "frontLayer", typeof(UIPanel)), "start", typeof(UISprite), typeof(BoxCollider2D));
            // The toolbar prefab P201Scene instantiates (Resources/UI/Base/Perfabs/HomeToolbar).
            GameObject prefabs = Add(null, "Prefabs");
            prefabs.SetActive(false);
            GameObject toolbar = Add(prefabs, "HomeToolbar", typeof(HomeToolbar));
            Add(toolbar, "ButtonInfo", typeof(UISprite), typeof(BoxCollider2D));
            Resources.Table["UI/Base/Perfabs/HomeToolbar"] = toolbar;
            Add(null, "PBase", typeof(P201Scene));
        };

        // The loading scene added over the current one: one object with the fade and LoadingScene
        // (the candy fade: its bg1-bg5 and icon1-icon4 sprites; it plays the P251 sounds).
        SceneManager.SceneTable["P251_Loading"] = () =>
        {
            GameObject go = new GameObject("P251_Loading");
            for (int i = 1; i <= 5; i++) Add(go, "bg" + i, typeof(UISprite));
            for (int i = 1; i <= 4; i++) Add(go, "icon" + i, typeof(UISprite));
            foreach (Type t in new[] { typeof(UIPanel), typeof(Animator), typeof(LoadingFadeCandy), typeof(LoadingScene) }) go.AddComponent(t);
        };
        // The plain loading scenes: a full-screen "Widget" that LoadingFade01 fades in and out.
        foreach (string name in new[] { "LoadingWhiteScene", "LoadingBlackScene" })
            SceneManager.SceneTable[name] = () =>
            {
                GameObject go = new GameObject(name);
                Add(go, "Widget", typeof(UIWidget));
                go.AddComponent<LoadingFade01>();
                go.AddComponent<LoadingScene>();
            };
        SceneManager.SceneTable["LoadingBlankScene"] = () => Add(null, "LoadingBlankScene", typeof(LoadingBlankScene));
    }

    // What every game scene holds: UI Root with its camera (tagged MainCamera) and the screen anchors.
    public static GameObject UIRoot()
    {
        GameObject root = Add(null, "UI Root", typeof(UIRoot));
        Add(root, "Camera", typeof(Camera), typeof(UICamera)).tag = "MainCamera";
        foreach (string anchor in new[] { "Screen_Top", "Screen_TopLeft", "Screen_TopRight", "Screen_Center", "Screen_Bottom", "Screen_BottomLeft", "Screen_BottomRight" })
            Add(root, anchor, typeof(UIAnchor));
        return root;
    }

    // A child of parent (a root object when null) carrying the given components.
    public static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static void Start()
    {
        RegisterScenes();
        SceneManager.LoadScene(FirstScene);
    }

    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
        Start();
        // One status line each second of frame time: the active scene and the splash logos.
        for (float t = 0; t < seconds; t += 1f)
        {
            EngineLoop.Run(Math.Min(1f, seconds - t));
            string line = "[host] " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s, scene " + SceneManager.GetActiveScene().name;
            foreach (string logo in new[] { "Libiigame", "Libiigame_1" })
            {
                GameObject go = GameObject.Find(logo);
                if (go != null) line += ", " + logo + " scale " + go.transform.localScale;
            }
            Console.WriteLine(line);
        }
        return 0;
    }
}

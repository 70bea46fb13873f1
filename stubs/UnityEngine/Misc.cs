// Stand-in for UnityEngine's Application, Input, Screen, Resources, AssetBundle, LayerMask, Gizmos
// and small helpers (the engine is not shipped here). No assets ship: Resources.Load answers null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public class Application
    {
        static string Dir(string env, string def)
        {
            var p = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), def);
            return p;
        }
        /// GAME_PERSISTENT_DATA_PATH, else ./PersistentData (created on demand).
        public static string persistentDataPath { get { var p = Dir("GAME_PERSISTENT_DATA_PATH", "PersistentData"); Directory.CreateDirectory(p); return p; } }
        /// GAME_STREAMING_ASSETS_PATH, else ./StreamingAssets.
        public static string streamingAssetsPath => Dir("GAME_STREAMING_ASSETS_PATH", "StreamingAssets");
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "GameCache");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static string unityVersion => "5.6.0f3";
        public static string identifier => "com.game.cakeshop";
        public static string bundleIdentifier => identifier;
        public static string productName => "Game";
        public static string companyName => "Studio";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool isQuitting { get; private set; }
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void CaptureScreenshot(string filename, int superSize = 0) => Debug.Log("Application.CaptureScreenshot: " + filename);

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceModel => "Stand-in";
        public static string deviceName => "Stand-in";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "None";
        public static bool supportsRenderTextures => true;
        public static int maxTextureSize => 4096;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public struct Resolution { public int width, height, refreshRate; }
    public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static float dpi => 160f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new() { width = width, height = height, refreshRate = 60 };
        public static Rect safeArea => new(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// Plain input: nothing is pressed unless a test says so through the Simulate*/Set* hooks (not Unity
    /// API); a simulated press or release is seen during the next EngineLoop.Step.
    public class Input
    {
        static readonly HashSet<KeyCode> held = new();
        static readonly Dictionary<KeyCode, int> downFrame = new(), upFrame = new();
        static Touch[] touchList = new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported => false;
        public static bool mousePresent => true;
        public static Vector3 acceleration => Vector3.zero;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => downFrame.Values.Any(f => f == Time.frameCount);
        public static string inputString => "";

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        public static bool GetButtonUp(string name) => false;
        public static float GetAxis(string name) => 0f;
        public static float GetAxisRaw(string name) => 0f;
        static KeyCode Parse(string name) => Enum.TryParse<KeyCode>(name.Replace(" ", ""), true, out var k) ? k : KeyCode.None;

        public static void SimulateKeyDown(KeyCode key) { held.Add(key); downFrame[key] = Time.frameCount + 1; }
        public static void SimulateKeyUp(KeyCode key) { held.Remove(key); upFrame[key] = Time.frameCount + 1; }
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetTouches(params Touch[] list) => touchList = list ?? new Touch[0];
        internal static void ResetState() { held.Clear(); downFrame.Clear(); upFrame.Clear(); touchList = new Touch[0]; mousePosition = Vector3.zero; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new() { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
        /// Built-in layers keep Unity's numbers; any other name gets the next free layer from 8 on.
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            if (!layers.TryGetValue(name, out var l)) { l = Math.Max(8, layers.Values.Max() + 1); if (l > 31) return -1; layers[name] = l; }
            return l;
        }
        public static string LayerToName(int layer) => layers.FirstOrDefault(kv => kv.Value == layer).Key ?? "";
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            foreach (var m in new[] { "Awake", "OnEnable" }) { var mi = Engine.FindMethod(type, m, 0); if (mi != null) Engine.Invoke(mi, so, null); }
            return so;
        }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public class Resources
    {
        public static Object Load(string path) => null;
        public static Object Load(string path, Type systemTypeInstance) => null;
        public static T Load<T>(string path) where T : Object => null;
        public static ResourceRequest LoadAsync(string path) { var r = new ResourceRequest(); r.Finish(); return r; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path);
        public static ResourceRequest LoadAsync(string path, Type type) => LoadAsync(path);
        public static Object[] LoadAll(string path) => new Object[0];
        public static Object[] LoadAll(string path, Type systemTypeInstance) => new Object[0];
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>();
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    /// A bundle loads when its file exists; its assets are blank placeholders of the asked type,
    /// named after the asset (nothing in the file is read).
    public class AssetBundle : Object
    {
        readonly Dictionary<(string, Type), Object> loadedAssets = new();
        public string path { get; private set; }
        public bool isStreamedSceneAssetBundle => false;
        static readonly List<AssetBundle> open = new();

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset = 0)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { path = path, name = Path.GetFileName(path) };
            open.Add(b);
            return b;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle { name = "memory" };
        public static AssetBundle[] GetAllLoadedAssetBundles() => open.ToArray();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (type == null || type == typeof(Object)) type = typeof(GameObject);
            if (!loadedAssets.TryGetValue((name, type), out var a) || a == null) loadedAssets[(name, type)] = a = Placeholder(name, type);
            return a;
        }
        public Object[] LoadAllAssets() => loadedAssets.Values.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => loadedAssets.Values.OfType<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => loadedAssets.Values.Where(type.IsInstanceOfType).ToArray();
        public bool Contains(string name) => true;
        public string[] GetAllAssetNames() => loadedAssets.Keys.Select(k => k.Item1).Distinct().ToArray();
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in loadedAssets.Values) a.destroyed = true;
            loadedAssets.Clear(); open.Remove(this); destroyed = true;
        }

        static Object Placeholder(string name, Type type)
        {
            string shortName = Path.GetFileNameWithoutExtension(name);
            if (type == typeof(GameObject)) return new GameObject(shortName, true);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(shortName, true).AddComponent(type);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = shortName };
            if (type == typeof(Sprite)) { var s = Sprite.Create(new Texture2D(2, 2) { name = shortName }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)); s.name = shortName; return s; }
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = shortName };
            if (type == typeof(TextAsset)) return new TextAsset("") { name = shortName };
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = shortName; return so; }
            var o = type.GetConstructor(Type.EmptyTypes) != null ? (Object)Activator.CreateInstance(type) : null;
            if (o != null) o.name = shortName;
            return o;
        }
    }
}

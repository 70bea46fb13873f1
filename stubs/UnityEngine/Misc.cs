// Stand-in for UnityEngine's Application, Input, Screen, Resources, AssetBundle, LayerMask, Gizmos
// and small helpers (the engine is not shipped here). No assets ship: Resources.Load answers null
// unless a test put an object it built in Resources.Table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates engine services with fixed answers: a Linux player on a 1024 by 768 screen, key
    /// state set only through test calls and compared with Time.frameCount, layer names assigned on
    /// demand, and assets that exist only when a test supplies them or a bundle's text list names
    /// them.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public class Application
    {
        static string Dir(string env, string def)
        {
            var p = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), def) : p;
        }
        /// GAME_PERSISTENT_DATA_PATH, else ./PersistentData (created on demand).
        public static string persistentDataPath { get { var p = Dir("GAME_PERSISTENT_DATA_PATH", "PersistentData"); Directory.CreateDirectory(p); return p; } }
        /// GAME_STREAMING_ASSETS_PATH, else ./StreamingAssets.
        public static string streamingAssetsPath => Dir("GAME_STREAMING_ASSETS_PATH", "StreamingAssets");
        public static string dataPath => Directory.GetCurrentDirectory();
        /// <summary>
        /// Fixed to LinuxPlayer whatever the host, with isEditor fixed false, unlike Unity, which
        /// reports where it actually runs.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        /// <summary>
        /// Quit and OpenURL only log a line here, while Unity ends the player or opens the address.
        /// </summary>
        public static void Quit() => Debug.Log("Application.Quit");
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    /// Plain input: nothing is pressed unless a test says so through SimulateKeyDown/SimulateKeyUp/
    /// SetMousePosition (not Unity API); a simulated press or release is seen during the next Step.
    public class Input
    {
        static readonly HashSet<KeyCode> held = new();
        static readonly Dictionary<KeyCode, int> downFrame = new(), upFrame = new();
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static void SimulateKeyDown(KeyCode key) { held.Add(key); downFrame[key] = Time.frameCount + 1; }
        public static void SimulateKeyUp(KeyCode key) { held.Remove(key); upFrame[key] = Time.frameCount + 1; }
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        internal static void ResetState() { held.Clear(); downFrame.Clear(); upFrame.Clear(); mousePosition = Vector3.zero; }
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
            // Unity answers -1 for a name the project does not define; this stub registers the
            // name instead and gives -1 only once past layer 31.
            if (!layers.TryGetValue(name, out var l)) { l = Math.Max(8, layers.Values.Max() + 1); if (l > 31) return -1; layers[name] = l; }
            return l;
        }
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing here; Unity draws these shapes in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class ScriptableObject : Object { }

    public class Resources
    {
        /// No assets ship: a path answers null unless a test put there an object it built as the
        /// project's asset holds it (a prefab: build it under an inactive holder). Cleared on Reset.
        public static readonly Dictionary<string, Object> Table = new();
        static Resources() { EngineLoop.Resetting += Table.Clear; }
        public static Object Load(string path) => Table.TryGetValue(path, out var o) && o != null ? o : null;
        /// A component type answers that component of the prefab.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) o = go.GetComponent(systemTypeInstance);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Always an empty array, and Table is never searched, unlike Unity, which returns every
        /// asset under the folder.
        /// </summary>
        public static Object[] LoadAll(string path) => new Object[0];
        public static Object[] LoadAll(string path, Type systemTypeInstance) => new Object[0];
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        /// <summary>
        /// Already finished when returned; Unity completes it over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    /// A bundle loads when its file exists. The file lists the assets it holds, one a line: the asset's name,
    /// then the component types its root object carries ("cake_atlas UIAtlas"). An asset is a blank placeholder
    /// of the asked type, named after the asset and carrying those components; a name not listed answers null.
    public class AssetBundle : Object
    {
        readonly Dictionary<(string, Type), Object> loadedAssets = new();
        readonly Dictionary<string, Type[]> listed = new();
        static Type[] sComponentTypes; // the component types a bundle file may name, looked up once

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                sComponentTypes ??= typeof(AssetBundle).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
                Type[] types = words.Skip(1).Select(w => sComponentTypes.FirstOrDefault(t => t.Name == w || t.FullName == w)).ToArray();
                int unknown = Array.IndexOf(types, null);
                if (unknown >= 0) { Debug.LogError("Unknown component " + words[unknown + 1] + " in archive file: " + path); return null; }
                bundle.listed[words[0]] = types;
            }
            return bundle;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name) || !listed.TryGetValue(name, out Type[] components)) return null;
            if (type == null || type == typeof(Object)) type = typeof(GameObject);
            if (!loadedAssets.TryGetValue((name, type), out var a) || a == null)
            {
                loadedAssets[(name, type)] = a = Placeholder(name, type);
                GameObject go = a as GameObject ?? (a as Component)?.gameObject;
                foreach (Type c in components) if (go != null && go.GetComponent(c) == null) go.AddComponent(c);
            }
            return a;
        }
        public Object[] LoadAllAssets() => loadedAssets.Values.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => loadedAssets.Values.OfType<T>().ToArray();
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in loadedAssets.Values) a.destroyed = true;
            loadedAssets.Clear(); destroyed = true;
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
            var o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? (Object)Activator.CreateInstance(type, true) : null;
            if (o != null) o.name = shortName;
            return o;
        }
    }
}

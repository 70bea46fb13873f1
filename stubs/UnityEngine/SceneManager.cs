// Stand-in for UnityEngine.SceneManagement (the engine is not shipped here): a scene's content comes
// from SceneTable (filled by the host/tests); a scene without an entry loads empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public bool IsValid() => sceneName != null;
        public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => a.sceneName != b.sceneName;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name.GetHashCode();
    }

    public static class SceneManager
    {
        /// Scene name -> action creating that scene's objects (not Unity API: the host/tests fill it).
        public static readonly Dictionary<string, Action> SceneTable = new();

        internal static string activeName = "";
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new();

        public static Scene GetActiveScene() => new(activeName);

        // As in Unity, a load takes effect at the next frame: at the start of the next EngineLoop.Step.
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        internal static void ApplyPending()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) // loads asked meanwhile wait for the next frame
            {
                var (name, mode, op) = pending[0];
                if (!op.allowSceneActivation) { op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var go in Engine.objects.ToArray())
                        if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad) Engine.DestroyNow(go);
                    activeName = name;
                }
                if (SceneTable.TryGetValue(name, out var build) && build != null) Engine.Call(build);
                op.Finish();
            }
        }

        internal static void ResetState() { pending.Clear(); activeName = ""; }
    }
}

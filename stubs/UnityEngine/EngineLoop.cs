// The engine stand-in's own frame driver (not Unity API) and its internal registries: objects,
// lifecycle messages found by reflection, Invoke timers, coroutines, pending Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// Plug-ins advance their clocks here each frame (read Time.deltaTime inside).
        public static event Action FrameTick;
        /// Raised by Reset so plug-ins clear their static state.
        public static event Action Resetting;

        public static void Step(float deltaTime = 1f / 30f)
        {
            SceneManager.ApplyPending();
            Time.Advance(deltaTime);
            foreach (var mb in Engine.behaviours.ToArray())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Engine.Send(mb, "Start"); }
            foreach (var mb in Engine.behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) { Engine.Bind(mb); if (mb.updateFn != null) Engine.Call(mb.updateFn); }
            Engine.RunTimers();
            Engine.RunCoroutines(false);
            if (FrameTick != null)
                foreach (Action a in FrameTick.GetInvocationList()) Engine.Call(a);
            foreach (var mb in Engine.behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) { Engine.Bind(mb); if (mb.lateUpdateFn != null) Engine.Call(mb.lateUpdateFn); }
            Engine.RunCoroutines(true);
            Engine.ApplyDestroys();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / deltaTime));
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// What the player sends every active script on focus and pause changes
        /// (OnApplicationFocus, OnApplicationPause), with its one argument.
        public static void SendToAll(string message, object arg)
        {
            foreach (var mb in Engine.behaviours.ToArray())
            {
                var m = mb.isActiveAndEnabled ? Engine.FindMethod(mb.GetType(), message, 1) : null;
                if (m != null) Engine.Call(() => Engine.Invoke(m, mb, new[] { arg }));
            }
        }

        public static void Reset()
        {
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null) Engine.DestroyNow(go);
            foreach (var go in Engine.objects.ToArray()) Engine.MarkDestroyed(go);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.timers.Clear();
            Engine.coroutines.Clear(); Engine.pendingDestroy.Clear();
            SceneManager.ResetState();
            Time.ResetClock();
            Input.ResetState();
            if (Resetting != null)
                foreach (Action a in Resetting.GetInvocationList()) Engine.Call(a);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<(Object obj, float time)> pendingDestroy = new();
        internal static readonly List<Timer> timers = new();
        internal static readonly List<Coroutine> coroutines = new();

        internal class Timer { public MonoBehaviour owner; public string method; public float due, rate; public bool cancelled; }

        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }
        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args) => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static int RootIndex(GameObject go) => objects.Where(o => o.transform.parentT == null).ToList().IndexOf(go);

        internal static void Register(Component c) { if (c is MonoBehaviour mb) behaviours.Add(mb); }

        // ---- messages by reflection (any access level, most derived first)
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (cand.Name == name && cand.GetParameters().Length == args && !cand.ContainsGenericParameters) { m = cand; break; }
            return methods[(type, name, args)] = m;
        }

        internal static void Send(Component c, string message)
        {
            if (c is not MonoBehaviour mb) return;
            var m = FindMethod(mb.GetType(), message, 0);
            if (m == null) return;
            try
            {
                var r = Invoke(m, mb, null);
                // Any message returning an IEnumerator, Awake and OnEnable included, is started as
                // a coroutine here; in Unity only some messages, such as Start, may be coroutines.
                if (r is IEnumerator e && mb.go != null && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (Exception e) { LogException(e); }
        }
        static Action Fn(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
            return () => Invoke(m, mb, null);
        }
        internal static void Bind(MonoBehaviour mb)
        {
            if (mb.fnsBound) return;
            mb.fnsBound = true;
            mb.updateFn = Fn(mb, "Update"); mb.lateUpdateFn = Fn(mb, "LateUpdate");
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Send(c, "Awake");
        }

        // ---- activation
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || go.activeInHierarchy != nowActive) return;
                if (nowActive)
                {
                    Awaken(c);
                    if (c is Behaviour b && b.enabled && go.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
                }
                else
                {
                    if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable");
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == nowActive) ActiveChanged(child.gameObject, nowActive);
        }

        // ---- destruction
        internal static void ApplyDestroys()
        {
            var due = pendingDestroy.Where(p => p.time <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.Tree(true).ToList();
                if (go.activeInHierarchy)
                    foreach (var g in tree)
                        foreach (var c in g.components.ToArray())
                            if (c is Behaviour b && b.enabled && c.awoken && g.activeInHierarchy) Send(c, "OnDisable");
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c.awoken) Send(c, "OnDestroy");
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (var g in tree) MarkDestroyed(g);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enabled && c.awoken && c.go != null && c.go.activeInHierarchy) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.go?.components.Remove(c);
                Unregister(c);
            }
            else obj.destroyed = true;
        }

        internal static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (var c in g.components) Unregister(c);
        }
        static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                foreach (var t in timers) if (t.owner == mb) t.cancelled = true;
                foreach (var co in coroutines) if (co.owner == mb) co.done = true;
            }
        }

        // ---- timers (Invoke/InvokeRepeating, scaled time; they fire even on inactive objects, as in Unity)
        internal static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.cancelled || t.owner.destroyed || t.due > Time.time) continue;
                if (t.rate > 0f) t.due += t.rate; else t.cancelled = true;
                var m = FindMethod(t.owner.GetType(), t.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called."); t.cancelled = true; continue; }
                try { Invoke(m, t.owner, null); } catch (Exception e) { LogException(e); }
            }
            timers.RemoveAll(t => t.cancelled);
        }

        // ---- coroutines
        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || co.owner.go == null || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return Time.frameCount > co.yieldFrame;
            }
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = cur;
                co.yieldFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                return;
            }
            co.done = true;
        }
    }
}

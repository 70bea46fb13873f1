// Stand-in for DOTween's static entry (DG.Tweening.DOTween; plug-in not shipped here): creates tweens and drives them on EngineLoop.FrameTick.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        static readonly List<Tween> roots = new List<Tween>();

        static DOTween()
        {
            EngineLoop.FrameTick += Tick;
            EngineLoop.Resetting += () => { foreach (var t in roots) t.Die(); roots.Clear(); };
        }

        internal static void Register(Tween t) => roots.Add(t);

        // One frame: every root tween (not nested in a sequence) alive at the start of the tick advances by Time.deltaTime.
        static void Tick()
        {
            // Each tween steps by Time.deltaTime times its own timeScale only. DOTween also
            // applies the global DOTween.timeScale and lets SetUpdate choose unscaled time or a
            // late, fixed or manual update; this stub has none of these.
            float dt = Time.deltaTime;
            foreach (var t in roots.ToArray())
            {
                if (!t.active || t.nested) continue;
                if (t.TargetGone) { t.Die(); continue; }
                if (!t.isPlaying) continue;
                int v = t.version;
                try { t.elapsed += dt * t.timeScale; t.Goto(t.elapsed, true); }
                catch (Exception e) { Debug.LogError(e.ToString()); t.broken = true; }
                if (t.version != v || !t.active) continue;
                if (t.broken || t.TargetGone) t.Die();
                else if (t.completed) { if (t.autoKill) t.DoKill(false); else t.isPlaying = false; }
            }
            roots.RemoveAll(t => !t.active || t.nested);
        }

        static bool Matches(Tween t, object targetOrId) =>
            t.active && !t.nested && targetOrId != null && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId));

        public static Sequence Sequence() { var s = new Sequence(); Register(s); return s; }

        // A tweener on target whose begin() captures the start value and returns the setter for an eased fraction.
        internal static TweenerCore<T1, T2, O> New<T1, T2, O>(object target, float duration, Func<Action<float>> begin) where O : struct
        {
            var t = new TweenerCore<T1, T2, O> { target = target, duration = duration, begin = begin, ease = defaultEaseType };
            Register(t);
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => New<float, float, FloatOptions>(null, duration, () => { float a = getter(); return f => setter(a + (endValue - a) * f); });
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => New<int, int, NoOptions>(null, duration, () => { int a = getter(); return f => setter((int)Math.Round(a + (endValue - a) * f)); });
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => New<Vector3, Vector3, VectorOptions>(null, duration, () => { Vector3 a = getter(); return f => setter(a + (endValue - a) * f); });
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => New<Color, Color, ColorOptions>(null, duration, () => { Color a = getter(); return f => setter(Lerp(a, endValue, f)); });
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => New<Color, Color, ColorOptions>(null, duration, () => { Color a = getter(); return f => { Color c = getter(); c.a = a.a + (endValue - a.a) * f; setter(c); }; });

        internal static Color Lerp(Color a, Color b, float f) =>
            new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in roots.ToArray()) if (Matches(t, targetOrId)) { t.DoKill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in roots.ToArray()) if (t.active && !t.nested) { t.DoKill(complete); n++; }
            return n;
        }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in roots) if (Matches(t, targetOrId) && !t.completed && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
            return false;
        }
        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            var list = new List<Tween>();
            foreach (var t in roots) if (t.active && !t.nested && Equals(t.id, id) && (!playingOnly || t.isPlaying)) list.Add(t);
            return list.Count > 0 ? list : null;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct NoOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct PathOptions { }
}

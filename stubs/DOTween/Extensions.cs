// Stand-in for DOTween's chained settings, tween controls and Transform/Component shortcuts (plug-in not shipped here).
using System;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettings
    {
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease == Ease.Unset ? DOTween.defaultEaseType : ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.SetLoops(loops); t.loopType = loopType; } return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { if (t != null) t.autoKill = autoKill; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
    }

    public static class TweenControl
    {
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static void Complete(this Tween t) => t?.DoComplete();
        public static void Restart(this Tween t, bool includeDelay = true) => t?.DoRestart(includeDelay);
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isPlaying) { t.isPlaying = true; Tween.Call(t.onPlay); }
            return t;
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.isPlaying) { t.isPlaying = false; Tween.Call(t.onPause); }
            return t;
        }
        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0f : !includeLoops ? t.duration : t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.completed;
    }

    // Transform shortcuts: each tween targets the transform, starts from its value when the tween starts
    // (after any delay) and goes to the end value. The snapping arguments are accepted and ignored.
    public static class TransformTweens
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> V(Transform t, float d, Func<Action<float>> begin)
            => DOTween.New<Vector3, Vector3, VectorOptions>(t, d, begin);
        static Vector3 L(Vector3 a, Vector3 b, float f) => a + (b - a) * f;
        static float L(float a, float b, float f) => a + (b - a) * f;
        static float Wrap(float a) { a %= 360f; if (a > 180f) a -= 360f; if (a < -180f) a += 360f; return a; }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V(t, duration, () => { var a = t.position; return f => t.position = L(a, endValue, f); });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.position.x; return f => { var p = t.position; p.x = L(a, endValue, f); t.position = p; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.position.y; return f => { var p = t.position; p.y = L(a, endValue, f); t.position = p; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.position.z; return f => { var p = t.position; p.z = L(a, endValue, f); t.position = p; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V(t, duration, () => { var a = t.localPosition; return f => t.localPosition = L(a, endValue, f); });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.localPosition.x; return f => { var p = t.localPosition; p.x = L(a, endValue, f); t.localPosition = p; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.localPosition.y; return f => { var p = t.localPosition; p.y = L(a, endValue, f); t.localPosition = p; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
            => V(t, duration, () => { float a = t.localPosition.z; return f => { var p = t.localPosition; p.z = L(a, endValue, f); t.localPosition = p; }; });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 endValue, float duration)
            => V(t, duration, () => { var a = t.localScale; return f => t.localScale = L(a, endValue, f); });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform t, float endValue, float duration)
            => V(t, duration, () => { float a = t.localScale.x; return f => { var s = t.localScale; s.x = L(a, endValue, f); t.localScale = s; }; });
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform t, float endValue, float duration)
            => V(t, duration, () => { float a = t.localScale.y; return f => { var s = t.localScale; s.y = L(a, endValue, f); t.localScale = s; }; });

        // Fast: shortest way per axis; FastBeyond360: the full euler difference; *AxisAdd: endValue is added as a rotation.
        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
            => DOTween.New<Quaternion, Vector3, QuaternionOptions>(t, duration, () =>
            {
                if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
                {
                    var q = local ? t.localRotation : t.rotation;
                    bool world = mode == RotateMode.WorldAxisAdd;
                    return f =>
                    {
                        var r = Quaternion.Euler(end * f);
                        if (local) t.localRotation = world ? r * q : q * r; else t.rotation = world ? r * q : q * r;
                    };
                }
                var a = local ? t.localEulerAngles : t.eulerAngles;
                var d = end - a;
                if (mode == RotateMode.Fast) d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                return f => { if (local) t.localEulerAngles = a + d * f; else t.eulerAngles = a + d * f; };
            });
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, false, endValue, duration, mode);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, true, endValue, duration, mode);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
            => DOTween.New<Quaternion, Quaternion, NoOptions>(t, duration, () => { var a = t.rotation; return f => t.rotation = Quaternion.Slerp(a, endValue, f); });

        // Blendable: each update adds only the change since the previous one, so several can run at once.
        public static Tweener DOBlendableMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
            => V(t, duration, () => { float prev = 0; return f => { t.position += byValue * (f - prev); prev = f; }; });
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
            => V(t, duration, () => { float prev = 0; return f => { t.localPosition += byValue * (f - prev); prev = f; }; });
        /// <summary>
        /// The mode argument is ignored: the rotation is always added on the local axes, unlike
        /// DOTween, where the mode chooses how the rotation is applied.
        /// </summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.New<Quaternion, Vector3, QuaternionOptions>(t, duration, () =>
            { float prev = 0; return f => { t.localRotation = t.localRotation * Quaternion.Euler(byValue * (f - prev)); prev = f; }; });

        // A jump is a Sequence (as in DOTween): straight line to the end plus numJumps arcs of height jumpPower.
        static Sequence Jump(Transform t, bool local, Vector3 end, float power, int numJumps, float duration)
        {
            var s = DOTween.Sequence();
            s.target = t; s.ease = DOTween.defaultEaseType;
            int n = Math.Max(numJumps, 1);
            var j = V(t, duration, () =>
            {
                var a = local ? t.localPosition : t.position;
                return f =>
                {
                    var p = L(a, end, f);
                    float k = f * n; k -= (float)Math.Floor(k);
                    p.y += power * 4f * k * (1f - k);
                    if (local) t.localPosition = p; else t.position = p;
                };
            });
            j.ease = Ease.Linear;
            return s.Append(j);
        }
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(t, false, endValue, jumpPower, numJumps, duration);
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(t, true, endValue, jumpPower, numJumps, duration);

        static TweenerCore<Vector3, Path, PathOptions> PathTween(Transform t, bool local, Vector3[] path, float duration, PathType pathType)
            => DOTween.New<Vector3, Path, PathOptions>(t, duration, () =>
            {
                var pts = new Vector3[path.Length + 1];
                pts[0] = local ? t.localPosition : t.position;
                Array.Copy(path, 0, pts, 1, path.Length);
                var p = new Path(pathType, pts);
                return f => { if (local) t.localPosition = p.GetPoint(f); else t.position = p.GetPoint(f); };
            });
        /// <summary>
        /// pathMode, resolution and gizmoColor are ignored here. In DOTween, pathMode sets the
        /// orientation used for look-at, resolution sets how finely a Catmull-Rom path is
        /// subdivided, and gizmoColor colours the path drawn in the editor.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) => PathTween(t, false, path, duration, pathType);
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) => PathTween(t, true, path, duration, pathType);

        // Kills the tweens whose target is this component (a transform's shortcuts target the transform).
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // Stand-in for DOTween's path: a polyline or a Catmull-Rom curve through the points, walked by chord length.
    public class Path
    {
        readonly Vector3[] pts;
        readonly float[] cum;
        readonly bool curve;

        internal Path(PathType type, Vector3[] points)
        {
            pts = points; curve = type == PathType.CatmullRom;
            cum = new float[pts.Length];
            for (int i = 1; i < pts.Length; i++) cum[i] = cum[i - 1] + (pts[i] - pts[i - 1]).magnitude;
        }

        public Vector3 GetPoint(float f)
        {
            if (pts.Length == 1) return pts[0];
            float total = cum[cum.Length - 1], d = Math.Clamp(f, 0f, 1f) * total;
            int i = 0;
            while (i < pts.Length - 2 && cum[i + 1] < d) i++;
            float seg = cum[i + 1] - cum[i], u = seg > 0 ? (d - cum[i]) / seg : 1f;
            Vector3 p1 = pts[i], p2 = pts[i + 1];
            if (!curve) return p1 + (p2 - p1) * u;
            Vector3 p0 = i > 0 ? pts[i - 1] : p1, p3 = i + 2 < pts.Length ? pts[i + 2] : p2;
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}

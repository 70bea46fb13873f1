// Stand-in for DOTween's Tween/Tweener/TweenerCore/Sequence (plug-in not shipped here): a timeline position, loops, ease and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id, target;
        public TweenCallback onComplete, onUpdate, onStart, onStepComplete, onKill, onPlay, onPause;
        public float timeScale = 1f;
        internal float delay, duration, elapsed;
        internal int loops = 1, curLoop, version;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool autoKill = true, isPlaying = true, active = true, started, completed, nested, broken;

        internal abstract void Begin();                              // captures the start values
        internal abstract void Seek(float f, int loop, bool cb);     // places at eased fraction f of one cycle
        internal abstract void Rewind();                             // back to the start values

        internal float FullDuration => delay + (loops < 0 ? float.PositiveInfinity : duration * loops);
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal static void Call(TweenCallback c)
        {
            if (c == null) return;
            try { c(); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        // Moves to time t (delay included) on this tween's own clock; cb = fire callbacks.
        internal void Goto(float t, bool cb)
        {
            int v = version;
            if (t < delay) return;
            if (!started) { started = true; Begin(); if (cb) Call(onStart); if (v != version) return; }
            float T = t - delay;
            bool done = loops >= 0 && T >= duration * loops;
            int loop; float p;
            if (done) { loop = Math.Max(loops, 1) - 1; p = duration; }
            else if (duration <= 0) { loop = curLoop + 1; p = 0; }   // zero-length infinite loop: one cycle per update
            else { loop = (int)(T / duration); p = T - loop * duration; }
            if (loop < curLoop) curLoop = loop;
            while (curLoop < loop)
            {
                SeekCycle(duration, curLoop, cb); if (v != version) return;
                if (cb) Call(onStepComplete); if (v != version) return;
                curLoop++;
                if (loopType != LoopType.Yoyo) Rewind();
            }
            SeekCycle(p, loop, cb); if (v != version) return;
            if (cb) Call(onUpdate); if (v != version) return;
            if (!done) completed = false;
            else if (!completed) { completed = true; if (cb) { Call(onStepComplete); if (v == version) Call(onComplete); } }
        }

        void SeekCycle(float p, int loop, bool cb)
        {
            float x = duration > 0 ? p / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) x = 1f - x;
            Seek(EaseCurves.Evaluate(ease, x), loop, cb);
        }

        internal void DoComplete()
        {
            if (!active || nested || loops < 0 || completed) return;
            int v = version;
            Goto(FullDuration, false);
            if (v != version) return;
            elapsed = FullDuration; completed = true; isPlaying = false;
            Call(onComplete);
            if (v == version && autoKill) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active || nested) return;
            if (complete) { DoComplete(); if (!active) return; }
            Die();
            Call(onKill);
        }

        internal virtual void Die() { active = false; isPlaying = false; version++; }

        internal void DoRestart(bool includeDelay)
        {
            if (!active || nested) return;
            Rewind();
            curLoop = 0; completed = false; isPlaying = true; version++;
            elapsed = includeDelay ? 0 : delay;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Func<Action<float>> begin;   // captures the start value, returns the setter at fraction f
        Action<float> apply;

        internal override void Begin() { try { apply = begin(); } catch (Exception e) { Fail(e); } }
        internal override void Seek(float f, int loop, bool cb)
        {
            if (apply == null || broken || TargetGone) return;
            try { apply(loopType == LoopType.Incremental ? f + loop : f); } catch (Exception e) { Fail(e); }
        }
        internal override void Rewind() { if (started) Seek(0f, 0, false); }
        void Fail(Exception e) { broken = true; Debug.LogWarning("DOTween: tween stopped: " + e.Message); }
    }

    /// <summary>
    /// Empty in this stub; DOTween's TweenerCore carries public fields for the getter, the setter,
    /// the start, end and change values, and the plug-in options.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }

    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; public TweenCallback cb; }
        readonly List<Item> items = new List<Item>();
        float pos = -1f, lastInsert;

        internal Sequence() { ease = Ease.Linear; }

        void Add(Item it)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > it.at) i--;
            items.Insert(i, it);
        }

        bool Nest(Tween t)
        {
            if (t == null || !t.active || t.nested || t == this) return false;
            t.nested = true; t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            return true;
        }
        public Sequence Insert(float atPosition, Tween t)
        {
            if (!Nest(t)) return this;
            Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            lastInsert = atPosition;
            return this;
        }
        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastInsert, t);
        public Sequence Prepend(Tween t)
        {
            if (!Nest(t)) return this;
            Shift(t.FullDuration);
            items.Insert(0, new Item { at = 0, tween = t });
            lastInsert = 0;
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval) { Shift(interval); return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback != null) Add(new Item { at = atPosition, cb = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }
        void Shift(float by)
        {
            for (int i = 0; i < items.Count; i++) { var it = items[i]; it.at += by; items[i] = it; }
            duration += by; lastInsert += by;
        }

        internal override void Begin() { }

        internal override void Seek(float f, int loop, bool cb)
        {
            int v = version;
            float from = pos, to = Math.Clamp(f, 0f, 1f) * duration;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.cb != null) { if (cb && from < it.at && it.at <= to) Call(it.cb); }
                    else
                    {
                        float e = it.at + it.tween.FullDuration;
                        if (to >= it.at && from < e && it.tween.active && !it.tween.broken) it.tween.Goto(Math.Min(to, e) - it.at, cb);
                    }
                    if (v != version) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    if (it.cb != null) { if (cb && to <= it.at && it.at < from) Call(it.cb); }
                    else
                    {
                        float e = it.at + it.tween.FullDuration;
                        if (from > it.at && to < e && it.tween.active && !it.tween.broken) it.tween.Goto(Math.Max(to - it.at, 0f), cb);
                    }
                    if (v != version) return;
                }
            }
            pos = to;
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t == null || !t.started) continue;
                t.Rewind(); t.curLoop = 0; t.completed = false;
            }
            pos = -1f;
        }

        internal override void Die()
        {
            base.Die();
            foreach (var it in items) if (it.tween != null) it.tween.Die();
        }
    }
}

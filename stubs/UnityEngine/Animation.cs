// Stand-in for UnityEngine's Animator, Animation and ParticleSystem (the engine is not shipped here):
// no clips exist; they remember what was asked (state played, parameters, playing flags). A state or
// clip counts as one second long, so normalizedTime and isPlaying follow the frame clock after Play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float started, speedValue;
        public bool IsName(string name) => stateName != null && (stateName == name || stateName.EndsWith("." + name));
        public float normalizedTime => stateName == null ? 0f : (Time.time - started) * speedValue / length;
        /// <summary>
        /// Fixed at one second; Unity reports the length of the current state.
        /// </summary>
        public float length => 1f;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, AnimatorStateInfo> layers = new();
        readonly Dictionary<string, object> parameters = new();
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            float start = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime / Math.Max(speed, 1e-6f));
            layers[Math.Max(layer, 0)] = new AnimatorStateInfo { stateName = stateName, started = start, speedValue = speed };
        }
        /// <summary>
        /// A layer never passed to Play answers a default info whose IsName is always false; Unity
        /// reports the layer's default state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layers.TryGetValue(layerIndex, out var s) ? s : default;

        /// No state machine consumes triggers: they stay set (GetBool reads them).
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class AnimationClip : Object { public float length { get; set; } = 1f; }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new();
        string playing;
        float playStart;
        public AnimationClip clip { get; set; }
        /// No clips ship: an unknown name answers a one-second placeholder clip of that name.
        public AnimationClip GetClip(string name) { if (!clips.TryGetValue(name, out var c)) clips[name] = c = new AnimationClip { name = name }; return c; }
        public bool Play() => Play(clip != null ? clip.name : "");
        /// <summary>
        /// Always answers true, even for a name with no clip; Unity answers false when the
        /// animation cannot be played.
        /// </summary>
        public bool Play(string animation) { playing = animation; playStart = Time.time; return true; }
        public void Stop() => playing = null;
        public void Stop(string name) { if (playing == name) playing = null; }
        public bool isPlaying => playing != null && Time.time - playStart < GetClip(playing).length;
        public bool IsPlaying(string name) => playing == name && isPlaying;
    }

    public struct MinMaxCurve
    {
        public float constant;
        public MinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator MinMaxCurve(float constant) => new(constant);
    }

    /// Keeps its settings; "plays" (from creation, as playOnAwake) for duration + start lifetime, or
    /// forever when looping; nothing is emitted.
    public class ParticleSystem : Component
    {
        float durationValue = 5f, simSpeed = 1f, playStart;
        bool loopValue = true, playingFlag = true, pausedFlag;
        MinMaxCurve startLifetimeValue = 5f;

        public ParticleSystem() { playStart = Time.time; }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public float simulationSpeed { get => ps.simSpeed; set => ps.simSpeed = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
        }
        public MainModule main => new(this);

        public bool isPlaying => playingFlag && !pausedFlag && (loopValue || (Time.time - playStart) * simSpeed < durationValue + startLifetimeValue.constant);
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { if (!p.pausedFlag) p.playStart = Time.time; p.playingFlag = true; p.pausedFlag = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playingFlag = false; p.pausedFlag = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.pausedFlag = true; }
        /// <summary>
        /// Empty body: Unity removes the live particles here, but this stub never emits any.
        /// </summary>
        public void Clear(bool withChildren = true) { }
    }
}

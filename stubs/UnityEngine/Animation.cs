// Stand-in for UnityEngine's Animator, Animation and ParticleSystem (the engine is not shipped here):
// no clips exist; they remember what was asked (state played, parameters, playing flags). A state
// counts as one second long, so normalizedTime advances on the frame clock after Play.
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
        public float length => 1f;
        public float speed => speedValue;
        public float speedMultiplier => 1f;
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + (stateName ?? ""));
        public int nameHash => fullPathHash;
        public int tagHash => 0;
        public bool IsTag(string tag) => false;
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, AnimatorStateInfo> layers = new();
        readonly Dictionary<string, object> parameters = new();
        readonly Dictionary<int, string> hashNames = new();
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => false;
        public int layerCount => Math.Max(1, layers.Count);

        public static int StringToHash(string name) { unchecked { int h = 23; foreach (var ch in name ?? "") h = h * 31 + ch; return h; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            hashNames[StringToHash(stateName)] = stateName;
            float start = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime / Math.Max(speed, 1e-6f));
            layers[Math.Max(layer, 0)] = new AnimatorStateInfo { stateName = stateName, started = start, speedValue = speed };
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(hashNames.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer, fixedTime);
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layers.TryGetValue(layerIndex, out var s) ? s : default;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;

        /// Triggers are remembered (no state machine consumes them) until ResetTrigger.
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetTrigger(int id) => parameters[id.ToString()] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void ResetTrigger(int id) => parameters[id.ToString()] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetBool(int id, bool value) => parameters[id.ToString()] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public bool GetBool(int id) => GetBool(id.ToString());
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetInteger(int id, int value) => parameters[id.ToString()] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public int GetInteger(int id) => GetInteger(id.ToString());
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(int id, float value) => parameters[id.ToString()] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int id) => GetFloat(id.ToString());
        public void Rebind() { layers.Clear(); }
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationClip clip { get; internal set; }
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new();
        string playing;
        float playStart;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationState this[string name] { get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name }; return s; } }
        public System.Collections.IEnumerator GetEnumerator() => states.Values.GetEnumerator();
        public void AddClip(AnimationClip c, string newName) => states[newName] = new AnimationState { name = newName, clip = c };
        public void RemoveClip(string name) => states.Remove(name);
        public int GetClipCount() => states.Count;
        /// No clips ship: an unknown name answers a one-second placeholder clip of that name.
        public AnimationClip GetClip(string name) { var s = this[name]; return s.clip ??= new AnimationClip { name = name }; }
        public bool Play() => Play(clip != null ? clip.name : "");
        public bool Play(string animation) { playing = animation; playStart = Time.time; this[animation].enabled = true; return true; }
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public AnimationState PlayQueued(string animation) { if (playing == null) Play(animation); return this[animation]; }
        public void Stop() { playing = null; foreach (var s in states.Values) s.enabled = false; }
        public void Stop(string name) { if (playing == name) playing = null; this[name].enabled = false; }
        public void Rewind() { playStart = Time.time; }
        public void Rewind(string name) { if (playing == name) playStart = Time.time; }
        public void Sample() { }
        /// A clip counts as done after its length (1 s without a clip), unless it loops.
        public bool isPlaying => playing != null && (wrapMode == WrapMode.Loop || Time.time - playStart < this[playing].length);
        public bool IsPlaying(string name) => playing == name && isPlaying;
    }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constant, constantMin, constantMax, curveMultiplier;
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; curveMultiplier = 1f; }
        public float Evaluate(float time) => constant;
        public static implicit operator MinMaxCurve(float constant) => new(constant);
    }
    public struct MinMaxGradient
    {
        public Color color, colorMin, colorMax;
        public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
        public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
        public static implicit operator MinMaxGradient(Color color) => new(color);
    }

    /// Keeps its settings; "plays" for duration + lifetime (or forever when looping), nothing is emitted.
    public class ParticleSystem : Component
    {
        internal float durationValue = 5f, simSpeed = 1f, playStart;
        internal bool loopValue = true, playOnAwakeValue = true, playingFlag = true, pausedFlag;
        internal MinMaxCurve startLifetimeValue = 5f, startSpeedValue = 5f, startSizeValue = 1f, startDelayValue = 0f, startRotationValue = 0f, gravityValue = 0f;
        internal MinMaxGradient startColorValue = Color.white;
        internal int maxParticlesValue = 1000;
        internal ParticleSystemSimulationSpace space;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public bool playOnAwake { get => ps.playOnAwakeValue; set => ps.playOnAwakeValue = value; }
            public float simulationSpeed { get => ps.simSpeed; set => ps.simSpeed = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeedValue; set => ps.startSpeedValue = value; }
            public MinMaxCurve startSize { get => ps.startSizeValue; set => ps.startSizeValue = value; }
            public MinMaxCurve startDelay { get => ps.startDelayValue; set => ps.startDelayValue = value; }
            public MinMaxCurve startRotation { get => ps.startRotationValue; set => ps.startRotationValue = value; }
            public MinMaxCurve gravityModifier { get => ps.gravityValue; set => ps.gravityValue = value; }
            public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
            public int maxParticles { get => ps.maxParticlesValue; set => ps.maxParticlesValue = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.space; set => ps.space = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
        }
        internal bool emissionEnabled = true;
        internal MinMaxCurve rate = 10f;

        public ParticleSystem() { playStart = Time.time; }
        public MainModule main => new(this);
        public EmissionModule emission => new(this);
        public float duration => durationValue;
        public bool loop { get => loopValue; set => loopValue = value; }
        public float startLifetime { get => startLifetimeValue.constant; set => startLifetimeValue = value; }
        public float playbackSpeed { get => simSpeed; set => simSpeed = value; }
        public int particleCount => 0;
        public float time { get => playingFlag ? (Time.time - playStart) * simSpeed : 0f; set { } }

        public bool isPlaying => playingFlag && !pausedFlag && (loopValue || (Time.time - playStart) * simSpeed < durationValue + startLifetimeValue.constant);
        public bool isPaused => pausedFlag;
        public bool isStopped => !isPlaying && !pausedFlag;
        public bool isEmitting => isPlaying;
        public bool IsAlive(bool withChildren = true) => isPlaying;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { if (!p.pausedFlag || !p.playingFlag) p.playStart = Time.time; p.playingFlag = true; p.pausedFlag = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playingFlag = false; p.pausedFlag = false; } }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.pausedFlag = true; }
        public void Clear(bool withChildren = true) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        public void Emit(int count) { }
    }
}

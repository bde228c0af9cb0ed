// Stands in for Unity's Animator, legacy Animation and ParticleSystem: they keep their state and parameters and
// advance on the frame clock; no pose is evaluated and nothing is emitted or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public partial class AnimationClip : Object
    {
        /// <summary>
        /// Here length can be set and a new clip lasts 1 second; in Unity it is read-only and comes
        /// from the clip's curves.
        /// </summary>
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        /// <summary>
        /// This follows wrapMode here; Unity takes it from the clip's loop-time setting.
        /// </summary>
        public bool isLooping => wrapMode == WrapMode.Loop;
        /// <summary>
        /// Fixed false; Unity gives true for a clip with no curves.
        /// </summary>
        public bool empty => false;
        public Bounds localBounds { get; set; }
        [NonSerialized] List<AnimationEvent> evs = new List<AnimationEvent>();
        public AnimationEvent[] events { get => evs.ToArray(); set => evs = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public void AddEvent(AnimationEvent e) => evs.Add(e);

        // A clip file (.anim), one setting a line: "length SECONDS", "event TIME FUNCTION [TEXT]".
        internal static AnimationClip Read(string file)
        {
            var clip = new AnimationClip { name = System.IO.Path.GetFileNameWithoutExtension(file) };
            foreach (var w in System.IO.File.ReadAllLines(file).Select(l => l.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries)))
            {
                if (w.Length >= 2 && w[0] == "length") clip.length = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
                else if (w.Length >= 3 && w[0] == "event")
                    clip.AddEvent(new AnimationEvent { time = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), functionName = w[2], stringParameter = w.Length > 3 ? w[3] : null });
            }
            return clip;
        }
    }

    // A call the clip makes when its playback passes the time: the function on the animated object's components.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }
    public partial class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public partial class Avatar : Object { public bool isValid => true; public bool isHuman => true; }

    public struct AnimatorStateInfo
    {
        internal string stateName; internal float start, len, spd; internal bool looping;
        public bool IsName(string name) => name == stateName || name.EndsWith("." + stateName) || Animator.StringToHash(name) == fullPathHash || Animator.StringToHash(name) == shortNameHash;
        /// <summary>
        /// The path always starts with "Base Layer.", whatever layer the state was played on,
        /// unlike Unity, which uses that layer's name.
        /// </summary>
        public int fullPathHash => Animator.StringToHash("Base Layer." + stateName);
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int nameHash => fullPathHash;
        /// <summary>
        /// Speed is taken when Play is called, so later changes to Animator.speed don't change the
        /// rate here, unlike Unity.
        /// </summary>
        public float normalizedTime => len <= 0 ? 0 : (Time.time - start) * spd / len;
        public float length => len;
        public float speed => spd;
        public bool loop => looping;
    }
    public struct AnimatorClipInfo { public AnimationClip clip { get; internal set; } public float weight { get; internal set; } }
    public class AnimatorControllerParameter { public string name { get; set; } public AnimatorControllerParameterType type { get; set; } public int nameHash => Animator.StringToHash(name); public float defaultFloat; public int defaultInt; public bool defaultBool; }

    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool isHuman => avatar != null;
        [NonSerialized] readonly Dictionary<int, object> values = new Dictionary<int, object>();
        [NonSerialized] readonly Dictionary<int, string> names = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        // Stable hash of a name (FNV-1a); Unity's own hash values are not reproduced.
        public static int StringToHash(string name) { unchecked { uint h = 2166136261; foreach (char c in name ?? "") { h ^= c; h *= 16777619; } return (int)h; } }
        /// <summary>
        /// Any name that is set or read is accepted here; Unity warns about a parameter its
        /// controller lacks.
        /// </summary>
        int H(string n) { int h = StringToHash(n); names[h] = n; return h; }
        T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => values[H(name)] = value;
        public void SetBool(int id, bool value) => values[id] = value;
        public bool GetBool(string name) => Get<bool>(H(name));
        public bool GetBool(int id) => Get<bool>(id);
        public int GetInteger(string name) => Get<int>(H(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) => values[H(name)] = value;
        public void SetFloat(int id, float value) => values[id] = value;
        /// <summary>
        /// Damping is ignored and the value is set at once; Unity moves it toward the target over
        /// the frames.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => Get<float>(H(name));
        public float GetFloat(int id) => Get<float>(id);
        // A trigger stays set until reset (there is no state machine to consume it).
        public void SetTrigger(string name) => values[H(name)] = true;
        public void SetTrigger(int id) => values[id] = true;
        public void ResetTrigger(string name) => values[H(name)] = false;
        public void ResetTrigger(int id) => values[id] = false;
        /// <summary>
        /// Only parameters that have been set appear, typed by their value; Unity lists every
        /// parameter of the controller.
        /// </summary>
        public AnimatorControllerParameter[] parameters => values.Select(v => new AnimatorControllerParameter { name = names.TryGetValue(v.Key, out var n) ? n : v.Key.ToString(), type = v.Value is bool ? AnimatorControllerParameterType.Bool : v.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float }).ToArray();

        AnimationClip Clip(string state) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == state);
        /// <summary>
        /// A state is the controller clip of the same name; an unknown name still starts a 1-second
        /// state, whereas Unity warns and plays nothing.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var c = Clip(stateName); float len = c?.length ?? 1f;
            float nt = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            states[Math.Max(0, layer)] = new AnimatorStateInfo { stateName = stateName, len = len, spd = speed, looping = c?.isLooping ?? false, start = Time.time - nt * len / Math.Max(1e-6f, speed) };
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(names.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        /// <summary>
        /// With nothing played, this is a nameless 1-second state started at time 0, not the
        /// controller's default state as in Unity.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => states.TryGetValue(layerIndex, out var s) ? s : new AnimatorStateInfo { stateName = "", len = 1, spd = speed, start = 0 };
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { var c = Clip(GetCurrentAnimatorStateInfo(layerIndex).stateName); return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = c, weight = 1 } }; }
        /// <summary>
        /// Empty here; Unity evaluates the animator forward by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void StartPlayback() { }
        public void StopPlayback() { }
    }

    public partial class AnimationState
    {
        internal Animation owner; internal float started = -1, fired = -1;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length => clip?.length ?? 0;
        public float time { get => started < 0 ? 0 : (Time.time - started) * speed; set => started = Time.time - value / Math.Max(1e-6f, speed); }
        public float normalizedTime { get => length <= 0 ? 0 : time / length; set => time = value * length; }
        internal bool Playing => enabled && started >= 0 && ((wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || owner.wrapMode == WrapMode.Loop) || time < length);
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationState State(string n)
        {
            if (n == null) return null;
            if (!states.TryGetValue(n, out var s))
            {
                // Only the component's own clip can be found by name; Unity's Animation also plays
                // the other clips in its list.
                if (clip == null || clip.name != n) return null;
                states[n] = s = new AnimationState { owner = this, clip = clip, name = n, wrapMode = clip.wrapMode };
            }
            return s;
        }
        public AnimationState this[string name] => State(name);
        public bool isPlaying => states.Values.Any(s => s.Playing);
        public bool IsPlaying(string name) => State(name)?.Playing ?? false;
        public bool Play() => Play(clip?.name);
        public bool Play(PlayMode mode) => Play();
        /// <summary>
        /// mode is ignored and every other state stops; a state that is already playing restarts
        /// from 0, whereas Unity leaves it running without a rewind.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = State(animation); if (s == null) return false;
            foreach (var o in states.Values) if (o != s) o.enabled = false;
            s.enabled = true; s.started = Time.time; s.fired = -1; return true;
        }
        public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.started = -1; } }
        public void Stop(string name) { var s = State(name); if (s != null) { s.enabled = false; s.started = -1; } }
        public IEnumerator GetEnumerator() { State(clip?.name); return states.Values.ToList().GetEnumerator(); }
        void Start() { if (playAutomatically && clip != null) Play(); }
        // The clip's events between the last frame and this one.
        void Update()
        {
            foreach (var s in states.Values.ToArray())
            {
                if (!s.enabled || s.started < 0 || s.clip == null) continue;
                float t = Math.Min(s.time, s.length);
                // Time is clamped to the clip's length, so events fire once per play and a looping
                // clip doesn't repeat them, unlike Unity.
                foreach (var e in s.clip.events)
                    if (e.time > s.fired && e.time <= t) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                s.fired = t;
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    [Serializable] public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode; public float constant, constantMin, constantMax, curveMultiplier;
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; curveMultiplier = 1; }
        public float Evaluate(float t) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, t) : constant;
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }
    [Serializable] public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode; public Color color, colorMin, colorMax;
        public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = colorMin = colorMax = color; }
        public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; color = max; colorMin = min; colorMax = max; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public partial class ParticleSystem : Component
    {
        [Serializable] internal sealed class Settings
        {
            public float duration = 5f, simulationSpeed = 1f, gravityModifierMultiplier, rate = 10f;
            public bool loop = true, playOnAwake = true, emissionEnabled = true, shapeEnabled = true, prewarm;
            public int maxParticles = 1000;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay = 0f, startRotation = 0f, gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public float shapeRadius = 1f, shapeAngle = 25f;
        }
        [SerializeField] internal Settings s = new Settings();
        [NonSerialized] float playStart = -1, pausedAt = -1; [NonSerialized] int emitted;
        public struct MainModule
        {
            internal ParticleSystem p;
            public float duration { get => p.s.duration; set => p.s.duration = value; }
            public bool loop { get => p.s.loop; set => p.s.loop = value; }
            public bool prewarm { get => p.s.prewarm; set => p.s.prewarm = value; }
            public bool playOnAwake { get => p.s.playOnAwake; set => p.s.playOnAwake = value; }
            public int maxParticles { get => p.s.maxParticles; set => p.s.maxParticles = value; }
            public float simulationSpeed { get => p.s.simulationSpeed; set => p.s.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => p.s.startLifetime; set => p.s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => p.s.startSpeed; set => p.s.startSpeed = value; }
            public MinMaxCurve startSize { get => p.s.startSize; set => p.s.startSize = value; }
            public MinMaxCurve startDelay { get => p.s.startDelay; set => p.s.startDelay = value; }
            public MinMaxCurve startRotation { get => p.s.startRotation; set => p.s.startRotation = value; }
            public MinMaxCurve gravityModifier { get => p.s.gravityModifier; set => p.s.gravityModifier = value; }
            public MinMaxGradient startColor { get => p.s.startColor; set => p.s.startColor = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => p.s.simulationSpace; set => p.s.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => p.s.scalingMode; set => p.s.scalingMode = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem p;
            public bool enabled { get => p.s.shapeEnabled; set => p.s.shapeEnabled = value; }
            public float radius { get => p.s.shapeRadius; set => p.s.shapeRadius = value; }
            public float angle { get => p.s.shapeAngle; set => p.s.shapeAngle = value; }
        }
        public MainModule main => new MainModule { p = this };
        public ShapeModule shape => new ShapeModule { p = this };
        float Elapsed => playStart < 0 ? 0 : ((pausedAt >= 0 ? pausedAt : Time.time) - playStart) * s.simulationSpeed;
        public float time { get => s.loop && s.duration > 0 ? Elapsed % s.duration : Math.Min(Elapsed, s.duration); set => playStart = Time.time - value / Math.Max(1e-6f, s.simulationSpeed); }
        public bool isPlaying => playStart >= 0 && pausedAt < 0 && (s.loop || Elapsed < s.duration + s.startLifetime.constant);
        public float playbackSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
        public bool loop { get => s.loop; set => s.loop = value; }
        IEnumerable<ParticleSystem> Self(bool children) => children ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Self(withChildren)) { if (p.pausedAt >= 0) { p.playStart += Time.time - p.pausedAt; p.pausedAt = -1; } else if (!p.isPlaying) { p.playStart = Time.time; p.emitted = 0; } } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Self(withChildren)) { p.playStart = -1; p.pausedAt = -1; } }
        public void Pause(bool withChildren = true) { foreach (var p in Self(withChildren)) if (p.playStart >= 0 && p.pausedAt < 0) p.pausedAt = Time.time; }
        public void Clear(bool withChildren = true) { foreach (var p in Self(withChildren)) p.emitted = 0; }
        public void Emit(int count) { if (playStart < 0) { playStart = Time.time; } emitted += count; }
        internal override void OnSceneEnter() { if (s.playOnAwake) Play(false); }
    }
}

// Stands in for Unity's audio (AudioSource, AudioClip with real sample data, AudioListener, mixers, Microphone),
// video (VideoPlayer) and timeline (PlayableDirector) playback: they keep their state and advance on the frame clock; nothing is heard or shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed partial class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public bool ambisonic => false;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            var c = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
            pcmreadercallback?.Invoke(c.data);
            return c;
        }
        public bool SetData(float[] d, int offsetSamples)
        {
            if (d == null) return false;
            int o = offsetSamples * channels;
            for (int i = 0; i < d.Length && data.Length > 0; i++) data[(o + i) % data.Length] = d[i];
            return true;
        }
        public bool GetData(float[] d, int offsetSamples)
        {
            if (d == null) return false;
            int o = offsetSamples * channels;
            for (int i = 0; i < d.Length; i++) d[i] = data.Length == 0 ? 0 : data[(o + i) % data.Length];
            return true;
        }
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        internal override void OnCloned() { data = (float[])data.Clone(); }
        // 8/16/32-bit PCM or 32-bit float WAV; other data gives null.
        internal static AudioClip FromWav(string name, byte[] b)
        {
            if (b == null || b.Length < 44 || b[0] != 'R' || b[8] != 'W') return null;
            int ch = 1, hz = 44100, bits = 16, fmt = 1;
            for (int o = 12; o + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, o, 4); int len = BitConverter.ToInt32(b, o + 4);
                if (id == "fmt ") { fmt = BitConverter.ToInt16(b, o + 8); ch = BitConverter.ToInt16(b, o + 10); hz = BitConverter.ToInt32(b, o + 12); bits = BitConverter.ToInt16(b, o + 22); }
                else if (id == "data")
                {
                    len = Math.Min(len, b.Length - o - 8);
                    int bps = bits / 8, n = len / bps / ch;
                    if (n <= 0) return null;
                    var c = Create(name, n, ch, hz, false);
                    for (int i = 0; i < n * ch; i++)
                    {
                        int p = o + 8 + i * bps;
                        c.data[i] = bits == 8 ? (b[p] - 128) / 128f : bits == 16 ? BitConverter.ToInt16(b, p) / 32768f : fmt == 3 ? BitConverter.ToSingle(b, p) : BitConverter.ToInt32(b, p) / 2147483648f;
                    }
                    return c;
                }
                o += 8 + len + (len & 1);
            }
            return null;
        }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool spatialize { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        [NonSerialized] float startedAt = -1, pausedAt = -1;
        // The last one-shot clips played, for whoever wants to see what would be heard.
        [NonSerialized] public readonly List<AudioClip> playedOneShots = new List<AudioClip>();
        float Elapsed => startedAt < 0 ? 0 : ((pausedAt >= 0 ? pausedAt : Time.time) - startedAt) * Math.Abs(pitch);
        public bool isPlaying => startedAt >= 0 && pausedAt < 0 && Time.time >= startedAt && isActiveAndEnabled && (loop || clip == null || Elapsed < clip.length);
        public bool isVirtual => false;
        public float time
        {
            get { if (clip == null || startedAt < 0) return 0; float e = Math.Max(0, Elapsed); return loop && clip.length > 0 ? e % clip.length : Math.Min(e, clip.length); }
            set { startedAt = (pausedAt >= 0 ? pausedAt : Time.time) - value / Math.Max(1e-6f, Math.Abs(pitch)); }
        }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set => time = clip == null ? 0 : (float)value / clip.frequency; }
        public void Play() { startedAt = Time.time; pausedAt = -1; }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) { startedAt = Time.time + delay; pausedAt = -1; }
        public void PlayScheduled(double time) => PlayDelayed((float)(time - AudioSettings.dspTime));
        public void SetScheduledEndTime(double time) { }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) playedOneShots.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        public void Stop() { startedAt = -1; pausedAt = -1; }
        public void Pause() { if (startedAt >= 0 && pausedAt < 0) pausedAt = Time.time; }
        public void UnPause() { if (pausedAt >= 0) { startedAt += Time.time - pausedAt; pausedAt = -1; } }
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }
        void Awake() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public static void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
    }

    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6 }
    public struct AudioConfiguration { public AudioSpeakerMode speakerMode; public int dspBufferSize, sampleRate, numRealVoices, numVirtualVoices; }
    public static class AudioSettings
    {
        public static double dspTime => Time.unscaledTime;
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static AudioConfiguration GetConfiguration() => new AudioConfiguration { speakerMode = speakerMode, sampleRate = outputSampleRate, dspBufferSize = 1024, numRealVoices = 32, numVirtualVoices = 512 };
        public static bool Reset(AudioConfiguration config) { outputSampleRate = config.sampleRate; speakerMode = config.speakerMode; return true; }
        public static event Action<bool> OnAudioConfigurationChanged;
    }

    // One stand-in input device; a recording is a silent looping clip whose write position follows the frame clock.
    public static class Microphone
    {
        static readonly Dictionary<string, (AudioClip clip, float start, bool loop)> rec = new Dictionary<string, (AudioClip, float, bool)>();
        public static string[] devices => new[] { "Stand-in Microphone" };
        static string Dev(string d) => string.IsNullOrEmpty(d) ? devices[0] : d;
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var d = Dev(deviceName); if (!devices.Contains(d)) return null;
            var c = AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
            rec[d] = (c, Time.unscaledTime, loop);
            return c;
        }
        public static void End(string deviceName) => rec.Remove(Dev(deviceName));
        public static bool IsRecording(string deviceName)
        {
            if (!rec.TryGetValue(Dev(deviceName), out var r)) return false;
            return r.loop || (Time.unscaledTime - r.start) < r.clip.length;
        }
        public static int GetPosition(string deviceName)
        {
            if (!rec.TryGetValue(Dev(deviceName), out var r)) return 0;
            int p = (int)((Time.unscaledTime - r.start) * r.clip.frequency);
            return r.loop ? p % r.clip.samples : Math.Min(p, r.clip.samples);
        }
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { new AudioMixerGroup { name = subPath, audioMixer = this } };
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }
    public partial class AudioMixerGroup : Object { public AudioMixer audioMixer { get; internal set; } }
    public partial class AudioMixerSnapshot : Object { public AudioMixer audioMixer { get; internal set; } public void TransitionTo(float timeToReach) { } }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
    public enum VideoTimeSource { AudioDSPTimeSource, GameTimeSource }
    public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }

    public sealed partial class VideoClip : Object
    {
        // Video files are not decoded; a clip's length is this many seconds unless set.
        public double length { get; set; } = 10;
        public ulong frameCount => (ulong)(length * frameRate);
        public double frameRate { get; set; } = 30;
        public uint width { get; set; } = 1280;
        public uint height { get; set; } = 720;
        public string originalPath { get; set; } = "";
        public ushort audioTrackCount => 1;
    }

    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);
        public event EventHandler prepareCompleted, started, loopPointReached, seekCompleted, frameDropped;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public event TimeEventHandler clockResyncOccurred;
        // Length given to a URL video whose file exists (files are not decoded).
        public static double urlVideoLength = 10;

        public VideoSource source { get; set; }
        string m_Url = "";
        VideoClip m_Clip;
        public string url { get => m_Url; set { m_Url = value ?? ""; source = VideoSource.Url; Reset(); } }
        public VideoClip clip { get => m_Clip; set { m_Clip = value; source = VideoSource.VideoClip; Reset(); } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoTimeSource timeSource { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public ushort controlledAudioTrackCount { get; set; } = 1;
        public bool canSetTime => true;
        public bool canSetTimeSource => true;
        public bool canSetSkipOnDrop => true;
        public bool canSetPlaybackSpeed => true;
        public bool canStep => true;
        public bool canSetDirectAudioVolume => true;
        public Texture texture => isPrepared ? (Texture)targetTexture ?? frame0 : null;
        [NonSerialized] Texture2D frame0;
        [NonSerialized] bool prepared, preparing, playing, paused;
        [NonSerialized] double t;
        [NonSerialized] long lastFrame = -1;
        [NonSerialized] readonly Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();
        [NonSerialized] readonly Dictionary<ushort, bool> mutes = new Dictionary<ushort, bool>();
        [NonSerialized] readonly Dictionary<ushort, AudioSource> audioTargets = new Dictionary<ushort, AudioSource>();

        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public double time { get => t; set { t = Math.Max(0, value); seekCompleted?.Invoke(this); } }
        public long frame { get => (long)(t * frameRate); set => time = value / frameRate; }
        public double length => prepared ? Length() : 0;
        public ulong frameCount => (ulong)(length * frameRate);
        public float frameRate => (float)(m_Clip?.frameRate ?? 30);
        public uint width => prepared ? m_Clip?.width ?? 1280 : 0;
        public uint height => prepared ? m_Clip?.height ?? 720 : 0;
        public double clockTime => Time.time;
        public ushort audioTrackCount => 1;

        double Length() => source == VideoSource.VideoClip ? m_Clip?.length ?? 0 : urlVideoLength;
        string Missing()
        {
            if (source == VideoSource.VideoClip) return m_Clip == null ? "No video clip" : null;
            if (string.IsNullOrEmpty(m_Url)) return "No URL";
            if (m_Url.StartsWith("http://") || m_Url.StartsWith("https://")) return null;
            var path = m_Url.StartsWith("file://") ? new Uri(m_Url).LocalPath : m_Url;
            return File.Exists(path) ? null : "Can't play movie [" + m_Url + "]";
        }
        void Reset() { prepared = preparing = playing = paused = false; t = 0; lastFrame = -1; }
        // Preparing takes one frame; a missing source raises errorReceived instead.
        public void Prepare()
        {
            if (prepared || preparing) return;
            preparing = true;
            PlayerLoop.Poll(() =>
            {
                if (!preparing || this == null) return true;
                preparing = false;
                var err = Missing();
                if (err != null) { playing = false; errorReceived?.Invoke(this, err); return true; }
                prepared = true;
                frame0 = new Texture2D((int)width, (int)height);
                prepareCompleted?.Invoke(this);
                if (playing) started?.Invoke(this);
                return true;
            });
        }
        public void Play()
        {
            if (playing && !paused) return;
            bool resume = paused; playing = true; paused = false;
            if (!prepared) Prepare(); else if (!resume) started?.Invoke(this);
        }
        public void Pause() { if (!prepared) Prepare(); playing = true; paused = true; }
        public void Stop() { playing = paused = false; t = 0; prepared = false; preparing = false; }
        public void StepForward() { if (prepared) t += 1.0 / frameRate; }
        public float GetDirectAudioVolume(ushort track) => volumes.TryGetValue(track, out var v) ? v : 1f;
        public void SetDirectAudioVolume(ushort track, float volume) => volumes[track] = volume;
        public bool GetDirectAudioMute(ushort track) => mutes.TryGetValue(track, out var m) && m;
        public void SetDirectAudioMute(ushort track, bool mute) => mutes[track] = mute;
        public AudioSource GetTargetAudioSource(ushort track) => audioTargets.TryGetValue(track, out var a) ? a : null;
        public void SetTargetAudioSource(ushort track, AudioSource source) => audioTargets[track] = source;
        public void EnableAudioTrack(ushort track, bool enabled) { }
        public bool IsAudioTrackEnabled(ushort track) => true;

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();
        void Update()
        {
            if (!prepared || !playing || paused) return;
            t += Time.deltaTime * playbackSpeed;
            double len = Length();
            if (sendFrameReadyEvents && frame != lastFrame) { lastFrame = frame; frameReady?.Invoke(this, lastFrame); }
            if (t < len) return;
            loopPointReached?.Invoke(this);
            if (isLooping && len > 0) t %= len; else { t = len; playing = false; }
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }
    public interface IExposedPropertyTable { }
    public struct PlayableGraph { public bool IsValid() => false; }

    public partial class PlayableAsset : ScriptableObject
    {
        // A timeline's own length is not known (assets are not read); placeholders last this long unless set.
        public virtual double duration { get; set; } = 10;
        public virtual IEnumerable<PlayableBinding> outputs => new PlayableBinding[0];
    }
    public struct PlayableBinding { public string streamName { get; set; } public Object sourceObject { get; set; } }

    public partial class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        public event Action<PlayableDirector> played, paused, stopped;
        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public bool playOnAwake { get; set; } = true;
        public double initialTime { get; set; }
        public double time { get; set; }
        public double duration => playableAsset?.duration ?? 0;
        public PlayState state { get; private set; } = PlayState.Paused;
        public PlayableGraph playableGraph => default;
        [NonSerialized] bool active;
        [NonSerialized] readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        public void Play() { if (playableAsset == null) return; if (!active) time = initialTime; active = true; state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }
        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (active) { state = PlayState.Playing; played?.Invoke(this); } }
        public void Stop() { if (!active) return; active = false; state = PlayState.Paused; time = initialTime; stopped?.Invoke(this); }
        public void Evaluate() { }
        public void DeferredEvaluate() { }
        public void RebuildGraph() { }
        public void SetGenericBinding(Object key, Object value) => bindings[key] = value;
        public Object GetGenericBinding(Object key) => bindings.TryGetValue(key, out var v) ? v : null;
        public void ClearGenericBinding(Object key) => bindings.Remove(key);
        public void SetReferenceValue(PropertyName id, Object value) { }
        void OnEnable() { if (playOnAwake && !active) Play(); }
        void OnDisable() { if (active) Stop(); }
        void Update()
        {
            if (!active || state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
            time += timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            double d = duration;
            if (time < d) return;
            if (extrapolationMode == DirectorWrapMode.Loop && d > 0) time %= d;
            else if (extrapolationMode == DirectorWrapMode.Hold) time = d;
            else Stop();
        }
    }
}

namespace UnityEngine
{
    public struct PropertyName { public string name; public PropertyName(string name) { this.name = name; } public static implicit operator PropertyName(string name) => new PropertyName(name); }
}

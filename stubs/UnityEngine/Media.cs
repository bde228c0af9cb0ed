// Stands in for Unity's audio (AudioSource, AudioClip with real sample data, AudioListener), video (VideoPlayer) and
// timeline (PlayableDirector) playback: they keep their state and advance on the frame clock; nothing is heard or shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public sealed partial class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        /// <summary>
        /// Fixed at Loaded, and the load type is fixed at DecompressOnLoad; in Unity these follow
        /// the clip's import settings and loading.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            var c = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
            // The reader callback fills the whole buffer once, and the stream flag and position
            // callback are ignored; Unity calls the reader in chunks, and again while a streamed
            // clip plays.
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
        public float spread { get; set; }
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        [NonSerialized] float startedAt = -1, pausedAt = -1;
        // The last one-shot clips played, for whoever wants to see what would be heard.
        [NonSerialized] public readonly List<AudioClip> playedOneShots = new List<AudioClip>();
        float Elapsed => startedAt < 0 ? 0 : ((pausedAt >= 0 ? pausedAt : Time.time) - startedAt) * Math.Abs(pitch);
        public bool isPlaying => startedAt >= 0 && pausedAt < 0 && Time.time >= startedAt && isActiveAndEnabled && (loop || clip == null || Elapsed < clip.length);
        public float time
        {
            get { if (clip == null || startedAt < 0) return 0; float e = Math.Max(0, Elapsed); return loop && clip.length > 0 ? e % clip.length : Math.Min(e, clip.length); }
            set { startedAt = (pausedAt >= 0 ? pausedAt : Time.time) - value / Math.Max(1e-6f, Math.Abs(pitch)); }
        }
        public void Play() { startedAt = Time.time; pausedAt = -1; }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) { startedAt = Time.time + delay; pausedAt = -1; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// Only records the clip: volumeScale is ignored and isPlaying is unaffected, while in
        /// Unity a one-shot that is still sounding makes isPlaying true.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) playedOneShots.Add(clip); }
        public void Stop() { startedAt = -1; pausedAt = -1; }
        public void Pause() { if (startedAt >= 0 && pausedAt < 0) pausedAt = Time.time; }
        void Awake() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public sealed partial class VideoClip : Object
    {
        // Video files are not decoded; a clip's length is this many seconds unless set.
        public double length { get; set; } = 10;
        public ulong frameCount => (ulong)(length * frameRate);
        public double frameRate { get; set; } = 30;
        public uint width { get; set; } = 1280;
        public uint height { get; set; } = 720;
    }

    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public event EventHandler prepareCompleted, started, loopPointReached, seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        // Length given to a URL video whose file exists (files are not decoded).
        public static double urlVideoLength = 10;

        public VideoSource source { get; set; }
        string m_Url = "";
        VideoClip m_Clip;
        public string url { get => m_Url; set { m_Url = value ?? ""; source = VideoSource.Url; Reset(); } }
        public VideoClip clip { get => m_Clip; set { m_Clip = value; source = VideoSource.VideoClip; Reset(); } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Texture texture => isPrepared ? (Texture)targetTexture ?? frame0 : null;
        [NonSerialized] Texture2D frame0;
        [NonSerialized] bool prepared, preparing, playing, paused;
        [NonSerialized] double t;
        [NonSerialized] long lastFrame = -1;
        [NonSerialized] readonly Dictionary<ushort, bool> mutes = new Dictionary<ushort, bool>();

        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public double time { get => t; set { t = Math.Max(0, value); seekCompleted?.Invoke(this); } }
        public long frame { get => (long)(t * frameRate); set => time = value / frameRate; }
        public double length => prepared ? Length() : 0;
        public ulong frameCount => (ulong)(length * frameRate);
        public float frameRate => (float)(m_Clip?.frameRate ?? 30);
        public uint width => prepared ? m_Clip?.width ?? 1280 : 0;
        public uint height => prepared ? m_Clip?.height ?? 720 : 0;

        double Length() => source == VideoSource.VideoClip ? m_Clip?.length ?? 0 : urlVideoLength;
        string Missing()
        {
            if (source == VideoSource.VideoClip) return m_Clip == null ? "No video clip" : null;
            if (string.IsNullOrEmpty(m_Url)) return "No URL";
            // Web URLs count as found without any request; Unity fetches them and reports an error
            // when that fails.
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

    public partial class PlayableAsset : ScriptableObject
    {
        // A timeline's own length is not known (assets are not read); placeholders last this long unless set.
        public virtual double duration { get; set; } = 10;
    }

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
        [NonSerialized] bool active;
        public void Play() { if (playableAsset == null) return; if (!active) time = initialTime; active = true; state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }
        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (active) { state = PlayState.Playing; played?.Invoke(this); } }
        public void Stop() { if (!active) return; active = false; state = PlayState.Paused; time = initialTime; stopped?.Invoke(this); }
        /// <summary>
        /// Does nothing; Unity's Evaluate applies the timeline's state at the current time.
        /// </summary>
        public void Evaluate() { }
        void OnEnable() { if (playOnAwake && !active) Play(); }
        void OnDisable() { if (active) Stop(); }
        void Update()
        {
            if (!active || state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
            // DSPClock advances on Time.deltaTime as GameTime does; Unity drives it from the audio
            // clock.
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
    /// <summary>
    /// Keeps the string in a public field; Unity's PropertyName stores only a hashed id.
    /// </summary>
    public struct PropertyName { public string name; public PropertyName(string name) { this.name = name; } public static implicit operator PropertyName(string name) => new PropertyName(name); }
}

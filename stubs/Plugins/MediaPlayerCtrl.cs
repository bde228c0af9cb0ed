// Stands in for EasyMovieTexture's MediaPlayerCtrl: loads a media path or URL and plays it on the engine's frame clock.
// Nothing is decoded; the duration is read from an MP4 file's movie header when there is one (else the media never ends).
using System;
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    // PLAYING and STARTED, and PLAYBACKCOMPLETED, are the names callers use for the same states.
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, PLAYING, PAUSED, STOPPED, PLAYBACKCOMPLETED, ERROR, STARTED = PLAYING }

    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_NONE, MEDIA_ERROR_UNKNOWN, MEDIA_ERROR_IO }

    public delegate void VideoFirstFrameReady();

    public string m_strFileName = "";
    public GameObject[] m_TargetMaterial;
    public bool m_bAutoPlay = true;
    public VideoFirstFrameReady OnVideoFirstFrameReady;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    bool loading, playWhenReady, firstFrame;
    int durationMs, positionMs;
    float volume = 1f;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        loading = true;
        playWhenReady = m_bAutoPlay;
        positionMs = 0;
    }

    // The streaming-assets copy is loaded in place.
    public void DownloadStreamingVideoAndLoad(string strURL) => Load(strURL);

    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.NOT_READY) playWhenReady = loading;
        else if (state != MEDIAPLAYER_STATE.ERROR)
        {
            if (state == MEDIAPLAYER_STATE.STOPPED || state == MEDIAPLAYER_STATE.PLAYBACKCOMPLETED) positionMs = 0;
            firstFrame = state != MEDIAPLAYER_STATE.PAUSED;
            state = MEDIAPLAYER_STATE.PLAYING;
        }
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
        playWhenReady = false;
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED) state = MEDIAPLAYER_STATE.STOPPED;
        positionMs = 0;
        playWhenReady = false;
    }

    public void UnLoad()
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
        loading = playWhenReady = false;
        durationMs = positionMs = 0;
    }

    public MEDIAPLAYER_STATE GetCurrentState() => state;

    // Its callers turn the component off to stop what plays (RadioManager) and on again to play on.
    void OnDisable() { if (state == MEDIAPLAYER_STATE.PLAYING) Pause(); }

    void OnEnable() { if (state == MEDIAPLAYER_STATE.PAUSED) Play(); }

    public int GetDuration() => durationMs;

    public int GetSeekPosition() => positionMs;

    public void SetVolume(float fVolume) => volume = fVolume;

    // The media the scene sets on the player loads as it starts (and plays with m_bAutoPlay).
    void Start() { if (state == MEDIAPLAYER_STATE.NOT_READY && !loading && m_strFileName != "") Load(m_strFileName); }

    // One frame after Load the media is ready (or in error when a local file is missing); then playing advances the position.
    void Update()
    {
        if (loading)
        {
            loading = false;
            string path = m_strFileName.StartsWith("file://") ? m_strFileName.Substring(7) : m_strFileName;
            bool remote = path.Contains("://");
            if (!remote && !Path.IsPathRooted(path)) path = Path.Combine(Application.streamingAssetsPath, path);
            if (!remote && !File.Exists(path)) { state = MEDIAPLAYER_STATE.ERROR; return; }
            durationMs = remote ? 0 : Mp4DurationMs(File.ReadAllBytes(path));
            state = MEDIAPLAYER_STATE.READY;
            if (playWhenReady) Play();
            return;
        }
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        if (firstFrame) { firstFrame = false; OnVideoFirstFrameReady?.Invoke(); }
        positionMs += (int)(Time.deltaTime * 1000f);
        if (durationMs > 0 && positionMs >= durationMs) { positionMs = durationMs; state = MEDIAPLAYER_STATE.PLAYBACKCOMPLETED; }
    }

    // The movie header box ("mvhd", version 0) holds the time scale and the duration in that scale.
    static int Mp4DurationMs(byte[] b)
    {
        for (int i = 0; i + 24 <= b.Length; i++)
            if (b[i] == 'm' && b[i + 1] == 'v' && b[i + 2] == 'h' && b[i + 3] == 'd')
            {
                long scale = BigEndian(b, i + 16), duration = BigEndian(b, i + 20);
                return scale > 0 ? (int)(duration * 1000 / scale) : 0;
            }
        return 0;
    }

    static long BigEndian(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
}

// Stand-in for the main app's device and service interfaces: the native device bridge
// (permissions, battery, network, gallery), voice assistant, speech recognition, text to speech,
// speech-assistant audio, sharing, the passport centre, highlighting, analytics, the RTC room
// and the service addresses. They are plain: they hold what they are set to, record what they
// are handed and return plain values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal;

namespace Baidu.VR.Zion.Internal
{
    /// <summary>Device permissions. Callers' spellings of one permission are aliases of its value.</summary>
    public enum PermissionType
    {
        ACCESS_FINE_LOCATION = 1,
        CAMERA = 2,
        RECORD_AUDIO = 6,
    }

    /// <summary>The answer to a permission request (Type.REQUEST_PERMISSION_RESULT).</summary>
    public class PermissionResultData
    {
        public PermissionType permissionType;
        public bool success;
    }

    /// <summary>Service addresses; a setting points them at this machine.</summary>
    public static class HttpProtocol
    {
        public static string BaseUrl = "http://127.0.0.1:8600";
        public static string PASS_QRCODE_LOGIN_URL => BaseUrl + "/passport/qrcode";
        public static string GIFT_LIST_URL => BaseUrl + "/gift/list";
        public static string SHELL_ACTIVE => BaseUrl + "/shell/active";
        public static string VERSION_UPDATE => BaseUrl + "/version/update";
        /// <summary>The poster vote service (its local stand-in: Server.VoteService).</summary>
        public static string VoteUrl = BaseUrl;
        public static string VOTE => VoteUrl + "/vote/vote";
        public static string CANCLE_VOTE => VoteUrl + "/vote/cancel";
        public static string GET_NUM_VOTES => VoteUrl + "/vote/num";
        /// <summary>The QR-code service (Server.QRService), in place of the one the hot-fix names.</summary>
        public static string QRCODE_URL = "http://127.0.0.1:8601/qrcode/api/v1/qrcode/genqrcode";
    }

    /// <summary>The account (passport) centre.</summary>
    public class PassportManager : Singleton2<PassportManager>
    {
        public bool LoginCheckLooping { get; private set; } = true;
        /// <summary>Shared by every instance: callers reach it through Singleton and Singleton2.</summary>
        public static bool AccountCenterOpen { get; private set; }
        static PassportManager() { PlayerLoop.OnReset += () => AccountCenterOpen = false; }
        public void StopLooperLoginCheck() => LoginCheckLooping = false;
        public void LoadAccountCenter() => AccountCenterOpen = true;
    }
}

namespace Baidu.VR.Zion.Internal.Core.Native
{
    /// <summary>The native device bridge. Permissions asked for are granted and reported.</summary>
    public class ZionDeviceInterface : Singleton2<ZionDeviceInterface>
    {
        public string SystemModel = "StandIn";
        public string AppVersion = "1.0.0";
        public float Battery = 1;
        public bool Charging;
        public NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public readonly HashSet<PermissionType> Granted = new HashSet<PermissionType>();
        public readonly List<string> SavedImages = new List<string>();

        public string GetSystemModel() => SystemModel;
        public string GetAppVersion() => AppVersion;
        public float GetDeviceElectricQuantity() => Battery;
        public bool DeviceIsCharging() => Charging;
        /// <summary>Battery level of a controller (0 left, 1 right): its charge in fifths, 0..5.</summary>
        public int GetHandElectricQuantity(int hand) => (int)(Battery * 5);
        public NetworkReachability CheckNet() => Reachability;
        public bool HasUserAuthorizedPermission(PermissionType type) => Granted.Contains(type);

        public void RequestPemission(PermissionType type) => RequestPemission(new[] { type });

        public void RequestPemission(PermissionType[] types)
        {
            foreach (var type in types)
            {
                Granted.Add(type);
                MessageDispatcher.SendMessageData(Message.Type.REQUEST_PERMISSION_RESULT.ToString(),
                    new PermissionResultData { permissionType = type, success = true });
            }
        }

        public void SaveImageToGallery(Texture2D texture, string name, string album) => SavedImages.Add(album + "/" + name);
    }
}

namespace Baidu.VR.Zion
{
    /// <summary>Platform kinds, on the program's platform table (1 VR, 2–3 phones, 4–5 desktops).</summary>
    public enum PlatformType { VR = 1, Mobile = 2, Water = 3, HandsetVR = 3, PC = 4, StandTV = 5, Console = 5 }

    /// <summary>The voice assistant (Xiaodu): its window, whether it listens, and the place tags it knows (the log tells when they change).</summary>
    public class VoiceCheck : MonoBehaviour
    {
        public static VoiceCheck Instance => Singleton2<VoiceCheck>.Instance;
        public bool WindowOpen;
        public bool Listening;
        public string[] XiaoduTags = new string[0];

        public void OpenWindow() => WindowOpen = true;
        public void StartXiaodu() => Listening = true;
        public void CloseXiaoDu() { Listening = false; WindowOpen = false; }
        public void UpdateXiaoduTags(string[] tags)
        {
            if (XiaoduTags == null || !tags.SequenceEqual(XiaoduTags)) Debug.Log("[Voice] tags " + string.Join(", ", tags));
            XiaoduTags = tags;
        }
    }

    /// <summary>Speech recognition: a recording waits until the device hands it a sentence.</summary>
    public class ASRHelper : Singleton2<ASRHelper>
    {
        Action<bool, string, string> pending;

        public bool Recording => pending != null;

        public void ASRStartRecord(Action<bool, string, string> onResult, float maxSeconds, float silenceSeconds, float minSeconds) => pending = onResult;

        /// <summary>The device heard text: the recording ends with it (nothing heard: it fails).</summary>
        public void Recognize(string text)
        {
            var callback = pending;
            pending = null;
            if (string.IsNullOrWhiteSpace(text)) callback?.Invoke(false, "没有听清，请再说一遍", "");
            else callback?.Invoke(true, "", text);
        }
    }
}

namespace Baidu.VR.Zion.Global
{
    /// <summary>Text to speech of a prepared text (TTSKey), heard through the object's AudioSource when it has one; the text
    /// spoken goes to OnTTSStringComplete (the subtitle). With playOnAwake (set in the prefab) it speaks its text on start.</summary>
    public class AudioTTS : MonoBehaviour
    {
        public string TTSKey;
        public bool playOnAwake;
        public bool IsPlaying;
        public Action<string> OnTTSStringComplete;

        void Start() { if (playOnAwake) Play(); }

        public void Play()
        {
            IsPlaying = true;
            GetComponent<AudioSource>()?.Play();
            if (!string.IsNullOrEmpty(TTSKey)) OnTTSStringComplete?.Invoke(Baidu.VR.Internal.Core.Utils.Lang.Instance.FormatString(TTSKey));
        }
        public void Stop() { IsPlaying = false; GetComponent<AudioSource>()?.Stop(); }
    }

    /// <summary>Sharing to social apps and QR codes.</summary>
    public static class ShareTool
    {
        public static readonly List<string> Shared = new List<string>();

        static ShareTool() { PlayerLoop.OnReset += Shared.Clear; }

        public static cn.sharesdk.unity3d.ShareSDK GetShareSDK() => Singleton2<cn.sharesdk.unity3d.ShareSDK>.Instance;
        public static void ShareImage(GameObject from, string path, string target, bool local = false) => Shared.Add(target + " " + path);
        public static void ShareVideo(GameObject from, string path, string target, bool local = false) => Shared.Add(target + " " + path);
        /// <summary>A QR code image of the text (blank: no code is drawn).</summary>
        public static Texture2D ShowQRCode(string text, int width, int height) => new Texture2D(width, height) { name = text };
    }

    /// <summary>The framework's HTTP helper: posts a body and hands the reply (or the error) back on the main thread.</summary>
    public static class HttpClient
    {
        public static void Post(string url, string body, Action<string> onSuccess, Action<string> onFail, int timeoutSeconds)
        {
            Loom.Ensure();
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) })
                    using (var reply = await client.PostAsync(url, new System.Net.Http.StringContent(body ?? "", System.Text.Encoding.UTF8, "application/json")))
                    {
                        var text = await reply.Content.ReadAsStringAsync();
                        if (reply.IsSuccessStatusCode) Loom.QueueOnMainThread(() => onSuccess?.Invoke(text));
                        else Loom.QueueOnMainThread(() => onFail?.Invoke(((int)reply.StatusCode) + " " + text));
                    }
                }
                catch (Exception e)
                {
                    Loom.QueueOnMainThread(() => onFail?.Invoke(e.Message));
                }
            });
        }
    }

    /// <summary>The reply of a framework HTTP call: its result code.</summary>
    public class BasicHttpResponse
    {
        public int code;
        public string msg;
    }

    public class VoteNumResponse : BasicHttpResponse
    {
        public VoteNum data;
    }

    public class VoteNum
    {
        public int vote_num;
        public bool voted;
    }
}

namespace baidu.VR.SpeechAsistant
{
    /// <summary>The speech assistant's audio player; AudioStop is raised when a clip ends.</summary>
    public class AudioPlay : MonoBehaviour
    {
        public event Action AudioStop;
        public bool IsPlaying;

        public void Play() => IsPlaying = true;

        public void Stop()
        {
            IsPlaying = false;
            AudioStop?.Invoke();
        }
    }
}

namespace BaiduVR.HighlightRendering
{
    /// <summary>Outline highlight of an object.</summary>
    public class Highlighter : MonoBehaviour
    {
        public bool IsOn;
        public void On() => IsOn = true;
        public void Off() => IsOn = false;
    }
}

namespace Baidu.VR.Internal.DataAnalysis
{
    public enum DataSource
    {
        ZION_DACLOUD_2021 = 1,
        VR_DATA_ANALYSIS_VIEW_WORLD_TEST218 = 218,
        DNA_KXF_3D_EV_NPC_TURN_ON_LOG = 1001,
    }

    /// <summary>Device facts sent with analytics.</summary>
    public class DataCommon
    {
        public string ram = "";
        public string rom = "";
        public string battery = "";

        public void InitBasic()
        {
            ram = (GC.GetTotalMemory(false) / (1024 * 1024)) + "MB";
            battery = Baidu.VR.Zion.Internal.Core.Native.ZionDeviceInterface.Instance.GetDeviceElectricQuantity().ToString();
        }
    }

    /// <summary>Analytics: records each event's properties with its source.</summary>
    public class DataAnalysis
    {
        public static DataAnalysis Get() => Baidu.VR.Singleton2<DataAnalysis>.Instance;

        public DataCommon dataCommon = new DataCommon();
        public readonly List<KeyValuePair<DataSource, object>> Records = new List<KeyValuePair<DataSource, object>>();

        public void Record<T>(T properties, DataSource source) => Records.Add(new KeyValuePair<DataSource, object>(source, properties));
        public void UploadImmediately<T>(T properties, DataSource source) => Record(properties, source);
    }

    /// <summary>Where and when the player is, for analytics.</summary>
    public static class CommonInfo
    {
        public static Baidu.VR.Zion.Internal.Message.Space currentSpace = new Baidu.VR.Zion.Internal.Message.Space();
        public static ulong currentSpaceId;
        public static long currentTime => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace baidu_rtc_room
{
    /// <summary>The voice room: records the messages sent to users.</summary>
    public class BaiduRtcRoom
    {
        public static BaiduRtcRoom GetRtcInstance() => Baidu.VR.Singleton2<BaiduRtcRoom>.Instance;

        public readonly List<KeyValuePair<long, string>> Sent = new List<KeyValuePair<long, string>>();
        public void sendMessageToUser(string message, long userId) => Sent.Add(new KeyValuePair<long, string>(userId, message));
    }
}

/*
 * Runs a text-to-animation session over a WebSocket. The constructor prebuilds the JSON for the
 * CONNECT authorization, the HEART_BEAT message and a TEXT_RENDER template, and registers
 * SendHeartBeat with UpdateManager. Connect sends the auth message once the base link is up. Send
 * posts text with a voice value that depends on gender, or replays a cached clip for the same text
 * and gender. ParseResult routes replies by action: CONNECT reports whether auth succeeded,
 * DOWN_SUBTITLE passes the subtitle text on, and THREEJS frames are collected into the
 * BlendShapesData stored under the key set by the latest Send, which is finished and handed to
 * LasthAction on the last frame.
 */
using ALLATRO.Nuwa;
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;
using LitJson;
using UnityEngine.Events;

namespace ALLATRO.Avatariaw
{
    //虚拟人会话
    public class WebSocketOfVTA : WebSocketLink
    {
        /// <summary>
        /// Serialized once in the constructor and resent unchanged on each connect; its body field
        /// holds the credentials as a nested JSON string, not as an object.
        /// </summary>
        protected readonly string m_authBuffer = null;
        protected readonly string m_heartBeatBuffer = null;
        /// <summary>
        /// Shared request template; Send overwrites its body entry on each call, so it only ever
        /// holds the body of the most recent text request.
        /// </summary>
        protected readonly Dictionary<string, object> m_textRenderDic = null;
        /// <summary>
        /// Clips keyed by text and gender tag, whether finished or still filling; entries are never
        /// removed here, so repeated Send calls with the same pair reuse them.
        /// </summary>
        protected readonly Dictionary<string, BlendShapesData> m_voiceData = null;

        protected Dictionary<string, object> m_resultDic = null;
        protected Dictionary<string, JsonData> m_bodyDic = null;
        protected string m_action = null;
        protected string m_body = null;
        protected string m_content = null;
        protected string m_gender = null;
        /// <summary>
        /// Key of the clip that incoming THREEJS frames are written to; Send sets it before
        /// sending, so a newer Send redirects any frames that arrive after it.
        /// </summary>
        protected string m_contentKey = null;

        /// <summary>
        /// Time.time of the last CONNECT reply or sent heartbeat; SendHeartBeat acts only once 10
        /// seconds have passed since this value.
        /// </summary>
        protected float m_timekeeping = 0f;

        public WebSocketOfVTA() : base("wss://dusee.baidu.com/digitalhuman-ws")
        {
            Dictionary<string, string> authInfo = new Dictionary<string, string>()
            {
                ["appId"] = "YOUR_APP_ID",
                ["appKey"] = "YOUR_APP_KEY"
            };
            string body = JsonMapper.ToJson(authInfo);

            Dictionary<string, object> authreqDic = new Dictionary<string, object>()
            {
                ["requestId"] = "request id",
                ["action"] = "CONNECT",
                ["render"] = "arkit",
                ["body"] = body
            };
            m_authBuffer = JsonMapper.ToJson(authreqDic);

            Dictionary<string, object> heartBeatReqDic = new Dictionary<string, object>()
            {
                ["requestId"] = "12313231131",
                ["action"] = "HEART_BEAT"
            };
            m_heartBeatBuffer = JsonMapper.ToJson(heartBeatReqDic);

            m_textRenderDic = new Dictionary<string, object>()
            {
                ["requestId"] = "request id",
                ["action"] = "TEXT_RENDER",
                ["render"] = "blendshape"
            };


            m_voiceData = new Dictionary<string, BlendShapesData>();

            UpdateManager.GetInstance().AddCallBack(SendHeartBeat);
        }

        /// <summary>
        /// Keys have the form "text_genderTag", the request text as Send got it.
        /// A missing key logs a message and returns null.
        /// </summary>
        public BlendShapesData this[string ContentGender]
        {
            get
            {
                if (m_voiceData.ContainsKey(ContentGender))
                    return m_voiceData[ContentGender];
                else
                {
                    UnityEngine.Debug.Log(ContentGender + "不存在!");
                    return null;
                }
            }
        }

        public UnityAction<bool> AuthAction { get; set; }
        public UnityAction<string> DownSubtitleAction { get; set; }
        public UnityAction InitialAction { get; set; }
        public UnityAction<BlendShapesData> LasthAction { get; set; }

        /// <summary>
        /// Maps a gender to the per value sent in the request body; every gender other than Male
        /// gets the same value.
        /// </summary>
        protected int SetGender(GenderType gender)
        {
            if (gender == GenderType.Male)
            {
                return 4117;
            }
            else
            {
                return 106;
            }
        }
        protected override void ParseResult(object result)
        {
            base.ParseResult(result);
            // The reply is read as a JSON string carrying an action field; a reply without action
            // throws from the dictionary indexer.
            m_resultDic = JsonMapper.ToObject<Dictionary<string, object>>((string)result);
            m_action = (string)m_resultDic["action"];

            if (m_action == "CONNECT")
            {
                // Auth succeeds only when message equals success exactly; a reply without message
                // fires no callback but still resets the heartbeat timer.
                if (m_resultDic.ContainsKey("message"))
                {
                    AuthAction?.Invoke((string)m_resultDic["message"] == "success");
                }
                m_timekeeping = Time.time;
            }
            else
            {
                // Every non-CONNECT reply carries body as a JSON string, which is parsed a second
                // time into its fields.
                m_body = (string)m_resultDic["body"];
                m_bodyDic = JsonMapper.ToObject<Dictionary<string, JsonData>>(m_body);
                if (m_action == "DOWN_SUBTITLE")
                {
                    m_content = (string)m_bodyDic["content"];
                    DownSubtitleAction?.Invoke(m_content);

                }
                else if (m_action == "THREEJS")
                {
                    // An initial frame creates a fresh BlendShapesData sized by frame_size,
                    // replacing any entry under the same key, so it must come before the other
                    // frames for that key.
                    if ((bool)m_bodyDic["initial"])
                    {
                        // The clip's Content comes from m_content, the text of the latest
                        // DOWN_SUBTITLE reply, not from the request text.
                        m_voiceData[m_contentKey] = new BlendShapesData(m_content, (int)m_bodyDic["frame_size"]);
                        InitialAction?.Invoke();
                    }
                    m_voiceData[m_contentKey].AddFrame(m_bodyDic["frame"]["animation"]["agent"]);
                    if ((bool)m_bodyDic["last"])
                    {
                        // Only the last frame builds the AudioClip; until then the clip's
                        // AudioClipMV stays null.
                        m_voiceData[m_contentKey].MergeVoiceByPCM();
                        LasthAction?.Invoke(m_voiceData[m_contentKey]);
                    }
                }
            }
        }

        protected override async Task<bool> Connect()
        {
            // The auth message is sent only if the base link reports a connection; send failures
            // are logged and swallowed, and the return value reflects only the base connection.
            bool isNetwork = await base.Connect();
            if (isNetwork)
            {
                try
                {
                    await m_client.SendAsync(GetBuffer(m_authBuffer), WebSocketMessageType.Text, true, m_cToken);
                }
                catch (Exception ex)
                {
                    Debug.LogError("网络报错信息:" + ex.Message + "\n" + "网络链接状态:" + m_client.State + "\n" + "获取抛出当前异常时在调用堆栈上帧的字符串表征:" + ex.StackTrace);
                }
            }
            return isNetwork;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and exceptions from the final SendAsync
        /// are not caught here.
        /// </summary>
        public async void Send(string text, GenderType gender)
        {
            if (await Reconnection())
            {
                // The gender tag is looked up in AboutGender.GenderTag by the enum's integer
                // value.
                m_gender = AboutGender.GenderTag[(int)gender];

                // On a cache hit no request is sent. For example, calling Send("hi", Male) twice
                // sends only the first time; the second call invokes LasthAction with the stored
                // data right away.
                if (m_voiceData.ContainsKey($"{text}_{m_gender}"))
                {
                    LasthAction?.Invoke(m_voiceData[$"{text}_{m_gender}"]);
                    return;
                }
                m_contentKey = $"{text}_{m_gender}";
                Dictionary<string, object> body = new Dictionary<string, object>()
                {
                    ["text"] = text,
                    ["per"] = SetGender(gender)
                };
                m_textRenderDic["body"] = JsonMapper.ToJson(body);
                string textBuffer = JsonMapper.ToJson(m_textRenderDic);
                Debug.Log("VTA输入的信息：" + textBuffer);
                await m_client.SendAsync(GetBuffer(textBuffer), WebSocketMessageType.Text, true, m_cToken);
            }
        }

        public void Send(string text, GenderType gender, UnityAction<BlendShapesData> handler)
        {
            // The handler gets the next clip only.
            UnityAction<BlendShapesData> once = null;
            // The wrapper removes itself before calling handler, so it is detached even if handler
            // throws; any LasthAction, including a cache hit from another Send, triggers it.
            once = data => { LasthAction -= once; handler(data); };
            LasthAction += once;
            Send(text, gender);
        }
        public async void SendHeartBeat()
        {
            // With m_timekeeping at 5.0, a Time.time of 14.9 skips the heartbeat and 15.0 sends
            // it.
            if (Time.time - m_timekeeping >= 10)
            {
                // Reconnection is awaited first so a dropped link can be restored before sending;
                // the timer resets only when the socket is Open.
                bool isReconnection = await Reconnection();
                Debug.Log("VTA是否保持连接：" + isReconnection);
                try
                {
                    if (isReconnection && m_client.State == WebSocketState.Open)
                    {
                        m_timekeeping = Time.time;
                        await m_client.SendAsync(GetBuffer(m_heartBeatBuffer), WebSocketMessageType.Text, true, m_cToken);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("网络报错信息:" + ex.Message + "\n" + "网络链接状态:" + m_client.State + "\n" + "获取抛出当前异常时在调用堆栈上帧的字符串表征:" + ex.StackTrace);
                }
            }
        }
    }


    /// <summary>
    /// Holds one clip: blend shape values per frame at a fixed 0.04 s spacing, and the audio of all
    /// frames joined into one PCM buffer. AddFrame is called once per frame in order, up to Length
    /// times, and then MergeVoiceByPCM builds the AudioClip.
    /// </summary>
    public class BlendShapesData
    {
        #region 字段属性
        private int m_index = 0;
        private readonly WavBytes[] m_audioBytesWAV = null;

        /// <summary>
        /// Total PCM bytes gathered so far, the sum over frames of each frame's size minus its
        /// 44-byte WAV header.
        /// </summary>
        private int m_allLenght = 0;
        private byte[] m_audioBytesMV = null;

        public BlendShapesData(string content, long lenght)
        {
            m_index = 0;
            Length = lenght;
            m_audioBytesWAV = new WavBytes[Length];
            m_allLenght = 0;
            m_audioBytesMV = new byte[m_allLenght];
            Content = content;
            BsGap = 0.04f;
            BsValues = new Dictionary<string, double>[Length];
        }

        /// <summary>
        /// 长度
        /// </summary>
        public long Length { get; private set; }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// BlendShape时间间隔
        /// </summary>
        public float BsGap { get; private set; }

        /// <summary>
        /// BlendShape数据
        /// </summary>
        public Dictionary<string, double>[] BsValues { get; private set; }

        /// <summary>
        /// 音频剪辑
        /// </summary>
        public AudioClip AudioClipMV { get; private set; }
        #endregion

        #region 方法
        /// <summary>
        /// Decodes the frame's base64 audio, drops the first 44 bytes and appends the rest by
        /// reallocating m_audioBytesMV. For example, frames of 1044 and 844 bytes give totals of
        /// 1000 and then 1800, with the second frame's data starting at offset 1000.
        /// </summary>
        public void AddFrame(JsonData frame)
        {
            m_audioBytesWAV[m_index].Bytes = Convert.FromBase64String((string)frame["audio"]);

            int lastL = m_allLenght;

            m_allLenght += m_audioBytesWAV[m_index].Length - 44;

            byte[] newBytes = m_audioBytesMV;
            m_audioBytesMV = new byte[m_allLenght];
            newBytes.CopyTo(m_audioBytesMV, 0);


            for (int i = 44; i < m_audioBytesWAV[m_index].Length; i++)
            {
                m_audioBytesMV[lastL + i - 44] = m_audioBytesWAV[m_index][i];
            }

            // Blend shape values are reserialized and parsed as a map from name to double; m_index
            // then advances one slot per call.
            BsValues[m_index] = JsonMapper.ToObject<Dictionary<string, double>>(frame["values"].ToJson());
            m_index++;
        }

        public void MergeVoiceByPCM()
        {
            // Builds the clip from the joined bytes, which have no headers, and names it after
            // Content.
            AudioClipMV = AudioClipConvert.ToAudioClipPCM(m_audioBytesMV, Content, 1, 16000, false);
        }
        #endregion
       
        /// <summary>
        /// Wraps one frame's raw WAV bytes; ToBytesPCM returns the bytes after the 44-byte header
        /// and keeps that copy in m_bytesPCM.
        /// </summary>
        public struct WavBytes
        {
            private byte[] m_bytesPCM;

            public byte[] Bytes { get; set; }

            /// <summary>
            /// 获取数据的长度
            /// </summary>
            public int Length { get => Bytes.Length; }

            public byte this[int index] => Bytes[index];
            /// <summary>
            /// 转化为PCM数据
            /// </summary>
            /// <returns></returns>
            public byte[] ToBytesPCM()
            {
                // The copy is rebuilt whenever it is empty, so a 44-byte input, which yields an
                // empty array, is copied again on each call.
                if (m_bytesPCM == null || m_bytesPCM.Length == 0)
                {
                    m_bytesPCM = new byte[Bytes.Length - 44];
                    for (int i = 44; i < Bytes.Length; i++)
                    {
                        m_bytesPCM[i - 44] = Bytes[i];
                    }
                }
                return m_bytesPCM;
            }
        }
    }
}

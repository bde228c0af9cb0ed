using System;
using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using ALLATRO.Nuwa;

namespace ALLATRO.Avatariaw
{
    /// <summary>
    /// Base of the one-sentence avatar clients: keeps the service address, sends the request that the
    /// subclass has built, reads the JSON reply and leaves the answer to Parse.
    /// </summary>
    public abstract class NetworkManager_BaseSCI<T> : InnerClassSingleton<T> where T : NetworkManager_BaseSCI<T>
    {
        protected UnityWebRequest m_downloadRequest = null;
        protected JsonData m_receiveData = null;
        protected string m_currentUsername = null;

        protected NetworkManager_BaseSCI(string url)
        {
            DownloadUri = new Uri(url);
        }

        public Uri DownloadUri { get; protected set; }

        /// <summary>
        /// 请求的错误信息，成功时为空
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// The avatar data of the last answer, sent back with each edit of the same role.
        /// </summary>
        public string RealTimeData { get; protected set; }

        /// <summary>
        /// A new role starts without the avatar data of an earlier one.
        /// </summary>
        public bool IsNewRole { set { if (value) RealTimeData = null; } }

        protected virtual IEnumerator StartNetwork()
        {
            // A later call may replace m_downloadRequest while this one is in flight.
            UnityWebRequest request = m_downloadRequest;
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Error = request.error;
                Debug.LogWarning("一句话服务器请求失败：" + Error);
                yield break;
            }
            ParseDownload(request.downloadHandler.data);
        }

        protected virtual void ParseDownload(byte[] resultBytes)
        {
            m_receiveData = JsonMapper.ToObject(Encoding.UTF8.GetString(resultBytes));
        }

        /// <summary>
        /// 解析服务器返回的数据; the concrete client reads the members it keeps
        /// </summary>
        protected virtual void Parse(JsonData data)
        {
        }
    }
}

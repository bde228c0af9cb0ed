/*
 * Builds and sends a JSON POST for the language-to-avatar service and unpacks its reply.
 * SetContent fills the inner data fields: the user and query, plus the RealTimeData string for an
 * existing role. StartNetwork base64-encodes that JSON into the data field of a fixed outer
 * envelope and attaches it to a fresh UnityWebRequest. ParseDownload checks err_msg and result
 * before handing the inner data object to Parse, and Request runs StartNetwork as a coroutine.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using ALLATRO.Nuwa;
using Debug = UnityEngine.Debug;

namespace ALLATRO.Avatariaw.XS
{
    /// <summary>
    /// 语言生成形象的服务组件
    /// </summary>
    public class NetworkManager_SCI<T> : NetworkManager_BaseSCI<T> where T : NetworkManager_SCI<T>
    {
        /// <summary>
        /// 请求的主体数据
        /// </summary>
        private readonly Dictionary<string, string> m_dataFormFields = null;
        /// <summary>
        /// Outer envelope; its logid is drawn once per instance, so every request from this
        /// instance reuses the same value.
        /// </summary>
        private readonly Dictionary<string, object> m_formFields = null;

        protected DownloadHandler m_downloadHandler = null;

        /// <summary>
        /// A null or empty url falls back to a built-in default address.
        /// </summary>
        protected NetworkManager_SCI(string url) : base(string.IsNullOrEmpty(url) ? "http://203.0.113.10:8003/ar-api/avatar/iaw" : url)
        {
            m_dataFormFields = new Dictionary<string, string>();

            m_formFields = new Dictionary<string, object>()
            {
                { "logid" , UnityEngine.Random.Range(1000000, 100000000)},
                { "appid", "xvision_job_name" },
                { "format","json" },
                { "from" ,"xvision"},
                { "cmdid","123"},
                { "clientip","0.0.0.0"}
            };
        }

        protected void CreateDownloadRequest()
        {
            // A new request is created for every call, since a sent request cannot take a new
            // upload body. Error is cleared.
            m_downloadHandler = new DownloadHandlerBuffer();

            m_downloadRequest = new UnityWebRequest(DownloadUri.AbsoluteUri, UnityWebRequest.kHttpVerbPOST)
            {
                timeout = 60,
                downloadHandler = m_downloadHandler
            };
            Error = null;
        }

        protected override IEnumerator StartNetwork()
        {
            CreateDownloadRequest();
            string json = JsonMapper.ToJson(m_dataFormFields);
            UnityEngine.Debug.Log("一句话服务器上传数据：" + json);
            // The inner fields travel as base64 of their UTF-8 JSON; for example, an inner object
            // {} becomes e30=.
            m_formFields["data"] = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            json = LitJson.JsonMapper.ToJson(m_formFields);
            UnityEngine.Debug.Log("林远一句话服务器上传数据：" + json);
            UploadHandler uploader = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json))
            {
                contentType = "application/json"
            };
            m_downloadRequest.uploadHandler = uploader;

            // The base coroutine runs only after the upload handler is attached to the new
            // request.
            yield return base.StartNetwork();
        }

        protected override void ParseDownload(byte[] resultBytes)
        {
            base.ParseDownload(resultBytes);

            // Error is set at whichever check fails first; Parse is reached only when err_msg is
            // success, result is non-empty, and the parsed result is an object with a data key.
            if ("success" != (string)m_receiveData["err_msg"])
            {
                Error = "result isn`t success.";
                Debug.LogWarning(Error);
            }
            else
            {
                string result = (string)m_receiveData["result"];
                if (string.IsNullOrEmpty(result))
                {
                    Error = "result is null.";
                    Debug.LogWarning(Error);
                }
                else
                {
                    UnityEngine.Debug.Log("语言生成形象的结果数据：" + result);

                    JsonData jdNetwork = JsonMapper.ToObject(result);
                    jdNetwork = jdNetwork != null && jdNetwork.IsObject && jdNetwork.ContainsKey("data") ? jdNetwork["data"] : null;
                    if (jdNetwork == null)
                    {
                        Error = "result data is empty, ERROR.";
                        Debug.LogWarning(Error);
                    }
                    else
                        Parse(jdNetwork);
                }
            }
        }

        private void CreateForm(string content)
        {
            // Clearing first drops the json field that an earlier SetContent(content) call left
            // behind.
            m_dataFormFields.Clear();
            m_dataFormFields["username"] = m_currentUsername;
            m_dataFormFields["password"] = "";
            m_dataFormFields["query"] = content;
            m_dataFormFields["database"] = "XR202111";
        }

        public void SetGender(GenderType gender)
        {
        }

        /// <summary>
        /// 设置内容
        /// </summary>
        /// <param name="content">语言</param>
        public void SetContent(string username, string content)
        {
            // A new role sends a new username and no RealTimeData; SetContent(content) keeps the
            // previous username and adds RealTimeData under json.
            IsNewRole = true;
            m_currentUsername = username;
            CreateForm(content);
        }

        public void SetContent(string content)
        {
            IsNewRole = false;
            CreateForm(content);
            m_dataFormFields["json"] = RealTimeData;
        }

        /// <summary>
        /// Only builds and runs the request; SetContent must be called first, or the data fields
        /// are empty or left over from an earlier call.
        /// </summary>
        public IEnumerator Request()
        {
            yield return StartNetwork();
        }
    }
}

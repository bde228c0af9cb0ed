/*
 * Builds form-encoded POST requests for a query service and checks the JSON replies. A caller
 * calls a SetContent overload to rebuild the form, may call SetGender, and then runs the Request
 * coroutine. Request posts either a WWWForm or a string dictionary, depending on m_isUseWWWForm.
 * ParseDownload then sets Error or passes the data node to Parse. The username and gender tag
 * persist across calls, but the form is rebuilt on each SetContent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using ALLATRO.Nuwa;
using LitJson;

namespace ALLATRO.Avatariaw.HT
{
    public class NetworkManager_SCI<T> : NetworkManager_BaseSCI<T> where T : NetworkManager_SCI<T>
    {
        /// <summary>
        /// Selects which form representation CreateForm, SetGender, SetContent and Request use. The
        /// constructor below sets it to false, so instances built through it take the dictionary
        /// path.
        /// </summary>
        readonly bool m_isUseWWWForm = true;
        readonly Dictionary<string, string> m_dataFormFields = null;
        WWWForm m_wwwForm = null;
        /// <summary>
        /// Null until SetGender runs. It is kept so that SetContent(content) can re-add it to each
        /// rebuilt form.
        /// </summary>
        string m_setGender = null;

        NetworkManager_SCI(string url)
            : base(string.IsNullOrEmpty(url) ? "http://203.0.113.10:8425/AvatarIAW" : url)
        {
            m_isUseWWWForm = false;
            m_dataFormFields = new Dictionary<string, string>();
        }

        protected void CreateDownloadRequest(WWWForm wwwForm)
        {
            // A new request is made for every call, since a sent request cannot be sent again.
            m_downloadRequest = UnityWebRequest.Post(DownloadUri.AbsoluteUri, wwwForm);
            Error = null;
        }

        private void CreateDownloadRequest(Dictionary<string, string> formFields)
        {
            m_downloadRequest = UnityWebRequest.Post(DownloadUri.AbsoluteUri, formFields);
            Error = null;
        }

        protected IEnumerator StartNetwork(WWWForm wwwForm)
        {
            CreateDownloadRequest(wwwForm);
            var strInfo = JsonMapper.ToJson(wwwForm.headers);
            Debug.Log("一句话服务器上传数据：" + strInfo);

            yield return StartNetwork();
        }

        protected IEnumerator StartNetwork(Dictionary<string, string> formFields)
        {
            CreateDownloadRequest(formFields);
            var strInfo = JsonMapper.ToJson(formFields);
            Debug.Log("一句话服务器上传数据：" + strInfo);

            yield return StartNetwork();
        }

        protected override void ParseDownload(byte[] resultBytes)
        {
            base.ParseDownload(resultBytes);

            // A reply counts only if its message is "success" and it carries a non-null data node;
            // otherwise Error is set and Parse is skipped.
            if ("success" != (string)m_receiveData["message"])
            {
                Error = "result isn`t success.";
                Debug.LogWarning(Error);
                return;
            }

            JsonData data = m_receiveData.ContainsKey("data") ? m_receiveData["data"] : null;
            if (null == data)
            {
                Error = "result is empty, ERROR.";
                Debug.LogWarning(Error);
                return;
            }
            Parse(data);
        }

        private void CreateForm(string content)
        {
            if (m_isUseWWWForm)
            {
                m_wwwForm = new WWWForm();
                m_wwwForm.AddField("username", m_currentUsername);
                m_wwwForm.AddField("query", content);
            }
            else
            {
                // Clearing removes setGender and json left from the previous request, so each form
                // starts with only username and query.
                m_dataFormFields.Clear();
                m_dataFormFields["username"] = m_currentUsername;
                m_dataFormFields["query"] = content;
            }
        }

        public void SetGender(GenderType gender)
        {
            // The enum value is used directly as an index into GenderTag, so it must fall within
            // that table.
            m_setGender = AboutGender.GenderTag[(int)gender];
            // Writes into the form made by the latest SetContent, so call it after SetContent.
            if (m_isUseWWWForm)
            {
                m_wwwForm.AddField("setGender", m_setGender);
            }
            else
            {
                m_dataFormFields["setGender"] = m_setGender;
            }
        }

        public void SetContent(string username, string content)
        {
            // This overload adds neither the stored gender nor a json field.
            IsNewRole = true;
            m_currentUsername = username;
            CreateForm(content);
        }

        public void SetContent(string content)
        {
            // Reuses the username stored by an earlier call.
            IsNewRole = false;
            CreateForm(content);
            if (m_isUseWWWForm)
            {
                if (!string.IsNullOrEmpty(m_setGender)) m_wwwForm.AddField("setGender", m_setGender);
                m_wwwForm.AddField("json", RealTimeData);
            }
            else
            {
                if (!string.IsNullOrEmpty(m_setGender)) m_dataFormFields["setGender"] = m_setGender;
                m_dataFormFields["json"] = RealTimeData;
            }
        }

        public IEnumerator Request()
        {
            // The form posted is whatever the latest SetContent and SetGender calls built.
            if (m_isUseWWWForm) yield return StartNetwork(m_wwwForm);
            else yield return StartNetwork(m_dataFormFields);
        }
    }
}

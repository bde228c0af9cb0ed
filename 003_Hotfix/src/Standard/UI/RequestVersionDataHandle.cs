/*
 * Sends a version-update query as soon as the handle is constructed and acts as a yield
 * instruction, so a coroutine can wait until either callback has run. The request body carries the
 * device model, channel ID and app version; success fills Vd from the response, while failure only
 * records the message.
 */
using Baidu.VR;
using LitJson;
using Baidu.VR.Zion.Internal.Core.Native;
using UnityEngine;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Global;

namespace Hotfix.Standard.UI
{
    public class RequestVersionDataHandle : ZionBaseYieldInstruction
    {
        public VersionData Vd;
        public string ErrorMessage;
        
        /// <summary>
        /// Stays -1 when the request fails, because only the success callback copies a code from
        /// the parsed data.
        /// </summary>
        public int ErrorCode = -1;
        public RequestVersionDataHandle()
        {
            JsonData json = new JsonData();
            json["device"] = Singleton2<ZionDeviceInterface>.Instance.GetSystemModel();
            json["channel_id"] = Zion.Instance.configs.GetConfig<MainConfig>().channelID;
            json["version"] = Singleton2<ZionDeviceInterface>.Instance.GetAppVersion();
            HttpClient.Post(HttpProtocol.VERSION_UPDATE, JsonMapper.ToJson(json),
                (message) =>
                {
                    Vd = new VersionData();
                    Vd.ParseJson(message); 
                    ErrorCode = Vd.ErrorCode;
                    ErrorMessage = Vd.Message;
                    m_isDone = true;
                }, (message) =>
                {
                    m_isDone = true;
                    ErrorMessage = message;
                }, 3);
        }
        
        public override bool IsDone()
        {
            return m_isDone;
        }

        public override bool keepWaiting => !m_isDone;

        public override void Update()
        {
            
        }
    }
}

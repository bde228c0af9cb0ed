// Stand-in for the host app's own pages. On the phones (platforms 2 and 3) the host is a Flutter
// app (ClientManager.Flutter): the page the hot-fix asks for (ENTER_FLUTTER_WIDGET, e.g.
// {"mtd":"entryMine"}) is logged, not shown ("[Flutter] page entryMine"), and CheckVersionUpdate
// (a guest's login there) opens its login page ("[Flutter] page login"), which a passport login
// (`server qrlogin NAME`) completes. When a guest session logs in (that page, or the hot-fix's QR or
// SMS login), the host hands the hot-fix the login status change:
// Hotfix.DllMain.OnMsgFromFlutter({"mtd":"onLoginStatusChanged"}), an entry like DllLoaded and Main.
using com.ootii.Messages;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Type = Baidu.VR.Zion.Internal.Message.Type;

namespace Baidu.VR.Zion
{
    public static class FlutterHost
    {
        /// <summary>The host's start on platform (MainApp.Boot): the phones' host is the Flutter app.</summary>
        public static void Start(int platform)
        {
            if (platform != 2 && platform != 3) return;
            ClientManager.Instance.Flutter = true;
            MessageDispatcher.AddListener(Type.ENTER_FLUTTER_WIDGET.ToString(),
                m => Debug.Log("[Flutter] page " + LitJson.JsonMapper.ToObject<FlutterUnity.MsgFromFlutter>((string)m.Data).mtd));
            MessageDispatcher.AddListener(Type.CheckVersionUpdate.ToString(), m => Debug.Log("[Flutter] page login"));
        }

        /// <summary>A guest session logged in: the host's message to the hot-fix.</summary>
        public static void LoginStatusChanged()
        {
            const string msg = @"{""mtd"":""onLoginStatusChanged""}";
            Debug.Log("[Flutter] " + msg);
            XRBehaviourUnity.FindClass("Hotfix.DllMain")?.GetMethod("OnMsgFromFlutter")?.Invoke(null, new object[] { new Letter { Data = msg } });
        }
    }
}

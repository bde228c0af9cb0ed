/*
 * Shows a VR marquee popup on request, except right after a server marquee message. Awake
 * publishes the instance and listens for MARQUEE_MESSAGE to raise a flag. On platform value 1,
 * OnReceiveMarqueeMessage creates the popup only while that flag is clear, then clears it, so each
 * server message suppresses one popup; other platform values do nothing.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace Hotfix.Standard.UI
{
    public class MarqueeListenerManager : XRBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened instance is the one reached through
        /// this field.
        /// </summary>
        public static MarqueeListenerManager Instance;

        /// <summary>
        /// Set when the server's marquee message arrives (the bracelet shows that one), so the next
        /// call here skips its popup.
        /// </summary>
        private bool isSocketUIMsg; //判断是否刚刚收到socket消息，避免直接显示UI场景跑马灯多次
        public override void Awake()
        {
            Instance = this;
            MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.MARQUEE_MESSAGE.ToString(), m => isSocketUIMsg = true);
        }
        public void OnReceiveMarqueeMessage()
        {
            switch (DllMain.curPlatform)
            {
                case 1:
                    // Example: a server message sets the flag, the next call skips the popup and
                    // resets it, and the call after that shows the popup.
                    if (!isSocketUIMsg)
                    {
                        // The prefab path is resolved through AssetsCenter and instantiated
                        // asynchronously; the returned handle is not kept.
                        var _uiMarqueeReq = InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/VR_MarqueePupWindow.prefab"));
                    }
                    isSocketUIMsg = false;
                    break;
                case 2:
                case 3:
                case 4:
                    break;

            }
        }
    }
}

using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace Hotfix.Standard.UI
{
    /// <summary>
    /// The last instance to wake becomes Instance.
    /// </summary>
    public class MarqueeListenerManager : XRBehaviour
    {
        public static MarqueeListenerManager Instance;

        /// <summary>
        /// Nothing shown here ever sets this flag, so the popup is created on every call on
        /// platform 1.
        /// </summary>
        private bool isSocketUIMsg; //判断是否刚刚收到socket消息，避免直接显示UI场景跑马灯多次
        public override void Awake()
        {
            Instance = this;
        }
        public void OnReceiveMarqueeMessage()
        {
            switch (DllMain.curPlatform)
            {
                // Only platform 1 creates the popup; platforms 2 to 4 and any other value do
                // nothing.
                case 1:
                    if (!isSocketUIMsg)
                    {
                        var _uiMarqueeReq = InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/VR_MarqueePupWindow.prefab"));
                    }
                    break;
                case 2:
                case 3:
                case 4:
                    break;

            }
        }
    }
}

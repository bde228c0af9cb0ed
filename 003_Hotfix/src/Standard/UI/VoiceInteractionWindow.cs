/*
 * Handles UI events from voice-interaction views: it opens or closes the sender through the shared
 * canvas, or shows a microphone-permission prompt. The prompt prefab loads asynchronously; once
 * loaded it is instantiated, filled with localized texts and opened, and its buttons either
 * request the RECORD_AUDIO permission and close it, or just close it.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Baidu.Zion.Internal.UI;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Hotfix.Standard.UI
{
    public class VoiceInteractionWindow : XRBehaviour
    {
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Open and close report false; the permission event and unknown events report true.
            if ("openWindow" == EventType)
            {
                Zion.Instance.uiCanvas.Open(go);
                return false;
            }
            else if ("closeWindow" == EventType)
            {
                Zion.Instance.uiCanvas.Close(go);
                return false;
            }
            else if ("openCheckPemission" == EventType)
            {
                OpenPermissionRequestWindow();
            }
            else
            {
                return true;
            }

            return true;
        }
        
        private void OpenPermissionRequestWindow()
        {
            // The prefab path is resolved through AssetsCenter first, and the prompt appears only
            // after the Completed callback runs.
            AsyncOperationHandle<GameObject> objectHandle = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            objectHandle.Completed += OnRetainingLoadComplete;
        }

        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            // Each completed load creates a new copy, so two permission events show two prompts.
            var remindWindow = Object.Instantiate(obj.Result);
            var windowCtrl = remindWindow.GetComponent<CommonRemindWindow>();
            windowCtrl.Init(
                Lang.Instance.FormatString("permission_title"),
                Lang.Instance.FormatString("permission_xiaodu_micphone"),
                RemindWindowType.CancelOrConfig,
                Lang.Instance.FormatString("cancel"),
                Lang.Instance.FormatString("confirm"));

            Zion.Instance.uiCanvas.Open(remindWindow);

            // Listeners are attached after Open; on confirm, the permission request is sent before
            // the prompt closes.
            windowCtrl.onConfirmClick.AddListener(() =>
            {
                Singleton2<ZionDeviceInterface>.Instance.RequestPemission(new PermissionType[] { PermissionType.RECORD_AUDIO });

                Zion.Instance.uiCanvas.Close(remindWindow);
            });

            windowCtrl.onCancelClick.AddListener(()
                => { Zion.Instance.uiCanvas.Close(remindWindow); });
        }
    }
}

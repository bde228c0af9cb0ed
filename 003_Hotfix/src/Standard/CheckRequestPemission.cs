/*
 * Asks the user, through the generic two-button remind window, about location permission before
 * the flow continues. The window loads asynchronously from the constructor, and both buttons mark
 * the wait done, so the caller moves on whichever is chosen. Only confirm destroys the window and
 * sends the fine-location permission request.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.Zion.Internal.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.Video;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    // 请求系统权限
    public class CheckRequestPemission : CheckMainProcess
    {
        private string[] permission = {""};

        public CheckRequestPemission()
        {
            var task = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            task.Completed += OnWindowLoadComplete;
        }

        // 窗口加载完成
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject window = GameObject.Instantiate(obj.Result);
            var commonRemind = window.GetComponent<CommonRemindWindow>();
            commonRemind.Init(Lang.Instance.FormatString("permission_title"), Lang.Instance.FormatString("permission_content"), RemindWindowType.confirm_cancel, Lang.Instance.FormatString("cancel"), Lang.Instance.FormatString("confirm"));
            Zion.Instance.uiCanvas.Open(window);

            // 点击「确定」
            commonRemind.onConfirmClick.AddListener(() =>
            {
                // The wait is marked done first, then the window is closed and destroyed and the
                // request is sent, all within this one click handler.
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(window);
                GameObject.Destroy(window);
                Singleton2<ZionDeviceInterface>.Instance.RequestPemission(new Baidu.VR.Zion.Internal.PermissionType[] { Baidu.VR.Zion.Internal.PermissionType.ACCESS_FINE_LOCATION });
            });
            
            // 点击「取消」
            commonRemind.onCancelClick.AddListener(() =>
            {
                // Cancelling still completes the wait, and no permission is requested on this
                // path.
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(window);
            });
        }
    }
}

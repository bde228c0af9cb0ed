/*
 * Shows the privacy agreement window and completes the wait only when the user agrees. The
 * constructor starts an asynchronous load of the window, and OnWindowLoadComplete opens it and
 * wires both buttons. Agreeing requests fine-location permission, marks the check done and removes
 * the window. Disagreeing loads a retention prompt: its confirm button only closes that prompt,
 * leaving the privacy window open for another choice, and its cancel button quits the application.
 */
using Baidu.Zion.Internal.UI;
using Baidu.VR.Internal.Core.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.Video;
using Baidu.VR;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    // 隐私管理协议
    public class CheckProtocol : CheckMainProcess
    {
        public CheckProtocol()
        {
            var task = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/PrivacyProtection.prefab"));
            task.Completed += OnWindowLoadComplete;
        }

        // 窗口加载完成
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject window = GameObject.Instantiate(obj.Result);
            var privacyProtection = window.GetComponent<PrivacyProtection>();
            Zion.Instance.uiCanvas.Open(window);

            // 点击「同意」
            privacyProtection.onAgreeClick.AddListener(() =>
            {
                // 请求系统权限
                Singleton2<ZionDeviceInterface>.Instance.RequestPemission(new Baidu.VR.Zion.Internal.PermissionType[] { Baidu.VR.Zion.Internal.PermissionType.ACCESS_FINE_LOCATION });
                // This is the only place the check is marked done, so the caller's yield moves on
                // only after agreement.
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(window);
                GameObject.Destroy(window);
            });

            // 点击「不同意」
            privacyProtection.onDisagreeClick.AddListener(() =>
            {
                // Each disagree click loads a new retention prompt while the privacy window stays
                // open underneath.
                var task = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
                task.Completed += OnRetainingLoadComplete;
            });
        }

        // 确认弹窗加载完成
        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject window = GameObject.Instantiate(obj.Result);
            var retaining = window.GetComponent<CommonRemindWindow>();
            retaining.Init(Lang.Instance.FormatString("warm_prompt"), Lang.Instance.FormatString("service_promt_content"), RemindWindowType.confirm_cancel, Lang.Instance.FormatString("disagree_exit"), Lang.Instance.FormatString("agree"));
            Zion.Instance.uiCanvas.Open(window);
            
            // 点击「同意并继续」
            retaining.onConfirmClick.AddListener(() =>
            {
                // m_isDone is not set here, so the caller keeps waiting until the user agrees in
                // the privacy window.
                Zion.Instance.uiCanvas.Close(window);
                GameObject.Destroy(window);
                
            });
            
            // 点击「不同意并退出」
            retaining.onCancelClick.AddListener(() =>
            {
                // The only way out of this check other than agreeing is ending the application.
                Application.Quit();
                
            });
        }
    
    }
}

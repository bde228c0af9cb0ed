/*
 * Permission prompt window. Awake takes the content text and the confirm, protocol and protected
 * buttons from ExtralDatas slots 0 to 3, fills the texts from Lang strings, and hooks the two link
 * buttons. Each link button stores its page address and starts an asynchronous load of the web
 * view prefab. When the load completes, a copy is instantiated, pointed at the stored address and
 * opened on the UI canvas; the canvas closes it when the view's close event fires. What confirm
 * does is left to callers through onConfirmClick.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.Zion.Internal.UI;
using System;

namespace Hotfix.Standard.UI
{
    public class PermissionWindow : XRBehaviour
    {
        private TextMeshProUGUI _content;
        private Button _confirmBtn;
        private Button _protocolBtn;
        private Button _protectedBtn;
        /// <summary>
        /// Shared between the click handlers and the load callback, and read only when a load
        /// completes; if two clicks happen before the first load ends, both views open the later
        /// address.
        /// </summary>
        private string _currentOpenUrl;
        /// <summary>
        /// Gives callers the button's click event to add listeners to; _confirmBtn is assigned in
        /// Awake, so this is usable only after Awake.
        /// </summary>
        public UnityEvent onConfirmClick
        {
            get
            {
                Debug.LogError(_confirmBtn);
                return _confirmBtn.onClick;
            }
        }
        public override void Awake()
        {
            this._content = base.BaseMono.ExtralDatas[0].parama.GetComponent<TextMeshProUGUI>();
            this._confirmBtn = base.BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            this._confirmBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("confirm");
            this._protocolBtn = base.BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            this._protectedBtn = base.BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            this._content.text = Lang.Instance.FormatString("permission_content");
            _protocolBtn.onClick.AddListener(delegate
            {
                _currentOpenUrl = "https://portal.example/xr/#/s/agreement";
                OpenWebView();
            });
            _protectedBtn.onClick.AddListener(delegate
            {
                _currentOpenUrl = "https://portal.example/xr/#/s/privacy";
                OpenWebView();
            });
        }

        private void OpenWebView()
        {
            // Every click starts a new load, so each click produces its own web view window.
            AsyncOperationHandle<GameObject> _protectedPanelHandler = InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ProtocolWebView.prefab"));
            _protectedPanelHandler.Completed += OnWindowLoadComplete;
        }
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = UnityEngine.Object.Instantiate(obj.Result);
            CommonWebView webview = go.GetComponent<CommonWebView>();
            webview.LoadUrl(_currentOpenUrl);
            Zion.Instance.uiCanvas.Open(go);
            // The handler captures go, so the close event closes this particular window instance.
            webview.closeClickEvent += () =>
            {
                Zion.Instance.uiCanvas.Close(go);
            };
        }
    }
}

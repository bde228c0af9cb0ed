/*
 * Drives a popup whose widgets come from BaseMono.ExtralDatas by fixed index. Awake fills the
 * title, content and button text from localized strings and wires both buttons. The close button
 * removes the popup from the UI canvas and destroys it. The other loads a web view prefab, points
 * it at HttpProtocol.SHELL_ACTIVE and opens it, closing it again on its close event.
 */
using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Internal.Core.Utils;
using Baidu.Zion.Internal.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal;

namespace Hotfix.Standard
{
    public class ShellActive:XRBehaviour
    {
 
        private Button _closeBtn, _activeRule;
        private Text _title;
        private TextMeshProUGUI _context;
        private Text _btnText;
        
           
        public override void Awake()
        {
            // Indexes 0 to 4 must match the order set up on the object; a mismatch leaves a null
            // from GetComponent, and the assignments below then throw.
            _closeBtn =  BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            _activeRule =  BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            _title =  BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            _context =  BaseMono.ExtralDatas[3].parama.GetComponent<TextMeshProUGUI>();
            _btnText =  BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
            _title.text = Lang.Instance.FormatString("shell_active_title");
            _context.text = Lang.Instance.FormatString("shell_active_content");
            _btnText.text = Lang.Instance.FormatString("confirmBtn");
            _closeBtn.onClick.AddListener(CloseWindow);
            _activeRule.onClick.AddListener(OpenWebView);
            
        }
        
        private void CloseWindow()
        {
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            UnityEngine.Object.Destroy(BaseMono.gameObject);
        }

        private void OpenWebView()
        {
            InternalAddressable.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ProtocolWebView.prefab"))
                .Completed += OnWindowLoadComplete;
        }

        void OnWindowLoadComplete(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> obj)
        {
            // Each click loads and instantiates a separate copy of the web view.
            var window = UnityEngine.Object.Instantiate(obj.Result);
            CommonWebView comViewPanel = window.GetComponent<CommonWebView>();
            comViewPanel.LoadUrl(HttpProtocol.SHELL_ACTIVE);
            Zion.Instance.uiCanvas.Open(window);
            comViewPanel.closeClickEvent += () => { Zion.Instance.uiCanvas.Close(window); };
        }
    }
}

/*
 * Shows a dismissable message: Start copies the public message into the first child's Text and
 * wires the second child's Button to destroy the whole object, so message must be set before Start
 * and later changes are not shown.
 */
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// 提示对话框脚本
    /// </summary>
    public class MessageTipsPanel : XRBehaviour
    {
        private Text _messageTxt;
        private Button _closeBtn;
        public string message;
        public override void Start()
        {
            _messageTxt = BaseMono.transform.GetChild(0).GetComponent<Text>();
            _closeBtn = BaseMono.transform.GetChild(1).GetComponent<Button>();
            _messageTxt.text = message;
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
        }

        private void OnClickCloseBtn()
        {
            GameObject.Destroy(BaseMono.gameObject);
        }
    }
}

/*
 * Runs an invite-code entry panel. Awake registers the panel with UIManager by name and picks its
 * input field by DllMain.curPlatform: a VrInputFieldCustom for value 1, a standard InputField for
 * values 2 to 5. It also takes the error tips and the confirm button from ExtralDatas slots 1 and
 * 2. Each text change enables confirm only while the chosen field holds text. Confirm sends the
 * typed code as an InviteCodeBind message, and back sends a dialog-confirm message and quits.
 * ShowErrorTips shows the tip and hides it two seconds later.
 */
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.UI;
using Baidu.VR.IME;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// 邀请码的面板.
    /// </summary>
    public class InviteCodePanel : XRBehaviour
    {
        private InputField _inviteCodeInput;

        /// <summary>
        /// Only one of this and _inviteCodeInput is assigned in Awake, chosen by curPlatform; the
        /// other stays null for the panel's lifetime.
        /// </summary>
        private VrInputFieldCustom _inviteCodeInputVR;
        private GameObject _errorTips;
        private GameObject _confirmBtn;
        /// <summary>
        /// Each of the three event names maps to a handler, and every event, matched or not, still
        /// reaches the base listener, whose result is returned.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            switch (EventType)
            {
                case "InviteCode_Back":
                    OnClickBackBtn();
                    break;
                case "InviteCode_Confirm":
                    OnClickConfirmBtn();
                    break;
                case "InviteCode_CloseErrorTips":
                    CloseErrorTips();
                    break;
                default:
                    break;
            }
            return base.OnUIEventListener(EventType, go);
        }

        public override void Awake()
        {
            // The name is set before AddPanel so the panel is registered under this fixed key
            // whatever the object was called before.
            BaseMono.gameObject.name = "InviteCodePanel";
            UIManager.Instance.AddPanel(BaseMono.gameObject.name, BaseMono.gameObject);
            // Platform value 1 takes the VR field and 2 to 5 take the standard InputField; any
            // other value leaves both field references unset.
            if(DllMain.curPlatform == 1)
            {
                _inviteCodeInputVR = BaseMono.ExtralDatas[0].parama.GetComponent<VrInputFieldCustom>();
                _inviteCodeInputVR.onValueChanged.AddListener(OnValueChanged);
            }
            else if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                _inviteCodeInput = BaseMono.ExtralDatas[0].parama.GetComponent<InputField>();
                _inviteCodeInput.onValueChanged.AddListener(OnValueChanged);
            }
            _errorTips = BaseMono.ExtralDatas[1].parama.gameObject;
            _confirmBtn = BaseMono.ExtralDatas[2].parama.gameObject;
        }

        private void OnValueChanged(string arg0)
        {
            if (DllMain.curPlatform == 1)
            {
                // Example: "" makes the button non-interactable and "A" makes it interactable; a
                // string of spaces counts as text.
                _confirmBtn.GetComponent<Button>().interactable = !string.IsNullOrEmpty(_inviteCodeInputVR.text);
            }
            else if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                _confirmBtn.GetComponent<Button>().interactable = !string.IsNullOrEmpty(_inviteCodeInput.text);
            }
        }

        private void OnClickBackBtn()
        {
            // The dialog-confirm message goes out before the quit request; Application.Quit is
            // ignored when running in the editor.
            com.ootii.Messages.MessageDispatcher.SendMessage(Baidu.VR.Zion.Internal.Message.Type.MSG_DLG_CONFIRM.ToString(), 0);
            Application.Quit();
        }

        private void OnClickConfirmBtn()
        {
            // The code is read from the field at click time, not cached from OnValueChanged; if
            // curPlatform matches neither branch, data.code keeps its default.
            var data = new Baidu.VR.Zion.Internal.Message.InviteCodeBind();
            if(DllMain.curPlatform == 1)
            {
                data.code = _inviteCodeInputVR.text;

            }
            else if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3 || DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                data.code = _inviteCodeInput.text;
            }           
            com.ootii.Messages.MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.MSG_NET_INVITECODE_BIND.ToString(), data);
        }

        public void ShowErrorTips()
        {
            _errorTips.SetActive(true);
            // The tip hides after 2 seconds unless the InviteCode_CloseErrorTips event hides it
            // first.
            Timer.DelayInvoke(2f, CloseErrorTips);
        }

        private void CloseErrorTips()
        {
            _errorTips.SetActive(false);
        }
    }
}

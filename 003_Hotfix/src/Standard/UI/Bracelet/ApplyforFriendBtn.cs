/*
 * Drives the buttons of an add-friend screen. Awake reads four transforms from
 * BaseMono.ExtralDatas slots 0 to 3. Start shows either the apply button or the remove button,
 * depending on isFriend. OnUIEventListener routes four event strings to click handlers, which show
 * the applied marker or show and hide the second-confirm panel.
 */
using Baidu.Zion.Internal.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.Standard.UI.Bracelet
{
    /// <summary>
    /// 主控手环了解更多->添加好友界面按钮
    /// </summary>
    public class ApplyforFriendBtn : XRBehaviour
    {
        private Transform _applyforBtn;
        private Transform _applyFinished;
        private Transform _removeFriendBtn;
        private Transform _secondConfirm;
        private bool isFriend = false;

        public override void Awake()
        {
            // The slot order is fixed: 0 is the apply button, 1 the applied marker, 2 the remove
            // button and 3 the confirm panel. A list shorter than four entries throws here.
            _applyforBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Transform>();
            _applyFinished = BaseMono.ExtralDatas[1].parama.GetComponent<Transform>();
            _removeFriendBtn = BaseMono.ExtralDatas[2].parama.GetComponent<Transform>();
            _secondConfirm = BaseMono.ExtralDatas[3].parama.GetComponent<Transform>();
        }

        public override void Start()
        {
            // Exactly one of the two buttons ends up active. isFriend is read only here, so
            // changing it later does not swap the buttons.
            if (isFriend)
            {
                _removeFriendBtn.gameObject.SetActive(true);
                _applyforBtn.gameObject.SetActive(false);
            }
            else
            {
                _applyforBtn.gameObject.SetActive(true);
                _removeFriendBtn.gameObject.SetActive(false);
            }
        }

        public override void Update()
        {

        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Returns false for each of the four handled event types and true for any other.
            if (EventType == "applyfor")
            {
                OnClickApplyforBtn();
                return false;
            }
            if (EventType == "removeFriend")
            {
                OnClickRemoveFriendBtn();
                return false;
            }
            if (EventType == "secondConfirm")
            {
                OnClickSecondConfirmBtn();
                return false;
            }
            if (EventType == "cancelConfirm")
            {
                OnClickCancelConfirmBtn();
                return false;
            }
            return true;

        }

        /// <summary>
        /// 点击申请添加好友按钮
        /// </summary>
        private void OnClickApplyforBtn()
        {
            // The apply button itself stays active; only the applied marker is added.
            _applyFinished.gameObject.SetActive(true);
        }

        private void OnClickRemoveFriendBtn()
        {
            _secondConfirm.gameObject.SetActive(true);
        }

        private void OnClickSecondConfirmBtn()
        {
            // Confirming and cancelling both just hide the confirm panel.
            _secondConfirm.gameObject.SetActive(false);
        }

        private void OnClickCancelConfirmBtn()
        {
            _secondConfirm.gameObject.SetActive(false);
        }
    }
}

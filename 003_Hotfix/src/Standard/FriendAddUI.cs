/*
 * Drives a small friend-action popup with four panels taken from the extra-data slots: apply,
 * request sent, delete, and a confirm panel. ChangeType stores the target network id and name,
 * then shows one panel by setting its scale to one and the others to zero. Every panel except the
 * confirm one is hidden again by a delayed callback. The button handlers wired in Awake call
 * FriendDefine and ChangeType with the stored id and name, so ChangeType must run before any
 * button is pressed.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard
{
    public class FriendAddUI : XRBehaviour
    {
        private FriendAddStatus _status;
        private Transform _applyFriendUI;
        private Transform _sendRequestUI;
        private Transform _deleteFriendUI;
        private Transform _twiceUI;

        /// <summary>
        /// Filled by ChangeType and read by the button handlers; before the first call the id is 0
        /// and the name is null.
        /// </summary>
        private ulong _id;
        private string _name;

        public bool IsWait = false;

        public override void Awake()
        {
            base.Awake();
            _applyFriendUI = BaseMono.ExtralDatas[0].parama;
            _sendRequestUI = BaseMono.ExtralDatas[1].parama;
            _deleteFriendUI = BaseMono.ExtralDatas[2].parama;
            _twiceUI = BaseMono.ExtralDatas[3].parama;
            // Apply sends a friend request for the stored player, then switches to the
            // request-sent panel with the same id and name.
            _applyFriendUI.GetComponent<Button>().onClick.AddListener(() =>
            {
                FriendDefine.SendFriendApply(_id, _name);
                ChangeType((int)FriendAddStatus.sendRequest, _id, _name);
            });
            // Delete sends nothing at this point; it only opens the confirm panel.
            _deleteFriendUI.GetComponent<Button>().onClick.AddListener(() =>
            {
                ChangeType((int)FriendAddStatus.twice, _id, _name);
            });
            _twiceUI.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                ChangeType((int)FriendAddStatus.applyFriend, _id, _name);
            });
            // This listener is on the same child 0 button as the one above it. One click first
            // shows the apply panel and then sends the delete request for the stored id and name.
            _twiceUI.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                FriendDefine.SendFriendDelete(_id, _name);
            });
        }

        public void WaitNext()
        {
            IsWait = true;
        }

        private enum FriendAddStatus
        {
            applyFriend =0,
            sendRequest =1,
            deleteFriend =2,
            twice =3
        }

        /// <summary>
        /// code is cast straight to FriendAddStatus, so 0 to 3 each pick a panel. Any other value
        /// falls to default, which leaves the panel scales unchanged but still stores the id and
        /// name.
        /// </summary>
        public void ChangeType(int code, ulong networkId,string name = "")
        {
            // Any ChangeType call clears IsWait; within this class, WaitNext is the only place
            // that sets it true.
            if (IsWait)
            {
                IsWait = false;
            }
            _id = networkId;
            _name = name;
            switch ((FriendAddStatus)code)
            {
                case FriendAddStatus.applyFriend:
                    _applyFriendUI.localScale = Vector3.one;
                    _sendRequestUI.localScale = Vector3.zero;
                    _deleteFriendUI.localScale = Vector3.zero;
                    _twiceUI.localScale = Vector3.zero;
                    // Each call schedules its own hide, and nothing here cancels one scheduled by
                    // an earlier call. A panel shown again within the 5f delay can therefore be
                    // hidden by that earlier callback.
                    Timer.DelayInvoke(5f, () =>
                    {
                        _applyFriendUI.localScale = Vector3.zero;
                    });
                    break;
                case FriendAddStatus.sendRequest:
                    _applyFriendUI.localScale = Vector3.zero;
                    _sendRequestUI.localScale = Vector3.one;
                    _deleteFriendUI.localScale = Vector3.zero;
                    _twiceUI.localScale = Vector3.zero;
                    Timer.DelayInvoke(5f, () =>
                    {
                        _sendRequestUI.localScale = Vector3.zero;
                    });
                    break;
                case FriendAddStatus.deleteFriend:
                    _applyFriendUI.localScale = Vector3.zero;
                    _sendRequestUI.localScale = Vector3.zero;
                    _deleteFriendUI.localScale = Vector3.one;
                    _twiceUI.localScale = Vector3.zero;
                    Timer.DelayInvoke(5f, () =>
                    {
                        _deleteFriendUI.localScale = Vector3.zero;
                    });

                    break;
                // The confirm panel has no timed hide; it stays visible until its button changes
                // the state.
                case FriendAddStatus.twice:
                    _applyFriendUI.localScale = Vector3.zero;
                    _sendRequestUI.localScale = Vector3.zero;
                    _deleteFriendUI.localScale = Vector3.zero;
                    _twiceUI.localScale = Vector3.one;
                    break;
                default:
                    break;
            }
        }
    }
}

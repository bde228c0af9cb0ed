/*
 * Runs one row of the add-friend list. The row shows a name, a downloaded head picture and one of
 * three states that SetData picks: a delete button for an existing friend, a sent icon for a
 * pending request, or an add button otherwise. Awake takes its widgets from the host's ExtralDatas
 * slots and hides all of them, so SetData must come after Awake. Button events arrive as strings
 * in OnUIEventListener, which switches widgets, sends add or delete requests through FriendDefine
 * and records added roles in VoiceCallManager's friend cache. Deleting takes two steps: a confirm
 * panel opens first, and its cancel button brings the delete button back.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal;
using Hotfix.Standard.UI.VoiceCall;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class FriendRoleInfoAdd : XRBehaviour
    {
        #region UI Components

        public GameObject AddInfoObj;
        public RawImage HeadPortrait;
        public Text Name;

        GameObject btn_DeleteFriend;
        GameObject AffrimCheckRoot;
        GameObject btn_AffrimCancel;
        GameObject btn_AffrimDelete;
        GameObject btn_AddFriend;
        GameObject icon_AlreadySend;

        #endregion
        #region 参数

        private Friend roleData;
        /// <summary>
        /// Set by SetData. It is called with the role id when a delete is confirmed, before the
        /// delete request goes out. If it is null, the confirm step still hides the panel and sends
        /// the request.
        /// </summary>
        Action<ulong> DeleteFriendFunc;
        #endregion
        #region 常量

        /// <summary>
        /// Event names are matched exactly, so button strings must use these values, which are not
        /// always the field names: AffrimdDelete is "AffrimDelete" and RelieveFriend is
        /// "ReliveFriend".
        /// </summary>
        public const string DeleteFriend = "deleteFriend";
        public const string AddFriend = "AddFriend";
        public const string AffrimdDelete = "AffrimDelete";
        public const string AffrimdCancel = "AffrimdCancel";
        public const string RelieveFriend = "ReliveFriend";
        #endregion
        #region 构造
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            // Slots 0 to 7 are read by position, so the prefab must list, in this order: head
            // image, name text, delete button, confirm root, cancel, confirm delete, add button
            // and sent icon.
            HeadPortrait = this.BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = this.BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            btn_DeleteFriend = this.BaseMono.ExtralDatas[2].parama.gameObject;
            AffrimCheckRoot = this.BaseMono.ExtralDatas[3].parama.gameObject;
            btn_AffrimCancel = this.BaseMono.ExtralDatas[4].parama.gameObject;
            btn_AffrimDelete = this.BaseMono.ExtralDatas[5].parama.gameObject;
            btn_AddFriend = this.BaseMono.ExtralDatas[6].parama.gameObject;
            icon_AlreadySend = this.BaseMono.ExtralDatas[7].parama.gameObject;
            // All four state widgets start hidden, and SetData later shows the one that fits the
            // role.
            CloseOrOpenDeleteFriendBtn(false);
            CloseOrOpenAffrimCheckRoot(false);
            CloseOrOpenAddFriendBtn(false);
            CloseOrOpenAlreadyIcon(false);
        }
        #endregion
        #region 方法

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            switch (EventType)
            {
                // The row switches to the sent icon at once, without waiting for a reply, so the
                // add button is gone before it can be pressed again.
                case AddFriend:
                    CloseOrOpenAddFriendBtn(false);
                    CloseOrOpenAlreadyIcon(true);
                    //客户端发送消息给服务器
                    FriendDefine.SendFriendApply(roleData.id, roleData.name);
                    // Stores the role in the shared cache by id, or overwrites it. A second add
                    // for the same id replaces the entry instead of throwing on a duplicate key.
                    if (!VoiceCallManager.inst.cachedFriends.ContainsKey(roleData.id))
                    {
                        VoiceCallManager.inst.cachedFriends.Add(roleData.id, roleData);
                    }
                    else
                    {
                        VoiceCallManager.inst.cachedFriends[roleData.id] = roleData;
                    }
                    Debug.LogError("好友添加界面添加好友 ID : " + roleData.id);
                    return false;
                case DeleteFriend:
                    Debug.Log("触发二次事件");
                    CloseOrOpenDeleteFriendBtn(false);
                    CloseOrOpenAffrimCheckRoot(true);
                    return false;
                case AffrimdCancel:
                    Debug.Log("二次事件取消");
                    CloseOrOpenAffrimCheckRoot(false);
                    CloseOrOpenDeleteFriendBtn(true);
                    return false;
                case AffrimdDelete:
                    // The owner's callback runs first and the confirm panel then hides. The delete
                    // button is not shown again, so after a confirmed delete the row shows no
                    // friend controls.
                    DeleteFriendFunc?.Invoke(roleData.id);
                    Debug.Log("二次事件删除");
                    CloseOrOpenAffrimCheckRoot(false);
                    FriendDefine.SendFriendDelete(roleData.id,roleData.name);
                    return false;
                // Only logs; it changes no widget and sends no request.
                case RelieveFriend:
                    Debug.Log("删除好友");
                    return false;
                default:
                    // Any event not named above goes to the base handler, and its result is
                    // returned.
                    return base.OnUIEventListener(EventType,go);
            }
        }
        public void SetData(Friend data,List<ulong> FriendLis,List<ulong> AreadySendRequest,Action<ulong> deleteFunc)
        {
            roleData = data;
            Name.text = data.name;
            // The checks run in order, so an id that is in both lists counts as a friend. Only the
            // chosen widget is switched on. Example: id 7 with FriendLis [7] and AreadySendRequest
            // [7] turns on just the delete button.
            if (FriendLis.Contains(data.id))
            {
                btn_DeleteFriend.SetActive(true);
            }
            else if (AreadySendRequest.Contains(data.id))
            {
                icon_AlreadySend.SetActive(true);
            }
            else
            {
                btn_AddFriend.SetActive(true);
            }

            DeleteFriendFunc = deleteFunc;
            // The picture loads on the shared CoroutineZion host rather than on this component, so
            // the name appears before the image.
            CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
        }

        private IEnumerator DownLoadHeadPicture(string icon)
        {
            // A null or empty icon URL ends the load at once and leaves the current texture in
            // place.
            if (String.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            // On an HTTP or network error the failure is only logged, and the portrait keeps its
            // texture.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("Download HeadPicture Error. ErrorMessage: " + request.error);
            }
            else
            {
                HeadPortrait.texture = DownloadHandlerTexture.GetContent(request);
            }
        }
        /// <summary>
        /// Despite the parameter name, true makes the object active and false hides it. The same
        /// holds for the three helpers below.
        /// </summary>
        private void CloseOrOpenAffrimCheckRoot(bool IsClose)
        {
            AffrimCheckRoot.SetActive(IsClose);
        }
        private void CloseOrOpenDeleteFriendBtn(bool IsClose)
        {
            btn_DeleteFriend.SetActive(IsClose);
        }
        private void CloseOrOpenAlreadyIcon(bool IsClose)
        {
            icon_AlreadySend.SetActive(IsClose);
        }
        private void CloseOrOpenAddFriendBtn(bool IsClose)
        {
            btn_AddFriend.SetActive(IsClose);
        }
        #endregion
    }
}

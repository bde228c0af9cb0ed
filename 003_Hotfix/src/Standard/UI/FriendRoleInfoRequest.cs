/*
 * Runs one row of the incoming friend request list. SetData binds a role, its name and picture,
 * and a callback. The agree and refuse events each send a reply through FriendDefine, dim and lock
 * both buttons, and pass the id to that callback. DontTouchBtn switches the buttons between a
 * dimmed, unclickable state and a white, clickable one.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class FriendRoleInfoRequest : XRBehaviour
    {
        #region UI组件

        public GameObject FriendRoleInfoObj;
        public RawImage HeadPortrait;
        public Text Name;

        GameObject btn_Agree;
        GameObject btn_Cancel;
        #endregion
        #region 参数

        private Friend roleData;
        Action<ulong> DeleteThis;
        #endregion
        #region 常量
        public const string FRIENDREQUESTVIEW_AGREE = "FRIENDREQUESTVIEW_AGREE";
        public const string FRIENDREQUESTVIEW_REFUSE = "FRIENDREQUESTVIEW_REFUSE";
        #endregion
        #region 构造
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            // Slots 0 to 3 are read by position: head image, name text, agree button and refuse
            // button.
            HeadPortrait = this.BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = this.BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            btn_Agree = this.BaseMono.ExtralDatas[2].parama.gameObject;
            btn_Cancel = this.BaseMono.ExtralDatas[3].parama.gameObject;
            // Both buttons start visible. After this, only DontTouchBtn changes whether they can
            // be clicked, and it never hides them.
            btn_Cancel.SetActive(true);
            btn_Agree.SetActive(true);
        }
        #endregion
        #region 方法
        public override bool OnUIEventListener(string EventType,GameObject go)
        {
            switch (EventType)
            {
                case FRIENDREQUESTVIEW_AGREE:
                    FriendDefine.SendFriendApplyReply(roleData.id, true,roleData.name);
                    Debug.Log("同意好友申请");
                    break;
                case FRIENDREQUESTVIEW_REFUSE:
                    FriendDefine.SendFriendApplyReply(roleData.id, false, roleData.name);
                    Debug.Log("拒绝好友申请");
                    break;
                default:
                    // An unknown event returns true at once and is never passed to the base
                    // handler.
                    return true;
            }
            // An agree or refuse greys out both buttons and hands the id to the owner. roleData
            // and DeleteThis must already be set, or this throws.
            DontTouchBtn(false);
            DeleteThis(roleData.id);
            Debug.Log("进入UI事件了");
            return false;
        }
        public void SetData(Friend data,Action<ulong> DelteThis)
        {
            //处理的是如果出现冲突的数据，进行重置 
            if (roleData!=null && data.id == roleData.id)
            {
                DontTouchBtn(true);
                Debug.Log("当前本地中有这个数据进行重置");
                return;
            }
            roleData = data;
            this.Name.text = data.name;
            DeleteThis = DelteThis;
            CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
        }

        private IEnumerator DownLoadHeadPicture(string icon)
        {
            if (String.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("Download HeadPicture Error. ErrorMessage: " + request.error);
            }
            else
            {
                HeadPortrait.texture = DownloadHandlerTexture.GetContent(request);
            }
        }
        private void DontTouchBtn(bool IsOpen)
        {
            // Both colours are read first so that the dim branch can keep each button's own RGB.
            Color btn_CancelColor = btn_Cancel.GetComponent<Image>().color;
            Color btn_AgreeColor = btn_Agree.GetComponent<Image>().color;
            if (IsOpen==false)
            {
                // Dimming sets alpha to 0.5 and keeps RGB, and turning off raycastTarget stops the
                // Image from taking clicks. Example: a (0.2, 0.6, 1, 1) button becomes (0.2, 0.6,
                // 1, 0.5).
                btn_Cancel.GetComponent<Image>().color = new Color(btn_CancelColor.r, btn_CancelColor.g, btn_CancelColor.b, 0.5f);
                btn_Agree.GetComponent<Image>().color = new Color(btn_AgreeColor.r, btn_AgreeColor.g, btn_AgreeColor.b, 0.5f);
                btn_Agree.GetComponent<Image>().raycastTarget = false;
                btn_Cancel.GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                // Restoring does not bring back the earlier colour: both buttons become white at
                // 0.8 alpha, whatever they were before.
                btn_Cancel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
                btn_Agree.GetComponent<Image>().color = new Color(1, 1, 1, 0.8f);
                btn_Agree.GetComponent<Image>().raycastTarget = true;
                btn_Cancel.GetComponent<Image>().raycastTarget = true;
            }
        }
        #endregion

        /// <summary>
        /// Only logs the flag; it changes no state.
        /// </summary>
        internal void SetRequestApply(bool accept)
        {
            Debug.Log("接收或者删除  "+accept);
        }
    }
}

/*
 * One incoming friend-request row. Awake takes the head image, name, agree and refuse buttons from
 * ExtralDatas slots 0 to 3 and shows both buttons. SetData binds a Friend and the owner's removal
 * callback and downloads the head picture. Binding the same friend id again only re-enables the
 * buttons. Agree or refuse sends a reply with the friend's id and name, dims and disables both
 * buttons, and hands the id to the callback.
 */
using UnityEngine;
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI
{

    public class VRFriendRoleInfoRequest: XRBehaviour
    {
        public GameObject infoObj;
        /// <summary>
        /// Set by SetData and called with the friend id after a reply is sent.
        /// </summary>
        private Action<ulong> DeleteAssginData;
        public RawImage HeadPortrait;
        public Text Name;

        private GameObject btn_Agree;
        private GameObject btn_Cancel;

        private Friend roleData;
        public const string VRFRIENDREQUESTVIEW_AGREE = "VRFRIENDREQUESTVIEW_AGREE";
        public const string VRFRIENDREQUESTVIEW_REFUSE = "VRFRIENDREQUESTVIEW_REFUSE";

        public override void Awake()
        {
            base.Awake();
            HeadPortrait = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();

            btn_Agree = BaseMono.ExtralDatas[2].parama.gameObject;
            btn_Cancel = BaseMono.ExtralDatas[3].parama.gameObject;

            btn_Cancel.SetActive(true);
            btn_Agree.SetActive(true);
        }


        #region UI Event
        /// <summary>
        /// An agree or refuse dims the buttons and removes the request through the owner
        /// callback; returning false skips the base handler. Other events pass up.
        /// </summary>
        public override bool OnUIEventListener(string EventType , GameObject go)
        {

            switch (EventType)
            {
                case VRFRIENDREQUESTVIEW_AGREE:
                    // true sends an acceptance for this friend's id and name.
                    FriendDefine.SendFriendApplyReply(roleData.id, true,roleData.name);
                    break;
                case VRFRIENDREQUESTVIEW_REFUSE:
                    // false sends a refusal.
                    FriendDefine.SendFriendApplyReply(roleData.id, false, roleData.name);
                    break;
                default:
                    // Unmatched events return true right away; this method never calls
                    // base.OnUIEventListener.
                    return true;
            }
            // The buttons are disabled before the owner callback runs, so any handler the callback
            // triggers sees them already dimmed.
            DontTouchBtn(false);
            DeleteAssginData(roleData.id);
            return false;
        }
        #endregion

        /// <summary>
        /// false keeps each button's colour but sets alpha to 0.5 and turns raycasts off, so clicks
        /// no longer land; true sets both to white at alpha 0.8, whatever the earlier colour. For
        /// example, (0.2,0.6,1,1) becomes (0.2,0.6,1,0.5), then (1,1,1,0.8).
        /// </summary>
        private void DontTouchBtn(bool IsOpen)
        {
            Color btn_CancelColor = btn_Cancel.GetComponent<Image>().color;
            Color btn_AgreeColor = btn_Agree.GetComponent<Image>().color;
            if (!IsOpen)
            {
                btn_Cancel.GetComponent<Image>().color = new Color(btn_CancelColor.r, btn_CancelColor.g, btn_CancelColor.b, 0.5f);
                btn_Agree.GetComponent<Image>().color = new Color(btn_AgreeColor.r, btn_AgreeColor.g, btn_AgreeColor.b, 0.5f);
                btn_Agree.GetComponent<Image>().raycastTarget =  false;
                btn_Cancel.GetComponent<Image>().raycastTarget = false;

            }
            else
            {
                btn_Cancel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
                btn_Agree.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
                btn_Agree.GetComponent<Image>().raycastTarget = true;
                btn_Cancel.GetComponent<Image>().raycastTarget = true;

            }
        }

        public void SetData(Friend data ,Action<ulong> DeleteAssginCallBack)
        {
            // On the first call roleData is null, so the friend is bound. For the same id, only
            // the buttons are re-enabled; the earlier callback stays and the picture is not
            // downloaded again.
            if (roleData != null &&  data.id == roleData.id)
            {
                DontTouchBtn(true);
                Debug.Log("当前本地中有这个数据进行重置");
                return;
            }
            DeleteAssginData = DeleteAssginCallBack;
            roleData = data;
            Name.text = data.name;
            Singleton2<CoroutineZion>.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
        }

        IEnumerator DownLoadHeadPicture(string icon)
        {
            // With a null or empty icon, the RawImage keeps its current texture; on a failed
            // request the error is logged instead.
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("Download HeadPicture Error. ErrorMessage: " + request.error);
                yield break;
            }
            else
            {
                HeadPortrait.texture = DownloadHandlerTexture.GetContent(request);
            }
        }

        public void ReceiveFeedBack(bool accept)
        {

        }
    }
}

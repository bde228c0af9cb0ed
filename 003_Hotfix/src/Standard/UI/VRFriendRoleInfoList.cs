/*
 * One row in a friend list. Awake takes the head image, name, online and offline markers, buttons,
 * talk-time text and delete-confirm root from ExtralDatas slots 0 to 8. SetData binds a Friend,
 * starts the head picture download and resets the row to its idle state. UI events start a voice
 * call through PhoneListenerManager, step through a two-stage delete, or send a hang-up. The
 * call-state helpers toggle the hang-up button and talk time and invoke the CloseCallPage and
 * OpenCallPage delegates, which the owner must set first.
 */
using UnityEngine;
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.UI.Bracelet;
using Hotfix.Standard.UI.VoiceCall;

namespace Hotfix.Standard.UI
{
    public class VRFriendRoleInfoList : XRBehaviour
    {
        public GameObject infoObj;
        public RawImage HeadPortrait;
        public Text Name;

        private Texture2D HeadPortraitTexture2D;
        private Friend roleData;

        /// <summary>
        /// Keyed by online state: true maps to the online marker and false to the offline marker;
        /// SetData shows only the one that matches data.online.
        /// </summary>
        private Dictionary<bool, GameObject> OnLineStatus;
        private GameObject btn_CallFriend;
        private GameObject btn_ReliveFriend;
        private GameObject btn_HangUp;
        private Text txt_TalkTime;
        private GameObject AffrimDeleteRoot;
        /// <summary>
        /// Owner callback given in SetData and called with the friend id once a delete is
        /// confirmed.
        /// </summary>
        private Action<ulong> DeleteThis;
        public Action CloseCallPage;
        /// <summary>
        /// Called with the downloaded texture (null if none), the answered phone and this row.
        /// </summary>
        public Action<Texture2D, Phone, VRFriendRoleInfoList> OpenCallPage;
        private GameObject parentObj;
        /// <summary>
        /// Filled lazily from PhoneListenerManager.Instance on the first call.
        /// </summary>
        private PhoneListenerManager CallManager;

        private const string VRFRIENDLISVIEW_CALL = "VRFRIENDLISVIEW_CALL";
        private const string VRFRIENDLISVIEW_DELETEFRIEND = "VRFRIENDLISVIEW_DELETEFRIEND";
        private const string VRFRIENDLISVIEW_AFFRIMDELETE = "VRFRIENDLISVIEW_AFFRIMDELETE";
        private const string VRFRIENDLISVIEW_AFFRIMCANCLE = "VRFRIENDLISVIEW_AFFRIMCANCLE";
        private const string VRFRIENDLISVIEW_HANGUPPHONE = "VRFRIENDLISVIEW_HANGUPPHONE";

        public override void Awake()
        {
            infoObj = BaseMono.gameObject;
            HeadPortrait = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            OnLineStatus = new Dictionary<bool, GameObject>();
            OnLineStatus.Add(true, BaseMono.ExtralDatas[2].parama.gameObject);
            OnLineStatus.Add(false, BaseMono.ExtralDatas[3].parama.gameObject);

            btn_CallFriend = BaseMono.ExtralDatas[4].parama.gameObject;
            btn_ReliveFriend = BaseMono.ExtralDatas[5].parama.gameObject;
            btn_HangUp = BaseMono.ExtralDatas[6].parama.gameObject;
            txt_TalkTime = BaseMono.ExtralDatas[7].parama.GetComponent<Text>();
            btn_HangUp.SetActive(false);
            txt_TalkTime.gameObject.SetActive(false);

            AffrimDeleteRoot = BaseMono.ExtralDatas[8].parama.gameObject;
            AffrimDeleteRoot.SetActive(false);
        }

        /// <summary>
        /// Needs Awake to have run. Every call resets the buttons, talk time and confirm root, so a
        /// reused row keeps no call or delete state; gameObject is the container that is closed
        /// when a call starts.
        /// </summary>
        public void SetData(Friend data, Action<ulong> DeleteFunc,GameObject gameObject)
        {
            roleData = data;
            Name.text = data.name;
            DeleteThis = DeleteFunc;
            parentObj = gameObject;
            // Runs on the shared CoroutineZion runner, and the picture appears only when the
            // download finishes.
            Singleton2<CoroutineZion>.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
            foreach (KeyValuePair<bool, GameObject> item in OnLineStatus)
            {
                if (item.Key == (bool)data.online)
                {
                    item.Value.SetActive(true);
                }
                else
                {
                    item.Value.SetActive(false);
                }
            }
            btn_CallFriend.SetActive(true);
            btn_ReliveFriend.SetActive(true);
            btn_HangUp.SetActive(false);
            txt_TalkTime.gameObject.SetActive(false);
            AffrimDeleteRoot.SetActive( false);
        }

        IEnumerator DownLoadHeadPicture(string icon)
        {
            // With a null or empty icon, the RawImage and HeadPortraitTexture2D keep whatever they
            // already held.
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            // An HTTP or network error is logged, and the current texture is left in place.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("Download HeadPicture Error. ErrorMessage: " + request.error);
                yield break;
            }
            else
            {
                // Kept in a field so a call can build a sprite from it and an answered call can
                // pass it to OpenCallPage.
                HeadPortraitTexture2D = DownloadHandlerTexture.GetContent(request);
                HeadPortrait.texture = (Texture)HeadPortraitTexture2D;
            }
        }

        #region UI Event
        public override bool OnUIEventListener(string EventType , GameObject go)
        {
            switch (EventType)
            {
                case VRFRIENDLISVIEW_CALL:
                    // The parent container is closed before the call panel opens.
                    Zion.Instance.uiCanvas.Close(parentObj);
                    Sprite headSprite = null;
                    // A sprite is made only once the picture has downloaded, using the full
                    // texture with a centre pivot; for example, a 128x128 texture gives
                    // Rect(0,0,128,128). Otherwise the manager gets null.
                    if (HeadPortraitTexture2D != null)
                    {
                        headSprite = Sprite.Create(HeadPortraitTexture2D, new Rect(0, 0, HeadPortraitTexture2D.width, HeadPortraitTexture2D.height), new Vector2(0.5f, 0.5f));
                    }
                    PhoneListenerManager.Instance.headSprite = headSprite;
                    // The call request targets only this friend's id; the local Phone record built
                    // next carries the same id, name and icon for the call panel.
                    FriendDefine.SendPhoneCall(new List<ulong>() { roleData.id });
                    Phone phone = new Phone();
                    phone.id = roleData.id;
                    phone.strSrcRoleName = roleData.name;
                    phone.strSrcHeadIcon = roleData.icon;
                    if (CallManager == null)
                    {
                        CallManager = PhoneListenerManager.Instance;
                    }
                    // The phone is stored as curPhone before OpenCallPanel, and InitUI runs only
                    // if the manager holds a panel afterwards.
                    CallManager.SetHeadPortrait(null, phone, true);
                    FriendStaticData.curPhone = phone;
                    CallManager.OpenCallPanel();
                    VRVoiceCallPanel panel = CallManager._voiceCallPanel;
                    if (panel != null)
                    {
                        panel.InitUI();
                    }
                    break;
                case VRFRIENDLISVIEW_DELETEFRIEND:
                    // First stage of deleting: the call and btn_ReliveFriend buttons give way to
                    // the confirmation root.
                    btn_ReliveFriend.SetActive(false);
                    btn_CallFriend.SetActive(false);
                    AffrimDeleteRoot.SetActive( true);
                    break;
                case VRFRIENDLISVIEW_AFFRIMDELETE:
                    // Second stage: the friend is actually removed.
                    AffrimDeleteFriend();
                    break;
                case VRFRIENDLISVIEW_AFFRIMCANCLE:
                    Debug.Log("取消删除事件");
                    // Cancelling restores the idle layout that SetData sets up.
                    btn_CallFriend.SetActive(true);
                    btn_ReliveFriend.SetActive(true);
                    AffrimDeleteRoot.SetActive(false);
                    break;
                case VRFRIENDLISVIEW_HANGUPPHONE:
                    // This only sends the hang-up request; the row's widgets are left unchanged
                    // here.
                    FriendDefine.SendPhoneHungUp();

                    break;
            }
            return base.OnUIEventListener(EventType , go);
        }
        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Returns the row to idle call state and closes the owner's call page through
        /// CloseCallPage.
        /// </summary>
        void PhoneHungUp(Phone phone)
        {
            CloseOrOpenCallPhone(false);
            btn_CallFriend.SetActive(true);
            CloseCallPage();
        }

        void CloseOrOpenCallPhone(bool isOpen)
        {
            // The talk time is cleared on both open and close, so a new call starts with empty
            // text.
            txt_TalkTime.text = "";
            txt_TalkTime.gameObject.SetActive(isOpen);
            btn_HangUp.SetActive(isOpen);
        }

        void PhoneAbortUdp()
        {
            // The call widgets are toggled only while the row is active in the hierarchy, but the
            // call button and page reset happen either way.
            if (BaseMono.gameObject.activeInHierarchy)
            {
                CloseOrOpenCallPhone(false);
            }
            btn_CallFriend.SetActive(true);
            CloseCallPage();
        }

        void PhoneAnswerUpd(Phone phone)
        {
            Debug.Log(string.Format("VRFriendRoleInfoList PhoneAnswerUpd phone.id={0} roleData.id={1}", phone.id, roleData.id));
            // Reacts only when the answered call is with this row's friend; for example, phone.id
            // 42 and roleData.id 42 show the hang-up button and talk time and open the call page.
            if (phone.id == roleData.id)
            {
                if (BaseMono.gameObject.activeInHierarchy)
                {
                    CloseOrOpenCallPhone(true);
                }
                OpenCallPage(HeadPortraitTexture2D, phone, this);
            }
        }

        void AffrimDeleteFriend()//确认删除好友
        {
            // Order: the delete request is sent, the owner is told the id, and then the row's
            // object is destroyed.
            FriendDefine.SendFriendDelete(roleData.id,roleData.name);
            DeleteThis(roleData.id);
            UnityEngine.Object.Destroy(BaseMono.gameObject);
        }

        /// <summary>
        /// The string is shown as given; CloseOrOpenCallPhone clears it.
        /// </summary>
        internal void SetCallDuration(string Time)
        {
            txt_TalkTime.text = Time;
        }
    }
}

/*
 * Runs one row of the friend list. SetData fills in the name, starts the head picture download and
 * shows the online or offline marker. OnUIEventListener handles the call, delete, confirm and
 * cancel presses. A call sends a phone request for this friend, closes the panel given to SetData,
 * and passes a sprite of the picture and a new Phone record to VoiceCallManager before opening its
 * call panel. Deleting takes two steps: confirming sends the request, tells the owner through the
 * callback and destroys this row.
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
    public class FriendRoleInfoList : XRBehaviour
    {
        #region UI组件

        public RawImage HeadPortrait;
        /// <summary>
        /// Filled only when the download succeeds. Until then it is null, and the call handler
        /// passes a null sprite.
        /// </summary>
        public Texture2D TargetTexture;
        public Text Name;

        #endregion
        #region 参数

        private Friend roleData;
        #endregion
        #region 常量
        private const string FRIENDLISVIEW_CALLFRIEND = "FRIENDLISVIEW_CALLFRIEND";
        private const string FRIENDLISVIEW_DELETEFRIEND= "FRIENDLISVIEW_DELETEFRIEND";
        private const string FRIENDLISVIEW_AFFRIMDELETE = "FRIENDLISVIEW_AFFRIMDELETE";
        private const string FRIENDLISVIEW_AFFRIMCANCLE = "FRIENDLISVIEW_AFFRIMCANCLE";
        #endregion
        #region 构造
        /// <summary>
        /// Keyed by online state: true holds the online marker from slot 2, false the offline
        /// marker from slot 3.
        /// </summary>
        Dictionary<bool, GameObject> OnLineStatus;
        GameObject FriendBtnsRoot;
        GameObject AffrimDeleteRoot;
        Action<ulong> DeleteThis;
        /// <summary>
        /// Public, so it can be set from outside. If it is still null when a call starts, the
        /// handler uses VoiceCallManager.inst.
        /// </summary>
        public VoiceCallManager CallManager;

        public GameObject thisGameObj
        {
            get { return this.BaseMono.gameObject; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Awake()
        {
            // Slots 0 to 5 are read by position: head image, name, online marker, offline marker,
            // button group and delete confirm panel.
            HeadPortrait = this.BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = this.BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            OnLineStatus = new Dictionary<bool, GameObject>();
            OnLineStatus.Add(true, this.BaseMono.ExtralDatas[2].parama.gameObject);
            OnLineStatus.Add(false, this.BaseMono.ExtralDatas[3].parama.gameObject);
            FriendBtnsRoot = this.BaseMono.ExtralDatas[4].parama.gameObject;
            FriendBtnsRoot.SetActive(true);
            AffrimDeleteRoot = this.BaseMono.ExtralDatas[5].parama.gameObject;
            AffrimDeleteRoot.SetActive(false);
        }

        /// <summary>
        /// The panel that is closed when a call starts; SetData sets it from its third argument.
        /// </summary>
        GameObject parentObj;

        public override void Start()
        {
        }
        #endregion
        public void SetData(Friend data,Action<ulong> DeleteFunc,GameObject gameObject)
        {
            roleData = data;
            Name.text = data.name;
            DeleteThis = DeleteFunc;
            this.parentObj = gameObject;
            CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
            // Shows the marker whose key equals data.online and hides the other. Example: online
            // false activates slot 3 and deactivates slot 2.
            foreach (var item in OnLineStatus)
            {
                if (item.Key == data.online)
                {
                    item.Value.SetActive(true);
                }
                else
                {
                    item.Value.SetActive(false);
                }
            }
            Debug.Log(string.Format("是否是在在线状态 : {0}",data.online));
            // A second SetData on a row that was left in its confirm state goes back to the
            // buttons.
            FriendBtnsRoot.SetActive(true);
            AffrimDeleteRoot.SetActive(false);
        }
        /// <summary>
        /// Loads the picture the same way as the other rows, but also keeps the texture in
        /// TargetTexture so a call sprite can be built from it.
        /// </summary>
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
                TargetTexture = DownloadHandlerTexture.GetContent(request);
                HeadPortrait.texture = TargetTexture;
            }
        }
        public override bool OnUIEventListener(string EventType,GameObject go)
        {
            switch (EventType)
            {
                case FRIENDLISVIEW_CALLFRIEND:
                    // The request goes out and the list panel closes before the call panel is set
                    // up.
                    FriendDefine.SendPhoneCall(new List<ulong>() { roleData.id });
                    Zion.Instance.uiCanvas.Close(parentObj);
                    Sprite sprite = null;
                    if (TargetTexture!=null)
                    {
                        // The sprite covers the whole texture with its pivot at the centre. For a
                        // 128x128 picture the rect is (0, 0, 128, 128).
                        sprite = Sprite.Create(TargetTexture, new Rect(0, 0, TargetTexture.width, TargetTexture.height), new Vector2(0.5f, 0.5f));
                    }
    
                    Phone phoneData = new Phone();
                    phoneData.id = this.roleData.id;
                    phoneData.strSrcRoleName = roleData.name;
                    phoneData.strSrcHeadIcon = roleData.icon;

                    if (CallManager==null)
                    {
                        CallManager = VoiceCallManager.inst;
                    }
                    // The sprite and phone data are set on the manager before OpenCallPanel, which
                    // receives currentPhone.
                    CallManager.headSprite = sprite;
                    CallManager.SetHeadPortrait(sprite, phoneData, true);
                    CallManager.currentPhone = phoneData;
                    //打开通话面板
                    CallManager.OpenCallPanel(CallManager.currentPhone);
                    // InitUI runs only if the manager has a call panel after opening it.
                    if (CallManager._voiceCallPanel!=null)
                    {
                        CallManager._voiceCallPanel.InitUI();
                    }
                    break;
                case FRIENDLISVIEW_DELETEFRIEND:
                    FriendBtnsRoot.SetActive(false);
                    AffrimDeleteRoot.SetActive(true);
                    break;
                case FRIENDLISVIEW_AFFRIMDELETE:
                    AffrimDeleteFriend();
                    break;
                case FRIENDLISVIEW_AFFRIMCANCLE:
                    FriendBtnsRoot.SetActive(true);
                    AffrimDeleteRoot.SetActive(false);
                    break;
            }
            // No case returns early, so the base handler sees every event, including the four
            // handled here.
            return base.OnUIEventListener(EventType,go);
        }
        /// <summary>
        /// Sends the delete request, then calls DeleteThis without a null check, so SetData must
        /// have set it. Last, it destroys the row's GameObject.
        /// </summary>
        private void AffrimDeleteFriend()
        {
            FriendDefine.SendFriendDelete(roleData.id, roleData.name);
            DeleteThis.Invoke(roleData.id);
            UnityEngine.Object.Destroy(this.BaseMono.gameObject);
        }
    }
}

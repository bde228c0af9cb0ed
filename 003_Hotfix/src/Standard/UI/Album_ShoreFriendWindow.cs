/*
 * Lets the user pick friends from a fetched list and send a photo or video to them in-app, or pass
 * it to outside share channels. Awake binds eight UI references by index, recreates the static
 * selection state and requests the friend list; GetFriendList then builds one row per friend and
 * wires each row to SelectFriendToggleEvent, which keeps SendShareFriends in step with the row
 * toggles. Before share events arrive, a caller must supply the media through a
 * SetSendShareResource overload and the ids through SetSendShareIds. OnUIEventListener routes
 * clicks to ShareImage, to the QR panels or to in-app sending, depending on DllMain.curPlatform.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.Core;
using Hotfix.Standard.UI.VoiceCall;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using Baidu.VR.Zion;
using cn.sharesdk.unity3d;
using Baidu.VR.Zion.Global;
using Internal = Baidu.VR.Zion.Internal;

namespace Hotfix.Standard.UI
{
    class Album_ShoreFriendWindow : XRBehaviour
    {
        #region Button
        private Button selectAll;
        private Button cancleSelectAll;
        private Text showSelectCount;
        private Transform content;

        private RawImage weixin_QR;
        private RawImage pengyouquan_QR;
        private RawImage weibo_QR;
        private RawImage qq_QR;
        #endregion
        #region 
        private ListDataRender friendData;//利用模板生成好友列表
        /// <summary>
        /// Holds every row created by GetFriendList, selected or not; SelectAll and CancelSelectAll
        /// walk it, and SelectFriendToggleEvent looks up a row's friend here, so a row missing from
        /// it makes the indexer throw.
        /// </summary>
        private static Dictionary<GameObject, Friend> selectFriendDic;//记录选中的要分享的好友
        /// <summary>
        /// Holds each friend id at most once; its count is what SetSelectText shows and its
        /// contents are the recipients of SendShare.
        /// </summary>
        private static List<ulong> sendShareFriends;//要发送的分享列表
        /// <summary>
        /// Only element 0 is ever read, by ShowQRCode and ShareImage.
        /// </summary>
        private static List<string> sendShareResource;//分享媒体资源地址
        public static List<string> SendShareIds { get; set; }//0001 图片  0002->视频
        /// <summary>
        /// Chooses the material type for SendShare, and for the outside-share report when no cache
        /// is set.
        /// </summary>
        private bool isPhoto = true;//判断分享的是否是图片

        /// <summary>
        /// Null unless the PhotoFileCache overload of SetSendShareResource ran; ShareImage picks
        /// its share path from it.
        /// </summary>
        private PhotoFileCache cache;
        public static Dictionary<GameObject, Friend> SelectFriendDic { get => selectFriendDic; set => selectFriendDic = value; }
        public static List<ulong> SendShareFriends { get => sendShareFriends; set => sendShareFriends = value; }
        public static List<string> SendShareResource { get => sendShareResource; set => sendShareResource = value; }
        #endregion

        #region Event
        /// <summary>
        /// Event names compared with EventType in OnUIEventListener.
        /// </summary>
        private const string CLOSE = "close";
        private const string SHARE_SEND = "shareSend";
        private const string SELECT_ALL = "selectAll";
        private const string SELECT_CANCELALL = "cancelSelectAll";//全消

        private const string SHARETO_WEIXIN = "ShareTo_weixin";
        private const string SHARETO_PENGYOUQUAN = "ShareTo_pengyouquan";
        private const string SHARETO_WEIBO = "ShareTo_weibo";
        private const string SHARETO_QQ = "ShareTo_qq";

        private const string OPEN_WEIXIN_QR = "Open_weixin_Qr";
        private const string CLOSE_WEIXIN_QR = "Close_weixin_Qr";

        private const string OPEN_PENGYOUQUAN_QR = "Open_pengyouquan_Qr";
        private const string CLOSE_PENGYOUQUAN_QR = "Close_pengyouquan_Qr";

        private const string OPEN_WEIBO_QR = "Open_weibo_Qr";
        private const string CLOSE_WEIBO_QR = "Close_weibo_Qr";

        private const string OPEN_QQ_QR = "Open_qq_Qr";
        private const string CLOSE_QQ_QR = "Close_qq_Qr";

        #endregion

        /// <summary>
        /// ExtralDatas order matters: indexes 0 to 7 must be select-all, cancel-all, the count
        /// label, the list content, then the four QR images, or the fields bind to the wrong
        /// objects. The statics are recreated here, so opening a new window drops any earlier
        /// selection, and the count label shows 0 until rows are ticked.
        /// </summary>
        public override void Awake()
        {
            selectAll = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            cancleSelectAll = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            showSelectCount = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            content = BaseMono.ExtralDatas[3].parama;

            weixin_QR = BaseMono.ExtralDatas[4].parama.GetComponent<RawImage>();
            pengyouquan_QR = BaseMono.ExtralDatas[5].parama.GetComponent<RawImage>();
            weibo_QR = BaseMono.ExtralDatas[6].parama.GetComponent<RawImage>();
            qq_QR = BaseMono.ExtralDatas[7].parama.GetComponent<RawImage>();

            friendData = content.GetXRComponent<ListDataRender>();
            selectFriendDic = new Dictionary<GameObject, Friend>();
            sendShareFriends = new List<ulong>();
            sendShareResource = new List<string>();
            //设置已选几个
            SetSelectText();
            //请求好友列表
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, GetFriendList);
        }
        /// <summary>
        /// 设置分享资源
        /// </summary>
        /// <param name="res"></param>
        public void SetSendShareResource(List<string> res, bool _isPhoto = true)
        {
            SendShareResource = res;
            isPhoto = _isPhoto; 
            // The tint of the pengyouquan and qq button backgrounds doubles as their enabled
            // state: OnUIEventListener acts on them only when the colour equals Color.white. For
            // video, white times 0.5 turns every channel, alpha included, to 0.5, which shuts
            // those two channels off.
            if (isPhoto)
            {
                pengyouquan_QR.transform.parent.GetComponent<Image>().color = Color.white;
                qq_QR.transform.parent.GetComponent<Image>().color = Color.white;
            }
            else
            {
                pengyouquan_QR.transform.parent.GetComponent<Image>().color = Color.white * 0.5f;
                qq_QR.transform.parent.GetComponent<Image>().color = Color.white * 0.5f;
            }
            //pc用
            if (DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                // Builds the code from SendShareResource[0], so the resource must be assigned
                // before this call.
                ShowQRCode();
            }
        }
        /// <summary>
        /// Stores the material ids that SendShare passes to the in-app share; set them before
        /// SHARE_SEND arrives.
        /// </summary>
        public void SetSendShareIds(List<string> ids, bool _isPhoto = true)
        {
            SendShareIds = ids;
        }

        /// <summary>
        /// Preferred overload: it keeps the cache that ShareImage uses. The list overload leaves
        /// cache unset, and ShareImage then shares SendShareResource[0].
        /// </summary>
        public void SetSendShareResource(PhotoFileCache cache)
        {
            this.cache = cache;
            // Wraps the download path as the single resource, so ShowQRCode and the fallback in
            // ShareImage read it at index 0.
            SendShareResource = new List<string>() {cache.ShareDowloadPath };

            // Only the PHOTO type counts as a photo; any other material type gets the video tint
            // and is sent as video.
            bool isPhoto = cache.type == Internal.Message.MaterialType.PHOTO;
            this.isPhoto = isPhoto;
            if (isPhoto)
            {
                pengyouquan_QR.transform.parent.GetComponent<Image>().color = Color.white;
                qq_QR.transform.parent.GetComponent<Image>().color = Color.white;
            }
            else
            {
                pengyouquan_QR.transform.parent.GetComponent<Image>().color = Color.white*0.5f;
                qq_QR.transform.parent.GetComponent<Image>().color = Color.white*0.5f;
            }
            //pc用
            if (DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                ShowQRCode();
            }
        }
        //显示Qrlogo
        private void ShowQRCode()
        {
            // Encodes the first resource into a 256 by 256 texture; an empty resource list makes
            // the index throw.
            Texture2D qrcode = Baidu.VR.Zion.Global.ShareTool.ShowQRCode(SendShareResource[0], 256, 256);
            SetQR(qrcode);
        }
        //设置Qr
        private void SetQR(Texture2D texture2D)
        {
            // All four channels show the same code, since it comes from one resource.
            weixin_QR.texture = texture2D;
            pengyouquan_QR.texture = texture2D;
            weibo_QR.texture = texture2D;
            qq_QR.texture = texture2D;

            // On platforms 4 and 5 the first child of each QR image is hidden once a code is set.
            if (DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                weixin_QR.transform.GetChild(0).gameObject.SetActive(false);
                pengyouquan_QR.transform.GetChild(0).gameObject.SetActive(false);
                weibo_QR.transform.GetChild(0).gameObject.SetActive(false);
                qq_QR.transform.GetChild(0).gameObject.SetActive(false);
            }

        }

        //创建好友列表
        private void GetFriendList(FriendReponse friendReponse)
        {
            // The window may have been closed before the list arrived; OnDestroy has then
            // cleared the statics and the rows have no content to go in.
            if (BaseMono == null)
                return;
            for (int i = 0; i < friendReponse.data.friends.Length; i++)
            {
                // Rows are created in response order, and each is registered in the dictionary
                // before the listeners that look it up are attached.
                GameObject _game = GameObject.Instantiate(friendData.itemClass, content);
                RawImage friendHead = _game.transform.Find("Head").GetComponent<RawImage>();
                Text friendName = _game.transform.Find("Name").GetComponent<Text>();
                Toggle isOnLice = _game.transform.Find("IsOnline").GetComponent<Toggle>();
                Toggle seleteShareFriend = _game.transform.Find("IsSelect").GetComponent<Toggle>();

                if (!selectFriendDic.ContainsKey(_game))
                {
                    selectFriendDic.Add(_game, friendReponse.data.friends[i]);
                }

                // Avatars load asynchronously on the shared coroutine runner, so names appear
                // before icons.
                CoroutineZion.Instance.StartCoroutine(GetFreindHead(friendReponse.data.friends[i].icon, friendHead));
                friendName.text = friendReponse.data.friends[i].name;
                isOnLice.isOn = friendReponse.data.friends[i].online;
                SetIsOnLine(isOnLice.isOn, isOnLice.transform.Find("Text").GetComponent<Text>());

                //绑定事件
                seleteShareFriend.onValueChanged.AddListener((bool isOn) => { SelectFriendToggleEvent(isOn, _game); });
                // Clicking the row flips the selection. The handler gets the new state first, then
                // setting isOn fires onValueChanged with that same value. SelectFriendToggleEvent
                // therefore runs twice per click, and its Contains checks keep a single entry.
                _game.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SelectFriendToggleEvent(!seleteShareFriend.isOn, _game);//控制选择
                    seleteShareFriend.isOn = !seleteShareFriend.isOn;
                });
            }

        }
        //获取好友的Icon
        public static System.Collections.IEnumerator GetFreindHead(string url, RawImage rawImage)
        {
            // With no url, the avatar is left unset and no request is made.
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }

            var request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();

            // Failures are only logged, and the RawImage keeps what it showed before.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("网络错误");
            }
            else
            {
                if (request.isDone)
                {
                    rawImage.texture = DownloadHandlerTexture.GetContent(request);
                    rawImage.enabled = true;
                }
            }
        }
        /// <summary>
        /// Adds or removes the row's friend id to match isOn, then refreshes the count. Both
        /// directions check first, so a second call with the same value, as happens on a row click
        /// or in SelectAll, leaves one entry or none.
        /// </summary>
        private void SelectFriendToggleEvent(bool isOn, GameObject _game)
        {
            if (isOn)
            {
                //选中了起来，表示加入可分享行列
                if (!SendShareFriends.Contains(SelectFriendDic[_game].id))
                {
                    SendShareFriends.Add(SelectFriendDic[_game].id);
                }
            }
            else
            {
                if (SendShareFriends.Contains(SelectFriendDic[_game].id))
                {
                    SendShareFriends.Remove(SelectFriendDic[_game].id);
                }
            }
            SetSelectText();
        }
        //设置好友是否在线的UI显示
        private void SetIsOnLine(bool isOn, Text isOnline)
        {
            if (isOn)
            {
                isOnline.color = Color.green;
                isOnline.text = "在线";
            }
            else
            {
                isOnline.color = Color.gray;
                isOnline.text = "离线";
            }
        }

        //分享
        private void ShareImage(GameObject go, string type)
        {
            // There are three paths. A cached video is first resolved through GetLocalSharePath
            // and shared from that callback, which sends its own report before the early return. A
            // cached file that exists on disk is shared by its full path. Otherwise
            // SendShareResource[0] is shared, with the last argument false.
            Debug.Log($"XXXXXXXXXXXXXXXXX  物体 : {go.name} 地址 : {SendShareResource[0]} 平台 {type}");
            if(cache != null && cache.type == Internal.Message.MaterialType.VIDEO)
            {
                cache.GetLocalSharePath((str) => {

                    // Only these two channels share the video; for any other type the callback
                    // just sends the report.
                    if (type == SHARETO_WEIBO)
                    {
                        Baidu.VR.Zion.Global.ShareTool.ShareVideo(go, cache.fileInfo.FullName, type);
                    }
                    else if(type == SHARETO_WEIXIN)
                    {
                        ShareSDK shareSDK = ShareTool.GetShareSDK();
                        ShareContent content = new ShareContent();
                        content.SetTitle("视频分享");
                        content.SetFilePath(cache.fileInfo.FullName);
                        content.SetShareType(8);
                        content.SetSourceFileExtension("mp4");
                        shareSDK.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChat, content);
                    }

                    PhotoDefine.SendMaterialShareOutside(type, cache.type, (responseCode, info) => { });
                });
                return;
            }
            else if (cache != null && cache.fileInfo !=null && cache.fileInfo.Exists)
            {
                ShareTool.ShareImage(go, cache.fileInfo.FullName, type);
            }
            else
            {
                ShareTool.ShareImage(go, SendShareResource[0], type, false);
            }
            #region 分享渠道统计上报
            // Reports the channel on every path except the cached video; without a cache, the type
            // comes from isPhoto.
            PhotoDefine.SendMaterialShareOutside(type, cache != null ? cache.type : (isPhoto ? Internal.Message.MaterialType.PHOTO : Internal.Message.MaterialType.VIDEO), (responseCode, info) => { });
            #endregion
        }
        /// <summary>
        /// Platform-specific events return early. Anything else, including those events arriving on
        /// other platforms, falls through to the common close, send and select handling and then to
        /// the base listener.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            //移动平台(安卓，ios做分享窗口)
            if (DllMain.curPlatform == 2 || DllMain.curPlatform == 3)
            {
                if (EventType == SHARETO_WEIXIN)
                {
                    ShareImage(go, SHARETO_WEIXIN);
                    return false;
                }
                else if (EventType == SHARETO_PENGYOUQUAN)
                {
                    // White means enabled (see the tint set in SetSendShareResource), so with a
                    // video this click does nothing.
                    if (pengyouquan_QR.transform.parent.GetComponent<Image>().color == Color.white)
                    {
                        ShareImage(go, SHARETO_PENGYOUQUAN);
                    }
                    return false;
                }
                else if (EventType == SHARETO_WEIBO)
                {
                    ShareImage(go, SHARETO_WEIBO);
                    return false;
                }
                else if (EventType == SHARETO_QQ)
                {
                    if (qq_QR.transform.parent.GetComponent<Image>().color == Color.white)
                    {
                        ShareImage(go, SHARETO_QQ);
                    }
                    return false;
                }
            }
            else if(DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                // Platforms 4 and 5 only open or close a QR panel; the code itself was set when
                // the resource arrived.
                if (EventType == OPEN_WEIXIN_QR)
                {
                    weixin_QR.gameObject.SetActive(true);
                    return false;
                }
                else if (EventType == CLOSE_WEIXIN_QR)
                {
                    weixin_QR.gameObject.SetActive(false);
                    return false;
                }
                else if (EventType == OPEN_PENGYOUQUAN_QR)
                {
                    pengyouquan_QR.gameObject.SetActive(true);
                    return false;
                }
                else if (EventType == CLOSE_PENGYOUQUAN_QR)
                {
                    pengyouquan_QR.gameObject.SetActive(false);
                    return false;
                }
                else if (EventType == OPEN_WEIBO_QR)
                {
                    weibo_QR.gameObject.SetActive(true);
                    return false;
                }
                else if (EventType == CLOSE_WEIBO_QR)
                {
                    weibo_QR.gameObject.SetActive(false);
                    return false;
                }
                else if (EventType == OPEN_QQ_QR)
                {
                    // The qq panel follows the same tint check; the pengyouquan panel opens
                    // regardless.
                    if (qq_QR.transform.parent.GetComponent<Image>().color == Color.white)
                    {
                        qq_QR.gameObject.SetActive(true);
                    }
                    return false;
                }
                else if (EventType == CLOSE_QQ_QR)
                {
                    if (qq_QR.transform.parent.GetComponent<Image>().color == Color.white)
                    {
                        qq_QR.gameObject.SetActive(false);
                    }
                    return false;
                }
            }

            if (EventType == CLOSE)
            {
                // Closing and destroying triggers OnDestroy, which nulls the shared statics;
                // execution still continues to the base listener below.
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                GameObject.Destroy(BaseMono.gameObject);
            }
            else if (EventType == SHARE_SEND)
            {
                // With no friend selected, nothing is sent and the window stays open.
                if (SendShareFriends.Count == 0) { return false; }
                SendShare();
            }
            else if (EventType == SELECT_ALL)
            {
                // With no rows yet, because the list has not loaded or is empty, the buttons are
                // left as they are.
                if (SelectFriendDic.Count == 0) { return false; }
                selectAll.gameObject.SetActive(false);
                cancleSelectAll.gameObject.SetActive(true);
                SelectAll();
                SetSelectText();
            }
            else if (EventType == SELECT_CANCELALL)
            {
                if (SelectFriendDic.Count == 0) { return false; }
                selectAll.gameObject.SetActive(true);
                cancleSelectAll.gameObject.SetActive(false);
                CancelSelectAll();
                SetSelectText();
            }


            return base.OnUIEventListener(EventType, go);
        }
        //全选
        private void SelectAll()
        {
            // Setting isOn fires each toggle's listener, which already adds the id; this check
            // stops a second copy.
            foreach (GameObject go in SelectFriendDic.Keys)
            {
                go.transform.Find("IsSelect").GetComponent<Toggle>().isOn = true;
                if (!SendShareFriends.Contains(SelectFriendDic[go].id))
                {
                    SendShareFriends.Add(SelectFriendDic[go].id);
                }
            }
        }
        //全消
        private void CancelSelectAll()
        {
            foreach (GameObject go in SelectFriendDic.Keys)
            {
                // Clearing each toggle also triggers SelectFriendToggleEvent, so the Contains
                // check skips ids it already removed.
                go.transform.Find("IsSelect").GetComponent<Toggle>().isOn = false;
                if (SendShareFriends.Contains(SelectFriendDic[go].id))
                {
                    SendShareFriends.Remove(SelectFriendDic[go].id);
                }
            }
        }
        private void SendShare()
        {
            // The material type follows isPhoto, so a non-PHOTO cache is sent as video. The window
            // closes right after the request, so the callback only shows a tip and uses nothing
            // from this window.
            PhotoDefine.SendMaterialShareInside(SendShareFriends, SendShareIds, isPhoto ? Internal.Message.MaterialType.PHOTO : Internal.Message.MaterialType.VIDEO,
                (responseCode, info) =>
                {
                    if (responseCode != 0)//错误
                    {
                        Debug.Log($"错误 {responseCode} : {info}");
                        VoiceCallManager.ShowMiddleTips("分享失败");
                    }
                    else
                    {
                        VoiceCallManager.ShowMiddleTips("分享成功");
                    }
                }
            );
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            GameObject.Destroy(BaseMono.gameObject);
        }

        private void SetSelectText()
        {
            // Shows the current size of SendShareFriends, for example 3 after three rows are
            // ticked.
            showSelectCount.text = $"已选 {SendShareFriends.Count} 个好友";
        }
        //销毁
        public override void OnDestroy()
        {
            // The statics are set to null rather than emptied, so the static accessors hold null
            // until the next Awake recreates them.
            SendShareFriends = null;
            SelectFriendDic = null;
            SendShareResource = null;
        }
    }
}

/*
 * Shows the current user's friend list in a share window, lets the user pick friends, and sends
 * one or more shared resources to them. Awake resets three static collections and requests the
 * friend list. When the list arrives it builds one row per friend, maps each row object to its
 * friend record, and wires selection input that differs between VR and the Inside, MRHMD,
 * OtherPhone and Ark platforms. Selection events keep a duplicate-free list of chosen friend ids
 * and refresh the count label. SetData adds the resource to send, and a share-send UI event passes
 * ids, resources and type to the share request, whose reply shows a tip and closes the window.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using DG.Tweening;
using Hotfix.Core;
using Hotfix.Standard.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Hotfix.Standard.UI
{
    public class ShareFriendWindow : XRBehaviour
    {
        private Button selectAll;           //全选
        private Button cancleSelectAll;     //全部取消
        private Text showSelectCount;       //选择朋友的数量
        private Transform content;          //内容框
        private Transform headTips;
        private Text headTipsText;
        private ListDataRender friendData;

        /// <summary>
        /// These are statics shared by every instance: each Awake replaces them with new, empty
        /// collections. Keys are the instantiated row objects, so a row's click handler can look up
        /// its friend record directly.
        /// </summary>
        private static Dictionary<GameObject, Friend> selectFriendDic;
        /// <summary>
        /// Ids of the currently chosen friends; every add path checks Contains first, so each id
        /// appears at most once.
        /// </summary>
        private static List<ulong> sendShareFriends;
        /// <summary>
        /// Resource strings passed to the share request, appended to by SetData.
        /// </summary>
        private static List<string> sendShareResource;
        public static Dictionary<GameObject, Friend> SelectFriendDic { get => selectFriendDic; set => selectFriendDic = value; }
        public static List<ulong> SendShareFriends { get => sendShareFriends; set => sendShareFriends = value; }
        public static List<string> SendShareResource { get => sendShareResource; set => sendShareResource = value; }

        //页面统一接口
        private const string CLOSE = "close";
        private const string SHARE_SEND = "shareSend";
        private const string SELECT_ALL = "selectAll";//点击全选后切换到取消全选按钮
        private const string SELECT_CANCELALL = "cancelSelectAll";//取消全选
        private const string RETURN = "return";//返回 仅在VR下使用

        private SharePhoto sharePhoto;//上一页数据，这么做是因为好友列表页面比较特殊，会在点击关闭的时候关闭掉上一级UI，需要参数在好友列表这边有发送失败的接口处理以前关闭上一个页面
        private PhotoPreviewCombine photoPreviewCombine;

        private MaterialType type;

        /// <summary>
        /// Handle of the pending hide-and-close coroutine, kept so a new tip can stop it and
        /// restart the three-second wait.
        /// </summary>
        public Coroutine HieTips;

        /// <summary>
        /// 初始化，从零开始进入分享功能时使用
        /// </summary>    
        public override void Awake()
        {
            // ExtralDatas is read by position: 0 is the select-all button, 1 the cancel-all
            // button, 2 the count label, 3 the row container, and 4 the head tip on VR only. The
            // prefab must list them in that order.
            selectAll = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            cancleSelectAll = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            showSelectCount = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            content = BaseMono.ExtralDatas[3].parama;
            if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
            {
                headTips = BaseMono.ExtralDatas[4].parama;
                headTipsText = headTips.Find("Text").GetComponent<Text>();
                headTips.gameObject.SetActive(false);
            }
            friendData = content.GetXRComponent<ListDataRender>();
            // The collections are created before SetSelectText and the friend request, because
            // SetSelectText reads the id count (shown as 0 here) and the callback fills the map.
            selectFriendDic = new Dictionary<GameObject, Friend>();
            sendShareFriends = new List<ulong>();
            sendShareResource = new List<string>();

            SetSelectText();
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, GetFriendList);
        }

        public override void Start()
        {

        }

        /// <summary>
        /// 从图片查看器进入的分享逻辑
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <param name="_sharePhoto"></param>
        public void SetData(string data, MaterialType type,SharePhoto _sharePhoto)
        {
            // Appends to the list Awake created, so this relies on Awake having run first; calling
            // it twice queues two resources for one send.
            SendShareResource.Add(data);
            this.sharePhoto = _sharePhoto;
            this.type = type;
        }

        /// <summary>
        /// 从好友合拍的图片进入的分享逻辑
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <param name="_photoPreviewCombine"></param>
        public void SetData(string data, MaterialType type, PhotoPreviewCombine _photoPreviewCombine)
        {
            // Same as the other overload, but keeps the combined-photo page instead of the photo
            // viewer page; sharePhoto stays null, so the null-conditional ShowTips calls in
            // SendShare do nothing for this entry.
            SendShareResource.Add(data);
            this.photoPreviewCombine = _photoPreviewCombine;
            this.type = type;
        }


        #region 获取数据并展示
        /// <summary>
        /// 获取好友列表最初的打开面板
        /// </summary>
        /// <param name="friendReponse"></param>
        private void GetFriendList(FriendReponse friendReponse)
        {
            // The window may have been closed before the list arrived; OnDestroy has then
            // cleared the statics and the rows have no content to go in.
            if (BaseMono == null)
                return;
            // One row is cloned from the list renderer's item template per friend; an empty
            // friends array leaves the list empty, and select-all and cancel-all then return
            // false.
            for (int i = 0; i < friendReponse.data.friends.Length; i++)
            {
                GameObject item = GameObject.Instantiate(friendData.itemClass, content);
                RawImage head = item.transform.Find("Head").GetComponent<RawImage>();
                Text name = item.transform.Find("Name").GetComponent<Text>();
                Toggle isOnLine = item.transform.Find("IsOnline").GetComponent<Toggle>();
                isOnLine.isOn = friendReponse.data.friends[i].online;
                SetIsOnLine(isOnLine.isOn, isOnLine.transform.Find("Text").GetComponent<Text>());

                // Each row is a fresh instance, so it is never already a key here; the map is how
                // SelectFriendToggleEvent and the select-all handlers get from a row to a friend
                // id.
                if (!SelectFriendDic.ContainsKey(item))
                {
                    SelectFriendDic.Add(item, friendReponse.data.friends[i]);
                }
                // Head images load on the shared coroutine runner rather than on this window, one
                // request per friend.
                Singleton2<CoroutineZion>.Instance.StartCoroutine(GetFreindHead(friendReponse.data.friends[i].icon, head));

                name.text = friendReponse.data.friends[i].name;
                // Only these four platforms and VR get selection input; on any other platform the
                // rows are shown but cannot be chosen.
                if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.Inside || DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.MRHMD || DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.OtherPhone ||
                    DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.Ark)
                {
                    Toggle isSelect = item.transform.Find("IsSelect").GetComponent<Toggle>();
                    //这里存在两种情况，一种Bool监听，一种自身监听，而用GameObject传出
                    isSelect.onValueChanged.AddListener((bool isOn) =>
                    {
                        SelectFriendToggleEvent(isOn, item);
                    });
                    // A click on the row body selects the opposite of the toggle state, then flips
                    // the toggle. That flip fires onValueChanged with the same value, so
                    // SelectFriendToggleEvent runs twice. Example: toggle off, click, select(true)
                    // adds the id, isOn becomes true, and select(true) runs again but finds the id
                    // and changes nothing.
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        SelectFriendToggleEvent(!isSelect.isOn, item);
                        isSelect.isOn = !isSelect.isOn;
                    });
                }
                else if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
                {
                    //VR使用不同的按钮以及不同的传出对象
                    Button Selected = item.transform.Find("Selected").GetComponent<Button>();
                    Button UnSelected = item.transform.Find("UnSelected").GetComponent<Button>();
                    // On VR a visible Selected button marks a chosen friend: clicking it deselects
                    // and swaps to UnSelected, and clicking UnSelected does the reverse.
                    Selected.onClick.AddListener(() =>
                    {
                        Selected.gameObject.SetActive(false);
                        UnSelected.gameObject.SetActive(true);
                        SelectFriendToggleEvent(false, item);
                    });
                    UnSelected.onClick.AddListener(() =>
                    {
                        Selected.gameObject.SetActive(true);
                        UnSelected.gameObject.SetActive(false);
                        SelectFriendToggleEvent(true, item);
                    });
                    //防止外溢的点击事件，不是每个人都能点击到外部区域
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Both buttons are flipped and the new Selected state is passed on; e.g.
                        // Selected hidden and UnSelected shown becomes Selected shown, so the
                        // friend is added.
                        Selected.gameObject.SetActive(!Selected.gameObject.activeSelf);
                        UnSelected.gameObject.SetActive(!UnSelected.gameObject.activeSelf);
                        SelectFriendToggleEvent(Selected.gameObject.activeSelf, item);
                    });
                }
            }
        }
          /// <summary>
        /// 获取朋友圈头像,为common
        /// </summary>
        /// <param name="url"></param>
        /// <param name="rawImage"></param>
        public static IEnumerator GetFreindHead(string url, RawImage rawImage)
        {
            // Static so it can be started for any RawImage. A null or empty url leaves the image
            // unchanged; a network or HTTP error is only logged, and only a finished, successful
            // download assigns the texture and enables the RawImage.
            Debug.Log("获得好友的头像路径 : " + url);
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }
            var request = UnityEngine.Networking.UnityWebRequestTexture.GetTexture (url);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log("网络错误");
            }
            else
            {
                if (request.isDone)
                {
                    rawImage.texture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(request);
                    rawImage.enabled = true;
                }
            }
        }

        /// <summary>
        /// 选择好友事件
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="item"></param>
        private void SelectFriendToggleEvent(bool isOn, GameObject item)
        {
            // Keeps SendShareFriends free of duplicates: selecting a chosen friend or deselecting
            // an unchosen one leaves it as is. The row must be a key of SelectFriendDic, which
            // holds for every row built in GetFriendList.
            if (isOn)
            {
                if (!SendShareFriends.Contains(SelectFriendDic[item].id))
                {
                    SendShareFriends.Add(SelectFriendDic[item].id);
                }
            }
            else
            {
                if (SendShareFriends.Contains(SelectFriendDic[item].id))
                {
                    SendShareFriends.Remove(SelectFriendDic[item].id);
                }
            }
            SetSelectText();
        }

        /// <summary>
        /// Green 在线 when online, gray 离线 otherwise.
        /// </summary>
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

        /// <summary>
        /// 显示VRTips
        /// </summary>
        /// <param name="content"></param>
        private void ShowVRTips(string content = "")
        {
            // Called only from VR branches, where Awake assigned headTips; an empty content falls
            // back to the success text.
            headTips.gameObject.SetActive(true);
            if (content != "")
            {
                headTipsText.text = content;
            }
            else
            {
                headTipsText.text = "分享成功";
            }

            // A pending hide is stopped and started again, so the window stays up for three
            // seconds after the latest tip.
            if (HieTips == null)
            {
                HieTips = Singleton2<CoroutineZion>.Instance.StartCoroutine(HieVRTips());
            }
            else
            {
                Singleton2<CoroutineZion>.Instance.StopCoroutine(HieTips);
                HieTips = null;
                HieTips = Singleton2<CoroutineZion>.Instance.StartCoroutine(HieVRTips());
            }
        }

        /// <summary>
        /// After three seconds it hides the tip, then closes and destroys the window, so on VR
        /// every share reply, success or failure, ends the window this way.
        /// </summary>
        private IEnumerator HieVRTips()
        {
            yield return new WaitForSeconds(3);
            headTips.gameObject.SetActive(false);

            Zion.Instance.uiCanvas.Close(base.BaseMono.gameObject);
            GameObject.Destroy(base.BaseMono.gameObject);
        }
        #endregion

        #region 区域响应事件
        /// <summary>
        /// Returns false without calling the base handler when sending with no friend chosen, or
        /// when select-all or cancel-all is pressed with no rows; otherwise it returns the base
        /// handler's result. RETURN is handled only on VR, where it closes the window without
        /// destroying it.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
            {
                if (EventType == RETURN)
                {
                    Zion.Instance.uiCanvas.Close(base.BaseMono.gameObject);
                }
                else if (EventType == SHARE_SEND)
                {
                    if (SendShareFriends.Count == 0)
                    {
                        return false;
                    }
                    SendShare();
                }
            }
            else if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.Inside || DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.MRHMD || DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.OtherPhone ||
                    DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.Ark)
            {
                if (EventType == SHARE_SEND)
                {
                    if (SendShareFriends.Count == 0)
                    {
                        return false;
                    }
                    SendShare();
                }
            }
            // Handled on every platform; CLOSE both closes and destroys the window.
            if (EventType == CLOSE)
            {
                Zion.Instance.uiCanvas.Close(base.BaseMono.gameObject);
                GameObject.Destroy(base.BaseMono.gameObject);
            }
            else if (EventType == SELECT_ALL)
            {
                if (SelectFriendDic.Count == 0)
                {
                    return false;
                }
                // The two buttons swap so only the opposite action is offered next.
                selectAll.gameObject.SetActive(false);
                cancleSelectAll.gameObject.SetActive(true);
                SelectAll();
                SetSelectText();
            }
            else if (EventType == SELECT_CANCELALL)
            {
                if (SelectFriendDic.Count == 0)
                {
                    return false;
                }
                selectAll.gameObject.SetActive(true);
                cancleSelectAll.gameObject.SetActive(false);
                CancelSelectAll();
                SetSelectText();
            }

            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            // VR rows have no toggle, so the buttons are swapped and the ids added directly, with
            // no per-row event.
            if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
            {
                foreach (GameObject go in SelectFriendDic.Keys)
                {
                    go.transform.Find("UnSelected").gameObject.SetActive(false);
                    go.transform.Find("Selected").gameObject.SetActive(true);
                    if (!SendShareFriends.Contains(SelectFriendDic[go].id))
                    {
                        SendShareFriends.Add(SelectFriendDic[go].id);
                    }
                }
            }
            else
            {
                foreach (GameObject go in SelectFriendDic.Keys)
                {
                    // Setting isOn raises onValueChanged when the value changes, which already
                    // adds the id and updates the label; the Contains check keeps the list
                    // duplicate-free after that.
                    go.transform.Find("IsSelect").GetComponent<Toggle>().isOn = true;
                    if (!SendShareFriends.Contains(SelectFriendDic[go].id))
                    {
                        SendShareFriends.Add(SelectFriendDic[go].id);
                    }
                }
            }
        }

        private void CancelSelectAll()
        {
            if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
            {
                foreach (GameObject go in SelectFriendDic.Keys)
                {
                    go.transform.Find("UnSelected").gameObject.SetActive(true);
                    go.transform.Find("Selected").gameObject.SetActive(false);
                    if (SendShareFriends.Contains(SelectFriendDic[go].id))
                    {
                        SendShareFriends.Remove(SelectFriendDic[go].id);
                    }
                }
            }
            else
            {
                foreach (GameObject go in SelectFriendDic.Keys)
                {
                    // As in SelectAll, turning a toggle off raises its handler, which removes the
                    // id first, so the check here then finds nothing to remove.
                    go.transform.Find("IsSelect").GetComponent<Toggle>().isOn = false;
                    if (SendShareFriends.Contains(SelectFriendDic[go].id))
                    {
                        SendShareFriends.Remove(SelectFriendDic[go].id);
                    }
                }
            }
        }
        #endregion


        private void SetSelectText()
        {
            // Shows the number of chosen ids, e.g. three chosen gives 已选 3 个好友.
            showSelectCount.text = string.Format("已选 {0} 个好友", SendShareFriends.Count);
        }

        /// <summary>
        /// 分享
        /// </summary>
        private void SendShare()
        {
            // The reply treats responseCode 0 as success, and on failure an empty info is replaced
            // by 发送失败 in the tips. Off VR the window is closed and destroyed right after the tip;
            // on VR it stays open until HieVRTips closes it three seconds later.
            PhotoDefine.SendMaterialShareInside(SendShareFriends, SendShareResource, this.type, (int responseCode, string info) =>
            {
                if(responseCode != 0)
                {
                    Debug.Log(string.Format("好友列表分享错误 {0} : {1}", responseCode, info));
                    if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
                    {
                        if(info == "")
                        {
                            ShowVRTips("发送失败");
                        }
                        else
                        {
                            ShowVRTips(info);
                        }
                    }
                    else
                    {
                        if(info == "")
                        {
                            Hotfix.Standard.UI.VoiceCall.VoiceCallManager.ShowMiddleTips("发送失败");
                            sharePhoto?.ShowTips("发送失败");
                        }
                        else
                        {
                            Hotfix.Standard.UI.VoiceCall.VoiceCallManager.ShowMiddleTips(info);
                            sharePhoto?.ShowTips(info);
                        }
                        Zion.Instance.uiCanvas.Close(base.BaseMono.gameObject);
                        GameObject.Destroy(base.BaseMono.gameObject);
                    }
                }
                else
                {
                    Debug.Log(string.Format("好友列表分享成功 {0} : {1}", responseCode, info));

                    if (DllMain.curPlatform == (int)PlatformAdapter.LCCPlatorm.VR)
                    {
                        ShowVRTips("");
                    }
                    else
                    {
                        Hotfix.Standard.UI.VoiceCall.VoiceCallManager.ShowMiddleTips("分享成功");
                        // On success the photo page is given the reply info, while the middle tip
                        // shows the fixed success text.
                        sharePhoto?.ShowTips(info);
                        Zion.Instance.uiCanvas.Close(base.BaseMono.gameObject);
                        GameObject.Destroy(base.BaseMono.gameObject);
                    }
                }
            });
        }

        public override void OnDestroy()
        {
            // Only the id list and row map are set to null here; the next Awake creates new ones
            // along with a new resource list.
            SendShareFriends = null;
            SelectFriendDic = null;
        }
    }
}

/*
 * Drives the voice-call screens and the friend-request notices from the friend service's events.
 * Awake loads the notice prefab and subscribes the handlers, unless DllMain.curPlatform is 1. The
 * call screens are built from Addressables only when first needed and reused after that. Update
 * waits until the network and the local player are ready, fetches the friend data once, ages the
 * pending notices and drains their queue, and refreshes the call timer. Static fields hold the tip
 * banner and its queue, which ShowMiddleTips and HideTips share across instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using System;
using Hotfix.Core;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI.VoiceCall
{
    /// <summary>
    /// 语音通话管理器
    /// </summary>
    public class VoiceCallManager : XRBehaviour
    {
        /// <summary>
        /// 语音通话管理器实例
        /// </summary>
        public static VoiceCallManager inst;

        /// <summary>
        /// 语音通话Panel
        /// </summary>
        public Transform callPanel;
        /// <summary>
        /// 语音通话请求
        /// </summary>
        public Transform callRequest;
        /// <summary>
        /// 好友请求
        /// </summary>
        public static Transform friendRequest;
        /// <summary>
        /// 小语音通话
        /// </summary>
        public Transform miniCall;
        /// <summary>
        /// 选择头像
        /// </summary>
        public  Transform avatarMutePin;

        /// <summary>
        /// 通知提示
        /// </summary>
        public static Transform middleInfo;
        /// <summary>
        /// Filled with the other statics in Awake's load callback, so tips and notices can only be
        /// shown after FriendRequest.prefab has loaded.
        /// </summary>
        public static Text middleInfoText;

        /// <summary>
        /// 添加 好友 ScrollView
        /// </summary>
        public static Transform addFriend_ScrollView;
        /// <summary>
        /// 添加 好友 ScrollViewContent
        /// </summary>
        public static Transform addFriend_ScrollViewContent;
        /// <summary>
        /// 添加 好友 ITEM预设体
        /// </summary>
        static GameObject friendRequestTipsPrefab;

        /// <summary>
        /// These view components and their Transforms stay null until the matching prefab loads the
        /// first time; SetHeadPortrait and Update use null checks to skip views that are not loaded
        /// yet.
        /// </summary>
        private VoiceCallRequest _voiceCallRequest;
        public VoiceCallPanel _voiceCallPanel;
        private VoiceMiniCall _voiceMiniCall;

        /// <summary>
        /// 通话状态
        /// </summary>
        private CallStatus callStatus;
        public CallStatus CallStatu
        {
            get
            {
                return callStatus;
            }
            set
            {
                callStatus = value;
            }
        }

        /// <summary>
        /// 打开语音通话Panel 事件标识
        /// </summary>
        const string OPEN_CALLPANELPANEL = "Open_VoiceCallPanel";
        /// <summary>
        /// 通话中点击通话事件标识
        /// </summary>
        const string OPEN_REQUEST_CALLING = "Request_Calling";
        /// <summary>
        /// 打开小语音通话Panel 事件标识
        /// </summary>
        const string OPEN_MINI_CALLPANEL = "Open_MiniCallpanel";
        /// <summary>
        /// 打开选择头像面板 事件标识
        /// </summary>
        const string OPEN_AVATARMUTEPIN = "Open_AvatarmutePin";
        /// <summary>
        /// 打开添加好友列表 事件标识(中部)
        /// </summary>
        const string OPEN_MIDDLE_FRIENDREQUEST = "Open_Middle_Frienrequest";
        /// <summary>
        /// 打开添加好友列表 事件标识(右上角)
        /// </summary>
        const string OPEN_RIGHTUP_FRIENDREQUEST = "Open_RightUp_Friendrequest";

        /// <summary>
        /// 是否通话中
        /// </summary>
        public bool isPlay;
        /// <summary>
        /// 开始通话时间
        /// </summary>
        public int startVoice;
        /// <summary>
        /// 通话时长
        /// </summary>
        public int callDuration;

        /// <summary>
        /// 当前通话的好友
        /// </summary>
        public Phone currentPhone;

        /// <summary>
        /// 当前头像
        /// </summary>
        public Sprite headSprite;

        /// <summary>
        /// 添加好友队列
        /// </summary>
        private Queue<GameObject> friendRequstQueue = new Queue<GameObject>();
        /// <summary>
        /// 已有列表
        /// </summary>
        public Dictionary<ulong, Friend> cachedFriends = new Dictionary<ulong, Friend>();
        /// <summary>
        /// 好友存活时间
        /// </summary>
        Dictionary<ulong, float> friendID = new Dictionary<ulong, float>();
        /// <summary>
        /// 已显示的好友申请
        /// </summary>
        List<Tuple<ulong, ulong>> friendRequestShown = new List<Tuple<ulong, ulong>>();

        /// <summary>
        /// 请求好友数据前等待的帧数
        /// </summary>
        int frameSkip = 100;

        /// <summary>
        /// 提示队列
        /// </summary>
        static Queue<string> tipsQueue = new Queue<string>();

        /// <summary>
        /// The load and the subscriptions are both skipped when curPlatform is 1; OnDestroy checks
        /// the same condition so that removals match additions. inst is set on every platform, and
        /// the load callbacks elsewhere hand it to each view.
        /// </summary>
        public override void Awake()
        {
            if (DllMain.curPlatform != 1)
            {
                // avatarMutePin comes from the fifth entry of BaseMono.ExtralDatas.
                avatarMutePin = BaseMono.ExtralDatas[4].parama;

                //加载 好友请求 Prefab
                var opHandleCallResult = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/FriendRequest.prefab"), null, false);
                // Runs when the instance exists. It finds the tip banner, the request list and the
                // notice template by child path, so renaming those children in the prefab breaks
                // every tip and notice.
                opHandleCallResult.Completed += (obj) =>
                {
                    friendRequest = obj.Result.transform;
                    middleInfo = friendRequest.Find("RequestResult");
                    middleInfoText = middleInfo.Find("Text").GetComponent<Text>();
                    addFriend_ScrollView = friendRequest.Find("AddFriend_ScrollView");
                    addFriend_ScrollViewContent = addFriend_ScrollView.GetComponent<ScrollRect>().content;
                    friendRequestTipsPrefab = addFriend_ScrollViewContent.GetComponent<ListDataRenderPersistence>().itemClass;

                    Zion.Instance.uiCanvas.Open(friendRequest);
                };
            
                //添加回调
                FriendDefine.onFriendApplyResponseUpd += FriendApplyResponseUpd;
                FriendDefine.onFriendApplyListChangeUpd += GetFriendApplyData;
                FriendDefine.onFriendListChangeUpd += GetFriendData;

                FriendDefine.onPhoneCallUpd += OpenCallRequest;
                FriendDefine.onPhoneAnswerUpd += AnswerVoic;
                FriendDefine.onPhoneHungUpUpd += HangUPPhone;
                FriendDefine.onPhoneAbortUpd += AbortVoic;
            }

            inst = BaseMono.gameObject.GetXRComponent<VoiceCallManager>();
            SetCallStates(CallStatus.None);
        }

        /// <summary>
        /// 设置通话状态
        /// </summary>
        public void SetCallStates(CallStatus callStatus)
        {
            CallStatu = callStatus;
            switch (CallStatu)
            {
                case CallStatus.None:
                    break;
                case CallStatus.Calling:
                    break;
                case CallStatus.HaveCall:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 加好友请求回复
        /// </summary>
        private void FriendApplyResponseUpd(FriendApply message)
        {
            // Falls back to the numeric id when the replier is not cached, e.g. id 42 gives "42
            // 已通过您的好友申请".
            string name;
            if (cachedFriends.TryGetValue(message.id, out Friend cachedFriend))
            {
                name = cachedFriend.name;
            }
            else
            {
                name = message.id.ToString();
            }
            Debug.Log("有申请好友回复! : " + message.id + " " + name);
            Debug.Log("陌生人回复 : " + message.accept.ToString());
            if (message.accept == true)
            {
                ShowMiddleTips(name + " 已通过您的好友申请");
            }
            else
            {
                ShowMiddleTips(name + " 拒绝了您的好友申请");
            }
        }

        /// <summary>
        /// Called by the apply-list event and by Update's first fetch. The whole list comes back
        /// each time; FriendRequest filters out requests already shown.
        /// </summary>
        private void GetFriendApplyData()
        {
            Debug.Log("有一条好友申请!");
            FriendDefine.GetFriendApplyList(GlobalData.Instance.Me.NetworkId, (FriendReponse friendReponse) =>
            {
                FriendRequest(friendReponse);
            });
        }
        private void GetFriendData()
        {
            FriendDefine.GetFriendList(GlobalData.Instance.Me.NetworkId, (FriendReponse friendReponse) =>
            {
                //获取好友 
                FriendCache(friendReponse);
            });
        }
        /// <summary>
        /// History entries also go into cachedFriends, so applicants get names in later lookups.
        /// </summary>
        private void GetFriendApplyHistoryData()
        {
            FriendDefine.GetFriendApplyHistoryList(GlobalData.Instance.Me.NetworkId, (FriendReponse friendReponse) =>
            {
                //获取好友申请历史 
                FriendCache(friendReponse);
            });
        }

        /// <summary>
        /// Entry for an incoming call. It fills the caller's empty name and icon from
        /// cachedFriends, marks HaveCall, and shows the request prompt, loading it first if needed.
        /// GetHead then fetches the avatar.
        /// </summary>
        private void OpenCallRequest(Phone phone)
        {
            if (cachedFriends.TryGetValue(phone.id, out Friend friend))
            {
                if (string.IsNullOrEmpty(phone.strSrcRoleName))
                {
                    phone.strSrcRoleName = friend.name;
                }
                if (string.IsNullOrEmpty(phone.strSrcHeadIcon))
                {
                    phone.strSrcHeadIcon = friend.icon;
                }
            }
            Debug.Log("来电话拉!  来电人 : " + phone.strSrcRoleName);
            if (callRequest != null)
            {
                SetCallStates(CallStatus.HaveCall);
                currentPhone = phone;
                // Opened first: the prompt takes the caller's name only while it is active.
                Zion.Instance.uiCanvas.Open(callRequest);
                // SetHeadPortrait pushes the current headSprite, which may still be the previous
                // caller's; the GetHead coroutine replaces it once the download ends.
                SetHeadPortrait(null, phone, false);
                CoroutineZion.Instance.StartCoroutine(GetHead(phone.strSrcHeadIcon, phone));
                _voiceCallRequest.OpenCallRequest();
            }
            else
            {
                //来电请求加载
                var opHandleCallResult = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/VoiceCallRequest.prefab"), null, false);
                opHandleCallResult.Completed += (obj) =>
                {
                    _voiceCallRequest = obj.Result.GetXRComponent<VoiceCallRequest>();
                    _voiceCallRequest._voiceCallManager = inst;
                    callRequest = _voiceCallRequest.BaseMono.transform;
                    SetCallStates(CallStatus.HaveCall);
                    currentPhone = phone;
                    SetHeadPortrait(null, phone, false);
                    CoroutineZion.Instance.StartCoroutine(GetHead(phone.strSrcHeadIcon, phone));
                    Zion.Instance.uiCanvas.Open(callRequest);
                    _voiceCallRequest.OpenCallRequest();
                };
            }
        }

        /// <summary>
        /// 接听 和 拒绝 ....
        /// </summary>
        public void AnswerVoic(Phone phone)
        {
            if (cachedFriends.TryGetValue(phone.id, out Friend friend))
            {
                if (string.IsNullOrEmpty(phone.strSrcRoleName))
                {
                    phone.strSrcRoleName = friend.name;
                }
                if (string.IsNullOrEmpty(phone.strSrcHeadIcon))
                {
                    phone.strSrcHeadIcon = friend.icon;
                }
            }
            if (phone.status == PhoneAnswerStatus.PAS_Accept)
            {
                currentPhone = phone;
                if (callPanel != null)
                {
                    _voiceCallPanel.InitUI();
                    StartCall();
                    SetHeadPortrait(null, phone, false);
                }
                else
                {
                    //通话请求加载
                    var opHandleCallResult = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/VoiceCallPanel.prefab"), null, false);
                    opHandleCallResult.Completed += (obj) =>
                    {
                        _voiceCallPanel = obj.Result.GetXRComponent<VoiceCallPanel>();
                        _voiceCallPanel._voiceCallManager = inst;
                        callPanel = _voiceCallPanel.BaseMono.transform;
                        StartCall();
                        SetHeadPortrait(null, phone, false);
                        Zion.Instance.uiCanvas.Open(callPanel);
                        Debug.Log("来电应答  接听");
                    };
                }
                return;
            }
            else if (phone.status == PhoneAnswerStatus.PAS_Reject)
            {
                Debug.Log("拒接");
                ShowMiddleTips("对方已挂断");
            }
            else if (phone.status == PhoneAnswerStatus.PAS_Busy)
            {
                Debug.Log("忙");
                ShowMiddleTips("对方正在通话中，请稍后再尝试");
            }
            FriendDefine.SendPhoneHungUp();
            // Passing true means CloseCall does not send a second hang-up after the one just sent.
            CloseCall(true);
            if (miniCall != null)
            {
                Zion.Instance.uiCanvas.Close(miniCall);
            }
            if (callPanel != null)
            {
                Zion.Instance.uiCanvas.Close(callPanel);
            }
        }

        /// <summary>
        /// 挂断电话
        /// </summary>
        private void HangUPPhone(Phone phone)
        {
            Debug.Log("挂断");
            ShowMiddleTips("对方已挂断");
            CloseCall(true);
            if (miniCall != null)
            {
                Zion.Instance.uiCanvas.Close(miniCall);
            }
            if (callPanel != null)
            {
                Zion.Instance.uiCanvas.Close(callPanel);
            }
        }

        /// <summary>
        /// 通话结束
        /// </summary>
        private void AbortVoic()
        {
            Debug.Log("通话结束");
            ShowMiddleTips("通话结束");
            CloseCall(true);
            if (miniCall != null)
            {
                Zion.Instance.uiCanvas.Close(miniCall);
            }
            if (callPanel != null)
            {
                Zion.Instance.uiCanvas.Close(callPanel);
            }
        }

        /// <summary>
        /// 打开语音通话面板
        /// </summary>
        public void OpenCallPanel(Phone phone)
        {
            // The panel shows its waiting state until StartCall has set isPlay.
            var _isWait = !isPlay;
            if (_voiceCallPanel != null)
            {
                _voiceCallPanel.isWait = _isWait;
                SetHeadPortrait(null, phone, _isWait);
                Zion.Instance.uiCanvas.Open(callPanel);
            }
            else
            {
                var opHandleCallResult = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/VoiceCallPanel.prefab"), null, false);
                opHandleCallResult.Completed += (obj) =>
                {
                    _voiceCallPanel = obj.Result.GetXRComponent<VoiceCallPanel>();
                    _voiceCallPanel._voiceCallManager = inst;
                    _voiceCallPanel.isWait = _isWait;
                    callPanel = _voiceCallPanel.BaseMono.transform;
                    SetHeadPortrait(null, phone, _isWait);
                    _voiceCallPanel.InitUI();
                    Zion.Instance.uiCanvas.Open(callPanel);
                };
            }
        }

        /// <summary>
        /// 打开迷你通话Panel
        /// </summary>
        public void OpenCallMini()
        {
            // Same pattern as OpenCallPanel, but the head portrait uses currentPhone, so a call
            // must already be set up.
            var _isWait = !isPlay;
            if (miniCall != null)
            {
                _voiceMiniCall.isWait = _isWait;
                SetHeadPortrait(null, currentPhone, _isWait);
                Zion.Instance.uiCanvas.Open(miniCall);
            }
            else
            {
                var opHandleCallResult = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/VoiceMiniCall.prefab"), null, false);
                opHandleCallResult.Completed += (obj) =>
                {
                    _voiceMiniCall = obj.Result.GetXRComponent<VoiceMiniCall>();
                    _voiceMiniCall._voiceCallManager = inst;
                    _voiceMiniCall.isWait = _isWait;
                    miniCall = _voiceMiniCall.BaseMono.transform;
                    SetHeadPortrait(null, currentPhone, _isWait);
                    Zion.Instance.uiCanvas.Open(miniCall);
                };
            }
        }

        /// <summary>
        /// 获取头像
        /// </summary>
        public IEnumerator GetHead(string path, Phone phone)
        {
            if (string.IsNullOrEmpty(path))
            {
                headSprite = null;
                SetHeadPortrait(null, phone, true);
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            yield return request.SendWebRequest();
            if (request.isHttpError == true || request.isNetworkError == true)
            {
                Debug.Log("网络错误");
            }
            else if (request.isDone)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                Sprite sprite = null;
                if (texture != null)
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
                headSprite = sprite;
                SetHeadPortrait(sprite, phone, true);
            }
            else
            {
                SetHeadPortrait(null, phone, true);
            }
        }

        private static void Enqueue(string str)
        {
            tipsQueue.Enqueue(str);
        }

        private static string Dequeue()
        {
            return tipsQueue.Dequeue();
        }

        /// <summary>
        /// Shows str at once if the banner is hidden and hides it 3 seconds later; otherwise str
        /// waits in tipsQueue. For example, three calls in a row show the first now and the others
        /// at 3 and 6 seconds.
        /// </summary>
        public static void ShowMiddleTips(string str)
        {
            if (middleInfo.gameObject.activeSelf == false)
            {
                middleInfo.transform.SetAsLastSibling();
                middleInfo.gameObject.SetActive(true);
                middleInfoText.text = str;
                CoroutineZion.Instance.StartCoroutine(WaitHeidTips());
            }
            else
            {
                Enqueue(str);
            }
        }

        static IEnumerator WaitHeidTips()
        {
            yield return new WaitForSeconds(3f);
            HideTips();
        }

        /// <summary>
        /// The banner is deactivated before the next tip is dequeued, so ShowMiddleTips takes its
        /// show branch and starts a new 3-second timer.
        /// </summary>
        static void HideTips()
        {
            if (tipsQueue.Count > 0)
            {
                middleInfo.gameObject.SetActive(false);
                ShowMiddleTips(Dequeue());
            }
            else
            {
                middleInfo.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Maps each request notice to the response it came from (the whole response, not one
        /// entry). Consent and refuse remove their notice and hide the list once the map is empty.
        /// </summary>
        public static Dictionary<GameObject, FriendReponse> friendDatas = new Dictionary<GameObject, FriendReponse>();

        /// <summary>
        /// Builds one notice per new request in the response. A request is skipped if its
        /// (timestamp, id) key was already shown or if a notice from the same sender is still
        /// pending in friendID.
        /// </summary>
        public void FriendRequest(FriendReponse friendReponse)
        {
            if (addFriend_ScrollView.gameObject.activeSelf == false)
            {
                addFriend_ScrollView.gameObject.SetActive(true);
            }

            foreach (var message in friendReponse.data.friends)
            {
                // Subtracting from MaxValue turns the timestamp into a value that shrinks as
                // requests get newer; with the id it identifies one request.
                var key = new Tuple<ulong, ulong>(ulong.MaxValue - message.applyTimeSnamp, message.id);
                if (friendRequestShown.Contains(key))
                {
                    continue;
                }
                var id = message.id;
                if (friendID.ContainsKey(id))
                {
                    continue;
                }
                friendRequestShown.Add(key);
                var instance = UnityEngine.Object.Instantiate(friendRequestTipsPrefab, addFriend_ScrollViewContent);
                friendDatas.Add(instance, friendReponse);
                var name = message.name;
                instance.GetComponentInChildren<Text>().text = name;
                // id, name and instance are declared inside the loop, so each button's lambda
                // refers to its own notice.
                instance.transform.Find("Group/Consent").GetComponent<Button>().onClick.AddListener(() =>
                {
                    ConsentFriendRequest(instance, id, name);
                });
                instance.transform.Find("Group/Refuse").GetComponent<Button>().onClick.AddListener(() =>
                {
                    RefuseFriendRequest(instance, id, name);
                });
                if (addFriend_ScrollViewContent.childCount != 0)
                {
                    // The newest notice goes to the top of the list.
                    instance.transform.SetAsFirstSibling();
                }
                else
                {
                    instance.transform.SetParent(addFriend_ScrollViewContent, false);
                }
                instance.SetActive(true);
                // The id string as the name is what FriendRequstQueueDeq parses to find the
                // notice's age.
                instance.name = id.ToString();
                friendRequstQueue.Enqueue(instance);
                friendID.Add(id, 0);
                Debug.Log("生成一个添加好友通知完毕 : " + message.name);
            }
        }

        /// <summary>
        /// Inserts or replaces each entry by id, so later data wins.
        /// </summary>
        private void FriendCache(FriendReponse friendReponse)
        {
            foreach (var message in friendReponse.data.friends)
            {
                if (!cachedFriends.ContainsKey(message.id))
                {
                    cachedFriends.Add(message.id, message);
                }
                else
                {
                    cachedFriends[message.id] = message;
                }
            }
        }

        /// <summary>
        /// 给个提示  PhotoShare 分享功能
        /// </summary>
        public void PhotoShareTips()
        {
            if (addFriend_ScrollView.gameObject.activeSelf == false)
            {
                addFriend_ScrollView.gameObject.SetActive(true);
            }

            // This notice has no id-based name and no friendID entry. When its turn comes in
            // FriendRequstQueueDeq, the prefab clone's name does not parse as an id.
            var instance = UnityEngine.Object.Instantiate(friendRequestTipsPrefab, addFriend_ScrollViewContent);
            instance.transform.Find("Group/Consent").gameObject.SetActive(false);
            instance.transform.Find("Group/Refuse").gameObject.SetActive(false);
            instance.transform.Find("Name").GetComponent<Text>().text = "??? 分享了照片";

            Button close = instance.transform.Find("Group/Look").GetComponent<Button>();
            close.gameObject.SetActive(true);
            close.onClick.AddListener(() =>
            {
                UnityEngine.Object.Destroy(instance);
            });
            friendRequstQueue.Enqueue(instance);
        }

        /// <summary>
        /// 同意添加好友
        /// </summary>
        private void ConsentFriendRequest(GameObject game, UInt64 id, string name)
        {
            if (friendDatas.ContainsKey(game))
            {
                friendDatas.Remove(game);
            }

            FriendDefine.SendFriendApplyReply(id, true, name);
            if (friendDatas.Count == 0)
            {
                addFriend_ScrollView.gameObject.SetActive(false);
            }
            if (friendID.ContainsKey(id))
            {
                friendID.Remove(id);
            }
            UnityEngine.Object.Destroy(game);
            //添加到缓存
            if (!cachedFriends.ContainsKey(id))
            {
                // A minimal entry with an empty icon, so a later call from this id gets a name
                // from OpenCallRequest.
                Friend friend = new Friend();
                friend.id = id;
                friend.name = name;
                friend.icon = "";
                cachedFriends.Add(id, friend);
            }
            else
            {
                cachedFriends[id].name = name;
            }
        }

        /// <summary>
        /// 拒绝添加好友
        /// </summary>
        private void RefuseFriendRequest(GameObject game, UInt64 id, string name)
        {
            if (friendDatas.ContainsKey(game))
            {
                friendDatas.Remove(game);
            }

            FriendDefine.SendFriendApplyReply(id, false, name);
            if (friendDatas.Count == 0)
            {
                addFriend_ScrollView.gameObject.SetActive(false);
            }
            if (friendID.ContainsKey(id))
            {
                friendID.Remove(id);
            }
            UnityEngine.Object.Destroy(game);
        }

        /// <summary>
        /// Per frame: the one-time initial fetch, notice ageing, the call timer, then the notice
        /// list depending on whether StatusAllatro._friendPanel exists and is active.
        /// </summary>
        public override void Update()
        {
            // frameSkip only drops in frames where the network is connected and Me is set. When it
            // hits 0 the three fetches run once; it is never reset, so they do not repeat.
            if (frameSkip > 0)
            {
                if (ClientManager.Instance.NetworkConnected == true)
                {
                    if (GlobalData.Instance.Me != null)
                    {
                        if (--frameSkip == 0)
                        {
                            GetFriendApplyData();
                            GetFriendData();
                            GetFriendApplyHistoryData();
                        }
                    }
                }
            }
            FriendRequestUpdateTime();
            if (isPlay)
            {
                // Whole seconds since StartVoice. For example, startVoice 100 and Time.time 175.6
                // give 75, shown as "01:15".
                callDuration = (int)Time.time - startVoice;
                _voiceMiniCall?.SetCallDuration(FormatTwoTime(callDuration));
                _voiceCallPanel?.SetCallDuration(FormatTwoTime(callDuration));
            }

            // A missing or hidden friend panel lets queued notices show and expire; an open one
            // hides the pop-up list.
            if (StatusAllatro._friendPanel == null)
            {
                //界面失效 清空队列
                FriendRequstQueueDeq();
            }
            else if (StatusAllatro._friendPanel.activeSelf == false)
            {
                //如果 好友未激活 清空队列
                FriendRequstQueueDeq();
            }
            else if (StatusAllatro._friendPanel.activeSelf == true)
            {
                //界面任然存在 隐藏 弹窗
                if (addFriend_ScrollView != null && addFriend_ScrollView.gameObject.activeSelf)
                {
                    addFriend_ScrollView.gameObject.SetActive(false);
                }
            }
            else if (addFriend_ScrollView != null && addFriend_ScrollView.gameObject.activeSelf && addFriend_ScrollViewContent.childCount == 0)
            {
                //列表清空 && 弹窗打开状态 隐藏 弹窗
                addFriend_ScrollView.gameObject.SetActive(false);
            }
            base.Update();
        }

        /// <summary>
        /// 好友存在倒数批量操作
        /// </summary>
        private void FriendRequestUpdateTime()
        {
            // Iterates a copy of the keys, so writing values through the indexer does not change
            // the dictionary while it is being enumerated.
            foreach (var key in friendID.Keys.ToList())
            {
                friendID[key] += Time.deltaTime;
            }
        }
        /// <summary>
        /// 好友存在倒数批量操作
        /// </summary>
        private void FriendRequstQueueDeq()
        {
            if (friendRequstQueue.Count > 0)
            {
                if (addFriend_ScrollView.gameObject.activeSelf == false)
                {
                    addFriend_ScrollView.gameObject.SetActive(true);
                }

                while (friendRequstQueue.Count != 0)
                {
                    var gameObject = friendRequstQueue.Peek();
                    // A notice destroyed by consent, refuse or Look compares equal to null here
                    // and is just dropped.
                    if (gameObject == null)
                    {
                        friendRequstQueue.Dequeue();
                        continue;
                    }
                    // Friend-request notices are named after the sender's id in FriendRequest.
                    // Other notices have non-numeric names and are removed on their turn.
                    var isId = ulong.TryParse(gameObject.name, out ulong id);
                    if (isId && friendID.TryGetValue(id, out float time) && time < 5)
                    {
                        break;
                    }
                    else
                    {
                        friendRequstQueue.Dequeue();
                        if (isId) friendID.Remove(id);
                        UnityEngine.Object.Destroy(gameObject);
                    }
                }
            }
            if (addFriend_ScrollView != null && addFriend_ScrollView.gameObject.activeSelf && addFriend_ScrollViewContent.childCount == 0)
            {
                addFriend_ScrollView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// StartVoice must run before the status becomes Calling, because StartVoice keeps the old
        /// start time once the status is Calling.
        /// </summary>
        public void StartCall()
        {
            StartVoice();
            isPlay = true;
            SetCallStates(CallStatus.Calling);
        }

        /// <summary>
        /// 关闭呼叫
        /// </summary>
        /// <param name="isInitiative"></param>
        public void CloseCall(bool isInitiative = true)
        {
            // Only a false argument sends the hang-up to the other side. The default true just
            // resets local state, and Update stops counting once isPlay is false.
            if (isInitiative == false)
            {
                FriendDefine.SendPhoneHungUp();
            }
            callDuration = 0;
            isPlay = false;
            SetCallStates(CallStatus.None);
        }

        /// <summary>
        /// Each loaded view gets the headSprite field rather than the sprite argument, so callers
        /// set headSprite first, as GetHead does. The request view gets no isWait.
        /// </summary>
        public void SetHeadPortrait(Sprite sprite, Phone phone, bool isWait = true)
        {
            if (_voiceCallRequest != null)
            {
                _voiceCallRequest.SetData(headSprite, phone);
            }
            if (_voiceMiniCall != null)
            {
                _voiceMiniCall.SetData(headSprite, isWait);
            }
            if (_voiceCallPanel != null)
            {
                _voiceCallPanel.SetData(headSprite, phone, isWait);
            }
        }

        public void StartVoice()
        {
            if (CallStatu == CallStatus.Calling)
            {
                return;
            }
            // Truncated to whole seconds, matching the calculation in Update.
            startVoice = (int)Time.time;
        }

        /// <summary>
        /// Closes the given panel and resets the call with CloseCall(true), which sends no hang-up
        /// message.
        /// </summary>
        public void OnHangUPClick(GameObject panel)
        {
            Zion.Instance.uiCanvas.Close(panel);
            CloseCall(true);
        }

        /// <summary>
        /// The four mic handlers only swap which of the two buttons is visible.
        /// </summary>
        public void OnOpenMicClick(GameObject openBtn, GameObject closeBtn)
        {
            openBtn.SetActive(false);
            closeBtn.SetActive(true);
        }

        public void OnCloseMicClick(GameObject openBtn, GameObject closeBtn)
        {
            openBtn.SetActive(true);
            closeBtn.SetActive(false);
        }

        public void OnOpenMicrophoneClick(GameObject openBtn, GameObject closeBtn)
        {
            openBtn.SetActive(false);
            closeBtn.SetActive(true);
        }

        public void OnCloseMicrophoneClick(GameObject openBtn, GameObject closeBtn)
        {
            openBtn.SetActive(true);
            closeBtn.SetActive(false);
        }

        /// <summary>
        /// Returns false for the two events handled here and true for every other event type.
        /// Request_Calling does nothing beyond that.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // 根据事件类型分类处理
            Debug.Log(EventType);
            switch (EventType)
            {
                case OPEN_CALLPANELPANEL:
                    {
                        Zion.Instance.uiCanvas.Open(callPanel);
                    }
                    return false;
                case OPEN_REQUEST_CALLING:
                    {
                    }
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Below one hour gives mm:ss, e.g. 75 gives "01:15". From 3600 seconds on, FormatTime adds
        /// hours.
        /// </summary>
        public string FormatTwoTime(int totalSeconds)
        {
            if (totalSeconds >= 3600)
            {
                return FormatTime(totalSeconds);
            }
            int minutes = totalSeconds / 60;
            string m = (minutes < 10f) ? ("0" + minutes) : minutes.ToString();
            int seconds = totalSeconds - (minutes * 60);
            string s = (seconds < 10) ? ("0" + seconds) : seconds.ToString();
            return string.Format("{0}:{1}", m, s);
        }

        /// <summary>
        /// For example, 3725 gives 1 hour, 2 minutes and 5 seconds, shown as "01:02:05".
        /// </summary>
        public string FormatTime(int totalSeconds)
        {
            int hours = totalSeconds / 3600;
            string h = (hours < 10) ? ("0" + hours) : hours.ToString();
            int minutes = (totalSeconds - hours * 3600) / 60;
            string m = (minutes < 10f) ? ("0" + minutes) : minutes.ToString();
            int seconds = totalSeconds - hours * 3600 - minutes * 60;
            string s = (seconds < 10) ? ("0" + seconds) : seconds.ToString();
            return string.Format("{0}:{1}:{2}", h, m, s);
        }

        /// <summary>
        /// Removes exactly the handlers Awake added, under the same platform condition. The static
        /// fields and the loaded UI instances are left as they are.
        /// </summary>
        public override void OnDestroy()
        {
            if (DllMain.curPlatform != 1)
            {
                FriendDefine.onFriendApplyResponseUpd -= FriendApplyResponseUpd;
                FriendDefine.onFriendApplyListChangeUpd -= GetFriendApplyData;
                FriendDefine.onFriendListChangeUpd -= GetFriendData;

                FriendDefine.onPhoneCallUpd -= OpenCallRequest;
                FriendDefine.onPhoneAnswerUpd -= AnswerVoic;
                FriendDefine.onPhoneHungUpUpd -= HangUPPhone;
                FriendDefine.onPhoneAbortUpd -= AbortVoic;
            }
        }
    }
}

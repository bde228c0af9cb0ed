/*
 * Handles friend and voice-call events, and only on the VR platform. Awake sets Instance and keeps
 * the object across scene loads, Start subscribes to the FriendDefine events, and OnDestroy
 * unsubscribes. Update waits a number of connected frames, then fetches the friend-apply, friend
 * and history lists once. An incoming call opens the answer panel and loads the caller's avatar.
 * An answer either starts the call in the large panel, loaded the first time it is needed, or
 * hangs up and closes both panels. isPlay, startVoice and callDuration form a call timer that
 * Update formats into both panels.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.UI.VoiceCall;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Hotfix.Standard.UI.Bracelet
{

    public class PhoneListenerManager : XRBehaviour
    {
        /// <summary>
        /// DllMain.curPlatform is compared with this value, and on other platforms almost every
        /// method here returns at once.
        /// </summary>
        private const int VRPlatform = 1;

        public static PhoneListenerManager Instance;

        VRMiniVoiceCall _voiceMiniCall;
        public VRVoiceCallPanel _voiceCallPanel;
        public Transform miniCall;
        public Transform callPanel;
        /// <summary>
        /// The key pairs the application timestamp with the applicant id. If the same person
        /// applies again at a new time, the request is stored and announced again.
        /// </summary>
        public Dictionary<Tuple<ulong, ulong>, Friend> applyFriends = new Dictionary<Tuple<ulong, ulong>, Friend>();
        /// <summary>
        /// Entries are only added for ids not seen before and are never replaced, so a cached
        /// friend's later name or icon changes are not picked up.
        /// </summary>
        public Dictionary<ulong, Friend> cachedFriends = new Dictionary<ulong, Friend>();
        //有没有开始通话
        public bool isPlay = false;

        /// <summary>
        /// Counts down only on frames with a network connection and a known local player. When it
        /// reaches 0 the one-time fetch runs, and the block is skipped from then on because the
        /// value stays 0.
        /// </summary>
        int frameSkip = 100;
        public int startVoice = 0;
        public int callDuration = 0;
        CallStatus callStatus = CallStatus.None;
        public CallStatus CallStatu { get => callStatus; set => callStatus = value; }

        public Sprite headSprite;

        /// <summary>
        /// Instance is set on every platform, but the object is kept across scene loads only on VR.
        /// </summary>
        public override void Awake()
        {
            if (DllMain.curPlatform == VRPlatform)
            {
                UnityEngine.Object.DontDestroyOnLoad(BaseMono.gameObject);
            }
            Instance = this;
        }

        public override void Start()
        {
            if (DllMain.curPlatform == VRPlatform)
            {
                RegistEvents();
            }
        }

        void RegistEvents()
        {
            FriendDefine.onPhoneCallUpd += OnPhoneCallUpd;
            FriendDefine.onPhoneAnswerUpd += OnPhoneAnswerUpd;
            FriendDefine.onPhoneHungUpUpd += OnPhoneHungUpUpd;
            FriendDefine.onPhoneAbortUpd += OnPhoneAbortUpd;
            FriendDefine.onFriendApplyListChangeUpd += OnFriendApplyListChangeUpd;
            FriendDefine.onFriendApplyResponseUpd += OnFriendApplyResponseUpd;
            FriendDefine.onFriendListChangeUpd += OnFriendListChangeUpd;
        }

        private void OnFriendApplyResponseUpd(FriendApply message)
        {
            TipsManager.Instance.ShowFriendApplyResponseTips(message);
        }

        private void OnFriendListChangeUpd()
        {
            Debug.Log("OnFriendListChangeUpd");
            // The returned list is merged into cachedFriends through OnUpdateCache.
            FriendDefine.GetFriendList(Singleton<GlobalData>.Instance.Me.NetworkId, OnUpdateCache);
        }

        private void OnFriendApplyHistoryList()
        {
            Debug.Log("OnFriendApplyHistoryList");

            // History entries go through the same OnUpdateCache callback, so they are also merged
            // into cachedFriends.
            FriendDefine.GetFriendApplyHistoryList(Singleton<GlobalData>.Instance.Me.NetworkId, OnUpdateCache);
        }

        /// <summary>
        /// Adds each returned friend whose id is not cached yet. If an id appears twice in one
        /// response, the first entry is kept.
        /// </summary>
        void OnUpdateCache(FriendReponse reponse)
        {
            foreach (var friend in reponse.data.friends)
            {
                if (cachedFriends.ContainsKey(friend.id) == false)
                {
                    cachedFriends.Add(friend.id, friend);
                }
            }
        }

        private void OnFriendApplyListChangeUpd()
        {
            Debug.Log("OnFriendApplyListChangeUpd");
            FriendDefine.GetFriendApplyList(Singleton<GlobalData>.Instance.Me.NetworkId, Initlist);
        }

        /// <summary>
        /// A tip appears only for keys not seen before, so repeated list-change events do not
        /// announce the same application twice.
        /// </summary>
        private void Initlist(FriendReponse reponse)
        {
            Debug.Log("Initlist : " + reponse.data.friends.Length);
            foreach (var friend in reponse.data.friends)
            {
                var key = new Tuple<ulong, ulong>(friend.applyTimeSnamp, friend.id);
                if (applyFriends.ContainsKey(key) == false)
                {
                    applyFriends.Add(key, friend);
                    TipsManager.Instance.ShowFriendApplyTips(friend);
                }
            }
        }

        void OnPhoneAnswerUpd(Phone phone)
        {
            // The cached name and icon only fill fields that are empty on the incoming phone
            // object, which is changed in place.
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
            // On acceptance the phone becomes the current call. If the large panel already exists,
            // the timer starts at once. Otherwise the panel prefab is loaded first, and the timer
            // starts and the panel opens when loading finishes.
            if (phone.status == PhoneAnswerStatus.PAS_Accept)
            {
                //接听

                FriendStaticData.curPhone = phone;

                if (callPanel != null)
                {
                    StartCall();
                    // isWait is false because the call is now connected.
                    SetHeadPortrait(null, phone, false);
                    return;
                }
                string assetPath = Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/VoiceCallPanel.prefab");
                // The panel is created asynchronously, so callPanel and _voiceCallPanel stay null
                // until this callback runs.
                InternalAddressable.InstantiateAsync(assetPath, null, false, true).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    var goseat = obj.Result;
                    _voiceCallPanel = goseat.GetXRComponent<VRVoiceCallPanel>();
                    _voiceCallPanel._voiceCallManager = Instance;
                    callPanel = _voiceCallPanel.BaseMono.transform;
                    StartCall();
                    SetHeadPortrait(null, phone, false);
                    Zion.Instance.uiCanvas.Open(callPanel);
                    Debug.Log("来电应答  接听");
                };
                return;
            }
            //只要不是接听状态  就发一次挂断
            FriendDefine.SendPhoneHungUp();
            // CloseCall runs with its default isInitiative of true, so it does not send a second
            // hang-up.
            CloseCall();
            if (miniCall != null)
            {
                Zion.Instance.uiCanvas.Close(miniCall);
            }
            if (callPanel != null)
            {
                Zion.Instance.uiCanvas.Close(callPanel);
            }
        }

        private void OnPhoneCallUpd(Phone phone)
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
            // OpenCallPanel and OpenCallMini later read the current call from
            // FriendStaticData.curPhone.
            FriendStaticData.curPhone = phone;
            // 打开电话应答面板
            TipsManager.Instance.ShowCustomTips("UI/BraceletCallPanel.prefab", true);
            Singleton2<CoroutineZion>.Instance.StartCoroutine(GetHead(phone.strSrcHeadIcon, phone));
        }

        /// <summary>
        /// An empty path clears headSprite. A successful download builds a sprite from the whole
        /// texture with a centred pivot and stores it in headSprite. A network or HTTP error is
        /// only logged, and headSprite and the panels are left unchanged.
        /// </summary>
        public IEnumerator GetHead(string path, Phone phone)
        {
            if (string.IsNullOrEmpty(path))
            {
                headSprite = null;
                SetHeadPortrait(null, phone);
                yield break;
            }

            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log("网络错误");
            }
            else if (request.isDone)
            {
                Texture2D texture2d = DownloadHandlerTexture.GetContent(request);
                Sprite sprite = null;
                if (texture2d != null)
                {
                    sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), Vector2.one * 0.5f);
                }
                // headSprite is assigned before SetHeadPortrait because both panels are filled
                // from that field.
                headSprite = sprite;
                SetHeadPortrait(sprite, phone);
            }
            else
            {
                SetHeadPortrait(null, phone);
            }
        }

        /// <summary>
        /// Hang-up and abort do the same work: they reset the timer state and close whichever
        /// panels exist, without sending a hang-up themselves.
        /// </summary>
        private void OnPhoneHungUpUpd(Phone phone)
        {
            Debug.Log("挂断");
            CloseCall();
            if (miniCall != null)
            {
                Zion.Instance.uiCanvas.Close(miniCall);
            }
            if (callPanel != null)
            {
                Zion.Instance.uiCanvas.Close(callPanel);
            }
        }

        private void OnPhoneAbortUpd()
        {
            Debug.Log("通话结束");
            CloseCall();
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
        /// 开始通话
        /// </summary>
        public void StartCall()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            // StartVoice records the start time only if the status is not Calling yet, so calling
            // StartCall again during a call keeps the original start time.
            StartVoice();
            isPlay = true;
            SetCallStates(CallStatus.Calling);
        }

        /// <summary>
        /// 关闭当前通话
        /// </summary>
        public void CloseCall(bool isInitiative = true)
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            // Only a call with isInitiative set to false tells the server to hang up. The default
            // only resets local timer and status.
            if (!isInitiative)
            {
                FriendDefine.SendPhoneHungUp();
            }
            callDuration = 0;
            isPlay = false;
            SetCallStates(CallStatus.None);
        }

        #region 设置相关内容

        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="sprite">头像</param>
        public void SetHeadPortrait(Sprite sprite, Phone phone, bool isWait = true)
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            // Both panels are filled from headSprite, so a caller passing null still shows the
            // last avatar that was loaded.
            _voiceMiniCall?.SetData(headSprite, phone);
            _voiceCallPanel?.SetData(headSprite, phone, isWait);
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        public void StartVoice()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            if (CallStatu == CallStatus.Calling)
            {
                return;
            }
            // Time.time is cut down to whole seconds. For example, 100.7 is stored as 100.
            startVoice = (int)Time.time;
        }

        /// <summary>
        /// 设置通话状态
        /// </summary>
        /// <param name="callStatus">通话状态</param>
        public void SetCallStates(CallStatus callStatus)
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            CallStatu = callStatus;
        }

        #endregion

        #region 打开面板

        /// <summary>
        /// 打开大面板
        /// </summary>
        public void OpenCallPanel()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            // The panel shows its waiting state whenever no call is in progress.
            var _isWait = !isPlay;
            if (_voiceCallPanel != null)
            {
                _voiceCallPanel.SyncUI();
                SetHeadPortrait(null, FriendStaticData.curPhone, _isWait);
                Zion.Instance.uiCanvas.Open(callPanel);
            }
            else
            {
                string assetPath = Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/VoiceCallPanel.prefab");
                InternalAddressable.InstantiateAsync(assetPath, null, false, true).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    var goseat = obj.Result;
                    _voiceCallPanel = goseat.GetXRComponent<VRVoiceCallPanel>();
                    _voiceCallPanel._voiceCallManager = Instance;
                    callPanel = _voiceCallPanel.BaseMono.transform;
                    // The first open builds the panel with InitUI. Later opens reuse it and call
                    // SyncUI instead.
                    _voiceCallPanel.InitUI();
                    SetHeadPortrait(null, FriendStaticData.curPhone, _isWait);
                    Zion.Instance.uiCanvas.Open(callPanel);
                };
            }
        }

        /// <summary>
        /// 打开小面板
        /// </summary>
        public void OpenCallMini()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            bool _isWait = !isPlay;
            if (miniCall != null)
            {
                _voiceMiniCall.SyncUI();
                SetHeadPortrait(null, FriendStaticData.curPhone, _isWait);
                Zion.Instance.uiCanvas.Open(miniCall);
            }
            else
            {
                string assetPath = Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/MiniVoiceCall.prefab");
                // The mini panel also loads asynchronously, so miniCall stays null until this
                // callback runs.
                InternalAddressable.InstantiateAsync(assetPath, null, false, true).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    var goseat = obj.Result;
                    _voiceMiniCall = goseat.GetXRComponent<VRMiniVoiceCall>();
                    miniCall = _voiceMiniCall.BaseMono.transform;
                    _voiceMiniCall.SyncUI();
                    SetHeadPortrait(null, FriendStaticData.curPhone, _isWait);
                    Zion.Instance.uiCanvas.Open(miniCall);
                };
            }
        }

        #endregion

        public override void Update()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            if (frameSkip > 0 && Singleton2<ClientManager>.Instance.NetworkConnected && (Singleton<GlobalData>.Instance.Me != null))
            {
                if (--frameSkip == 0)
                {
                    OnFriendApplyListChangeUpd();
                    OnFriendListChangeUpd();
                    OnFriendApplyHistoryList();
                }
            }
            if (isPlay)
            {
                //记时
                callDuration = (int)Time.time - startVoice;
                _voiceMiniCall?.SetCallDuration(FormatTwoTime(callDuration));
                _voiceCallPanel?.SetCallDuration(FormatTwoTime(callDuration));
            }
        }

        public override void OnDestroy()
        {
            if (DllMain.curPlatform != VRPlatform)
            {
                return;
            }
            Debug.Log("OnDestroy");
            FriendDefine.onPhoneCallUpd -= OnPhoneCallUpd;
            FriendDefine.onPhoneAnswerUpd -= OnPhoneAnswerUpd;
            FriendDefine.onPhoneHungUpUpd -= OnPhoneHungUpUpd;
            FriendDefine.onPhoneAbortUpd -= OnPhoneAbortUpd;
            FriendDefine.onFriendApplyListChangeUpd -= OnFriendApplyListChangeUpd;
            FriendDefine.onFriendApplyResponseUpd -= OnFriendApplyResponseUpd;
            FriendDefine.onFriendListChangeUpd -= OnFriendListChangeUpd;
        }

        /// <summary>
        /// Formats times under an hour as mm:ss with two digits each. For example, 75 gives minute
        /// 1 and second 15, so "01:15". From 3600 seconds on it hands off to FormatTime.
        /// </summary>
        public string FormatTwoTime(int totalSeconds)
        {
            if (totalSeconds >= 3600)
            {
                return FormatTime(totalSeconds);
            }
            int minute = totalSeconds / 60;
            string minuteStr = minute < 10 ? "0" + minute : minute.ToString();
            int second1 = totalSeconds - minute * 60;
            string second1Str = second1 < 10 ? "0" + second1 : second1.ToString();
            return string.Format("{0}:{1}", minuteStr, second1Str);
        }

        /// <summary>
        /// For example, 3725 gives hour 1, minute (3725 - 3600) / 60 = 2 and second 5, so
        /// "01:02:05". Hours of 100 or more print with more than two digits.
        /// </summary>
        public string FormatTime(int totalSeconds)
        {
            int hour = totalSeconds / 3600;
            string hourStr = hour < 10 ? "0" + hour : hour.ToString();
            int minute = (totalSeconds - hour * 3600) / 60;
            string minuteStr = minute < 10 ? "0" + minute : minute.ToString();
            int second1 = totalSeconds - hour * 3600 - minute * 60;
            string second1Str = second1 < 10 ? "0" + second1 : second1.ToString();
            return string.Format("{0}:{1}:{2}", hourStr, minuteStr, second1Str);
        }
    }
}

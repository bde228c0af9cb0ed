/*
 * Shows a popup pin for another user's avatar, with their name, headshot, a mute toggle and friend
 * add or remove buttons. Awake fetches widgets from BaseMono.ExtralDatas by enum index and wires
 * only those the current platform has. Open binds the pin to a NetworkAvatar, fills name and
 * headshot, and sets the buttons from the friend-list response and stored state. On the four
 * platforms Open checks for, it then attaches a halo under the avatar. State that outlives one pin
 * lives in the static otherDataDic keyed by user id. On QUEST, Start finds the parent avatar and
 * calls Open itself, and the friend widgets are never fetched.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Custom;
using Hotfix.Standard;
using Hotfix.Standard.UI.VoiceCall;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hotfix.Custom.UI
{
    public class AvatarMutePin: XRBehaviour
    {
        /// <summary>
        /// 存送要交给热更代码的头像字典信息
        /// </summary>
        public static Dictionary<ulong, OtherData> otherDataDic = new Dictionary<ulong, OtherData>();
        private Text _avatarName;
        private Button _muteState2UnmuteBtn;
        private Button _unmuteState2MuteBtn;
        private Button _blankArea;
        private RawImage avatarPicture;
        private Button addFriend;
        private Button haveSendAddFriend;
        private Button unfriended;
        private Button cancelUnfriended;
        private Button un;
        /// <summary>
        /// Run by Close through a null check; whoever creates the pin assigns it.
        /// </summary>
        public Action closePin;
        /// <summary>
        /// Set by Open, and read by every button handler, so each handler acts on the avatar most
        /// recently opened.
        /// </summary>
        private ulong current_userId;
        public override void Awake()
        {
            // Each widget is looked up by its AVATARMUTEPINCLICKTYPE value as an index into
            // BaseMono.ExtralDatas, so that array must follow the enum order.
            _avatarName = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.AVATARNAME].parama.GetComponent<Text>();
            _muteState2UnmuteBtn = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.MUTE].parama.GetComponent<Button>();
            _unmuteState2MuteBtn = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.UNMUTE].parama.GetComponent<Button>();
            // Each button is named by the state it is shown in: the one visible while muted
            // unmutes, and the one visible while unmuted mutes.
            _muteState2UnmuteBtn.onClick.AddListener(unmuteThisUserButtonClick);
            _unmuteState2MuteBtn.onClick.AddListener(muteThisUserButtonClick);

            // The blank-area close is wired only on PC and VIVE, and the dedicated close button
            // only on BDXR and MAOPAO; other platform values wire neither.
            if (DllMain.curPlatform == (int)PLATFORM.PC || DllMain.curPlatform == (int)PLATFORM.VIVE)
            {
                _blankArea = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.BLANK].parama.GetComponent<Button>();
                _blankArea.onClick.AddListener(Close);
            }

            if (DllMain.curPlatform == (int)PLATFORM.BDXR || DllMain.curPlatform == (int)PLATFORM.MAOPAO)
            {
                _closeBtn= BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.CLOSE].parama.GetComponent<Button>();
                _closeBtn.onClick.AddListener(Close);
            }

            // On QUEST the headshot and friend buttons stay null, so Open guards each access to
            // them with the same platform check.
            if (DllMain.curPlatform != (int)PLATFORM.QUEST)
            {
                avatarPicture = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.HEADSHOT].parama.GetComponent<RawImage>();
                addFriend = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.ADDFRIEND].parama.GetComponent<Button>();
                haveSendAddFriend = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.HAVESENDADDFRIEND].parama.GetComponent<Button>();
                unfriended = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.UNFRIENDED].parama.GetComponent<Button>();
                cancelUnfriended = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.CANCELUNFRIENDED].parama.GetComponent<Button>();
                un = BaseMono.ExtralDatas[(int)AVATARMUTEPINCLICKTYPE.UN].parama.GetComponent<Button>();

                addFriend.onClick.AddListener(AddFriend);
                unfriended.onClick.AddListener(Unfriended);
                cancelUnfriended.onClick.AddListener(CancelUn);
                un.onClick.AddListener(Un);
            }
        }
        /// <summary>
        /// Only QUEST opens the pin from here. On other platforms nothing in this class calls Open,
        /// so its owner must call it with the avatar.
        /// </summary>
        public override void Start()
        {
            //仅安卓调用 Close的不用这里。
            if(DllMain.curPlatform == (int)PLATFORM.QUEST)
            {
                CoroutineZion.Instance.StartCoroutine(StartBindAvatar());
            }
        }
        /// <summary>
        /// Hides every friend and mute button, so a handler can then enable exactly the buttons for
        /// the new state. It reads the friend buttons, so it must not run on QUEST, where they are
        /// null.
        /// </summary>
        public void InitRoot()
        {
            addFriend.gameObject.SetActive(false);
            unfriended.gameObject.SetActive(false);
            haveSendAddFriend.gameObject.SetActive(false);
            cancelUnfriended.gameObject.SetActive(false);
            un.gameObject.SetActive(false);
            _muteState2UnmuteBtn.gameObject.SetActive(false);
            _unmuteState2MuteBtn.gameObject.SetActive(false);
        }
        /// <summary>
        /// Sends a friend request and switches to the sent state. It records the name and send time
        /// in otherDataDic so Open can restore that state, and expire it after 10 seconds.
        /// </summary>
        private void AddFriend()
        {
            MainUI.ShowTimeExtraTime();
            FriendDefine.SendFriendApply(current_userId,_avatarName.text);
            addFriend.gameObject.SetActive(false);
            haveSendAddFriend.gameObject.SetActive(true);
            
            if (!otherDataDic.ContainsKey(current_userId))
            {
                OtherData other = new OtherData();
                other.OtherAvatarName = _avatarName.text;
                other.sendAddTime = Time.time;
                otherDataDic.Add(current_userId, other);
            }
            else
            {
                otherDataDic[current_userId].OtherAvatarName = _avatarName.text;
                otherDataDic[current_userId].sendAddTime = Time.time;
            }

            // A new cache entry gets an empty icon. DownLoadHeadPicture returns at once on an
            // empty path, so such users show no downloaded headshot.
            if (!VoiceCallManager.inst.cachedFriends.ContainsKey(current_userId))
            {
                Friend f=new Friend();
                f.id = current_userId;
                f.name = _avatarName.text;
                f.icon = "";
                VoiceCallManager.inst.cachedFriends.Add(current_userId,f);
            }
            else
            {
                VoiceCallManager.inst.cachedFriends[current_userId].name = _avatarName.text;
            }
        }
        //添加好友成功的时候调用
        private void AddFriendResult()
        {
            MainUI.ShowTimeExtraTime();
            InitRoot();
            unfriended.gameObject.SetActive(true);
            _unmuteState2MuteBtn.gameObject.SetActive(true);
        }
        /// <summary>
        /// First step of removing a friend: it shows the confirm (un) and cancel buttons and hides
        /// the mute toggle. Nothing is sent until Un.
        /// </summary>
        private void Unfriended()
        {
            MainUI.ShowTimeExtraTime();
            InitRoot();
            cancelUnfriended.gameObject.SetActive((true));
            un.gameObject.SetActive(true);
        }
        /// <summary>
        /// Backs out of removal to the friend state: the unfriend button plus the not-muted toggle.
        /// </summary>
        private void CancelUn()
        {
            MainUI.ShowTimeExtraTime();
            InitRoot();
            _unmuteState2MuteBtn.gameObject.SetActive(true);
            unfriended.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sends the delete request and shows the add-friend state. The user's otherDataDic entry
        /// is left as it is.
        /// </summary>
        private void Un()
        {
            MainUI.ShowTimeExtraTime();
            FriendDefine.SendFriendDelete(current_userId,_avatarName.text);
            InitRoot();
            addFriend.gameObject.SetActive(true);
            _unmuteState2MuteBtn.gameObject.SetActive(true);
        }
        /// <summary>
        /// 仅安卓调用 头像悬停事件
        /// 要注意一定要从头像开始，获取需要的内容。
        /// 我这里从avatar开始。要注意
        /// </summary>
        private IEnumerator StartBindAvatar()
        {
            // Polls once per frame until GetComponentInParent finds a NetworkAvatar. If none ever
            // appears, the coroutine keeps running and Open is never called.
            NetworkAvatar networkAvatar = null;
            while (networkAvatar == null)
            {
                networkAvatar = BaseMono.GetComponentInParent<NetworkAvatar>();
                yield return null;
            }

            if (networkAvatar != null)
            {
                Open(networkAvatar);
            }
        }
        /// <summary>
        /// Keeps the two mute buttons exclusive: both are hidden, then only the given one is shown.
        /// </summary>
        private void showMuteBtnUIExclusive(GameObject toShow)
        {
            _muteState2UnmuteBtn.gameObject.SetActive(false);
            _unmuteState2MuteBtn.gameObject.SetActive(false);
            toShow.SetActive(true);
        }
        private void muteThisUserButtonClick()
        {
            showMuteBtnUIExclusive(_muteState2UnmuteBtn.gameObject);
            // Stops this user's remote audio through the RTC client. The isMute flag stored below
            // lets later opens of any pin show the muted state.
            Singleton2<ClientManager>.Instance.GetRtcClient().SetRemoteAudioEnable(current_userId, false);
            if (otherDataDic.ContainsKey(current_userId))
            {
                otherDataDic[current_userId].isMute = true; 
            }
            else
            {
                OtherData other = new OtherData();
                other.isMute = true;
                otherDataDic.Add(current_userId,other);
            }
            MainUI.ShowTimeExtraTime();
        }

        private void unmuteThisUserButtonClick()
        {
            showMuteBtnUIExclusive(_unmuteState2MuteBtn.gameObject);
            // Re-enables this user's remote audio. An entry is created if none exists, so the
            // not-muted choice is also remembered.
            Singleton2<ClientManager>.Instance.GetRtcClient().SetRemoteAudioEnable(current_userId, true);
            if (otherDataDic.ContainsKey(current_userId))
            {
                otherDataDic[current_userId].isMute = false;
            }
            else
            {
                OtherData other = new OtherData();
                other.isMute = false;
                otherDataDic.Add(current_userId,other);
            }
            MainUI.ShowTimeExtraTime();
        }
        /// <summary>
        /// 加载头像图片
        /// </summary>
        /// <param name="id">users id</param>
        /// <param name="icon">users iron path</param>
        /// <returns></returns>
        private IEnumerator DownLoadHeadPicture(ulong id,string icon)
        {
            Debug.Log("当前获取的路径 : "+icon);
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }

            if (otherDataDic.ContainsKey(id) && otherDataDic[id].texture !=null)
            {
                avatarPicture.texture = otherDataDic[id].texture;
                yield break;
            }

            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError("网络链接错误 头像加载失败");
            }
            else
            {
                if (otherDataDic.ContainsKey(id))
                {
                    // If an entry already holds a texture when this download finishes, the new
                    // texture is not stored and the picture is not changed.
                    if (otherDataDic[id].texture == null)
                    {
                        otherDataDic[id].texture = DownloadHandlerTexture.GetContent(request);
                        avatarPicture.texture = otherDataDic[id].texture;
                        yield break;
                    }
                }
                else
                {
                    OtherData other = new OtherData();
                    other.texture = DownloadHandlerTexture.GetContent(request);
                    avatarPicture.texture = other.texture;
                    otherDataDic.Add(id,other);
                }
            }
        }
        public void Open(NetworkAvatar networkAvatarIn)
        {
            if (DllMain.curPlatform != (int)PLATFORM.QUEST)
            {
                // Clears the buttons from a previous open before the new state is chosen.
                InitRoot();
            }
            // Stored so the networkAvatar property and StartBind use this avatar instead of
            // searching the parents.
            _networkAvatar = networkAvatarIn;
            current_userId = networkAvatarIn.Id;
            _avatarName.text = networkAvatarIn.name;
            
            // Headshots load only for users in cachedFriends, using the icon path stored there.
            if (DllMain.curPlatform != (int)PLATFORM.QUEST && VoiceCallManager.inst.cachedFriends.TryGetValue(current_userId, out Friend fr))
            {
                CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(current_userId, fr.icon));
            }

            // The callback rebuilds the friend and mute buttons from the response and otherDataDic
            // whenever it runs. The mute buttons set right after this call cover the state until
            // then.
            FriendDefine.GetFriendList(Singleton<GlobalData>.Instance.Me.NetworkId,(reponse =>
            {
                // Any existing otherDataDic entry, including one made only by a mute click, is
                // taken to mean a request was sent.
                if (!otherDataDic.ContainsKey(networkAvatarIn.Id))
                {
                    if (DllMain.curPlatform != (int)PLATFORM.QUEST)
                    {
                        addFriend.gameObject.SetActive(true);
                        _unmuteState2MuteBtn.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (DllMain.curPlatform != (int)PLATFORM.QUEST)
                    {
                        haveSendAddFriend.gameObject.SetActive(true);
                    }
                }

                if (DllMain.curPlatform != (int)PLATFORM.QUEST)
                {
                    // A match in the returned friend list replaces the earlier choice with the
                    // friend state: unfriend plus the not-muted toggle.
                    for (int i = 0; i < reponse.data.friends.Length; i++)
                    {
                        if (networkAvatarIn.Id == reponse.data.friends[i].id)
                        {
                            InitRoot();
                            _unmuteState2MuteBtn.gameObject.SetActive(true);
                            unfriended.gameObject.SetActive(true);
                        }
                    }
                }

                if (otherDataDic.ContainsKey(networkAvatarIn.Id))
                {
                    // The sent state expires after 10 seconds. For example, a request sent at
                    // Time.time 50 and reopened at 61 gives 61 - 50 = 11 > 10, so add-friend shows
                    // again.
                    if (DllMain.curPlatform != (int)PLATFORM.QUEST && haveSendAddFriend.gameObject.activeSelf && Time.time - otherDataDic[networkAvatarIn.Id].sendAddTime > 10f)
                    {
                        haveSendAddFriend.gameObject.SetActive(false);
                        addFriend.gameObject.SetActive(true);
                    }

                    // The stored mute flag overrides whichever mute button the branches above
                    // enabled.
                    if (otherDataDic[networkAvatarIn.Id].isMute)
                    {
                        _unmuteState2MuteBtn.gameObject.SetActive(false);
                        _muteState2UnmuteBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        _muteState2UnmuteBtn.gameObject.SetActive(false);
                        _unmuteState2MuteBtn.gameObject.SetActive(true);
                    }
                }
            }));

            // A user with no entry is shown as not muted.
            if (otherDataDic.ContainsKey(current_userId) && otherDataDic[current_userId].isMute)
            {
                showMuteBtnUIExclusive(_muteState2UnmuteBtn.gameObject);
            }
            else
            {
                showMuteBtnUIExclusive(_unmuteState2MuteBtn.gameObject);
            }

            // Only these four platform values attach the halo.
            if (DllMain.curPlatform == (int)PLATFORM.BDXR || DllMain.curPlatform== (int)PLATFORM.VIVE || DllMain.curPlatform == (int)PLATFORM.MAOPAO || DllMain.curPlatform == (int)PLATFORM.PC)
            {
                CoroutineZion.Instance.StartCoroutine(StartBind());
            }
        }
        
        /// <summary>
        /// 取消当前碰撞框的显示
        /// </summary>
        public void Close()
        {
            // The halo is hidden but kept, so StartBind can reuse it on the next open instead of
            // loading it again.
            closePin?.Invoke();
            avatarHalo?.SetActive(false);
        }
        Button _closeBtn;
        /// <summary>
        /// 当前管理的NetworkAvatar脚本
        /// </summary>
        private NetworkAvatar _networkAvatar;
        /// <summary>
        /// Falls back to a parent search while Open has not set the field. StartBind polls this
        /// each frame, so the search repeats until an avatar is found.
        /// </summary>
        private NetworkAvatar networkAvatar
        {
            get
            {
                if (_networkAvatar == null)
                {
                    _networkAvatar = BaseMono.GetComponentInParent<NetworkAvatar>();
                }
                return _networkAvatar;
            }
        }
        /// <summary>
        /// 主玩家相机
        /// </summary>
        private Transform _mainPlayerCameraTrans;
        /// <summary>
        /// 主玩家相机
        /// </summary>
        private Transform mainPlayerCameraTrans
        {
            // Resolved from the player's third-person camera component on first access, then
            // cached.
            get
            {
                if (_mainPlayerCameraTrans == null)
                {
                    _mainPlayerCameraTrans = Singleton2<Player>.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                }
                return _mainPlayerCameraTrans;
            }
        }

        /// <summary>
        /// 开始绑定
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartBind()
        {
            while (networkAvatar == null)
            {
                yield return null;
            }

            if (avatarHalo == null)
            {
                //需要将prefab实例化到场景中
                InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("circular.prefab"), null, false, true).Completed += OnAvatarHaloLoadComplete;
            }
            else
            {
                avatarHalo.SetActive(true);
                // Re-parenting on each open moves a reused halo to the avatar this pin was opened
                // for last.
                avatarHalo.transform.parent = networkAvatar.transform.Find("PlayerCollider");
                avatarHalo.transform.localPosition = new Vector3(0, PLAYER_HALO_HEIGHT, 0);
            }
        }
        /// <summary>
        /// Load-completion callback; it keeps the halo for reuse and places it the same way as the
        /// reuse branch.
        /// </summary>
        private void OnAvatarHaloLoadComplete(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> obj)
        {
            avatarHalo = obj.Result;
            avatarHalo.transform.parent = networkAvatar.transform.Find("PlayerCollider");
            avatarHalo.transform.localPosition = new Vector3(0, PLAYER_HALO_HEIGHT, 0);
        }
        /// <summary>
        /// Local Y position of the halo inside PlayerCollider's space.
        /// </summary>
        private const float PLAYER_HALO_HEIGHT = 0.01f;
        private GameObject avatarHalo;
        /// <summary>
        /// Values map to ExtralDatas slots, from AVATARNAME at 0 to UN at 10. Reordering them
        /// breaks every lookup in Awake.
        /// </summary>
        enum AVATARMUTEPINCLICKTYPE
        {
            AVATARNAME,
            MUTE,
            UNMUTE,
            BLANK,
            CLOSE,
            HEADSHOT,
            ADDFRIEND,
            HAVESENDADDFRIEND,
            UNFRIENDED,
            CANCELUNFRIENDED,
            UN,
        }

    }

    
}

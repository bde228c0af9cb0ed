/*
 * Drives the bracelet's main menu: each UI event name from the prefab maps to a handler that opens
 * another window, toggles the microphone, mini map or radio, or leaves the scene. Most window
 * handlers hide the bracelet and load a prefab through Addressables, and many keep the instance in
 * a field so later clicks reopen it instead of loading it again. While the guide is at step 2,
 * Start dims and disables every menu button except the child at index 1, and OnClickCameraBtn
 * restores them and advances the step. Hover callbacks from TeleportEventListener reset an idle
 * timer, and Update hides the panel after ten seconds without hover. OnEnable and OnDisable
 * together scale the panel in and out.
 */
using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using DG.Tweening;
using Hotfix.Core;
using Hotfix.Custom.UI;
using Hotfix.Standard.UI.Settings;
using static Teleport;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Baidu.VR.Zion;

namespace Hotfix.Standard.UI.Bracelet
{
    /// <summary>
    /// 手环主面板
    /// </summary>
    public class BraceletMainPanel : XRBehaviour
    {
        private Text _callPlayerName;
        private Text _time;
        private Text _broadcast;
        private Button _openMicBtn;
        private Button _closeMicBtn;
        private Transform _callTip;
        private Transform _map;
        private Transform _tips;
        private Transform _btns;

        private Transform _closeMiniMap;
        private Transform _openBigMap;

        private Transform _buttonParent;
        /// <summary>
        /// Cached window instances stay null until their first async load completes, and later
        /// clicks reuse them.
        /// </summary>
        private GameObject _friendPanel;
        private GameObject _cameraShootPanel;
        /// <summary>
        /// Shown during guide step 2 in Start and hidden again when the camera button completes
        /// that step.
        /// </summary>
        private GameObject _highLightBtn;
        private GameObject _messageObj;
        GameObject giftCenterWindow;
        GameObject _PhotoAlbum;

        /// <summary>
        /// Read in Start to decide whether the call tip is shown and the caller name is filled in.
        /// </summary>
        private bool isCalling;
        public System.Action onConnectCall;
        private GameObject settingPanelGo;

        private GameObject _radioGO;
        private GameObject _backpackGO;

        private GameObject knapsackPanel;
        private TeleportEventListener _teleportEventListener;
        /// <summary>
        /// isHover pauses the idle count in Update, and timer holds the seconds counted since the
        /// last enable or hover enter.
        /// </summary>
        private bool isHover;
        private float timer;

        /// <summary>
        /// Returns false for every event name handled here and true otherwise. For most handled
        /// names, when GuestLogic.NeedGuestLogic is set, a StopGusetLogic message is sent in place
        /// of the action. The backpack, map, setting, image, Back_Born and To_Meeting events skip
        /// that check.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            
            if (EventType == "friend")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickFriendBtn();   
                }
                return false;
            }
            else if (EventType == "camera")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickCameraBtn();
                }
                return false;
            }
            else if (EventType == "xiaodu")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickXiaoDuBtn();
                }
                return false;
            }
            else if (EventType == "emoji")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickEmojiBtn();
                }
                return false;
            }
            else if (EventType == "album")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickAlbumBtn();
                }
                return false;
            }
            else if (EventType == "diantai")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickDianTaiBtn();
                }
                return false;
            }
            else if (EventType == "backpack")
            {
                // This event opens a gift web view: each press instantiates a new copy, loads
                // GIFT_LIST_URL into it and opens it. When its close event fires, the window held
                // in giftCenterWindow is closed and destroyed.
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ShellGiftWebView.prefab")).Completed +=
                    delegate(AsyncOperationHandle<GameObject> obj)
                    {
                        giftCenterWindow = obj.Result;
                        //到指定路径
                        var t = giftCenterWindow.GetComponent<CommonWebView>();
                        t.LoadUrl(HttpProtocol.GIFT_LIST_URL);
                        Zion.Instance.uiCanvas.Open(giftCenterWindow);
                        t.closeClickEvent += () =>
                        {
                            Zion.Instance.uiCanvas.Close(giftCenterWindow);
                            Object.Destroy(giftCenterWindow);
                        };
                    };

                return false;
            }
            else if (EventType == "mic_open")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickOpenMicBtn();
                }
                return false;
            }
            else if (EventType == "mic_close")
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else
                {
                    OnClickCloseMicBtn();
                }

                return false;
            }
            else if (EventType == "Open_map")
            {
                OnClickOpenMapBtn();
                return false;
            }
            else if (EventType == "Close_map")
            {
                OnClickCloseMapBtn();
                return false;
            }
            else if (EventType == "OPen_BigMap")
            {
                OnClickOpenBigMapBtn();
                return false;
            }
            else if (EventType == "open_setting")
            {
                OnOpenSettingPanel();
                return false;
            }
            else if (EventType == "Open_Image")
            {
                OnOpenRoleImagePanel();
                return false;
            }
            else if (EventType == "Back_Born")
            {
                OnClickBackBorn();
                return false;
            }
            else if (EventType=="To_Meeting")
            {
                OnClickToMeeting();
                return false;
            }
            return true;
        }

        public override void Awake()
        {
            // The ExtralDatas indices must match the prefab's slot order.
            _callPlayerName = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _time = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            _messageObj = BaseMono.ExtralDatas[2].parama.gameObject;
            _openMicBtn = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            _closeMicBtn = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            _callTip = BaseMono.ExtralDatas[5].parama.GetComponent<Transform>();
            _map = BaseMono.ExtralDatas[6].parama.GetComponent<Transform>();
            _tips = BaseMono.ExtralDatas[7].parama.GetComponent<Transform>();
            _btns = BaseMono.ExtralDatas[8].parama.GetComponent<Transform>();
            _closeMiniMap = BaseMono.ExtralDatas[9].parama.GetComponent<Transform>();
            _openBigMap = BaseMono.ExtralDatas[10].parama.GetComponent<Transform>();
            _buttonParent = BaseMono.ExtralDatas[11].parama.GetComponent<Transform>();
            _highLightBtn = BaseMono.ExtralDatas[12].parama.gameObject;
            _radioGO = BaseMono.ExtralDatas[13].parama.gameObject;
            _backpackGO = BaseMono.ExtralDatas[14].parama.gameObject;
            // Expects a TeleportEventListener on the same GameObject. Its hover callbacks drive
            // the idle timer.
            _teleportEventListener = BaseMono.gameObject.GetComponent<TeleportEventListener>();
            _teleportEventListener.onHoverEnter += OnHoverEnter;
            _teleportEventListener.onHoverExit += OnHoverExit;
            // Starting state: the mini map is hidden while its close and big-map buttons stay
            // visible.
            _map.gameObject.SetActive(false);
            _closeMiniMap.gameObject.SetActive(true);
            _openBigMap.gameObject.SetActive(true);
        }

        private void OnHoverEnter(GazeType obj)
        {
            isHover = true;
            // Resetting to zero here means that after the hover ends, the full ten seconds count
            // again before the panel hides.
            timer = 0;
        }
        private void OnHoverExit(GazeType obj)
        {
            isHover = false;
        }
        public override void OnEnable()
        {
            isHover = false;
            timer = 0;
            // Pairs with OnDisable, which collapses the Y scale to 0. Each enable therefore grows
            // the panel from flat to full height over 0.25 s, then moves it to the first sibling
            // slot.
            BaseMono.transform.DOScaleY(1, 0.25f).OnComplete(() => { BaseMono.transform.SetAsFirstSibling(); });
        }

        public override void Start()
        {
            // Wires these two buttons straight to their handlers through onClick.
            _closeMiniMap.GetComponent<Button>().onClick.AddListener(OnClickCloseMapBtn);
            _openBigMap.GetComponent<Button>().onClick.AddListener(OnClickOpenBigMapBtn);
            _callTip.gameObject.SetActive(isCalling);
            // activeInHierarchy also requires every parent to be active, so the caller name is
            // only written when the tip can actually show.
            if (_callTip.gameObject.activeInHierarchy)
            {
                _callPlayerName.text = FriendStaticData.curPhone.strSrcRoleName + "通话中...";
            }

            // Guide step 2 plays the step's TTS key, sets the guide title and content, and leaves
            // only the child at index 1 usable.
            if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep==2)
            {
                BraceletModel.Instance.atts.TTSKey = "vr_guide_step_2";
                BraceletModel.Instance.atts.Play();
                BraceletModel.Instance.guideTitle.text = "来拍张照吧！";
                BraceletModel.Instance.guideContent.text = "用手柄扳机键点选相机模块就可以拍照啦！";
                Debug.Log("你可以用XX环联系你的希壤朋友，使用道具或者是记录美好瞬间，不如现在就来拍一张吧~");
                for (int i = 0; i < _buttonParent.childCount; i++)
                {
                    if (i!=1)
                    {
                        // Child 5 holds two sub-buttons, its children 0 and 1, and both are
                        // disabled and dimmed. Every other child is treated as a single Button.
                        if (i == 5)
                        {
                            // A DOFade with duration 0 sets the Image alpha to 0.5 immediately
                            // instead of animating it.
                            _buttonParent.GetChild(i).GetChild(0).GetComponent<Button>().interactable = false;
                            _buttonParent.GetChild(i).GetChild(0).GetComponent<Image>()
                                .DOFade(0.5f, 0);
                            _buttonParent.GetChild(i).GetChild(1).GetComponent<Button>().interactable = false;
                            _buttonParent.GetChild(i).GetChild(1).GetComponent<Image>()
                                .DOFade(0.5f, 0);
                        }
                        else
                        {
                            _buttonParent.GetChild(i).GetComponent<Button>().interactable = false;
                            _buttonParent.GetChild(i).GetComponent<Image>()
                                .DOFade(0.5f, 0);
                        }
                    }
                }
                _highLightBtn.SetActive(true);
            }
            // Hands the radio object to RadioManager each time the panel starts. OnClickDianTaiBtn
            // later toggles play through the same object.
            RadioManager.Instance.SetUi(_radioGO);
        }
        

        /// <summary>
        /// Counts seconds only while not hovered. At 72 fps, for example, each frame adds about
        /// 0.0139 s, so the panel hides on roughly the 721st unhovered frame, once timer first
        /// exceeds 10.
        /// </summary>
        public override void Update()
        {
            if (!isHover)
            {
                timer += Time.deltaTime;
                if (timer > 10)
                {
                    BaseMono.gameObject.SetActive(false);
                }
            }
        }
        public override void OnDisable()
        {
            // Duration 0 sets the Y scale to 0 at once, so the next OnEnable tween starts from
            // zero height.
            BaseMono.transform.DOScaleY(0, 0);
            BaseMono.transform.SetAsLastSibling();
        }
        /// <summary>
        /// 回到会议大厅
        /// </summary>
        private void OnClickToMeeting()
        {
            BaseMono.gameObject.SetActive(false);
            DllMain.GotoConferenceHall();
        }
        /// <summary>
        /// 点击了设置界面
        /// </summary>
        private void OnOpenSettingPanel()
        {
            // settingPanelGo is shared with OnOpenRoleImagePanel. Whichever of the two runs first
            // loads SettingsWindow, and both reuse it afterwards; only the tab index differs (1
            // here, 2 there). The bracelet is hidden only on the loading path.
            if (settingPanelGo == null)
            {
                BaseMono.gameObject.SetActive(false);
                // The window is opened from the Completed callback, so ShowTab runs only after the
                // instance exists.
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/SettingsWindow.prefab")).Completed += delegate(AsyncOperationHandle<GameObject> obj)
                {
                    settingPanelGo = obj.Result;
                    Zion.Instance.uiCanvas.Open(settingPanelGo);
                    settingPanelGo.GetXRComponent<SettingsWindow>().ShowTab(1);
                };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(settingPanelGo);
                settingPanelGo.GetXRComponent<SettingsWindow>().ShowTab(1);
            }
        }

        /// <summary>
        /// 点击了形象面板
        /// </summary>
        private void OnOpenRoleImagePanel()
        {
            if (settingPanelGo == null)
            {
                BaseMono.gameObject.SetActive(false);
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/SettingsWindow.prefab")).Completed += delegate(AsyncOperationHandle<GameObject> obj)
                {
                    settingPanelGo = obj.Result;
                    Zion.Instance.uiCanvas.Open(settingPanelGo);
                    settingPanelGo.GetXRComponent<SettingsWindow>().ShowTab(2);
                };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(settingPanelGo);
                settingPanelGo.GetXRComponent<SettingsWindow>().ShowTab(2);
            }
        }

        /// <summary>
        /// 点击了好友按钮
        /// </summary>
        private void OnClickFriendBtn()
        {
            BaseMono.gameObject.SetActive(false);
            // InitPanel is called only when an existing friend panel is reopened, not right after
            // the first load.
            if (_friendPanel == null)
            {
                Debug.Log("ShowFriendPanel");
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/FriendPanel.prefab")).Completed +=
                    delegate(AsyncOperationHandle<GameObject> obj)
                    {
                        _friendPanel = obj.Result;
                        Zion.Instance.uiCanvas.Open(_friendPanel);
                    };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_friendPanel);
                _friendPanel.GetXRComponent<VRFriendPanel>().InitPanel();
            }
            
        }

        /// <summary>
        /// 点击了相机按钮
        /// </summary>
        private void OnClickCameraBtn()
        {
            BaseMono.gameObject.SetActive(false);
            if (_cameraShootPanel == null)
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CameraShootPanel.prefab")).Completed +=
                    delegate(AsyncOperationHandle<GameObject> obj)
                    {
                        _cameraShootPanel = obj.Result;
                        Zion.Instance.uiCanvas.Open(_cameraShootPanel);
                    };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_cameraShootPanel);
            }
            
            // Completes guide step 2: re-enables every child dimmed in Start and restores its full
            // alpha, hides the highlight, stops the bracelet trigger and updates the guide texts.
            // currStep then moves on to 3, so this block does not repeat.
            if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep == 2)
            {
                for (int i = 0; i < _buttonParent.childCount; i++)
                {
                    if (i!=1)
                    {
                        if (i==5)
                        {
                            _buttonParent.GetChild(i).GetChild(0).GetComponent<Button>().interactable = true;
                            _buttonParent.GetChild(i).GetChild(0).GetComponent<Image>()
                                .DOFade(1f, 0);
                            _buttonParent.GetChild(i).GetChild(1).GetComponent<Button>().interactable = true;
                            _buttonParent.GetChild(i).GetChild(1).GetComponent<Image>()
                                .DOFade(1f, 0);
                        }
                        else
                        {
                            _buttonParent.GetChild(i).GetComponent<Button>().interactable = true;
                            _buttonParent.GetChild(i).GetComponent<Image>()
                                .DOFade(1f, 0);
                        }
                    }
                }
                _highLightBtn.SetActive(false);
                BraceletModel.Instance.CloseTrigger();
                BraceletModel.Instance.guideTitle.text = "1，2，3，茄子~";
                BraceletModel.Instance.guideContent.text = "点击快⻔键拍下你在希壤的第一张照片吧！";
                GuideManager.Instance.currStep++;
                BaseMono.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 点击了小度按钮
        /// </summary>
        private void OnClickXiaoDuBtn()
        {
            BaseMono.gameObject.SetActive(false);
            // Xiaodu starts only when audio recording permission has been granted. Without it, the
            // bracelet still hides and nothing else happens.
            if (ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO))
            {
                VoiceCheck.Instance.StartXiaodu();
                Debug.Log("StartXiaodu");
                VoiceCheck.Instance.OpenWindow();
            }
        }
        /// <summary>
        /// 点击了表情按钮
        /// </summary>
        private void OnClickEmojiBtn()
        {
            BaseMono.gameObject.SetActive(false);
            // The emoji window is not cached: each click instantiates and opens a new one.
            var t=Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/Emoji.prefab"));
            t.Completed += delegate(AsyncOperationHandle<GameObject> i)
            {
                var emojiWindow = i.Result;
                Zion.Instance.uiCanvas.Open(emojiWindow);
            };
        }
        /// <summary>
        /// 点击了相册按钮
        /// </summary>
        private void OnClickAlbumBtn()
        {
            BaseMono.gameObject.SetActive(false);
            if (_PhotoAlbum == null)
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/panel_PhotoAlbum.prefab")).Completed +=
                    delegate(AsyncOperationHandle<GameObject> obj)
                    {
                        _PhotoAlbum = obj.Result;
                        Zion.Instance.uiCanvas.Open(_PhotoAlbum);
                    };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_PhotoAlbum);
            }
            
        }

        /// <summary>
        /// 电台
        /// </summary>
        private void OnClickDianTaiBtn()
        {
            // Toggles playback on the radio object registered in Start, then hides the bracelet.
            RadioManager.Instance.ChangePlayStatus(_radioGO);
            BaseMono.gameObject.SetActive(false);
        }

        /// <summary>
        /// 取出背包
        /// </summary>
        private void OnClickBackpackBtn()
        {
            // Acts only when DllMain.curPlatform is 1, and keeps the backpack window in
            // knapsackPanel for reuse.
            if(DllMain.curPlatform == 1)
            {
                if(knapsackPanel == null)
                {
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/BackpackWindow.prefab")).Completed +=
                        delegate (AsyncOperationHandle<GameObject> obj)
                        {
                            knapsackPanel = obj.Result;
                            Zion.Instance.uiCanvas.Open(knapsackPanel);
                        };
                }
                else
                {
                    Zion.Instance.uiCanvas.Open(knapsackPanel);
                }
            }
        }

        /// <summary>
        /// 打开麦克风
        /// </summary>
        private void OnClickOpenMicBtn()
        {
            // The voice start message asks for the mic and the speaker on; the buttons swap even
            // when permission is missing.
            if (ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO))
            {
                StartVoice voice = new StartVoice();
                voice.enableMic = true;
                voice.enableSpeaker = true;
                MessageDispatcher.SendMessageData(Type.START_VOICE.ToString(), voice);
            }
            _openMicBtn.gameObject.SetActive(false);
            _closeMicBtn.gameObject.SetActive(true);
        }
        /// <summary>
        /// 关闭麦克风
        /// </summary>
        private void OnClickCloseMicBtn()
        {
            // The voice message asks for the mic off and the speaker still on.
            MessageDispatcher.SendMessageData(Type.START_VOICE.ToString(), new StartVoice { enableMic = false, enableSpeaker = true });
            // Swaps back so only the open-mic button shows, the reverse of OnClickOpenMicBtn.
            _closeMicBtn.gameObject.SetActive(false);
            _openMicBtn.gameObject.SetActive(true);
        }
        /// <summary>
        /// 回到出生点
        /// </summary>
        private void OnClickBackBorn()
        {
            // The return to the spawn point is left entirely to DllMain.ResetScene, and the
            // bracelet's own state is not changed here.
            DllMain.ResetScene();
        }
        /// <summary>
        /// 打开小地图
        /// </summary>
        private void OnClickOpenMapBtn()
        {
            // Map mode replaces the tips and button rows with the mini map and its two control
            // buttons. OnClickCloseMapBtn reverses each of these five changes.
            _map.gameObject.SetActive(true);
            _tips.gameObject.SetActive(false);
            _btns.gameObject.SetActive(false);
            _closeMiniMap.gameObject.SetActive(true);
            _openBigMap.gameObject.SetActive(true);
        }
        /// <summary>
        /// 关闭小地图
        /// </summary>
        private void OnClickCloseMapBtn()
        {
            _map.gameObject.SetActive(false);
            _closeMiniMap.gameObject.SetActive(false);
            _openBigMap.gameObject.SetActive(false);
            _tips.gameObject.SetActive(true);
            _btns.gameObject.SetActive(true);
        }

        private void OnClickOpenBigMapBtn()
        {
            // The null-conditional invoke does nothing if no handler is subscribed. Unlike
            // OnClickCloseMapBtn, this leaves the big-map button active.
            MiniMap.OpenBigMap?.Invoke(true);
            _map.gameObject.SetActive(false);
            _closeMiniMap.gameObject.SetActive(false);
            _tips.gameObject.SetActive(true);
            _btns.gameObject.SetActive(true);
        }
        
        
        /// <summary>
        /// 公告接收
        /// </summary>
        public void OnReceiveMarqueeMessage()
        {
            // Moves the title to local X 1 over 2 s and plays it 3 times.
            _messageObj.transform.DOLocalMoveX(1, 2).SetLoops(3);//标题移动
        }
    }
}

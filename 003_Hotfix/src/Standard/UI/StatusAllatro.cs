/*
 * Runs the status-bar HUD: Start reads its widgets from positional BaseMono.ExtralDatas slots,
 * sets the initial microphone state, wires buttons and message listeners, and starts loops that
 * refresh the clock, the signal icon and the latency text. The microphone is shown through one of
 * two toggle buttons; turning it on can go through a permission prompt and then OnPermissionResult
 * before DoOpenMicroPhone runs. String events in OnUIEventListener open the emoji, backpack,
 * camera, friend, album, radio and meeting features, and panels loaded through Addressables are
 * kept for reuse. NOTIFY_MSG messages of type map_activity become marquee items, which FixedUpdate
 * slides left on the four headset platforms. Static fields hold the badge counters, the friend
 * panel and a saved camera rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Baidu.VR;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Core.Native;
using UnityEngine.AddressableAssets;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Internal.Core.Utils;
using DG.Tweening;
using UnityEngine.ResourceManagement.AsyncOperations;
using Hotfix.Core;
using Baidu.VR.Internal.Core;
using Baidu.Zion.Internal.UI;
using Hotfix.Standard.UI.Settings;
using Newtonsoft.Json;
using TMPro;
using Baidu.VR.Zion.Global.Message;
using Hotfix.Standard.UI.Marquee;
using Hotfix.Standard.UI.Emoji;
using Baidu.VR.Zion;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// Extends XRBehaviour; its BaseMono supplies the ExtralDatas slots, the host GameObject and
    /// the coroutine runner for the clock and signal loops.
    /// </summary>
    public class StatusAllatro : XRBehaviour
    {
        private Text _digitalClock;
        private Text _networkDelay;
        private Button _microphoneOpenState2Mute;
        private Button _microphoneMuteState2Open;
        public Button _settings;
        public Button _roleImage;
        public Button _returnMainScene;
        private Text _muteCountDown;
        private GameObject _noSIgnal;
        private GameObject _wifi3;
        private GameObject _wifi2;
        private GameObject _wifi1;
        private GameObject _cellular1;
        private GameObject _cellular2;
        private GameObject _cellular3;
        private GameObject _cellular4;
        /// <summary>
        /// Seconds left in the mute countdown; WaitForUnmute sets it and lowers it by one each
        /// second.
        /// </summary>
        private long globalCountDownTime;
        /// <summary>
        /// The countdown as HH:MM:SS, inserted into the localized "voice_forbid" text.
        /// </summary>
        private string formatedCountdownTime;
        /// <summary>
        /// Latency in milliseconds. updateNetworkDelay refreshes it from NetworkManager each
        /// second, and updateEvery3s overwrites it from ClientManager on platforms other than Quest
        /// and PICO4. It is unsigned, so the "&lt;= 0" check later only matches 0.
        /// </summary>
        private uint networkLatency;
        public Button _xiaodu;

        /// <summary>
        /// Filled only on the four headset platforms once the async preload finishes; until then
        /// the settings and role buttons do nothing.
        /// </summary>
        private GameObject settingsUIObject;
        private GameObject _tipsAllatro;

        /// <summary>
        /// Static so SetFriendText and SetPhotoText can be called without an instance. Start
        /// assigns them, so calling either setter before Start throws a NullReferenceException.
        /// </summary>
        private static GameObject friendGame;
        private static Text friendText;
        private static GameObject photoGame;
        private static Text photoText;

        /// <summary>
        /// X position of the first marquee item. CreateMarquee resets it to 720 and SlideMessage
        /// lowers it by 3 on each fixed step.
        /// </summary>
        private float xPos = 800;

        //记录使用表情/视角前的标准视角 用于表情视角切换之间的转换
        private static float original_player_rotationX = 0f;
        private static float original_player_rotationY = 0f;
        float delayTime = 0f;


        /// <summary>
        /// Event names that OnUIEventListener compares with the incoming EventType; they must match
        /// the strings the UI sends exactly.
        /// </summary>
        private const string OPEN_EMOJI = "Open_Emoji";
        private const string OPEN_TAKEPHOTO = "Open_TakePhoto";
        private const string OPEN_FRIEND = "Open_FriendList";
        private const string OPEN_PHOTO = "Open_Photo";
        private const string OPEN_RADIO = "Open_RadioFeature";
        private const string TO_MEETING = "To_Meeting";
        /// <summary>
        /// Start picks the emoji panel by platform: slot 16 on Vive and Pico, slot 17 on every
        /// other platform.
        /// </summary>
        private Transform emojiPanel;
        private EmojiManager _emojiManager;
        /// <summary>
        /// Public static, so a friend panel created by one instance is reused by any later one.
        /// </summary>
        public static GameObject _friendPanel;
        private GameObject _photoAlbum;
        private GameObject _cameraShootPanel;
        private GameObject backpack;
        private GameObject backpackQR;
        private GameObject marqueeRoot;
        private GameObject _radionBtn;

        /// <summary>
        /// Set before Start runs to make Start mute the microphone after the normal initial setup.
        /// Start clears it afterwards, so it acts only once.
        /// </summary>
        public bool needMuteMic;

        public override void Start()
        {
            // Slot indices are positional. The inspector order of ExtralDatas must match these
            // numbers (for example 21 is the role button and 22 the return button), and a missing
            // slot or component throws here.
            _digitalClock = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _networkDelay = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            // The slot must carry an Image component; the code takes its GameObject so the icon
            // can be turned on and off as a whole.
            _noSIgnal = BaseMono.ExtralDatas[2].parama.GetComponent<Image>().gameObject;
            _microphoneOpenState2Mute = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            _microphoneMuteState2Open = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            _settings = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();
            _roleImage = BaseMono.ExtralDatas[21].parama.GetComponent<Button>();
            _muteCountDown = BaseMono.ExtralDatas[6].parama.GetComponent<Text>();
            _wifi3 = BaseMono.ExtralDatas[7].parama.GetComponent<Image>().gameObject;
            _wifi2 = BaseMono.ExtralDatas[8].parama.GetComponent<Image>().gameObject;
            _wifi1 = BaseMono.ExtralDatas[9].parama.GetComponent<Image>().gameObject;
            _cellular1 = BaseMono.ExtralDatas[10].parama.GetComponent<Image>().gameObject;
            _cellular2 = BaseMono.ExtralDatas[11].parama.GetComponent<Image>().gameObject;
            _cellular3 = BaseMono.ExtralDatas[12].parama.GetComponent<Image>().gameObject;
            _cellular4 = BaseMono.ExtralDatas[13].parama.GetComponent<Image>().gameObject;
            // This loop runs on CoroutineZion rather than BaseMono, so it does not depend on this
            // object's coroutines. It keeps networkLatency fresh for updateEvery3s.
            CoroutineZion.Instance.StartCoroutine(updateNetworkDelay(1));
            _xiaodu = BaseMono.ExtralDatas[14].parama.GetComponent<Button>();
            _tipsAllatro = BaseMono.ExtralDatas[15].parama.gameObject;
            // The countdown label stays hidden until StartMuteCountDown starts a countdown or
            // MuteBySystem shows it.
            _muteCountDown.gameObject.SetActive(false);
            _radionBtn = BaseMono.ExtralDatas[20].parama.gameObject;
            _returnMainScene = BaseMono.ExtralDatas[22].parama.GetComponent<Button>();

            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico)
            {
                emojiPanel = BaseMono.ExtralDatas[16].parama;
            }
            else
            {
                emojiPanel = BaseMono.ExtralDatas[17].parama;
            }

            // Each badge is the parent of its counter Text. The Text must start as an integer
            // string because SetFriendText and SetPhotoText parse it.
            friendText = BaseMono.ExtralDatas[18].parama.GetComponent<Text>();
            friendGame = friendText.transform.parent.gameObject;
            photoText = BaseMono.ExtralDatas[19].parama.GetComponent<Text>();
            photoGame = photoText.transform.parent.gameObject;

            friendGame.gameObject.SetActive(false);
            photoGame.gameObject.SetActive(false);

            // On a cloud phone the voice assistant button is hidden; WakeUpXiaodu also returns
            // early there.
            if (ClientManager.Instance.CloudPhone)
            {
                _xiaodu.gameObject.SetActive(false);
            }

            // The settings window is preloaded only on Vive, Pico, Quest and PICO4. On other
            // platforms settingsUIObject stays null.
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico || DllMain.curPlatform == DllMain.RunningPlatform.Quest || DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
            {
                             //预加载设置界面
            InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/SettingsWindow.prefab")).Completed += (obj) =>
            {
                settingsUIObject = obj.Result;
                           //设置界面打开后，再关闭，预加载其中一些信息
            Zion.Instance.uiCanvas.Open(settingsUIObject);
                Zion.Instance.uiCanvas.Close(settingsUIObject);
            };
            }

            // Guests start muted with the microphone disabled, whatever permission or saved
            // setting they have.
            if (GuestLogic.NeedGuestLogic)
            {
                showMicroPhoneStatusExclusive(_microphoneMuteState2Open.gameObject);
                ClientManager.Instance.SetMicrophoneEnable(false);
            }
            else
            {
                // The microphone opens only when recording permission is granted and
                // ClientManager's saved flag is on. Otherwise MuteMicroPhone runs, which changes
                // nothing while ChatForbid is set, so both buttons keep their prefab state.
                if (ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO) && ClientManager.Instance.GetMicrophoneEnable())
                {
                    DoOpenMicroPhone();
                }
                else
                {
                    MuteMicroPhone();
                }
            }


            _microphoneOpenState2Mute.onClick.AddListener(MuteMicroPhone);
            _microphoneMuteState2Open.onClick.AddListener(OpenMicroPhone);
            _settings.onClick.AddListener(OnSettingsBtnClicked);
            _roleImage.onClick.AddListener(OnRoleImageBtnClicked);
            _xiaodu.onClick.AddListener(WakeUpXiaodu);
            _returnMainScene.onClick.AddListener(()=>DllMain.ResetScene());

            MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.REQUEST_PERMISSION_RESULT.ToString(), OnPermissionResult, true);
            MessageDispatcher.AddListener("openPickShellTip", ShowFirstPickShellAllatro);
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico || DllMain.curPlatform == DllMain.RunningPlatform.Quest||DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
            {

                // On the headset platforms, a chat ban that is still running (unForbidTime in
                // seconds) resumes its countdown.
                if (ClientManager.Instance.unForbidTime > 0)
                {
                    StartMuteCountDown(ClientManager.Instance.unForbidTime);
                }

                // marqueeRoot is assigned only on these platforms. CreateMarquee and SlideMessage
                // use it without a null check, and the platform checks around their callers keep
                // them away from other platforms.
                marqueeRoot = BaseMono.gameObject.transform.Find("Marquee").gameObject;
            }

            MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.NOTIFY_MSG.ToString(), OnMarqueeMessage);
            BaseMono.StartCoroutine(updateEvery3s());
            BaseMono.StartCoroutine(updateEvery500ms());

            //预加载背包界面
            InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/BackpackWindow.prefab")).Completed += (obj) =>
            {
                backpack = obj.Result;
                // Parks the backpack just past the right edge of the canvas: with canvasW 1280 and
                // a panel 400 wide, x = 1280 + 200 = 1480.
                backpack.transform.localPosition = new Vector3(UICanvas.canvasW + (backpack.GetComponent<RectTransform>().sizeDelta.x / 2), 0);
            };

            // The radio button is handed to RadioManager, which then sets its state;
            // HandleRadioEvent later toggles playback through the same button.
            RadioManager.Instance.Open(_radionBtn);
            RadioManager.Instance.checkState();


            // Runs last so it overrides the microphone state chosen above.
            if (needMuteMic)
            {
                MuteMicroPhone();
                needMuteMic = false;
            }
        }

        /// <summary>
        /// Only shows a message while the allatro is active in the hierarchy; otherwise the message is
        /// dropped, not queued.
        /// </summary>
        public void CreateMarquee(string title, string message, int lifeTime, Sprite icon = null)
        {
            if (BaseMono.gameObject.activeInHierarchy)
            {
                // The root may have been hidden; it is shown again before the item is added.
                marqueeRoot.SetActive(true);

                MarqueeManager.InputMessageInfo(marqueeRoot, title, message, icon);
                // The wait grows with the number of queued items (WaitMessageItemInstance gives each
                // item its lifeTime): 3 items at 10 s give a 30 s wait.
                if (marqueeRoot.transform.childCount != 0)
                {
                    CoroutineZion.Instance.StartCoroutine(MarqueeManager.WaitMessageItemInstance(lifeTime, marqueeRoot, marqueeRoot.transform.childCount));
                }
                else
                {
                    CoroutineZion.Instance.StartCoroutine(MarqueeManager.WaitMessageItemInstance(lifeTime, marqueeRoot, 1));
                }

                // Moves the sliding row back to 720 so a new announcement restarts the slide from
                // the right side.
                xPos = 720;
            }
        }

        public void SlideMessage()
        {
            // Called once per FixedUpdate, so at Unity's default 0.02 s fixed step the row moves
            // 150 units a second.
            xPos -= 3f;

            GridLayoutGroup g;
            marqueeRoot.TryGetComponent(out g);
            // The grid layout is turned off so it does not overwrite the positions set by hand
            // below.
            g.enabled = false;
            // GetComponentsInChildren also returns marqueeRoot itself, and the GridLayoutGroup
            // check skips it. Rects holding an Image or Text are skipped too, so only the plain
            // item containers move.
            RectTransform[] msgs = marqueeRoot.GetComponentsInChildren<RectTransform>();
            for (int i = 0; i < msgs.Length; i++)
            {
                if (!msgs[i].GetComponent<GridLayoutGroup>() && !msgs[i].GetComponent<Image>() && !msgs[i].GetComponent<Text>())
                {
                    // The offset uses the array index, which also counts the skipped rects. With
                    // xPos 720, the rect at index 3 goes to 720 + 3 × 320 = 1680.
                    msgs[i].anchoredPosition = new Vector2(xPos + (i * 320), 0);
                }

            }
        }

        /// <summary>
        /// Called with -1 (the default), it hides the badge and resets the count to "0". Any other
        /// value is added to the shown count: text "2" plus 3 gives "5", and negative values other
        /// than -1 lower it.
        /// </summary>
        public static void SetFriendText(int number = -1)
        {
            if (number == -1)
            {
                friendGame.SetActive(false);
                friendText.text = "0";
                return;
            }

            friendGame.SetActive(true);
            friendText.text = (int.Parse(friendText.text) + number).ToString();
        }

        /// <summary>
        /// Works like SetFriendText on the photo badge: -1 hides it and resets the count to "0",
        /// any other value is added to the shown count.
        /// </summary>
        public static void SetPhotoText(int number = -1)
        {
            if (number == -1)
            {
                photoGame.SetActive(false);
                photoText.text = "0";

                return;
            }

            photoGame.SetActive(true);
            photoText.text = (int.Parse(photoText.text) + number).ToString();
        }

        /// <summary>
        /// Restores the third-person camera rotation saved in the static fields when the settings
        /// window closes on the HUD's platforms.
        /// </summary>
        public static void OnSettingsWindowClosed()
        {
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico || DllMain.curPlatform == DllMain.RunningPlatform.Quest||DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
            {
                Player.Instance.GetComponent<PlayerThirdCamera>().rotationX = original_player_rotationX;
                Player.Instance.GetComponent<PlayerThirdCamera>().rotationY = original_player_rotationY;
            }
        }

        private void ShowFirstPickShellAllatro(IMessage rMessage)
        {
            _tipsAllatro.SetActive(true);
            // The tip allatro hides itself after 3 seconds; a second message within that time starts
            // another timer that hides it at its own 3 s mark.
            CoroutineZion.Instance.StartCoroutine(Count());
        }

        private IEnumerator Count()
        {
            yield return new WaitForSeconds(3);
            _tipsAllatro.SetActive(false);
        }

        // Hiding the HUD (the camera panel on phones, HIDE_MAIN_UI) stops the clock and signal loops
        // of its object; they start again when it shows (the first time Start starts them).
        public override void OnEnable()
        {
            if (_digitalClock != null)
            {
                BaseMono.StartCoroutine(updateEvery3s());
                BaseMono.StartCoroutine(updateEvery500ms());
            }
        }

        public override void OnDestroy()
        {
            if (settingsUIObject != null)
            {
                UnityEngine.Object.Destroy(settingsUIObject);
            }

            // Listeners must be removed with the same key, handler and flag used in Start, or the
            // dispatcher keeps calling into a destroyed allatro.
            MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.REQUEST_PERMISSION_RESULT.ToString(), OnPermissionResult, true);
            MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.NOTIFY_MSG.ToString(), OnMarqueeMessage);
            MessageDispatcher.RemoveListener("openPickShellTip", ShowFirstPickShellAllatro);
        }

        /// <summary>
        /// Hides both microphone buttons and then shows the one passed in, so exactly one of the
        /// two stays visible.
        /// </summary>
        private void showMicroPhoneStatusExclusive(GameObject toShow)
        {
            _microphoneOpenState2Mute.gameObject.SetActive(false);
            _microphoneMuteState2Open.gameObject.SetActive(false);
            toShow.SetActive(true);
        }

        /// <summary>
        /// Guests only get the "StopGusetLogic" message, and a cloud phone gets nothing; everyone
        /// else opens the voice check window.
        /// </summary>
        private void WakeUpXiaodu()
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0.0f);
                return;
            }

            if (ClientManager.Instance.CloudPhone)
            {
                return;
            }
            else
            {
                VoiceCheck.Instance.OpenWindow();
            }
        }

        /// <summary>
        /// Hides all eight signal icons and then shows the one passed in, so only one signal icon
        /// is visible at a time.
        /// </summary>
        private void showNetworkStrengthExclusive(GameObject wifiStrengthIcon)
        {
            _noSIgnal.SetActive(false);
            _wifi1.SetActive(false);
            _wifi2.SetActive(false);
            _wifi3.SetActive(false);
            _cellular1.SetActive(false);
            _cellular2.SetActive(false);
            _cellular3.SetActive(false);
            _cellular4.SetActive(false);

            wifiStrengthIcon.SetActive(true);
        }

        /// <summary>
        /// Shows the label and counts down once a second. The text is first set after the first
        /// second, so that second shows the previous text. The loop leaves the label up and does
        /// not reopen the microphone; StartMuteCountDown(0) or UnmuteBySystem does that.
        /// </summary>
        private IEnumerator WaitForUnmute(long waitTime)
        {
            globalCountDownTime = waitTime;
            _muteCountDown.gameObject.SetActive(true);
            while (globalCountDownTime > 0)
            {
                yield return new WaitForSeconds(1);
                globalCountDownTime--;
                // Splits the seconds into hours, minutes and seconds: 3724 gives 1 h, (3724 −
                // 3600) / 60 = 2 min and 4 s, shown as "01:02:04".
                int hour = (int)globalCountDownTime / (60 * 60);
                int min = (int)(globalCountDownTime - hour * 60 * 60) / 60;
                int sec = (int)(globalCountDownTime - hour * 60 * 60 - min * 60);
                formatedCountdownTime = String.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
                _muteCountDown.text = Lang.Instance.FormatString("voice_forbid", formatedCountdownTime);
            }
        }

        /// <summary>
        /// Copies NetworkManager's latency after every wait of waitTime seconds and never ends.
        /// </summary>
        private IEnumerator updateNetworkDelay(float waitTime)
        {
            while (true)
            {
                yield return new WaitForSeconds(waitTime);
                networkLatency = NetworkManager.Instance.Latency;
            }
        }

        /// <summary>
        /// Every 3 seconds this picks the signal icon from latency: 100 ms or less gives three
        /// bars, 300 ms or less gives two, and more gives one, so 250 ms shows wifi2 or cellular2.
        /// </summary>
        private IEnumerator updateEvery3s()
        {
            while (true)
            {
                yield return new WaitForSeconds(3.0f);

                // Quest and PICO4 use NetworkManager's latency and always show a wifi icon. The
                // other platforms take latency from ClientManager and use reachability to choose
                // wifi, cellular or no-signal.
                if (DllMain.curPlatform == DllMain.RunningPlatform.Quest || DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
                {
                    if (networkLatency <= 100)
                    {
                        showNetworkStrengthExclusive(_wifi3);
                    }
                    else if (networkLatency <= 300)
                    {
                        showNetworkStrengthExclusive(_wifi2);
                    }
                    else
                    {
                        showNetworkStrengthExclusive(_wifi1);
                    }
                }
                else
                {
                    networkLatency = ClientManager.Instance.Latency;
                    switch (ZionDeviceInterface.Instance.CheckNet())
                    {
                        // With no network the no-signal icon is shown, and the latency text below
                        // is still updated from the latest value.
                        case NetworkReachability.NotReachable: // 没有网络可用
                            if (_noSIgnal != null)
                            {
                                showNetworkStrengthExclusive(_noSIgnal);
                            }
                            break;
                        case NetworkReachability.ReachableViaCarrierDataNetwork: //移动数据网络
                            if (networkLatency <= 100)
                            {
                                showNetworkStrengthExclusive(_cellular3);
                            }
                            else if (networkLatency <= 300)
                            {
                                showNetworkStrengthExclusive(_cellular2);
                            }
                            else
                            {
                                showNetworkStrengthExclusive(_cellular1);
                            }
                            break;
                        case NetworkReachability.ReachableViaLocalAreaNetwork: //局域网
                            if (networkLatency <= 100)
                            {
                                showNetworkStrengthExclusive(_wifi3);
                            }
                            else if (networkLatency <= 300)
                            {
                                showNetworkStrengthExclusive(_wifi2);
                            }
                            else
                            {
                                showNetworkStrengthExclusive(_wifi1);
                            }
                            break;
                    }
                }

                // A latency of 0 shows "-- ms" instead of "0 ms"; any other value is shown as-is,
                // for example "120 ms".
                if (networkLatency <= 0)
                {
                    if (_networkDelay != null)
                    {
                        _networkDelay.text = "-- ms";
                    }
                }
                else if (_networkDelay != null)
                {
                    _networkDelay.text = networkLatency + " ms";
                }
            }
        }

        private IEnumerator updateEvery500ms()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                if (_digitalClock != null)
                {
                    // Shows 24-hour time such as "14:05". Refreshing every half second shows a new
                    // minute within 0.5 s of the change.
                    _digitalClock.text = DateTime.Now.ToLocalTime().ToString("HH:mm");
                }
            }
        }

        public override void FixedUpdate()
        {
            // The marquee moves only on the platforms where Start found marqueeRoot.
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico || DllMain.curPlatform == DllMain.RunningPlatform.Quest || DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
            {
                SlideMessage();
            }
        }

        /// <summary>
        /// Guests get the "StopGusetLogic" message instead. A chat ban leaves the microphone and
        /// buttons untouched. Otherwise the muted button is shown and the microphone is disabled.
        /// </summary>
        public void MuteMicroPhone()
        {
            Debug.LogError("关闭MicroPhone");
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0.0f);
                return;
            }

            if (ClientManager.Instance.ChatForbid)
            {
                return;
            }

            showMicroPhoneStatusExclusive(_microphoneMuteState2Open.gameObject);
            ClientManager.Instance.SetMicrophoneEnable(false);
        }

        /// <summary>
        /// Guests get the "StopGusetLogic" message. Without recording permission a prompt is loaded
        /// and nothing else happens; the microphone then opens in OnPermissionResult once
        /// permission is granted.
        /// </summary>
        public void OpenMicroPhone()
        {
            Debug.LogError("打开MicroPhone");
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0.0f);
                return;
            }

            if (!ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.RECORD_AUDIO))
            {
                // Every call without permission loads a new prompt instance; the prompt is not
                // cached the way the panels are.
                InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += OnRetainingLoadComplete;
                return;
            }
            DoOpenMicroPhone();
        }

        /// <summary>
        /// Confirm closes the prompt and asks the device for permission, and the answer comes back
        /// as REQUEST_PERMISSION_RESULT to OnPermissionResult. Cancel only closes the prompt.
        /// </summary>
        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = obj.Result;
            var comp = go.GetComponent<CommonRemindWindow>();
            comp.Init(Lang.Instance.FormatString("permission_title"), "为保证您正常体验，特向您申请以下权限，申请后可用于系统设置关闭授权。\n\n\n麦克风：用于语音功能",
                RemindWindowType.Confirm_Cancel, Lang.Instance.FormatString("cancel"), Lang.Instance.FormatString("confirm"));
            Zion.Instance.uiCanvas.Open(go);
            comp.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                ZionDeviceInterface.Instance.RequestPemission(PermissionType.RECORD_AUDIO);
            });
            comp.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
            });
        }

        /// <summary>
        /// Acts only on a successful RECORD_AUDIO result: it opens the microphone and, unless the
        /// user is a guest or on a cloud phone, starts the voice assistant. Other results are
        /// ignored.
        /// </summary>
        public void OnPermissionResult(IMessage rMessage)
        {
            // Message data of any other type makes this cast throw an InvalidCastException.
            PermissionResultData resultData = (PermissionResultData)rMessage.Data;
            if (resultData.permissionType == PermissionType.RECORD_AUDIO && resultData.success)
            {
                DoOpenMicroPhone();
                if (!GuestLogic.NeedGuestLogic && !ClientManager.Instance.CloudPhone)
                {
                    VoiceCheck.Instance.StartXiaodu();
                }
            }
        }

        private void DoOpenMicroPhone()
        {

            // A chat ban or a voice ban stops the microphone from opening and leaves the buttons
            // as they are.
            if (ClientManager.Instance.ChatForbid || ClientManager.Instance.voiceUserBan)
            {
                return;
            }

            showMicroPhoneStatusExclusive(_microphoneOpenState2Mute.gameObject);
            ClientManager.Instance.SetMicrophoneEnable(true);
        }

        // 被动静音·
        public void MuteBySystem()
        {
            // The countdown label is shown even when MuteMicroPhone returned early because of a
            // chat ban.
            MuteMicroPhone();
            _muteCountDown.gameObject.SetActive(true);
        }

        // 取消静音
        public void UnmuteBySystem()
        {
            // Without recording permission this shows the permission prompt instead of opening the
            // microphone, and the label is still hidden.
            OpenMicroPhone();
            _muteCountDown.gameObject.SetActive(false);
        }

        /// <summary>
        /// A positive countdown shows the muted button and starts WaitForUnmute on CoroutineZion.
        /// Zero or less clears and hides the label and shows the button that matches
        /// ClientManager's saved flag, without turning the microphone on or off.
        /// </summary>
        public void StartMuteCountDown(long countdown)
        {
            if (countdown > 0)
            {
                showMicroPhoneStatusExclusive(_microphoneMuteState2Open.gameObject);
                CoroutineZion.Instance.StartCoroutine(WaitForUnmute(countdown));
            }
            else
            {
                _muteCountDown.gameObject.SetActive(false);
                _muteCountDown.text = "";
                showMicroPhoneStatusExclusive(ClientManager.Instance.GetMicrophoneEnable() ?
                    _microphoneOpenState2Mute.gameObject :
                    _microphoneMuteState2Open.gameObject);
            }
        }
        /// <summary>
        /// Opens the preloaded settings window on tab 1; before the preload finishes, or on
        /// platforms without it, the click is ignored.
        /// </summary>
        public void OnSettingsBtnClicked()
        {
            if(settingsUIObject !=null)
            {
                Zion.Instance.uiCanvas.Open(settingsUIObject);
                settingsUIObject.GetXRComponent<SettingsWindow>().ShowTab(1);
            }
        }

        /// <summary>
        /// Opens the same settings window on tab 2 for the role image; a null window means the
        /// click is ignored.
        /// </summary>
        private void OnRoleImageBtnClicked()
        {
            Debug.Log("点击个人形象按钮");
            if (settingsUIObject != null)
            {
                Zion.Instance.uiCanvas.Open(settingsUIObject);
                settingsUIObject.GetXRComponent<SettingsWindow>().ShowTab(2);
            }
        }

        private void ShowEmojiPanel()
        {
            // Returns early when the panel is already active, so a second click does not restart
            // the slide.
            if (emojiPanel.gameObject.activeSelf) { return; }
            Zion.Instance.uiCanvas.Open(emojiPanel);

            // Slides the panel so its right edge meets the right edge of the canvas over 0.5 s.
            // The panel stays shown when the slide ends; its own close button or an emoji slides it out.
            emojiPanel.transform.DOLocalMoveX(UICanvas.canvasW - (emojiPanel.GetComponent<RectTransform>().sizeDelta.x / 2),
                                            0.5f);
        }

        private void HidEmojiPanel()
        {
            // Slides the panel to the left of centre, with its right edge at Screen.width / 2, and
            // closes it only after the 0.5 s tween ends.
            emojiPanel.transform.DOLocalMoveX(Screen.width / 2 - (emojiPanel.GetComponent<RectTransform>().sizeDelta.x / 2),
                                            0.5f).OnComplete(() =>
                                            {
                                                Zion.Instance.uiCanvas.Close(emojiPanel);
                                            });
        }

        /// <summary>
        /// Handled events return false. "To_Meeting" is handled and then still passed to the base
        /// class, as is any name not listed here.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == OPEN_EMOJI)
            {
                HandleEmojiEvent();
                return false;
            }

            if (EventType == "OpenBackpack")
            {
                HandleBackpackEvent();
                return false;
            }

            if (EventType == OPEN_TAKEPHOTO)
            {
                HandlePhotoEvent();
                return false;
            }

            if (EventType == OPEN_FRIEND)
            {
                HandleFriendEvent();
                return false;
            }

            if (EventType == OPEN_PHOTO)
            {
                HandlePhotoAlbumEvent();
                return false;
            }

            if (EventType == OPEN_RADIO)
            {
                HandleRadioEvent();
                return false;
            }

            if (EventType == "To_Meeting")
            {
                HandleMeetingEvent();
            }

            return base.OnUIEventListener(EventType, go);
        }

        private void HandleEmojiEvent()
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                return;
            }
            ShowEmojiPanel();
        }

        /// <summary>
        /// Vive and Pico leave for the coupon center through Flutter. Quest and PICO4 open a QR
        /// window, loading it on first use and reusing it after. Other platforms do nothing.
        /// </summary>
        private void HandleBackpackEvent()
        {
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive || DllMain.curPlatform == DllMain.RunningPlatform.Pico)
            {
                DllMain.EnterFlutter(DllMain.flutterGotoCouponCenter);
            }
            else if (DllMain.curPlatform == DllMain.RunningPlatform.Quest || DllMain.curPlatform == DllMain.RunningPlatform.PICO4)
            {
                if (backpackQR != null)
                {
                    Zion.Instance.uiCanvas.Open(backpackQR);
                }
                else
                {
                    // The window is cached only when loading finishes, so clicks made while it
                    // loads each start another instance.
                    AsyncOperationHandle<GameObject> han = InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/BackpackQRWindow.prefab"));
                    han.Completed += (obj) =>
                    {
                        backpackQR = obj.Result;
                        Zion.Instance.uiCanvas.Open(backpackQR);
                    };
                }
            }
        }

        /// <summary>
        /// Guests are turned away. Otherwise the camera panel is loaded once, opened when ready,
        /// and reused on later events.
        /// </summary>
        private void HandlePhotoEvent()
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                return;
            }

            if (_cameraShootPanel == null)
            {
                AsyncOperationHandle<GameObject> han = InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CameraShootPanel.prefab"));
                han.Completed += (obj) =>
                {
                    _cameraShootPanel = obj.Result;
                    Zion.Instance.uiCanvas.Open(_cameraShootPanel);
                };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_cameraShootPanel);
            }
        }

        /// <summary>
        /// Guests are turned away. The friend panel is stored in a static field, so it survives
        /// this instance.
        /// </summary>
        private void HandleFriendEvent()
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                return;
            }

            if (_friendPanel == null)
            {
                AsyncOperationHandle<GameObject> han = InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/FriendPanel.prefab"));
                han.Completed += (obj) =>
                {
                    _friendPanel = obj.Result;
                    Zion.Instance.uiCanvas.Open(_friendPanel);
                };
            }
            else
            {
                // Only a reused panel is refreshed with InitPanel before opening; a newly loaded
                // panel opens without that call.
                _friendPanel.GetXRComponent<FriendPanel>().InitPanel();
                Zion.Instance.uiCanvas.Open(_friendPanel);
            }
        }

        /// <summary>
        /// Guests are turned away. The album is loaded once; on reuse it is opened first and then
        /// InitShow refreshes its contents.
        /// </summary>
        private void HandlePhotoAlbumEvent()
        {
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic", 0f);
                return;
            }

            if (_photoAlbum == null)
            {
                AsyncOperationHandle<GameObject> han = InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/panel_PhotoAlbum.prefab"));
                han.Completed += (obj) =>
                {
                    _photoAlbum = obj.Result;
                    Zion.Instance.uiCanvas.Open(_photoAlbum);

                    Debug.Log("创建生成完毕");
                };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_photoAlbum);
                _photoAlbum.GetXRComponent<PhotoAlbum>().InitShow();
            }
        }

        /// <summary>
        /// Toggles radio playback through RadioManager, using the button passed to it in Start.
        /// </summary>
        private void HandleRadioEvent()
        {
            RadioManager.Instance.ChangePlayStatus(_radionBtn);
        }

        private void HandleMeetingEvent()
        {
            DllMain.GotoConferenceHall();
        }

        /// <summary>
        /// Only the HUD's platforms (RunningPlatform) show announcements; the message body is parsed
        /// once for its type and again as the full type.
        /// </summary>
        private void OnMarqueeMessage(IMessage rMessage)
        {
            if (DllMain.curPlatform == DllMain.RunningPlatform.Vive ||
                DllMain.curPlatform == DllMain.RunningPlatform.Pico ||
                DllMain.curPlatform == DllMain.RunningPlatform.Quest||
                DllMain.curPlatform == DllMain.RunningPlatform.PICO4
                )
            {
                // The message data must be a CoreEvent and its data a NotifyMsg, or these casts
                // throw.
                CoreEvent coreEvent = (CoreEvent)rMessage.Data;
                if (coreEvent.type == Baidu.VR.Zion.Internal.Message.CoreEventType.NOTIFY_MSG.ToString())
                {
                    NotifyMsg notifyMsg = (NotifyMsg)coreEvent.data;
                    if (!string.IsNullOrEmpty(notifyMsg.message))
                    {
                        // The JSON is first read as BasicMsg only to get its type, and then read
                        // again as the full message class for that type.
                        BasicMsg info = (BasicMsg)JsonConvert.DeserializeObject(notifyMsg.message, typeof(BasicMsg));
                        // photo_share messages are parsed but produce no marquee item.
                        if (info.type == "photo_share")
                        {
                            PhotoShareMsg shareMsg = (PhotoShareMsg)JsonConvert.DeserializeObject(notifyMsg.message, typeof(PhotoShareMsg));
                        }
                        else if (info.type == "map_activity")
                        {
                            MapActivityMsg shareMsg = (MapActivityMsg)JsonConvert.DeserializeObject(notifyMsg.message, typeof(MapActivityMsg));
                            // The description is shown when present, and the name is used when the
                            // description is null or empty. Each announcement gets a 10 second
                            // lifetime.
                            string content = string.IsNullOrEmpty(shareMsg.data.desc) ? shareMsg.data.name : shareMsg.data.desc;
                            CreateMarquee("最新公告", content, 10);
                        }
                    }
                }
            }
        }
    }
}

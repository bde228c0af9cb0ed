/*
 * Runs the in-app settings window: a settings tab (microphone, voice range, help and account
 * rows), a personal tab (coins, role name editing, a rotatable avatar preview) and, on the
 * headset, a status tab with clock, network and battery readouts. Start first binds widgets from
 * BaseMono.ExtralDatas for the current platform and then builds each tab. OnEnable and OnDisable
 * work as a pair: they take joystick operations out and put them back, and they start and stop the
 * status refresh and the mute countdown. Clicks arrive as event-name strings in OnUIEventListener,
 * which opens web views, dialogs and editors that load asynchronously. Name and look changes go
 * out as messages, and their results come back through OnInternalCoreEvent. That handler shares
 * the pending changeRoleName and the confirmed currentRoleName with the editing code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Baidu.VR;
using Baidu.VR.IME;
using Baidu.VR.Internal.Core.Utils;
using LitJson;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.Zion.Internal.UI;
using com.ootii.Messages;
using Hotfix.Custom.UI.BeginnerGuide;
using Hotfix.Standard.UI.Bracelet;
using Hotfix.Standard.UI.Role;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using AsyncOperation = UnityEngine.AsyncOperation;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Hotfix.Core;
using Message = Baidu.VR.Zion.Internal.Message;
using Global = Baidu.VR.Zion.Global;
using Hotfix.Standard.Core;

namespace Hotfix.Standard.UI.Settings
{
    /// <summary>
    /// Hosted on BaseMono. Platform branches compare DllMain.curPlatform against the four constants
    /// below and MixedReality.VRHEADSET_PLATFORM. Many fields are bound only on some platforms and
    /// stay null elsewhere, which is why later code guards them with ?. or null checks.
    /// </summary>
    class SettingsWindow : XRBehaviour
    {
        /// <summary>
        /// Platform ids compared with DllMain.curPlatform. In this class the A and B value of each
        /// pair always appear together in a check, so both members of a pair take the same
        /// branches.
        /// </summary>
        private const int MOBILE_PLATFORM_A = 2;
        private const int MOBILE_PLATFORM_B = 3;
        private const int DESKTOP_PLATFORM_A = 4;
        private const int DESKTOP_PLATFORM_B = 5;

        /// <summary>
        /// Set only by InitTabStatus, which runs only on the headset. Until it is set,
        /// UpdateTabStatus ends at once, so on desktops the status coroutine started in OnEnable
        /// returns immediately.
        /// </summary>
        private bool _initStatus;

        /// <summary>
        /// Handle of the UpdateTabStatus coroutine. It runs on CoroutineZion.Instance, not on this
        /// window, so it must be stopped explicitly through this handle in OnDisable.
        /// </summary>
        private Coroutine updateTabStatus;
        /// <summary>
        /// Pending name awaiting the server's answer, where empty means none. updateRoleName or the
        /// avatar store sets it; a failed rename or a successful ChangeRole clears it. Its
        /// emptiness on a successful ChangeRole tells OnInternalCoreEvent that the avatar was
        /// redone rather than renamed.
        /// </summary>
        private string changeRoleName;
        /// <summary>
        /// Name last confirmed for DllMain.roles[0]. A submitted name equal to it is treated as
        /// unchanged, and it is the fallback when neither a pending nor a redone name exists.
        /// </summary>
        private string currentRoleName;
        /// <summary>
        /// Handle of the WaitForUnmute countdown, stopped in OnDisable and before each restart in
        /// InitTabSetting or on a forbid event.
        /// </summary>
        private Coroutine waitForUnmute;

        private GameObject button_setting;
        private Toggle Toggle_Setting;
        private Image SettingImage;
        private GameObject button_mine;

        private Toggle Toggle_Mine;

        private Image MineImage;

        private GameObject tab_setting;
        private GameObject tab_mine;
        private GameObject tab_status;

        /// <summary>
        /// Headset status widgets, found under tab_status by child name. Each Image array holds
        /// alternative icons, and ShowImage keeps exactly one of them visible per refresh.
        /// </summary>
        private Text time;
        private Image[] wifi;
        private Text latency;
        private Image[] electric;
        private Text electricTxt;
        private Image[] leftHandElectric;
        private Image[] rightHandElectric;

        private GameObject Toggle_Setting_Selected;
        private GameObject Toggle_Setting_UnSelected;
        private GameObject Toggle_Mine_Seleceted;
        private GameObject Toggle_Mine_UnSeleceted;

        /// <summary>
        /// The microphone row and its two buttons are bound only on the headset and desktops. One
        /// button is visible at a time, and clicking it swaps to the other.
        /// </summary>
        private Transform Micophone;

        private Button Micophone_Toggle_Enabled;
        private Button Micophone_Toggle_Disabled;
        private Text Micophone_Forbid;

        /// <summary>
        /// Voice range row. The slider value is the stored range divided by rangeMax, and moving
        /// the slider sends value times rangeMax back to ClientManager.
        /// </summary>
        private Transform VoiceRange;
        private Slider VoiceRange_Slider;
        /// <summary>
        /// Three icon states for the voice range, picked by SetVoiceIcon from the slider value.
        /// </summary>
        private Image[] VoiceRange_Icon;
        private Text VoiceRange_Text;
        private Text VoiceRange_Tips;

        /// <summary>
        /// Rows of the settings tab. InitItemShow hides some of them per platform, and
        /// InitTabSettingTitle writes each row's Title child.
        /// </summary>
        private Transform Course;
        private Transform Protocol;
        private Transform Privacy;
        private Transform Feedback;
        private Transform ExitLogin;
        private Transform ExitApplication;
        private Transform Upgrade;
        private Transform LogoutAccount;
        private Transform AboutUs;

        /// <summary>
        /// Bound only on mobile, and from the ChangeNameTips entry rather than an entry of its own.
        /// </summary>
        private Transform MyAccount;

        /// <summary>
        /// Bound only on mobile. On cloud phones its label is dimmed by InitItemShow.
        /// </summary>
        private GameObject RedoAvatarBtn;

        /// <summary>
        /// Button whose Text child shows the current role name. Clicking it opens the name editor,
        /// and it is hidden for as long as editing lasts.
        /// </summary>
        private Button Editor;

        // 角色编辑
        private Button EditorRole;

        /// <summary>
        /// Holder of the name input. Only one input type is read from it per platform: VrInputField
        /// on the headset and a standard InputField elsewhere.
        /// </summary>
        private GameObject NameInputField;

        private VrInputField vrInputField;

        private InputField mobileInputField;

        /// <summary>
        /// On mobile and desktops this shows the avatar's render texture. Its drag handler rotates
        /// the preview model on every platform that has it.
        /// </summary>
        private RawImage RoleImage;
        private UIDragHandler RoleImageDragHandler;

        private Text CoinNum;

        /// <summary>
        /// Error line of the name editor. It is cleared on success and on opening the editor, and
        /// it is filled from CreateName or localized error codes.
        /// </summary>
        private Text Tips;

        private Button Clear;

        private Button Confirm;

        /// <summary>
        /// Editing frame, bound on mobile and desktops only and toggled by ShowChangeName.
        /// </summary>
        private GameObject ChangeName;

        /// <summary>
        /// Parent of the avatar model on the headset and desktops. It is hidden while the
        /// redo-avatar tip is open and shown again when the tip closes.
        /// </summary>
        public GameObject Role;

        public Text AppealidText;

        public Text SettingsTitleText;

        private Transform AccountManager;

        /// <summary>
        /// Confirmation tip for redoing the avatar. Opening it hides Role; closing or confirming it
        /// brings Role back or hides the window.
        /// </summary>
        private Transform redoAvatarTips;

        /// <summary>
        /// On mobile this is an object from ExtralDatas. On desktops the RedoAvatar event replaces
        /// it with a freshly instantiated prefab.
        /// </summary>
        public GameObject redoBG;

        /// <summary>
        /// Last web view of each kind. Protocol, Privacy, Feedback and GiftCenter each destroy the
        /// previous instance before requesting a new one; closing a view only closes it on the
        /// canvas.
        /// </summary>
        private GameObject protocolWindow;

        private GameObject privacyWindow;

        private GameObject feedbackWindow;
        private GameObject giftCenterWindow;


        /// <summary>
        /// Built on first use from CreateName.createNameRegex and then reused for every later
        /// submission.
        /// </summary>
        private Regex mRegular;

        /// <summary>
        /// Toast for name results. It comes from Ex_ChangeNameTips on mobile and from
        /// ChangeNameTips on the headset and desktops.
        /// </summary>
        public GameObject changeNameTips;


        /// <summary>
        /// Preview avatar instance, created by OnModelLoadComplete. It is destroyed in OnDestroy or
        /// when a redone avatar is reloaded in its place.
        /// </summary>
        public AvatarModel curAvatarModel { private set; get; }

        /// <summary>
        /// On the first show this runs before Start, while most references are still null, which is
        /// why each one is null-checked or null-conditional here.
        /// </summary>
        public override void OnEnable()
        {
            Debug.LogWarning("[Zion]SettingsWindow OnEnable");

            // Mobile and desktops: screen drag detection and direct buttons are removed from the
            // player's joystick operation set while the window is shown. OnDisable adds the same
            // two back, so the two methods must stay paired.
            if (Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>() != null)
            {
                if (DllMain.curPlatform == MOBILE_PLATFORM_A ||
                    DllMain.curPlatform == MOBILE_PLATFORM_B ||
                    DllMain.curPlatform == DESKTOP_PLATFORM_A ||
                    DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>().opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.ScreenDragDetection);
                    Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>().opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.DirectButton);
                }
            }


            // Headset and desktops (whose OnDisable stops them): the mic state, the status refresh
            // and the mute countdown are restarted on every show.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                SetMicophoneToggle();
                updateTabStatus = CoroutineZion.Instance.StartCoroutine(UpdateTabStatus());

                // A positive unForbidTime means the user is still muted. The countdown label is
                // shown and ticks down from that value once a second.
                if (ClientManager.Instance.unForbidTime > 0)
                {
                    waitForUnmute = CoroutineZion.Instance.StartCoroutine(WaitForUnmute(ClientManager.Instance.unForbidTime));
                }

                //关掉红点
                if (redoAvatarTips != null && redoAvatarTips.gameObject.activeSelf)
                {
                    redoAvatarTips.gameObject.SetActive(false);
                    Role?.gameObject.SetActive(true);
                }
            }


            // Coins are refreshed on each show. On the first call CoinNum is not bound yet, and
            // InitTabMine fills it instead.
            if (CoinNum)
            {
                CoinNum.text = ClientManager.Instance.coinXirang.ToString();
            }
            // The gift center panel is hidden on every show and every hide, so it never reappears
            // by itself when the window is reopened.
            HiddenGiftCentorPanel();
            MessageDispatcher.SendMessage(Message.Type.ReceiveNewGiftBear.ToString(), 0.0f);
        }

        public override void OnDisable()
        {
            Debug.LogWarning("[Zion]SettingsWindow OnDisable");
            // Mirrors OnEnable: the joystick operations removed there are restored on the same
            // platforms.
            if (Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>() != null)
            {
                if (DllMain.curPlatform == MOBILE_PLATFORM_A ||
                    DllMain.curPlatform == MOBILE_PLATFORM_B ||
                    DllMain.curPlatform == DESKTOP_PLATFORM_A ||
                    DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>().opSet.Add(PlayerJoystickController.UserInteractionOperationSet.ScreenDragDetection);
                    Singleton2<Player>.Instance.GetComponent<PlayerJoystickController>().opSet.Add(PlayerJoystickController.UserInteractionOperationSet.DirectButton);
                }
            }

            // The coroutines run on CoroutineZion and would keep running while the window is
            // hidden, so they are stopped here on the same platforms that start them.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                // 协程停止
                if (updateTabStatus != null)
                {
                    CoroutineZion.Instance.StopCoroutine(updateTabStatus);
                }

                if (waitForUnmute != null)
                {
                    CoroutineZion.Instance.StopCoroutine(waitForUnmute);
                }
            }
            HiddenGiftCentorPanel();
        }


        /// <summary>
        /// Undoes what Start set up: the drag callback, the preview model, both message listeners
        /// and the slider listener.
        /// </summary>
        public override void OnDestroy()
        {
            if (RoleImageDragHandler != null)
            {
                RoleImageDragHandler.onDrag -= ModelImageOnDrag;
            }

            if (curAvatarModel != null)
            {
                Destroy(curAvatarModel.BaseMono.gameObject);
            }

            RemoveListener();

            if (VoiceRange_Slider)
            {
                this.VoiceRange_Slider.onValueChanged.RemoveListener(OnValueChanged);
            }
        }

        /// <summary>
        /// Top of the voice range. For example, a stored range of 4 puts the slider at 0.4, and a
        /// slider at 0.7 sends a range of 7.
        /// </summary>
        private float rangeMax = 10;

        /// <summary>
        /// Order matters. Listeners go first so name and role answers are caught. InitExtralDatas
        /// must bind every reference before the Init* calls read them, and InitTabStatus needs
        /// tab_status from it.
        /// </summary>
        public override void Start()
        {
            AddListener();

            InitExtralDatas();

            InitTabs();
            InitTabSetting();
            InitTabMine();
            InitTabStatus();
            InitItemShow();

            // RedoAvatar component on the same object, used later by the RedoAvatar event to start
            // role recreation.
            redoAvatar = BaseMono.gameObject.GetXRComponent<RedoAvatar>();

            // The window opens on the settings tab with the Mine toggle off.
            this.Toggle_Setting.isOn = true;
            this.Toggle_Setting.Select();

            this.Toggle_Mine.isOn = false;

            // Guests get no exit-login row. Update repeats this check every frame so the row
            // follows later changes of guest state.
            if (GuestLogic.NeedGuestLogic)
            {
                ExitLogin.gameObject.SetActive(false);
            }
            else
            {
                ExitLogin.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reads every widget from BaseMono.ExtralDatas by index. Entries that exist only in some
        /// platforms' prefabs are read only on those platforms, and the matching fields stay null
        /// elsewhere.
        /// </summary>
        private void InitExtralDatas()
        {
            button_setting = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.button_setting].parama.gameObject;
            button_mine = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.button_mine].parama.gameObject;

            tab_setting = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_setting].parama.gameObject;
            tab_mine = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_mine].parama.gameObject;
            // The status tab exists only on the headset.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
            {
                tab_status = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_watch].parama.gameObject;
            }

            Toggle_Setting_Selected = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Toggle_Setting_Selected].parama.gameObject;
            Toggle_Setting_UnSelected = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Toggle_Setting_UnSelected].parama.gameObject;
            Toggle_Mine_Seleceted = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Toggle_Mine_Seleceted].parama.gameObject;
            Toggle_Mine_UnSeleceted = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Toggle_Mine_UnSeleceted].parama.gameObject;

            // The microphone row is bound on the headset and desktops only; mobile has none.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                Micophone = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Micophone].parama.gameObject.transform;
                Micophone_Toggle_Enabled = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Micophone_Toggle_Enabled].parama.gameObject.GetComponent<Button>();
                Micophone_Toggle_Disabled = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Micophone_Toggle_Disabled].parama.gameObject.GetComponent<Button>();
                Micophone_Forbid = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Micophone_Forbid].parama.gameObject.GetComponent<Text>();
            }

            VoiceRange = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.VoiceRange].parama.gameObject.transform;
            VoiceRange_Slider = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.VoiceRange_Slider].parama.gameObject.GetComponent<Slider>();
            VoiceRange_Text = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.VoiceRange_Text].parama.gameObject.GetComponent<Text>();
            VoiceRange_Tips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.VoiceRange_Tips].parama.gameObject.GetComponent<Text>();

            Course = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Course].parama.gameObject.transform;
            Protocol = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Protocol].parama.gameObject.transform;
            Privacy = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Privacy].parama.gameObject.transform;
            Feedback = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Feedback].parama.gameObject.transform;
            ExitLogin = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ExitLogin].parama.gameObject.transform;
            ExitApplication = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ExitApplication].parama.gameObject.transform;

            Editor = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Editor].parama.gameObject.GetComponent<Button>();

            EditorRole = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.EditorRole].parama.gameObject.GetComponent<Button>();

            NameInputField = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.NameInputField].parama.gameObject;

            RoleImage = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.RoleImage].parama.gameObject.GetComponent<RawImage>();
            // The image stays hidden until RefreshRoleImage has produced a rendered texture for
            // it.
            RoleImage.enabled = false;

            CoinNum = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.CoinNum].parama.gameObject.GetComponent<Text>();

            Tips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Tips].parama.gameObject.GetComponent<Text>();
            Clear = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Clear].parama.gameObject.GetComponent<Button>();

            Upgrade = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Upgrade].parama.gameObject.transform;

            AppealidText = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.AppealidText].parama.gameObject.GetComponent<Text>();
            SettingsTitleText = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.SettingsTitleText].parama.gameObject.GetComponent<Text>();

            // Mobile: confirm button, editing frame, the name toast from its own entry and the
            // redo button.
            if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
            {
                Confirm = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Confirm].parama.gameObject.GetComponent<Button>();
                ChangeName = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ChangeName].parama.gameObject;
                changeNameTips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Ex_ChangeNameTips].parama.gameObject;
                RedoAvatarBtn = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Redoavatarbtn].parama.gameObject;
            }

            // Desktops also have an editing frame. Confirm, Role and the remaining fields come
            // from the next block.
            if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                ChangeName = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ChangeName].parama.gameObject;
            }

            // Headset and desktops: Confirm starts hidden and is shown again by
            // ShowChangeName(true) or, on the headset, by the Editor click.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                Confirm = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Confirm].parama.gameObject.GetComponent<Button>();
                Role = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Role].parama.gameObject;
                redoAvatarTips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.RedoAvatarTips].parama.gameObject.transform;

                // Used by the RedoAvatar event to hide this window without deactivating it.
                canvasGroup = BaseMono.GetComponent<CanvasGroup>();

                LogoutAccount = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.LogoutAccount].parama.gameObject.transform;
                AboutUs = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.AboutUs].parama.gameObject.transform;
                changeNameTips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ChangeNameTips].parama.gameObject;
                Confirm.gameObject.SetActive(false);
            }

            // Mobile: AboutUs comes from the VR_AboutUs entry, and MyAccount shares the
            // ChangeNameTips entry.
            if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
            {
                AccountManager = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.Ex_Accountmanager].parama.gameObject
                    .transform;

                redoAvatarTips = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.RedoAvatarTips].parama.gameObject.transform;
                redoBG = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.RedoAvatarBG].parama.gameObject;

                AboutUs = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.VR_AboutUs].parama.gameObject.transform;
                MyAccount = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.ChangeNameTips].parama.gameObject.transform;

            }
        }

        /// <summary>
        /// Caches each tab button's Toggle and Image.
        /// </summary>
        private void InitTabs()
        {
            this.Toggle_Setting = button_setting.GetComponent<Toggle>();
            this.Toggle_Mine = button_mine.GetComponent<Toggle>();

            this.SettingImage = button_setting.GetComponent<Image>();
            this.MineImage = button_mine.GetComponent<Image>();

            Toggle_Setting.onValueChanged.AddListener((bool isOn) =>
            {
            });
            Toggle_Mine.onValueChanged.AddListener((bool isOn) =>
            {
            });
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void InitTabSetting()
        {
            // Without a settings tab, the microphone, countdown, voice range and titles are all
            // left unset.
            if (tab_setting == null)
            {
                return;
            }

            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                // The countdown label starts hidden, and WaitForUnmute shows it again if a mute is
                // still running.
                Micophone_Forbid?.gameObject.SetActive(false);
                // Any running countdown is stopped before a new one starts, so two countdowns
                // never write the label at once.
                if (waitForUnmute != null)
                {
                    CoroutineZion.Instance.StopCoroutine(waitForUnmute);
                    waitForUnmute = null;
                }

                if (ClientManager.Instance.unForbidTime > 0)
                {
                    waitForUnmute = CoroutineZion.Instance.StartCoroutine(WaitForUnmute(ClientManager.Instance.unForbidTime));
                }

                // Clicking the visible button hides it, shows the other one and sets the
                // microphone to match. While chat is forbidden, clicks change nothing.
                Micophone_Toggle_Disabled.onClick.AddListener(() =>
                {
                    if (ClientManager.Instance.ChatForbid)
                    {
                        return;
                    }
                    this.Micophone_Toggle_Disabled.gameObject.SetActive(false);
                    this.Micophone_Toggle_Enabled.gameObject.SetActive(true);
                    ClientManager.Instance.SetMicrophoneEnable(true);
                });
                Micophone_Toggle_Enabled.onClick.AddListener(() =>
                {
                    if (ClientManager.Instance.ChatForbid)
                    {
                        return;
                    }
                    this.Micophone_Toggle_Disabled.gameObject.SetActive(true);
                    this.Micophone_Toggle_Enabled.gameObject.SetActive(false);
                    ClientManager.Instance.SetMicrophoneEnable(false);
                });

                // Makes the buttons reflect the current microphone and forbid state right away.
                SetMicophoneToggle();
            }


            // Icons come from the slider's Icon child, inactive ones included, in hierarchy order.
            // Indexes 0 to 2 map to SetVoiceIcon's low, middle and high ranges.
            this.VoiceRange_Icon = VoiceRange_Slider.transform.Find("Icon").gameObject.GetComponentsInChildren<Image>(true);
            // The listener is attached before the value is set. Setting a different value
            // therefore runs OnValueChanged, which writes the label and sends the range back.
            // SetVoiceIcon is still called directly for the case where the value does not change
            // and no event fires.
            this.VoiceRange_Slider.onValueChanged.AddListener(OnValueChanged);
            this.VoiceRange_Slider.value = ClientManager.Instance.GetVoiceRange() / rangeMax;
            SetVoiceIcon(this.VoiceRange_Slider.value);

            VoiceRange_Tips.text = Lang.Instance.FormatString("settings_tips");

            InitTabSettingTitle();
        }

        /// <summary>
        /// 更新角色名称
        /// </summary>
        /// <param name="newRoleName"></param>
        private void updateRoleName(string newRoleName)
        {
            if (mRegular == null)
            {
                mRegular = new Regex(CreateName.createNameRegex);
            }

            // Empty or unchanged input closes the editor without sending a request. For example,
            // submitting "abc" while the current name is "abc" only shows the unchanged toast.
            if (string.IsNullOrEmpty(newRoleName) || newRoleName.Equals(currentRoleName))
            {
                ShowChangeName(false);
                changeRoleName = "";

                ChangeNameTips("未修改");
                return;
            }

            // A name that fails the pattern keeps the editor open with the rule text and drops any
            // pending name.
            if (!mRegular.IsMatch(newRoleName))
            {
                Tips.text = CreateName.createNameTips;
                changeRoleName = "";
                return;
            }
            // The pending name is kept so OnInternalCoreEvent can send it on in
            // RoleLightChangeAvatar once the rename answer is OP_DONE.
            changeRoleName = newRoleName;

            Tips.text = "";

            MessageDispatcher.SendMessageData(Message.Type.RoleLightChangeName.ToString(), changeRoleName);
            // The success toast appears as soon as the request is sent; server errors show later
            // in Tips.
            ChangeNameTips("名称修改成功");
        }

        /// <summary>
        /// 名称提示
        /// </summary>
        /// <param name="content"></param>
        private void ChangeNameTips(string content)
        {
            // Writes the first Text under the toast, inactive ones included, shows the toast and
            // schedules CloseChangeNameTips to hide it.
            changeNameTips.transform.GetComponentInChildren<Text>(true).text = content;
            changeNameTips.gameObject.SetActive(true);
            CoroutineZion.Instance.StartCoroutine(CloseChangeNameTips());
        }

        /// <summary>
        /// 关闭名称提示
        /// </summary>
        /// <returns></returns>
        IEnumerator CloseChangeNameTips()
        {
            // Hides the toast after 2 seconds of scaled game time.
            yield return new WaitForSeconds(2.0f);
            changeNameTips.gameObject.SetActive(false);
        }

        /// <summary>
        /// 我的
        /// </summary>
        private void InitTabMine()
        {
            // Fills the personal tab: the coin count, the appeal number line, the name input for
            // this platform, the editing buttons, and an async load of the role's avatar model.
            CoinNum.text = ClientManager.Instance.coinXirang.ToString();
            // GetNAppealNO reports success through its return value. Without a number the line is
            // left empty.
            if (GlobalData.Instance.Me.GetNAppealNO(out long uuid))
            {
                AppealidText.text = string.Format("希壤{0}号探险者", uuid.ToString());
            }
            else
            {
                AppealidText.text = "";
            }

            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
            {
                vrInputField = NameInputField.GetComponent<VrInputField>();
            }
            else if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                mobileInputField = NameInputField.GetComponent<InputField>();
                // Names are capped at 15 characters on mobile and desktops; the headset field gets
                // no limit here.
                mobileInputField.characterLimit = 15;
            }

            // The drag handler is added at runtime, and OnDestroy removes its callback again.
            RoleImageDragHandler = RoleImage.gameObject.AddComponent<UIDragHandler>();
            RoleImageDragHandler.onDrag += ModelImageOnDrag;

            this.Tips.text = "";

            if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B || DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
            {
                // Confirm submits through submitChangeName, the same path that Enter uses on
                // desktops.
                Confirm?.onClick.AddListener(() =>
                {
                    submitChangeName();
                });
            }

            Editor.onClick.AddListener(() =>
            {
                // Guests are stopped with StopGusetLogic. Others get the input prefilled with the
                // current label and focused.
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                    return;
                }

                this.Tips.text = "";

                if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
                {
                    vrInputField.text = Editor.transform.Find("Text").gameObject.GetComponent<Text>().text;
                    vrInputField.gameObject.SetActive(true);
                    Confirm.gameObject.SetActive(true);
                    vrInputField.ActivateInputField();
                }
                else if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    mobileInputField.text = Editor.transform.Find("Text").gameObject.GetComponent<Text>().text;
                    mobileInputField.gameObject.SetActive(true);
                    mobileInputField.ActivateInputField();
                }
                ShowChangeName(true);
            });

            // Clears whichever input field this platform has; the other one is null.
            Clear.onClick.AddListener(() =>
            {
                if (vrInputField)
                {
                    this.vrInputField.text = "";
                }

                if (mobileInputField)
                {
                    this.mobileInputField.text = "";
                }
            });

            // The first role is the player's. Its name becomes both the Editor label and
            // currentRoleName.
            if (DllMain.roles != null && DllMain.roles.Length > 0)
            {
                Editor.GetComponentInChildren<Text>(true).text = currentRoleName = DllMain.roles[0].name;
            }

            ShowChangeName(false);

            // 操作avatar
            if (DllMain.roles != null && DllMain.roles.Length > 0)
            {
                // The model name is derived from roles[0].staticid. Resources.LoadAsync completes
                // later, and OnModelLoadComplete then places the instance.
                Debug.Log("创建模型" + AvatarModelManager.GetModelName((int)DllMain.roles[0].staticid));
                UnityEngine.Resources.LoadAsync<GameObject>(AvatarModelManager.GetModelName((int)DllMain.roles[0].staticid)).completed += OnModelLoadComplete;
            }
        }

        private void InitTabStatus()
        {
            // Headset only, because tab_status is bound only there.
            if (DllMain.curPlatform != MixedReality.VRHEADSET_PLATFORM)
            {
                return;
            }

            // Each status widget is found by child name under tab_status; the Image arrays include
            // inactive icons.
            this.time = tab_status.transform.Find("Time").GetComponent<Text>();
            this.wifi = tab_status.transform.Find("Wifi").GetComponentsInChildren<Image>(true);
            this.latency = tab_status.transform.Find("Latency").GetComponent<Text>();
            this.electric = tab_status.transform.Find("Electric").GetComponentsInChildren<Image>(true);
            this.electricTxt = tab_status.transform.Find("ElectricTxt").GetComponent<Text>();
            this.leftHandElectric = tab_status.transform.Find("LeftHandElectric").GetComponentsInChildren<Image>(true);
            this.rightHandElectric = tab_status.transform.Find("RightHandElectric").GetComponentsInChildren<Image>(true);

            // OnEnable ran before this, when the refresh still exited at once: start it again now.
            _initStatus = true;
            updateTabStatus = CoroutineZion.Instance.StartCoroutine(UpdateTabStatus());
        }

        private void InitItemShow()
        {
            // The headset hides exit, feedback, course, microphone and upgrade; desktops hide
            // feedback and upgrade.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
            {
                this.ExitApplication.gameObject.SetActive(false);
                this.Feedback.gameObject.SetActive(false);
                this.Course.gameObject.SetActive(false);
                this.Micophone.gameObject.SetActive(false);
                this.Upgrade.gameObject.SetActive(false);
            }
            else if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                this.Feedback.gameObject.SetActive(false);
                this.Upgrade.gameObject.SetActive(false);
            }
            else
            {
                // 本地协议和隐私屏蔽掉，使用flutter的
                this.Protocol.gameObject.SetActive(false);
                this.Privacy.gameObject.SetActive(false);

                this.Feedback.gameObject.SetActive(false);
                this.AccountManager.gameObject.SetActive(false);
                this.ExitApplication.gameObject.SetActive(true);
                this.Upgrade.gameObject.SetActive(false);

                this.MyAccount.gameObject.SetActive(true);

                // On cloud phones the exit row is hidden. The redo label's color becomes white
                // times 0.5, that is (0.5, 0.5, 0.5, 0.5), so its alpha is halved too.
                // Open_RedoAvatar also does nothing on cloud phones.
                if (ClientManager.Instance.CloudPhone)
                {
                    this.ExitApplication.gameObject.SetActive(false);
                    this.RedoAvatarBtn.GetComponentInChildren<Text>().color = Color.white * 0.5f;
                }
            }
        }

        /// <summary>
        /// 选中某个标签
        /// </summary>
        public void ShowTab(int tab)
        {
            // Tab 1 shows settings and any other value shows Mine. References and the title are
            // read again from ExtralDatas on each call, so this does not depend on Start having
            // run.
            if (tab == 1) // tab_setting
            {
                tab_setting = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_setting].parama.gameObject;
                tab_mine = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_mine].parama.gameObject;
                SettingsTitleText = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.SettingsTitleText].parama.gameObject.GetComponent<Text>();
                SettingsTitleText.text = Lang.Instance.FormatString("settings_title_text");
                tab_setting.gameObject.SetActive(true);
                tab_mine.gameObject.SetActive(false);
            }
            else // tab_mine
            {
                tab_setting = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_setting].parama.gameObject;
                tab_mine = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.tab_mine].parama.gameObject;
                SettingsTitleText = BaseMono.ExtralDatas[ExtralDatas_SettingsWindow.SettingsTitleText].parama.gameObject.GetComponent<Text>();
                SettingsTitleText.text = Lang.Instance.FormatString("settings_title_image_text");
                tab_mine.gameObject.SetActive(true);
                tab_setting.gameObject.SetActive(false);
            }
        }

        public void ShowChangeName(bool show)
        {
            // true switches to editing: the Editor label hides, and the tips, clear, confirm,
            // frame and input show. false reverses all of it. Fields bound only on some platforms
            // are null-conditional.
            this.Editor.gameObject.SetActive(!show);
            this.Tips.gameObject.SetActive(show);
            this.Clear.gameObject.SetActive(show);
            this.Confirm?.gameObject.SetActive(show);
            this.ChangeName?.gameObject.SetActive(show);
            this.vrInputField?.gameObject.SetActive(show);
            this.mobileInputField?.gameObject.SetActive(show);
        }

        public IEnumerator UpdateTabStatus()
        {
            // Only the headset sets _initStatus, so everywhere else this coroutine ends on its
            // first step.
            if (!_initStatus)
            {
                yield break;
            }

            while (true)
            {
                // A battery level q between 0 and 1 becomes icon 1 to 5. q=1.0 gives
                // (int)4.995+1=5, q=0.5 gives (int)2.495+1=3, and q=0.0 gives (int)-0.005+1=1,
                // because the cast truncates toward zero. The 0.001 keeps a full battery at 5.
                int EQuantity = (int)((ZionDeviceInterface.Instance.GetDeviceElectricQuantity() - 0.001) * 5) + 1;

                // A clock with both parts zero-padded, for example 9:05 shows as "09:05".
                this.time.text = string.Format("{0:D2}:{1:D2}", DateTime.Now.Hour, DateTime.Now.Minute);

                int Latency = (int)ClientManager.Instance.Latency;
                int NetStatus = 0;
                NetworkReachability net = ZionDeviceInterface.Instance.CheckNet();
                // Only a local-area connection counts. Latency up to 100 ms gives 3 bars, up to
                // 300 ms gives 2, and anything more gives 1; for example, 250 ms shows 2 bars and
                // "250ms". Other connections show icon 0 and "-- ms".
                if (net != NetworkReachability.NotReachable && net == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    if (Latency <= 100)
                    {
                        NetStatus = 3;
                    }
                    else if (Latency <= 300)
                    {
                        NetStatus = 2;
                    }
                    else
                    {
                        NetStatus = 1;
                    }
                    this.latency.text = string.Format("{0:D}ms", Latency);
                }
                else
                {
                    NetStatus = 0;
                    this.latency.text = "-- ms";
                }

                ShowImage(this.wifi, NetStatus);

                // While charging, icon 0 replaces the level icon.
                if (ZionDeviceInterface.Instance.DeviceIsCharging())
                {
                    ShowImage(this.electric, 0);
                }
                else
                {
                    ShowImage(this.electric, EQuantity);
                }
                // The percentage is truncated, so a level of 0.456 shows "45%".
                electricTxt.text = string.Format("{0:D}%", (int)(ZionDeviceInterface.Instance.GetDeviceElectricQuantity() * 100));

                // Hand controllers 0 and 1 feed the left and right icons. Values above 4 are shown
                // as icon 4.
                int left = ZionDeviceInterface.Instance.GetHandElectricQuantity(0);
                int right = ZionDeviceInterface.Instance.GetHandElectricQuantity(1);
                ShowImage(this.leftHandElectric, left > 4 ? 4 : left);
                ShowImage(this.rightHandElectric, right > 4 ? 4 : right);

                // Refreshes once a second until OnDisable stops the coroutine.
                yield return new WaitForSeconds(1.0f);
            }
        }

        private void InitTabSettingTitle()
        {
            // Localized titles for each row. Rows that are null on this platform are skipped by
            // SetTitle.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A ||
                DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                SetTitle(this.Micophone, Lang.Instance.FormatString("settings_micophone"));
            }

            SetTitle(this.VoiceRange, Lang.Instance.FormatString("settings_voiceRange"));
            SetTitle(this.Course, Lang.Instance.FormatString("settings_course"));
            SetTitle(this.Protocol, Lang.Instance.FormatString("settings_protocol"));
            SetTitle(this.Privacy, Lang.Instance.FormatString("settings_privacy"));
            SetTitle(this.Feedback, Lang.Instance.FormatString("settings_feedback"));
            SetTitle(this.ExitLogin, Lang.Instance.FormatString("settings_exitLogin"));
            SetTitle(this.ExitApplication, Lang.Instance.FormatString("settings_exitApplication"));
            SetTitle(this.Upgrade, Lang.Instance.FormatString("settings_upgrade"));
            SetTitle(this.LogoutAccount, Lang.Instance.FormatString("settings_logoutAccount"));

            if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
            {
                SetTitle(this.AccountManager, Lang.Instance.FormatString("settings_accountManager"));
            }

            SetTitle(this.AboutUs, Lang.Instance.FormatString("settings_AboutUs"));
        }

        private void SetTitle(Transform parent, string text)
        {
            // Every step tolerates a missing piece: without the row, its Title child or its Text
            // component, nothing is changed.
            Transform transform = null;
            Text title = null;

            if (parent)
            {
                transform = parent.Find("Title");
                if (transform)
                {
                    title = transform.GetComponent<Text>();
                    if (title)
                    {
                        title.text = text;
                    }
                }
            }
        }

        private void ShowImage(Image[] arr, int index)
        {
            // Logs a negative index or one above the array length.
            if (index < 0 || index > arr.Length)
            {
                Debug.LogError("[Zion] SettingsWindow ShowImage Error index:" + index);
            }

            // Keeps only arr[index] active and deactivates every other entry. An index outside 0
            // to arr.Length-1 leaves all of them hidden.
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i].gameObject.SetActive(i == index);
            }
        }

        void OnValueChanged(float value)
        {
            // A value of 1 shows "10". Below that the label is ceil(value*9): 0 gives 0, 0.05
            // gives 1 (ceil 0.45), 0.5 gives 5 (ceil 4.5), and 0.95 gives 9 (ceil 8.55).
            this.VoiceRange_Text.text = Lang.Instance.FormatString("settings_range", new string[1]
            {
                value >= 1 ? ((int)rangeMax).ToString() : Mathf.CeilToInt(value * (rangeMax - 1)).ToString()
            });
            SetVoiceIcon(value);

            try
            {
                // The range sent is value times rangeMax, for example 0.5 gives 5. Any exception
                // from ClientManager is dropped, so the label and icon still update.
                ClientManager.Instance.SetVoiceRange(value * rangeMax);
            }
            catch (Exception)
            {
            }
        }

        private void SetVoiceIcon(float value)
        {
            // Below 0.1 shows icon 0, from 0.1 to below 0.5 shows icon 1, and 0.5 or more shows
            // icon 2.
            if (value < 0.1f)
            {
                ShowImage(this.VoiceRange_Icon, 0);
            }
            else if (value < 0.5f)
            {
                ShowImage(this.VoiceRange_Icon, 1);
            }
            else
            {
                ShowImage(this.VoiceRange_Icon, 2);
            }
        }

        /// <summary>
        /// 事件触发入口
        /// </summary>
        /// <param name="EventType"></param>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            Debug.Log("SettingsWindow::OnUIEventListener EventType:" + EventType);

            // Hover makes the target's Image opaque white, and Exit makes it fully transparent.
            if (EventType == "Hover")
            {
                Image image = go.GetComponent<Image>();
                if (image)
                {
                    image.color = new Color(1, 1, 1, 1);
                }
            }
            else if (EventType == "Exit")
            {
                Image image = go.GetComponent<Image>();
                if (image)
                {
                    image.color = new Color(1, 1, 1, 0);
                }
            }
            else if (EventType == "Course")
            {
                // The guide is looked up by its instantiated name, so a click while a guide exists
                // opens no second one.
                if (!GameObject.Find("BeginnerGuideWindow2(Clone)"))
                {
                    InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/BeginnerGuideWindow2.prefab"), null, false, true).
                    Completed += obj =>
                    {
                        var ao = obj.Result;
                        // On each platform the guide opens, this window closes, and the guide
                        // closes and is destroyed when it completes. Only the headset guide's skip
                        // label is changed.
                        if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
                        {
                            BeginnerGuideVR cbComponent = ao.GetXRComponent<BeginnerGuideVR>();
                            cbComponent.SkipButtonText.text = "关闭";
                            Zion.Instance.uiCanvas.Open(ao);
                            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                            cbComponent.onComplete += () =>
                            {
                                Zion.Instance.uiCanvas.Close(ao);
                                GameObject.Destroy(ao);
                            };
                        }
                        else if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
                        {
                            BeginnerGuideMobile mobileGuide = ao.GetXRComponent<BeginnerGuideMobile>();
                            Zion.Instance.uiCanvas.Open(ao);
                            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                            mobileGuide.onComplete += () =>
                            {
                                Zion.Instance.uiCanvas.Close(ao);
                                GameObject.Destroy(ao);
                            };
                        }
                        else if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
                        {
                            BeginnerGuidePC pcGuide = ao.GetXRComponent<BeginnerGuidePC>();

                            Zion.Instance.uiCanvas.Open(ao);
                            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                            pcGuide.onComplete += () =>
                            {
                                Zion.Instance.uiCanvas.Close(ao);
                                GameObject.Destroy(ao);
                            };
                        }
                    };
                }
            }
            else if (EventType == "Protocol")
            {
                // Any earlier protocol view is destroyed first. When EnterFlutter returns true the
                // handler returns without creating a local view.
                if (protocolWindow != null)
                {
                    Destroy(protocolWindow);
                }

                if (DllMain.EnterFlutter(DllMain.flutterGotoMine))
                {
                    return false;
                }

                InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ProtocolWebView.prefab"), null, false,
                    true).Completed += obj =>
                {
                    protocolWindow = obj.Result;
                    CommonWebView protocolWebView = protocolWindow.GetComponent<CommonWebView>();
                    protocolWebView.LoadUrl("https://portal.example/s/agreement");
                    Zion.Instance.uiCanvas.Open(protocolWindow);
                    // Close only closes the view on the canvas. The instance stays until the next
                    // Protocol click destroys it.
                    protocolWebView.closeClickEvent += () =>
                    {
                        Zion.Instance.uiCanvas.Close(protocolWindow);
                    };
                };
            }
            else if (EventType == "Privacy")
            {
                // Like Protocol, but this window is deactivated while the view shows and
                // reactivated on close. That runs OnDisable and then OnEnable, so joystick
                // operations and coroutines are restored and restarted around the view.
                if (privacyWindow != null)
                {
                    Destroy(privacyWindow);
                }

                if (DllMain.EnterFlutter(DllMain.flutterGotoMine))
                {
                    return false;
                }

                InternalAddressable.InstantiateAsync(
                    Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ProtocolWebView.prefab"), null, false, true).
                    Completed += obj =>
                    {
                        privacyWindow = obj.Result;
                        CommonWebView webView = privacyWindow.GetComponent<CommonWebView>();
                        webView.LoadUrl("https://portal.example/s/privacy");
                        Zion.Instance.uiCanvas.Open(privacyWindow);
                        webView.closeClickEvent += () =>
                        {
                            Zion.Instance.uiCanvas.Close(privacyWindow);
                            BaseMono.gameObject.SetActive(true);
                        };
                        this.BaseMono.gameObject.SetActive(false);
                    };
            }
            else if (EventType == "Feedback")
            {
                if (DllMain.EnterFlutter(DllMain.flutterGotoMine))
                {
                    return false;
                }

                // The headset and desktops open an in-app web view. Other platforms hand the
                // address to the system through Application.OpenURL.
                if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    if (feedbackWindow != null)
                    {
                        Destroy(feedbackWindow);
                    }

                    InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ProtocolWebView.prefab"), null, false, true).
                        Completed += obj =>
                        {
                            feedbackWindow = obj.Result;
                            CommonWebView Feedback = feedbackWindow.GetComponent<CommonWebView>();
                            Feedback.LoadUrl("https://feedback.example/helpCenter/placeholder?appvn=1.1.0");
                            Zion.Instance.uiCanvas.Open(feedbackWindow);
                            Feedback.closeClickEvent += () =>
                            {
                                Zion.Instance.uiCanvas.Close(feedbackWindow);
                            };
                        };
                }
                else
                {
                    Application.OpenURL("https://feedback.example/helpCenter/placeholder?appvn=1.1.0");
                }
            }
            else if (EventType == "EditorRole")
            {
                // Opens the character editor on the current preview model with roles[0]'s static
                // id. The model stays owned by this window and is placed again on store or back.
                InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/CharacterEditorPanel.prefab"), null, false, true).
                    Completed += obj =>
                    {
                        var ao = obj.Result;
                        CharacterEditorPanel characterComponent = ao.GetXRComponent<CharacterEditorPanel>();
                        characterComponent.SetShowRetry(false);
                        characterComponent.SetAvatarStaticId(DllMain.roles[0].staticid);
                        Debug.LogError($"set static id {DllMain.roles[0].staticid}");

                        characterComponent.SetAvatarModel(curAvatarModel);

                        // The stored look is sent as JSON with the current name, kept as the pending
                        // one for the ChangeRole answer. A null face or equipment becomes an empty
                        // string.
                        characterComponent.onStore += () =>
                        {
                            Message.ChangeRole msg = new Message.ChangeRole();
                            msg.role = new Message.Role();
                            // Setting changeRoleName to the current name marks the ChangeRole
                            // answer as a plain update, so OnInternalCoreEvent keeps the model
                            // instead of reloading it.
                            msg.role.name = changeRoleName = currentRoleName;
                            AvatarFaceData faceData = curAvatarModel.GetCurAvatarFaceData();
                            msg.role.faces = faceData == null ? "" : JsonMapper.ToJson(faceData);
                            AvatarEquipmentData equipmentData = curAvatarModel.GetCurEquipmentData();
                            msg.role.equipment = equipmentData == null ? "" : JsonMapper.ToJson(equipmentData);

                            MessageDispatcher.SendMessageData(Message.Type.RoleLightChangeAvatar.ToString(), msg);

                            Zion.Instance.uiCanvas.Close(ao);
                            // false keeps the edited look on the model. Back passes true, which
                            // reapplies the faces and equipment strings held in
                            // GlobalData.Instance.Me and so drops unsaved edits.
                            SetCurAvatarModelToUI(false);
                        };
                        characterComponent.onBack += () =>
                        {
                            Zion.Instance.uiCanvas.Close(ao);
                            SetCurAvatarModelToUI();
                        };

                        Zion.Instance.uiCanvas.Open(ao);
                    };
            }
            else if (EventType == "ExitLogin")
            {
                OnExitLoginClick();
            }
            else if (EventType == "LogoutAccount")
            {
                OnLogoutAccountClick();
            }
            else if (EventType == "HiddenGiftCentorPanel")
            {
                HiddenGiftCentorPanel();
            }
            else if (EventType == "AboutUs")
            {
                // Like Protocol: when EnterFlutter returns true, nothing is loaded here.
                if (DllMain.EnterFlutter(DllMain.flutterGotoMine))
                {
                    return false;
                }
                InternalAddressable.LoadAssetAsync<GameObject>(
                    Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/AboutUsWindow.prefab")).
                    Completed += OnAboutUsLoadComplete;
            }
            else if (EventType == "ExitApplication")
            {
                // Uses the same prefab as exit login; OnExitApplicationLoadComplete gives it
                // different texts and a quit action.
                InternalAddressable.LoadAssetAsync<GameObject>(
                    Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).
                    Completed += OnExitApplicationLoadComplete;
            }
            else if (EventType == "Close")
            {
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            }
            else if (EventType == "Awake")
            {
                // Guests are stopped. Others open the voice check unless on a cloud phone.
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                    return false;
                }

                if (ClientManager.Instance.CloudPhone == false)
                {
                    VoiceCheck.Instance.OpenWindow();
                }
            }
            else if (EventType == "CloseChangeName")
            {
                ShowChangeName(false);
            }
            else if (EventType == "GiftCenter")
            {
                Debug.Log("礼物中心");

                // Guests are stopped. The headset opens a gift web view, mobile sends
                // GiftShellInfo, and desktops show a QR panel built below.
                if (GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                }
                else if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
                {
                    if (giftCenterWindow != null)
                    {
                        Destroy(giftCenterWindow);
                    }

                    InternalAddressable.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ShellGiftWebView.prefab"), null, false, true).
                        Completed += obj =>
                        {
                            giftCenterWindow = obj.Result;
                            CommonWebView giftCenter = giftCenterWindow.GetComponent<CommonWebView>();
                            giftCenter.LoadUrl(HttpProtocol.GIFT_LIST_URL);
                            Zion.Instance.uiCanvas.Open(giftCenterWindow);
                            giftCenter.closeClickEvent += () =>
                            {
                                Zion.Instance.uiCanvas.Close(giftCenterWindow);
                            };
                        };
                }
                else if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
                {
                    // gift详情
                    MessageDispatcher.SendMessage(Message.Type.GiftShellInfo.ToString());
                }
                else if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    // Desktops swap the Mine tab for the GiftCenter child. HiddenGiftCentorPanel
                    // and every show and hide deactivate it again.
                    tab_mine.gameObject.SetActive(false);
                    BaseMono.transform.Find("GiftCenter").gameObject.SetActive(true);
                    // The request body is a JSON object with src_str, force and a nested
                    // parameters object, built with LitJson.
                    JsonData parameters = new JsonData();
                    parameters["src_str"] = "https://product.example/product";

                    parameters["force"] = 1; // 0表示分块编码， 1 表示整体编码

                    JsonData inner = new JsonData();

                    inner["base64_en"] = 1; // 是否输出base64编码
                    inner["qrcode_level"] = "H"; // 可选二维码纠错级别， L、M 、Q、 H
                    inner["qrcode_border"] = 1; // 编码生成的二维码图向外延伸的边框范围
                    inner["qrcode_module"] = 4; // 二维码像素点大小，不低于1
                    inner["qrcode_version"] = 1; // 二维码矩阵版本
                    inner["logo_url"] = "https://cdn.example/qrcode/logos/logo.jpg"; // 中心logo的URL
                    inner["qrcode_ratio"] = 29; // logo占二维码的大小百分日比，30表示 30%
                    parameters["parameters"] = inner;

                    HttpContent content = new StringContent(JsonMapper.ToJson(parameters));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    HttpClient httpClient = new HttpClient();
                    // PostAsync is waited on through .Result, so this handler returns only after
                    // the response arrives.
                    HttpResponseMessage response = httpClient.PostAsync(HttpProtocol.QRCODE_URL, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        // The body is read the same way. A data member carrying base64_str is
                        // expected; otherwise the raw body is logged.
                        var responseMsg = response.Content.ReadAsStringAsync();
                        var obj = JsonMapper.ToObject(responseMsg.Result);
                        if (obj.TryGetValue("data", out var data))
                        {
                            var base64Str = data["base64_str"].ToString();
                            // The decoded image becomes a sprite spanning the whole texture with a
                            // centered pivot, set on GiftCenter/Icon.
                            var texture = Base64StringToTexture(base64Str);
                            var icon = BaseMono.transform.Find("GiftCenter").Find("Icon").GetComponent<Image>();
                            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            icon.sprite = sprite;
                        } else {
                            Debug.LogError("genqrcode json is error: " + responseMsg.Result);
                        }
                    } else {
                        Debug.LogError("genqrcode error: " + response);
                    }
                }
            }
            else if (EventType == "AccountManager")
            {
                // Like Protocol: when EnterFlutter returns true, the account center is not loaded
                // here.
                if (DllMain.EnterFlutter(DllMain.flutterGotoMine))
                {
                    return false;
                }

                Singleton<PassportManager>.Instance.LoadAccountCenter();
            }
            else if (EventType == "Open_RedoAvatar")
            {
                // Nothing happens on cloud phones. On the headset the bracelet panel is hidden
                // first; then guests are stopped and others get the redo tip.
                if (ClientManager.Instance.CloudPhone == false)
                {
                    if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
                    {
                        BraceletModel.Instance.BaseMono.transform.Find("PupWindowParent/BraceletMainPanel").gameObject.SetActive(false);
                    }
                    if (GuestLogic.NeedGuestLogic)
                    {
                        MessageDispatcher.SendMessage("StopGusetLogic");
                        return false;
                    }
                    else
                    {
                        redoAvatarTips.gameObject.SetActive(true);
                        Role?.gameObject.SetActive(false);
                    }
                }
            }
            else if (EventType == "Close_RedoAvatar")
            {
                // Reverses Open_RedoAvatar: the tip closes and the avatar holder shows again.
                redoAvatarTips.gameObject.SetActive(false);
                Role?.gameObject.SetActive(true);
            }
            else if (EventType == "RedoAvatar")
            {
                // The tip closes, then the window is hidden per platform. Desktops instantiate the
                // RedoAvatarBG prefab into redoBG and make the canvas group invisible and ignore
                // input. Mobile shows its own redoBG, and the headset only hides the canvas group.
                // The window object stays active throughout, so OnDisable does not run.
                redoAvatarTips.gameObject.SetActive(false);

                if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    InternalAddressable.InstantiateAsync(
                        Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/RedoAvatarBG.prefab"), null, false, true).
                        Completed += (obj =>
                        {
                            redoBG = obj.Result;
                            canvasGroup.alpha = 0;
                            canvasGroup.interactable = false;
                            canvasGroup.blocksRaycasts = false;
                            Zion.Instance.uiCanvas.Open(redoBG);
                        });
                }
                else if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B)
                {
                    redoBG.gameObject.SetActive(true);
                }
                else if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
                {
                    canvasGroup.alpha = 0;
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                }

                // Runs right after the hiding step on every platform, without waiting for the
                // desktop prefab to finish loading.
                redoAvatar.RedoCreateRole();
            }
            else if (EventType == "Upgrade")
            {
                this.OnUpgradePro();
            }
            else if (EventType == "MyAccount")
            {
                // MyAccount
                DllMain.EnterFlutter(DllMain.flutterGotoMine);
                return false;
            }
            return false;
        }

        private void OnUpgradePro()
        {
            // Only desktops act, by opening the address in the system browser.
            if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                Application.OpenURL("https://home.example/");
            }
        }

        private void OnExitLoginClick()
        {
            // Loads the dialog prefab asynchronously; OnExitLoginLoadComplete builds and shows it.
            InternalAddressable.LoadAssetAsync<GameObject>(
                Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).
                Completed += OnExitLoginLoadComplete;
        }

        private void OnLogoutAccountClick()
        {
            // Mobile gets no logout dialog from here.
            if (DllMain.curPlatform != MOBILE_PLATFORM_A && DllMain.curPlatform != MOBILE_PLATFORM_B)
            {
                InternalAddressable.LoadAssetAsync<GameObject>(
                    Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).
                    Completed += OnLogoutAccountLoadComplete;
            }
        }

        private void HiddenGiftCentorPanel()
        {
            // The child is looked up by name on each call, and a missing child is ignored.
            Transform giftCenter = BaseMono.transform.Find("GiftCenter");
            if (giftCenter != null)
            {
                giftCenter.gameObject.SetActive(false);
            }
        }

        #region 消息监听

        public void AddListener()
        {
            // Both CORE_EVENT types are listened to. RemoveListener must pass the same arguments
            // so that OnDestroy detaches them.
            MessageDispatcher.AddListener(Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            MessageDispatcher.AddListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public void RemoveListener()
        {
            MessageDispatcher.RemoveListener(Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            MessageDispatcher.RemoveListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public void OnCoreEvent(IMessage rMessage)
        {
            Global.Message.CoreEvent evt = rMessage.Data as Global.Message.CoreEvent;
        }

        /// <summary>
        /// Handles the results of name and look changes, coin updates and forbid changes. For the
        /// two change events, evt.data carries the error code as a string.
        /// </summary>
        public void OnInternalCoreEvent(IMessage rMessage)
        {
            Global.Message.CoreEvent evt = rMessage.Data as Global.Message.CoreEvent;
            // Rename answered. OP_DONE sends a ChangeRole message holding only the pending name,
            // and the name is applied when a ChangeRole event later reports OP_DONE. Any other
            // code shows the localized error and drops the pending name.
            if (evt.type == Message.CoreEventType.ChangeRoleRename.ToString())
            {
                String errorCode = (String)evt.data;
                if (errorCode == NetworkErrorCode.OP_DONE.ToString())
                {
                    Tips.text = "";
                    Message.ChangeRole msg = new Message.ChangeRole();
                    msg.role = new Message.Role()
                    {
                        name = changeRoleName
                    };
                    MessageDispatcher.SendMessageData(Message.Type.RoleLightChangeAvatar.ToString(), msg);
                }
                else
                {
                    Tips.text = Lang.Instance.FormatErrorString(errorCode, "ChangeNameErrorTips");
                    changeRoleName = "";
                }
            }
            else if (evt.type == Message.CoreEventType.ChangeRole.ToString())
            {
                String errorCode = (String)evt.data;
                Debug.LogError("ChangeRole " + errorCode);
                if (errorCode == NetworkErrorCode.OP_DONE.ToString())
                {
                    // A redone avatar (no pending name) may be another model: it is loaded anew.
                    bool redone = string.IsNullOrEmpty(changeRoleName);
                    if (DllMain.roles != null && DllMain.roles.Length > 0)
                    {
                        // Name precedence: the pending changeRoleName wins when it is set. Otherwise
                        // CreateName.roleName (a redone avatar) is used. If both are empty, the
                        // current name is kept.
                        currentRoleName =
                            string.IsNullOrEmpty(changeRoleName) ? string.IsNullOrEmpty(CreateName.roleName)
                                ? currentRoleName
                                : CreateName.roleName : changeRoleName;
                        // The Editor label and roles[0].name are both overwritten with the chosen
                        // name, and the pending name is cleared.
                        Editor.transform.Find("Text").gameObject.GetComponent<Text>().text =
                            DllMain.roles[0].name = currentRoleName;
                        changeRoleName = "";
                    }


                    // A redone avatar's model is destroyed and reloaded from the static id
                    // AvatarModelManager now reports. Otherwise only the current model is placed
                    // again, without reapplying the stored look.
                    if (redone)
                    {
                        Destroy(curAvatarModel.BaseMono.gameObject);
                        UnityEngine.Resources.LoadAsync<GameObject>(AvatarModelManager.GetModelName((int)AvatarModelManager.Instance.GetSelfAvatarStaticId())).completed += OnModelLoadComplete;
                    }
                    else
                    SetCurAvatarModelToUI(false);
                    // Runs after both paths: the error line clears and the editor closes.
                    this.Tips.text = "";
                    ShowChangeName(false);
                }
                else
                {
                    // On failure the localized error shows, and the editor and pending name stay
                    // as they were.
                    this.Tips.text = Lang.Instance.FormatErrorString(errorCode, "ChangeRoleErrorTips");
                }
            }
            else if (evt.type == Message.CoreEventType.UpdateAccount.ToString())
            {
                // A new account state brings a new coin count.
                if (CoinNum)
                {
                    CoinNum.text = ClientManager.Instance.coinXirang.ToString();
                }
            }
            else if (evt.type == Message.CoreEventType.UserForbidEvent.ToString())
            {
                // Restarts the countdown from the new unForbidTime. When that is zero or less, the
                // microphone buttons are restored and the label is hidden.
                if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM || DllMain.curPlatform == DESKTOP_PLATFORM_A ||
                    DllMain.curPlatform == DESKTOP_PLATFORM_B)
                {
                    if (waitForUnmute != null)
                    {
                        CoroutineZion.Instance.StopCoroutine(waitForUnmute);
                        waitForUnmute = null;
                    }

                    if (ClientManager.Instance.unForbidTime > 0)
                    {
                        waitForUnmute = CoroutineZion.Instance.StartCoroutine(WaitForUnmute(ClientManager.Instance.unForbidTime));
                    }
                    else
                    {
                        SetMicophoneToggle();
                        Micophone_Forbid?.gameObject.SetActive(false);
                        Micophone_Forbid.text = "";
                    }
                }
            }
        }


        IEnumerator WaitForUnmute(long waitTime)
        {
            if (Micophone_Forbid != null)
            {
                Micophone_Forbid.gameObject.SetActive(true);
            }

            // waitTime counts seconds. Each pass waits 1 s, decrements and splits the rest into
            // hours, minutes and seconds. Starting from 3725, the first tick shows 01:02:04 (3724
            // = 3600 + 120 + 4), and the last shows 00:00:00 before the loop ends.
            while (waitTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
                waitTime--;
                int hour = (int)waitTime / 3600;
                int min = (int)(waitTime - hour * 3600) / 60;
                int sec = (int)(waitTime - hour * 3600 - min * 60);
                Micophone_Forbid.text = Lang.Instance.FormatString("voice_forbid", new string[] { string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec) });
            }
        }

        #endregion

        private void OnModelLoadComplete(AsyncOperation ao)
        {
            // Handler for Resources.LoadAsync, so the operation is a ResourceRequest. Its asset is
            // cloned, becomes curAvatarModel and is parented under this window before
            // SetCurAvatarModelToUI places it and applies the stored look.
            var go = GameObject.Instantiate((GameObject)((ResourceRequest)ao).asset);

            curAvatarModel = go.GetXRComponent<AvatarModel>();
            go.transform.parent = BaseMono.transform;
            SetCurAvatarModelToUI();
        }

        private void ModelImageOnDrag(PointerEventData eventData)
        {
            if (curAvatarModel != null)
            {
                // The model turns against the drag at a fifth of its pixels: a 50-pixel drag to
                // the right passes -10.
                curAvatarModel.RotateModel(-eventData.delta.x / 5);
            }
        }

        private void SetCurAvatarModelToUI(bool refreshAvatar = true)
        {
            // On the headset the model is drawn directly in the UI layer under Role, with a zeroed
            // local transform and no render texture.
            if (DllMain.curPlatform == MixedReality.VRHEADSET_PLATFORM)
            {
                curAvatarModel.SetToLayerUI();
                curAvatarModel.SetRenderTextureActive(false);

                curAvatarModel.BaseMono.transform.parent = Role.transform;
                curAvatarModel.BaseMono.transform.localPosition = Vector3.zero;
                curAvatarModel.BaseMono.transform.localRotation = Quaternion.identity;
                curAvatarModel.BaseMono.transform.localScale = Vector3.one;
                curAvatarModel.BaseMono.gameObject.SetActive(true);
            }

            // Desktops parent the model under Role but also show it through the render texture
            // below.
            if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                curAvatarModel.BaseMono.transform.parent = Role.transform;
            }

            // Mobile and desktops render the model into RoleImage.
            if (DllMain.curPlatform == MOBILE_PLATFORM_A || DllMain.curPlatform == MOBILE_PLATFORM_B || DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                CoroutineZion.Instance.StartCoroutine(RefreshRoleImage());
            }

            // true reapplies the faces and equipment strings in GlobalData.Instance.Me, skipping
            // whichever is empty. false keeps whatever look the model has now.
            if (refreshAvatar)
            {
                if (!string.IsNullOrEmpty(GlobalData.Instance.Me.faces))
                {
                    curAvatarModel.ShowAvatarFace(GlobalData.Instance.Me.faces);
                }

                if (!string.IsNullOrEmpty(GlobalData.Instance.Me.equipment))
                {
                    curAvatarModel.ShowAvatarEquipment(GlobalData.Instance.Me.equipment);
                }
            }

            // Every placement ends with the rotation reset and the full model shown.
            curAvatarModel.ResetRotateModel();
            curAvatarModel.ShowFull(true);
        }

        IEnumerator RefreshRoleImage()
        {
            // The texture is sized to the image rect with each side truncated, so a 300.6-wide
            // rect gives 300. The image is shown only after one frame has finished.
            RoleImage.enabled = false;
            RoleImage.texture = curAvatarModel.CreateRenderTexture((int)RoleImage.rectTransform.rect.width, (int)RoleImage.rectTransform.rect.height);
            curAvatarModel.SetRenderTextureActive(true);
            yield return new WaitForEndOfFrame();
            RoleImage.enabled = true;
        }

        private void SetMicophoneToggle()
        {
            // The enabled button shows only when chat is not forbidden and the microphone is on;
            // every other case shows the disabled one. The ?. covers platforms and early calls
            // where the buttons are unbound.
            if (!ClientManager.Instance.ChatForbid && ClientManager.Instance.GetMicrophoneEnable())
            {
                this.Micophone_Toggle_Disabled?.gameObject.SetActive(false);
                this.Micophone_Toggle_Enabled?.gameObject.SetActive(true);
            }
            else
            {
                this.Micophone_Toggle_Disabled?.gameObject.SetActive(true);
                this.Micophone_Toggle_Enabled?.gameObject.SetActive(false);
            }
        }

        private void OnExitLoginLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            // Builds a two-button dialog. Confirm closes the dialog and this window and sends
            // ExitsLogin; cancel closes only the dialog.
            var go = UnityEngine.GameObject.Instantiate(obj.Result);
            var CommonWindow = go.GetComponent<CommonRemindWindow>();
            CommonWindow.Init(
                Lang.Instance.FormatString("warm_prompt"),
                Lang.Instance.FormatString("settings_prompt_exitLogin"),
                RemindWindowType.Double,
                Lang.Instance.FormatString("think_again"),
                Lang.Instance.FormatString("agree_login_out"));

            Zion.Instance.uiCanvas.Open(go);
            CommonWindow.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                MessageDispatcher.SendMessage(Message.Type.ExitsLogin.ToString());
            });

            CommonWindow.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });
        }

        private void OnLogoutAccountLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            // A confirm-only dialog. Both handlers only close and destroy it.
            var go = UnityEngine.GameObject.Instantiate(obj.Result);
            var CommonWindow = go.GetComponent<CommonRemindWindow>();
            CommonWindow.Init(
                Lang.Instance.FormatString("warm_prompt"),
                Lang.Instance.FormatString("settings_prompt_exitLogin_pc_vr"),
                RemindWindowType.OnlyConfirm,
                Lang.Instance.FormatString("cancel"),
                Lang.Instance.FormatString("confirm"));

            Zion.Instance.uiCanvas.Open(go);
            CommonWindow.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });

            CommonWindow.onCancelClick.AddListener(() =>
            {
                if (null != go)
                {
                    Zion.Instance.uiCanvas.Close(go);
                    GameObject.Destroy(go);
                }
            });
        }

        private void OnAboutUsLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            string versionStr = "当前版本：v-6.0";
            // Shows a fixed version line; Init is not called, and confirm closes and destroys the
            // dialog.
            var go = UnityEngine.GameObject.Instantiate(obj.Result);
            var CommonWindow = go.GetComponent<CommonRemindWindow>();
            go.transform.Find("Version").GetComponent<Text>().text = versionStr;
            Zion.Instance.uiCanvas.Open(go);
            CommonWindow.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });
        }

        private void OnExitApplicationLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            // A two-button dialog. Confirm calls Application.Quit before closing; in the editor
            // Quit does nothing, so only the dialog closes.
            var go = UnityEngine.GameObject.Instantiate(obj.Result);
            var CommonWindow = go.GetComponent<CommonRemindWindow>();
            CommonWindow.Init(
                Lang.Instance.FormatString("warm_prompt"),
                Lang.Instance.FormatString("settings_prompt_exitApplication"),
                RemindWindowType.Double,
                Lang.Instance.FormatString("cancel"),
                Lang.Instance.FormatString("confirm"));

            Zion.Instance.uiCanvas.Open(go);
            CommonWindow.onConfirmClick.AddListener(() =>
            {
                Application.Quit();
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });

            CommonWindow.onCancelClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                GameObject.Destroy(go);
            });
        }

        private void submitChangeName()
        {
            // Shared by Confirm and the desktop Enter key. Guests are stopped before any name is
            // read.
            if (GuestLogic.NeedGuestLogic)
            {
                MessageDispatcher.SendMessage("StopGusetLogic");
                return;
            }

            if (DllMain.curPlatform != MixedReality.VRHEADSET_PLATFORM)
            {
                // 输入框输入搜狗可能会报错，需要强制对输入框失效，再生效
                this.mobileInputField.interactable = false;
                this.mobileInputField.interactable = true;
                // Mobile and desktops read the standard InputField.
                updateRoleName(this.mobileInputField.text);
            }
            else
            {
                // The headset reads the VrInputField.
                updateRoleName(this.vrInputField.text);
            }
        }

        public override void Update()
        {
            if (DllMain.curPlatform == DESKTOP_PLATFORM_A || DllMain.curPlatform == DESKTOP_PLATFORM_B)
            {
                // Enter submits on desktops only while editing, which is when ShowChangeName(true)
                // has hidden the Editor and with it its Text.
                if (Input.GetKeyDown(KeyCode.Return) && !Editor.transform.Find("Text").gameObject.activeInHierarchy)
                {
                    this.submitChangeName();
                }
            }

            // Keeps the exit-login row in step with guest state every frame while the window is
            // active.
            if (BaseMono.gameObject.activeSelf && this.ExitLogin != null)
            {
                if (GuestLogic.NeedGuestLogic)
                {
                    this.ExitLogin.gameObject.SetActive(false);
                }
                else
                {
                    this.ExitLogin.gameObject.SetActive(true);
                }
            }
        }

        public Texture2D Base64StringToTexture(string base64Str)
        {
            try
            {
                // Strips the listed data-URI prefixes, so "data:image/png;base64,XYZ" becomes
                // "XYZ". Invalid base64 makes Convert throw, and the exception reaches the caller.
                base64Str = base64Str
                    .Replace("data:image/png;base64,", "")
                    .Replace("data:image/jgp;base64,", "")
                    .Replace("data:image/jpg;base64,", "")
                    .Replace("data:image/jpeg;base64,", "");
                byte[] bytes = Convert.FromBase64String(base64Str);
                // The 10x10 size is a placeholder. LoadImage replaces it with the decoded image's
                // size.
                Texture2D tex = new Texture2D(10, 10);
                tex.LoadImage(bytes);
                return tex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Fetched in Start from the same object and used only by the RedoAvatar event.
        /// </summary>
        public RedoAvatar redoAvatar;

        /// <summary>
        /// Bound only on the headset and desktops, where RedoAvatar hides the window through it.
        /// </summary>
        public CanvasGroup canvasGroup;
    }
}

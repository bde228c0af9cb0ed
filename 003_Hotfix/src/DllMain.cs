/*
 * Drives client start-up, login and entry into world spaces, and reacts to the core, UI and audio
 * events posted through MessageDispatcher. Main records the platform, waits for Zion to
 * initialise, copies version data into ClientManager, starts the ClientInit coroutine and creates
 * the script-hosting objects. ClientInit runs a chain of request-and-wait steps: each clears
 * StepFinished, sends a message and waits until OnInternalCoreEvent sets the flag and stores the
 * result in roles, worlds, spaces or errorMessage. A successful space entry leads to
 * StartEnterWorldSpace, which maps the space name to a loading and target scene and sends
 * SWITCH_SPACE. Failure dialogs built from the ServiceRetaining prefab call ReStart, which empties
 * the scene and runs ClientInit(-1) again.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using TMPro;
using DG.Tweening;
using com.ootii.Messages;
using Baidu.VR;
using Baidu.VR.Internal.Core;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Internal.DataAnalysis;
using Baidu.VR.Zion.Internal.Core;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Hotfix.Core;
using Hotfix.Custom;
using Hotfix.Standard;
using Hotfix.Standard.UI;
using Hotfix.Standard.UI.Bracelet;
using Baidu.Zion.Internal.UI;
using Message = Baidu.VR.Zion.Internal.Message;
using Global = Baidu.VR.Zion.Global;

namespace Hotfix
{
    public static class DllMain
    {
        /// <summary>
        /// World name searched for in the WORLD_LIST result; its index becomes
        /// ClientManager.WorldIndex.
        /// </summary>
        public const string world = "百度世界";

        /// <summary>
        /// Space names compared with WorldSpaceInfo.space in StartEnterWorldSpace and with
        /// curSpace, and looked up by findSpace. spaceConferenceHallEx is matched as a prefix, not
        /// as a whole name.
        /// </summary>
        public const string spaceBigWorld = "希壤大世界";
        public const string spaceConferenceHall = "主会场";
        public const string spaceConferenceHallEx = "分会场";
        public const string spaceBalcony = "城市露观景台";
        public const string spaceGarroRel = "冯唐艺术展";
        public const string spaceJalriBex = "三星堆";
        public const string spacePritaLor = "悦鲜活鲜奶体验馆";
        public const string spaceXinPian = "芯片";
        public const string spaceWuRenChe = "无人车";
        public const string spaceZhiNengJiaJu = "智能家居";
        public const string spaceYouYongGuan = "跳水";

        /// <summary>
        /// Scene names passed as loadingScene or targetScene in the LoadScene message. An empty
        /// loading scene means the switch is sent with no loading scene.
        /// </summary>
        public const string sceneEmpty = "";
        public const string sceneNewPlayer = "NewPlayer";
        public const string sceneBigWorld = "BigWorld";
        public const string sceneConferenceHall = "ConferenceHall";
        public const string sceneBalcony = "Balcony";
        public const string sceneGarroRel = "GarroRel";
        public const string sceneJalriBex = "JalriBex";
        public const string scenePritaLor = "PritaLor";
        public const string sceneXinPian = "XinPian";
        public const string sceneWuRenChe = "WurenChe";
        public const string sceneZhiNengJiaJu = "ZhinengJiaJu";
        public const string sceneYouYongGuan = "YouYongGuan";

        /// <summary>
        /// Transition scenes, picked per space in StartEnterWorldSpace.
        /// </summary>
        public const string sceneLoading = "Loading";
        public const string sceneConferenceHallLoading = "ConferenceHallLoading";
        public const string sceneElevatorLoading = "ElevatorLoading";

        // Platform ids (curPlatform): 1 VR headset, 2 Android phone, 3 iOS phone, 4 Windows desktop,
        // 5 macOS desktop, 0 editor. The stand-alone headset logs in in its own window; the desktops
        // (WEBGL, LITE_MOBILE) log in with a QR code.
        public const int PLATFORM_VR = 1;
        /// <summary>
        /// Names that share a value (1, and 4) are aliases: a comparison with either one matches
        /// the same curPlatform.
        /// </summary>
        public const int PLATFORM_STANDALONE = 1;
        public const int PLATFORM_MOBILE = 2;
        public const int PLATFORM_PCWIN = 4;
        public const int PLATFORM_WEBGL = 4;
        public const int PLATFORM_LITE_MOBILE = 5;

        // The platforms the HUD (StatusAllatro, in MainUIPanel) runs on: Vive and Pico the phones (backpack in the
        // Flutter coupon centre, carrier signal), Quest and PICO4 the desktops (backpack QR code, wifi by latency).
        public static class RunningPlatform
        {
            public const int Vive = 2;
            public const int Pico = 3;
            public const int Quest = 4;
            public const int PICO4 = 5;
        }

        // The app in the headset, which looks through the HMD.
        public static class PlatForm
        {
            public const int APP = 1;
        }

        /// <summary>
        /// StepFinished is the handshake between ClientInit's steps and OnInternalCoreEvent. A step
        /// clears it, sends one request and waits, and the handler sets it on success or on
        /// failure, so only one step may wait on it at a time. CanEnterWorld is reset by ClientInit
        /// and set only by CheckWorldSpaceList.
        /// </summary>
        public static bool StepFinished = false;
        public static bool CanEnterWorld = false;
        public static bool ManualActive = false;

        /// <summary>
        /// clientInit keeps the running init coroutine so that ReStart can stop it before starting
        /// a new one. ReStart also stops checkNetworkConnectStatus if it is set.
        /// </summary>
        public static Coroutine clientInit = null;
        public static Coroutine checkNetworkConnectStatus = null;

        /// <summary>
        /// Filled from core event data; null until the first list arrives. On a *_FAILED event
        /// these keep whatever they held before.
        /// </summary>
        public static Role[] roles = null;
        public static World[] worlds = null;
        public static Baidu.VR.Zion.Internal.Message.Space[] spaces = null;

        /// <summary>
        /// Cleared by each success event and set from the event data on failures; the LOGIN_FAILED
        /// dialog shows it.
        /// </summary>
        public static string errorMessage;
        /// <summary>
        /// True only when ClientInit last routed the player to the new-player scene.
        /// </summary>
        public static bool forceBalcony = false;
        public static int curPlatform = 0;
        public static int curChannel = 0;
        /// <summary>
        /// Raw space name of the last entered space, as StartEnterWorldSpace received it.
        /// ResetScene and GotoConferenceHall branch on it.
        /// </summary>
        public static  string curSpace;
        /// <summary>
        /// Reused as a temporary for each component created in InitMainLogic and InitBraceletModel,
        /// so it ends up holding the last one created.
        /// </summary>
        static XRBehaviourUnity mainLogic;
        /// <summary>
        /// Created once, on the first LOGIN event where anonymous login is in effect.
        /// </summary>
        internal static GuestLogic guestLogic;
        /// <summary>
        /// JSON payloads using the same "mtd" key that OnMsgFromFlutter reads from incoming
        /// messages.
        /// </summary>
        public static string flutterGotoMine = @"{""mtd"":""entryMine""}";
        public static string flutterGotoCouponCenter = @"{""mtd"":""entryCouponCenter""}";
        /// <summary>
        /// When set, the big world loads behind the conference-hall loading scene instead of the
        /// default one.
        /// </summary>
        public static bool isExitWigwam = false;
        
        /// <summary>
        /// 当前在排队提示
        /// </summary>
        static CommonRemindWindow queueRemindWindow;

        /// <summary>
        /// Created once, on the first LOADING_SCENE_BEGIN event, and kept across scene loads by
        /// DontDestroyOnLoad.
        /// </summary>
        public static NetworkSettingGlobal globalNetworkSetting = null;

        /// <summary>
        /// Registers the event listeners. It is paired with DllUnLoaded, which removes the same
        /// set.
        /// </summary>
        public static void DllLoaded()
        {
            AddListener();
        }

        /// <summary>
        /// The platform id is stored both here and in Custom.DllMain, so both classes branch on the
        /// same value.
        /// </summary>
        public static void Main(int platform)
        {
            curPlatform = platform;
            Custom.DllMain.curPlatform = platform;
            Debug.Log($"DllMain::Main platform:{curPlatform}");

            // Everything below runs only after Zion has initialised. ClientManager's version
            // fields are filled before ClientInit starts, so every request that the coroutine
            // triggers is sent after they are set.
            Zion.Instance.InitAsync(() =>
            {
                ClientManager.Instance.VersionCliType = (uint)Zion.Instance.configs.GetConfig<MainConfig>().endPoint;
                ClientManager.Instance.VersionChannelType = (uint)Zion.Instance.configs.GetConfig<MainConfig>().channelID;
                ClientManager.Instance.VersionEquipType = ZionDeviceInterface.Instance.GetSystemModel();
                curChannel = (int)ClientManager.Instance.VersionChannelType;
                Custom.DllMain.curChannel = curChannel;
                Debug.Log($"DllMain::Main Channel:{ClientManager.Instance.VersionChannelType}");

                // A static class cannot host a coroutine, so it runs on the CoroutineZion
                // instance. The handle is kept for ReStart.
                clientInit = CoroutineZion.Instance.StartCoroutine(ClientInit(0));

                InitMainLogic();
            });
        }

        /// <summary>
        /// Step 0 (from Main) goes straight to login. Step -1 (from ReStart) first drops any live
        /// connection and pauses 5 s, then falls into the same login path because -1 &lt;= 3. A
        /// step above 3 only logs.
        /// </summary>
        public static IEnumerator ClientInit(int step)
        {
            Debug.Log("[Zion] ClientInit");

            if (step < 0)
            {
                StepFinished = false;

                //主动断网
                if (NetworkManager.Instance.Networker != null)
                {
                    // The fixed 5 s pause only happens when a Networker exists; otherwise login is
                    // requested at once.
                    NetworkManager.Instance.Networker.Disconnect();

                    yield return new WaitForSeconds(5);
                }
            }
            if (step <= 3)
            {
                //登录
                StepFinished = false;
                // The flag is cleared before the request is sent, so an event that arrives during
                // the send is not wiped out afterwards. Every step below keeps this order.
                MessageDispatcher.SendMessageData(Message.Type.APPLY_LOGIN.ToString());
                // Waits with ignoreNetwork set, so this wait ends only when StepFinished is set
                // and not when the connection drops: on LOGIN, or NETWORK_DISCONNECT while not
                // logged in. LOGIN_FAILED sets no flag: its dialog's retry restarts the login.
                yield return WaitStepFinished(true);

                // Reached when the wait ended without a login, for example after a disconnect. If
                // the welcome check chooses look-around, this polls IsLogin once per frame until
                // it turns true. Otherwise it continues logged out: CanEnterWorld stays false and
                // the new-player scene is loaded.
                if (!ClientManager.Instance.IsLogin)
                {
                    Debug.Log("[Zion] ClientInit 欢迎致辞");
                    StepFinished = false;

                    var welcome = new CheckWelcome();
                    yield return welcome;
                    if (welcome.confirmLookAround)
                    {
                        Debug.Log("[Zion] ClientInit 游客模式等待登录");

                        while(!ClientManager.Instance.IsLogin)
                        {
                            yield return null;
                        }
                    }
                }

                Debug.Log("[Zion] ClientInit CheckCanEnterWorld");

                //能否进入主世界
                CanEnterWorld = false;
                // Guests skip the role and world checks, so CanEnterWorld stays false for them.
                if (ClientManager.Instance.IsLogin) //访客模式不用web请求权限了
                {
                    yield return CheckCanEnterWorld();
                }

                forceBalcony = false;
                Debug.Log("[Zion] ClientInit CanEnterWorld:" + CanEnterWorld);

                //打开教学滑翔机 或 开发版 强制回天台
                if (!CanEnterWorld || ClientManager.Instance.DevelopVersion || ClientManager.Instance.AuditVersion)
                {
                    forceBalcony = true;
                    // network is false, so this sends SWITCH_SPACE directly with space id 0, no
                    // loading scene, and force set.
                    LoadScene(0, "", "", true, sceneNewPlayer, "", true, true);
                }
                else if (CanEnterWorld)
                {
                    // Sends only the entry request with id 0. The scene switch starts later, from
                    // ENTER_WORLD_SPACE_SUCCESSED.
                    ApplyEnterWorldSpace(0);
                }
            }
            Debug.Log("[Zion] ClientInit End");
        }

        /// <summary>
        /// Ends on ROLE_LIST or ROLE_LIST_FAILED, or when the connection drops. The caller judges
        /// the outcome from roles, not from the flag.
        /// </summary>
        public static IEnumerator GetRoleList()
        {
            //角色
            StepFinished = false;
            MessageDispatcher.SendMessageData(Message.Type.GET_ROLES.ToString());
            yield return WaitStepFinished();
        }

        /// <summary>
        /// Asks for worlds, then spaces. CanEnterWorld becomes true only when both lists come back
        /// non-empty; either yield break leaves it false. An empty world list means the space list
        /// is never requested.
        /// </summary>
        public static IEnumerator CheckWorldSpaceList()
        {
            //list world
            StepFinished = false;
            MessageDispatcher.SendMessageData(Message.Type.SEND_WORLD_LIST.ToString());
            yield return WaitStepFinished();

            if (worlds != null && worlds.Length > 0)
            {
                //list space
                StepFinished = false;
                MessageDispatcher.SendMessage(Message.Type.SEND_SPACE_LIST.ToString());
                yield return WaitStepFinished();

                if (spaces != null && spaces.Length > 0)
                {
                    CanEnterWorld = true;
                }
                else
                {
                    Debug.LogError($"[Zion] DllMain::ClientInit Exit Error SpaceList Not Existed");
                    yield break;
                }
            }
            else
            {
                Debug.LogError($"[Zion] DllMain::ClientInit Exit Error WorldList Not Existed");
                yield break;
            }
        }

        /// <summary>
        /// With no roles, neither list is requested and CanEnterWorld stays false, which sends
        /// ClientInit to the new-player scene.
        /// </summary>
        public static IEnumerator CheckCanEnterWorld()
        {
            yield return GetRoleList();

            if (roles != null && roles.Length > 0)  //拥有角色
            {
                yield return CheckWorldSpaceList();
            }
        }
        
        /// <summary>
        /// Must mirror DllLoaded so that no handler stays registered after unload.
        /// </summary>
        public static void DllUnLoaded()
        {
            RemoveListener();
        }

        /// <summary>
        /// Each object is created inactive, gets its XRBehaviourUnity, has scriptClassName set and
        /// is then activated. Unity delays Awake and OnEnable of components added to an inactive
        /// object until activation, so the script name is in place before they run. Seven host
        /// objects are created in this order.
        /// </summary>
        public static void InitMainLogic()
        {
            GameObject mainLogicObj = new GameObject("MainLogic");
            mainLogicObj.SetActive(false);
            mainLogic = mainLogicObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.MainLogic";
            mainLogicObj.SetActive(true);

            // 初始化 dna 好友模型
            GameObject friendModelManagerObj = new GameObject("FriendModelManager");
            friendModelManagerObj.SetActive(false);
            mainLogic = friendModelManagerObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.FriendModelManager";
            friendModelManagerObj.SetActive(true);

            GameObject radioObj = new GameObject("RadioManager");
            radioObj.SetActive(false);
            mainLogic = radioObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.RadioManager";
            radioObj.SetActive(true);

            GameObject phoneObj = new GameObject("PhoneListener");
            phoneObj.SetActive(false);
            mainLogic = phoneObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.UI.Bracelet.PhoneListenerManager";
            phoneObj.SetActive(true);

            GameObject guideObj = new GameObject("GuideManager");
            guideObj.SetActive(false);
            mainLogic = guideObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.UI.GuideManager";
            guideObj.SetActive(true);

            GameObject marqueeObj = new GameObject("MarqueeListener");
            marqueeObj.SetActive(false);
            mainLogic = marqueeObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.UI.MarqueeListenerManager";
            marqueeObj.SetActive(true);

            GameObject xiaoduTagObj = new GameObject("XiaoduTagManager");
            xiaoduTagObj.SetActive(false);
            mainLogic = xiaoduTagObj.AddComponent<XRBehaviourUnity>();
            mainLogic.scriptClassName = "Hotfix.Standard.UI.XiaoDuTagManager";
            xiaoduTagObj.SetActive(true);
        }

        /// <summary>
        /// Only for curPlatform 1. The instance appears asynchronously; in its callback it is
        /// parented to the left hand and gets its script with the same inactive, add, activate
        /// order as in InitMainLogic.
        /// </summary>
        public static void InitBraceletModel()
        {
            if (curPlatform == 1)
            {
                Debug.Log("VR_Platform");
                var braceletPrefab = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("Bracelet.prefab"));
                braceletPrefab.Completed += obj =>
                {
                    GameObject braceletObj = obj.Result;
                    braceletObj.name = "Bracelet";
                    var leftHand = MotionController.Instance.GetHand(Teleport.GazeType.LeftHand).transform;
                    braceletObj.transform.SetParent(leftHand);
                    braceletObj.SetActive(false);
                    mainLogic = braceletObj.AddComponent<XRBehaviourUnity>();
                    mainLogic.scriptClassName = "Hotfix.Standard.UI.Bracelet.BraceletModel";
                    braceletObj.SetActive(true);
                };
            }
        }
        
        /// <summary>
        /// Both CORE_EVENT registrations use an enum member name as the message key. Enum ToString
        /// yields the member name, so if both enums name it CORE_EVENT, both OnCoreEvent and
        /// OnInternalCoreEvent receive every such message and each filters on msg.type.
        /// </summary>
        public static void AddListener()
        {
            MessageDispatcher.AddListener(Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            MessageDispatcher.AddListener(Global.Message.Type.UI_OPEN.ToString(), OnUIOpen, true);
            MessageDispatcher.AddListener(Global.Message.Type.UI_CLOSE.ToString(), OnUIClose, true);
            MessageDispatcher.AddListener(Message.Type.ADD_AUDIO_EFFECT.ToString(), OnPlayAudioEffect, true);
            MessageDispatcher.AddListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        /// <summary>
        /// Each removal must use the same key, handler and flag as its AddListener call to match
        /// it.
        /// </summary>
        public static void RemoveListener()
        {
            MessageDispatcher.RemoveListener(Global.Message.Type.CORE_EVENT.ToString(), OnCoreEvent, true);
            MessageDispatcher.RemoveListener(Global.Message.Type.UI_OPEN.ToString(), OnUIOpen, true);
            MessageDispatcher.RemoveListener(Global.Message.Type.UI_CLOSE.ToString(), OnUIClose, true);
            MessageDispatcher.RemoveListener(Message.Type.ADD_AUDIO_EFFECT.ToString(), OnPlayAudioEffect, true);
            MessageDispatcher.RemoveListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        /// <summary>
        /// Calls _LoadScene directly because LoadScene drops an empty target. This sends a
        /// SWITCH_SPACE with space id 0 and no target scene, which ReStart uses to take the player
        /// out of the current scene.
        /// </summary>
        public static void LoadScene_Empty()
        {
            _LoadScene(0, "", "", true, "", "", true);
        }

        /// <summary>
        /// network is true, so only the space id is used and the scene arguments are ignored.
        /// findSpace returns 0 when the spaces list is null or lacks the big world, and the request
        /// then goes out with id 0.
        /// </summary>
        public static void LoadScene_BigWorld()
        {
            LoadScene(findSpace(spaceBigWorld), "", "", true, sceneBigWorld, "", true, false, true);
        }

        /// <summary>
        /// Asks for confirmation first. Inside the big world, confirming moves the tracking origin
        /// to a fixed spawn pose facing 180°. In any other space it requests the big world through
        /// the network path. Cancel only closes and destroys the dialog.
        /// </summary>
        public static void ResetScene()
        {
            var go = Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            go.Completed += obj =>
            {

                var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                var windows = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                windows.Init(Lang.Instance.FormatString("warm_prompt"), "确认前往出生点?", RemindWindowType.CONFIRM_CANCEL, Lang.Instance.FormatString("cancel"), Lang.Instance.FormatString("confirm"));
                Zion.Instance.uiCanvas.Open(uiGo);
                windows.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(uiGo);
                    UnityEngine.Object.Destroy(uiGo);
                    if (curSpace == spaceBigWorld)
                    {
                        //大世界
                        Player.Instance.trackingOriginTransform.position = new Vector3(2.75f, 54.5f, 475f);
                        Player.Instance.trackingOriginTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        // On platforms 2 to 5 the third-person camera's yaw is set to the new
                        // facing. eulerAngles.y of Euler(0,180,0) gives 180.
                        if(curPlatform == 2 || curPlatform == 3 || curPlatform == 4 || curPlatform == 5)
                        {
                            var thirdCamera = Player.Instance.GetComponent<PlayerThirdCamera>();
                            if (thirdCamera != null)
                                thirdCamera.rotationY = Player.Instance.trackingOriginTransform.rotation.eulerAngles.y;
                        }

                    }
                    else
                    {
                        LoadScene_BigWorld();
                    }
                });
                windows.onCancelClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(uiGo);
                    UnityEngine.Object.Destroy(uiGo);
                });
            };

        }

        /// <summary>
        /// Inside the big world, confirming teleports the player to one of six preset poses. Inside
        /// the conference hall or an overflow hall nothing happens. Anywhere else it sends the
        /// "#leaveScn" sync command; a result other than OP_DONE is only logged.
        /// </summary>
        public static void GotoConferenceHall()
        {
            var go = Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            go.Completed += obj =>
            {

                var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                var windows = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                windows.Init(Lang.Instance.FormatString("warm_prompt"), "确认前往会议中心塔?", RemindWindowType.CONFIRM_CANCEL, Lang.Instance.FormatString("cancel"), Lang.Instance.FormatString("confirm"));
                Zion.Instance.uiCanvas.Open(uiGo);
                windows.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(uiGo);
                    UnityEngine.Object.Destroy(uiGo);
                    if (curSpace == spaceBigWorld)
                    {
                        //大世界
                        Vector3[] positions = new Vector3[6];
                        Vector3[] rotations = new Vector3[6];
                        positions[0] = new Vector3(93.4f,  46.8f, 247.3f);
                        positions[1] = new Vector3(127f,   55.18f, 161.6f);
                        positions[2] = new Vector3(94.44f, 58.12f,  87.5f);
                        positions[3] = new Vector3(-81.4f, 54f, 250f);
                        positions[4] = new Vector3(-123.47f, 55.5f, 168.26f);
                        positions[5] = new Vector3(-77.7f, 51.13f, 70.8f);
                        rotations[0] = new Vector3(0f, -140f, 0f);
                        rotations[1] = new Vector3(0f, -91f, 0f);
                        rotations[2] = new Vector3(0f, -91.3f, 0f);
                        rotations[3] = new Vector3(0f, 150f, 0f);
                        rotations[4] = new Vector3(0f,  107f, 0f);
                        rotations[5] = new Vector3(0f,  0f, 0f);
                        // Next(0, 6) returns 0 to 5, so every index is valid. For example, 3 gives
                        // position (-81.4, 54, 250) facing 150°.
                        System.Random Rnd = new System.Random();
                        var Result = Rnd.Next(0, positions.Length);
                        if (Result >= 0 && Result <= 5)
                        {
                            Player.Instance.trackingOriginTransform.position = positions[Result];
                            Player.Instance.trackingOriginTransform.rotation = Quaternion.Euler(rotations[Result]);
                        }
                        
                    }
                    else if(curSpace == spaceConferenceHall || curSpace.StartsWith(spaceConferenceHallEx))
                    {
                        
                    }
                    else
                    {
                        SyncObject msg = new SyncObject();
                        msg.cmd = "#leaveScn";
                        msg.response = (NetworkErrorCode code, string message) =>
                        {
                            if (code != NetworkErrorCode.OP_DONE)
                            {
                                Debug.LogError($"[Zion] GotoConferenceHall Error code:{code}");
                            }
                        };

                        MessageDispatcher.SendMessageData(Global.Message.Type.SYNC_CMD.ToString(), msg);
                    }
                });
                windows.onCancelClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(uiGo);
                    UnityEngine.Object.Destroy(uiGo);
                });
            };

        }

        /// <summary>
        /// Sends only the request; nothing is loaded here. In this class, loading starts from the
        /// ENTER_WORLD_SPACE_SUCCESSED or _FAILED core events.
        /// </summary>
        public static void ApplyEnterWorldSpace(ulong id)
        {
            ApplyEnterWorldSpace msg = new ApplyEnterWorldSpace
            {
                spaceId = id
            };
            MessageDispatcher.SendMessageData(Message.Type.APPLY_ENTER_WORLD_SPACE.ToString(), msg);
        }

        /// <summary>
        /// 请求认证
        /// </summary>
        public static void ApplyActive(bool initPosition = true)
        {
            ApplyActive msg = new ApplyActive();
            msg.initPosition = initPosition;
            MessageDispatcher.SendMessageData(Message.Type.APPLY_ACTIVE.ToString(), msg);
        }

        /// <summary>
        /// Sync command aimed at the local player's own network id, with no response callback.
        /// </summary>
        public static void SetPlayerCG()
        {
            SyncObject msg = new SyncObject();
            msg.instanceIds.Add(GlobalData.Instance.Me.NetworkId);
            msg.cmd = "#playCG Elevator";
            msg.response = null;

            MessageDispatcher.SendMessageData(Global.Message.Type.SYNC_CMD.ToString(), msg);
        }

        /// <summary>
        /// Packs the arguments into one SWITCH_SPACE message with lerp always true. It does no
        /// checks, so an empty target is sent as is.
        /// </summary>
        public static void _LoadScene(ulong spaceId, string sceneLoading, string sceneLoadingDir, bool loadingStandard, string sceneTarget, string sceneTargetDir, bool targetStandard, bool force = false)
        {
            SwitchSpace msg = new SwitchSpace
            {
                spaceId = spaceId,
                loadScene = new LoadScene
                {
                    loadingScene = sceneLoading,
                    loadingSceneDir = sceneLoadingDir,
                    loadingStandard = loadingStandard,
                    targetScene = sceneTarget,
                    targetSceneDir = sceneTargetDir,
                    targetStandard = targetStandard,
                    force = force,
                    lerp = true
                }
            };
            MessageDispatcher.SendMessageData(Message.Type.SWITCH_SPACE.ToString(), msg);
        }

        /// <summary>
        /// An empty target sends nothing: for example, the default branch of StartEnterWorldSpace
        /// with an empty resourceName does nothing. With network true, only spaceId matters and the
        /// path goes through ApplyEnterWorldSpace.
        /// </summary>
        public static void LoadScene(ulong spaceId, string sceneLoading, string sceneLoadingDir, bool loadingStandard, string sceneTarget, string sceneTargetDir, bool targetStandard, bool force = false,bool network = false)
        {
            if (string.IsNullOrEmpty(sceneTarget))
                return;
            
            if (!network)
            {
                _LoadScene(spaceId, sceneLoading, sceneLoadingDir, loadingStandard, sceneTarget, sceneTargetDir, targetStandard, force);
            }
            else
            {
                ApplyEnterWorldSpace(spaceId);
            }
        }

        /// <summary>
        /// The message data must be a GameObject; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static void OnUIOpen(IMessage rMessage)
        {
            GameObject msg = (GameObject)rMessage.Data;
            Zion.Instance.uiCanvas.Open(msg);
        }

        public static void OnUIClose(IMessage rMessage)
        {
            GameObject msg = (GameObject)rMessage.Data;
            Zion.Instance.uiCanvas.Close(msg);
        }

        /// <summary>
        /// Plays the named effect and passes its completion callback through.
        /// </summary>
        public static void OnPlayAudioEffect(IMessage rMessage)
        {
            PlayAudioEffect msg = (PlayAudioEffect)rMessage.Data;
            AudioEffectPlayer.Instance.PlayEffect(msg.name, msg.complete);
        }

        /// <summary>
        /// NETWORK_CONNECT sends ApplyActive and logs a device record. LOGIN_OUT closes all UI only
        /// on platform 1. LOADING_SCENE_BEGIN loads the global network setting once.
        /// </summary>
        public static void OnCoreEvent(IMessage rMessage)
        {
            Global.Message.CoreEvent msg = (Global.Message.CoreEvent)rMessage.Data;
            if (msg.type == Global.Message.CoreEventType.NETWORK_CONNECT.ToString())
            {
                //认证
                ApplyActive();
                RecordBasic();
            }
            else if (msg.type == Global.Message.CoreEventType.LOGIN_OUT.ToString())
            {
                if (curPlatform == 1)
                {
                    Zion.Instance.uiCanvas.CloseAllUI();
                    return;
                }
      
            }
            else if (msg.type == Global.Message.CoreEventType.LOADING_SCENE_BEGIN.ToString())
            {
                // The null check only sees a load that has already completed. The prefab is loaded
                // by its address directly, without AssetsCenter.GetAssetsPath.
                if (globalNetworkSetting == null)
                {
                    var go = Addressables.LoadAssetAsync<GameObject>("NetworkSettingGlobal.prefab");
                    go.Completed += obj =>
                    {
                        var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                        UnityEngine.Object.DontDestroyOnLoad(uiGo);
                        globalNetworkSetting = (NetworkSettingGlobal)uiGo.GetComponent("NetworkSettingGlobal");
                    };
                }
            }
        }
        /// <summary>
        /// Fills the common device data, then records one entry keyed by numeric property codes,
        /// with the current space id as a string, under the NPC turn-on data source.
        /// </summary>
        private static void RecordBasic()
        {
            var baseInfo = DataAnalysis.Get();
            baseInfo.dataCommon.InitBasic();
            var properties = new Hashtable();
            properties.Add("002001", "1");//网络环境
            properties.Add("002003", baseInfo.dataCommon.ram);// 当前内存大小
            properties.Add("002004", baseInfo.dataCommon.rom);//当前存储大小
            properties.Add("002005", baseInfo.dataCommon.battery);
            properties.Add("002007", CommonInfo.currentSpaceId.ToString());
            properties.Add("002009", "npcid");
            baseInfo.Record(properties, DataSource.DNA_KXF_3D_EV_NPC_TURN_ON_LOG);
        }

        /// <summary>
        /// Turns core events into results for ClientInit's waits and into dialogs or restarts. Each
        /// branch compares msg.type with an enum member name.
        /// </summary>
        public static void OnInternalCoreEvent(IMessage rMessage)
        {
            Global.Message.CoreEvent msg = (Global.Message.CoreEvent)rMessage.Data;
            if (msg.type == CoreEventType.ROLE_LIST.ToString())
            {
                roles = (Role[])msg.data;
                errorMessage = "";
                StepFinished = true;
            }
            else if (msg.type == CoreEventType.WORLD_LIST.ToString())
            {
                // WorldIndex is updated only when the named world is present; otherwise it keeps
                // its old value. Example: worlds named [X, the constant world] gives index 1.
                worlds = (World[])msg.data;

                //获取 world Index
                if (WorldExisted(world))
                {
                    ClientManager.Instance.WorldIndex = FindWorld(world);
                }

                errorMessage = "";
                StepFinished = true;
            }
            else if (msg.type == CoreEventType.SPACE_LIST.ToString())
            {
                spaces = (Baidu.VR.Zion.Internal.Message.Space[])msg.data;
                errorMessage = "";
                StepFinished = true;
            }
            else if (msg.type == CoreEventType.ROLE_LIST_FAILED.ToString() || msg.type == CoreEventType.WORLD_LIST_FAILED.ToString() || msg.type == CoreEventType.SPACE_LIST_FAILED.ToString())
            {
                errorMessage = (string)msg.data;
                StepFinished = true;
            }
            else if (msg.type == CoreEventType.LOGIN.ToString())
            {
                errorMessage = "";
                StepFinished = true;

                //Guest
                GuestLogic.NeedGuestLogic = ClientManager.Instance.AnonymousLogin;

                //初始化访客登录
                if (GuestLogic.NeedGuestLogic && guestLogic == null)
                {
                    guestLogic = new GuestLogic();
                }
            }
            else if (msg.type == CoreEventType.LOGIN_FAILED.ToString())
            {
                errorMessage = (string)msg.data;

                var go = Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
                go.Completed += obj =>
                {
                    var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                    var cvMsg = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                    cvMsg.Init(Lang.Instance.FormatString("error_prompt"), errorMessage, RemindWindowType.CONFIRM, "", Lang.Instance.FormatString("retry"));
                    Zion.Instance.uiCanvas.Open(uiGo);
                    cvMsg.onConfirmClick.AddListener(() =>
                    {
                        Zion.Instance.uiCanvas.Close(uiGo);
                        UnityEngine.Object.Destroy(uiGo);

                        ReStart();
                    });
                };
            }
            else if (msg.type == CoreEventType.ANONYMOUSE_LOGIN_SUCCEED.ToString())
            {
                ReStart();
            }
            else if (msg.type == CoreEventType.NETWORK_DISCONNECT.ToString())
            {
                errorMessage = "";

                //确保显示登录界面
                if (!ClientManager.Instance.AccountInfo.isLogin)
                {
                    StepFinished = true;
                }
            }
            else if (msg.type == CoreEventType.OTHERS_LOGIN.ToString())
            {
                ReStart();
            }
            else if (msg.type == CoreEventType.ENTER_WORLD_SPACE_SUCCESSED.ToString())
            {
                OnEnterWorldSpaceSuccessed((WorldSpaceInfo)msg.data);
            }
            else if (msg.type == CoreEventType.ENTER_WORLD_SPACE_FAILED.ToString())
            {
                OnEnterWorldSpaceFailed((WorldSpaceInfo)msg.data);
            }
            else if (msg.type == CoreEventType.SWITCH_SPACE_SUCCESSED.ToString())
            {
            }
            else if (msg.type == CoreEventType.SWITCH_SPACE_FAILED.ToString())
            {
                Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += obj =>
                {
                    var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                    var cvMsg = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                    cvMsg.Init(Lang.Instance.FormatString("error_prompt"), Lang.Instance.FormatString("network_exception"), RemindWindowType.CONFIRM, "", Lang.Instance.FormatString("retry"));
                    Zion.Instance.uiCanvas.Open(uiGo);
                    cvMsg.onConfirmClick.AddListener(() =>
                    {
                        Zion.Instance.uiCanvas.Close(uiGo);
                        UnityEngine.Object.Destroy(uiGo);

                        ReStart();
                    });
                };
            }
            else if (msg.type == CoreEventType.NETWORK_QUEUE_EVENT.ToString())
            {
                //显示提示界面
                var queue = (Baidu.VR.Zion.Internal.Message.Queue)msg.data;
                string text = $"排队中,剩余{queue.leftUsrCount}人";
                if (queueRemindWindow == null)
                {
                    var go = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
                    go.Completed += obj =>
                    {
                        GameObject uiGo = obj.Result;
                        queueRemindWindow = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                        queueRemindWindow.Init("提示", text, RemindWindowType.NONE, "", "");
                        Zion.Instance.uiCanvas.Open(uiGo);
                    };
                }
                else
                {
                    queueRemindWindow.content.text = text;
                    Zion.Instance.uiCanvas.Open(queueRemindWindow.gameObject);
                }
            }
            else if (msg.type == CoreEventType.ENTER_ROOM_SUCCEED.ToString() || msg.type == CoreEventType.ENTER_ROOM_FAILED.ToString())
            {
                Zion.Instance.uiCanvas.CloseAllUI();
            }
            else if (msg.type == CoreEventType.REQUEST_SHOW_INVITECODE_PACKET.ToString())
            {
                var go = Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/InviteCodePanel.prefab"));
                go.Completed += obj =>
                {
                    GameObject uiGo = obj.Result;
                    Zion.Instance.uiCanvas.Open(uiGo);
                };
            }
            else if (msg.type == CoreEventType.OPEN_SHOW_INVITECODE_PACKET.ToString())
            {
                var go = UIManager.Instance.GetPanel("InviteCodePanel");
                Zion.Instance.uiCanvas.Close(go);
            }
            else if (msg.type == CoreEventType.INVITECODE_UPDATE_MESSAGE_FAILED.ToString())
            {
                var inviteCodeScript = UIManager.Instance.GetPanel("InviteCodePanel").GetXRComponent<Hotfix.Standard.UI.InviteCodePanel>();
                inviteCodeScript.ShowErrorTips();
            }
        }

        //flutter向unity发送消息的回调
        //此处只关系flutter端登录时的消息
        public static void OnMsgFromFlutter(IMessage rMessage)
        {
            string jsonString = (string)rMessage.Data;
            FlutterUnity.MsgFromFlutter msg = LitJson.JsonMapper.ToObject<FlutterUnity.MsgFromFlutter>(jsonString);
            if (msg.mtd == "onLoginStatusChanged")
            {
                ReStart();
            }
        }

        /// <summary>
        /// 进入场景成功
        /// </summary>
        /// <param name="info"></param>
        public static void OnEnterWorldSpaceSuccessed(WorldSpaceInfo info)
        {
            CoroutineZion.Instance.StartCoroutine(StartEnterWorldSpace(info));
        }

        /// <summary>
        /// 启动加载
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumerator StartEnterWorldSpace(WorldSpaceInfo info)
        {
            bool enterWorld = info.message == "EnterWorld";
            yield return null;
            yield return WaitCGPlayFinished();
            if (!string.IsNullOrEmpty(info.world))
            {
                Debug.Log($"[Zion] StartEnterWorldSpace world:{info.world} space:{info.space} spaceid:{info.spaceId}");
                // curSpace keeps the name as the server sent it, before the overflow prefix is
                // folded ("分会场1").
                curSpace = info.space;

                //Zion 分会场
                if (info.space.StartsWith(spaceConferenceHallEx))
                {
                    info.space = DllMain.spaceConferenceHallEx;
                }

                // network is left false in every branch, so each case sends SWITCH_SPACE directly
                // with the server's space id.
                switch (info.space)
                {
                    case spaceBigWorld://希壤大世界
                        LoadScene(info.spaceId, isExitWigwam ? sceneConferenceHallLoading : sceneLoading, "", true, sceneBigWorld, "", true);
                        break;
                    case spaceConferenceHall: //主会场
                    case spaceConferenceHallEx://分会场
                        LoadScene(info.spaceId, sceneConferenceHallLoading, "", true, sceneConferenceHall, "", true);
                        break;
                    case spaceGarroRel://艺术展
                        LoadScene(info.spaceId, sceneLoading, "", true, sceneGarroRel, "", false);
                        break;
                    case spaceJalriBex://三星堆
                        LoadScene(info.spaceId, sceneLoading, "", true, sceneJalriBex, "", false);
                        break;
                    case spaceBalcony://观景台
                        LoadScene(info.spaceId, enterWorld ? "" : sceneElevatorLoading, "", true, sceneBalcony, "", true);
                        break;
                    case spaceXinPian://芯片
                        LoadScene(info.spaceId, enterWorld ? "" : sceneElevatorLoading, "", true, sceneXinPian, "", false);
                        break;
                    case spaceZhiNengJiaJu://智能家居
                        LoadScene(info.spaceId, "", "", true, sceneZhiNengJiaJu, "", false);
                        break;
                    case spaceYouYongGuan://跳水
                        LoadScene(info.spaceId, "", "", true, sceneYouYongGuan, "", false);
                        break;
                    case spaceWuRenChe://无人车
                        LoadScene(info.spaceId, "", "", true, sceneWuRenChe, "", false);
                        break;
                    case spacePritaLor://鲜奶体验馆
                        LoadScene(info.spaceId, enterWorld ? "" : sceneElevatorLoading, "", true, scenePritaLor, "", false);
                        break;
                    // Unknown spaces use the scene name and directory sent by the server.
                    default:
                        LoadScene(info.spaceId, sceneLoading, "", true, info.resourceName, info.resourceDir, false);
                        break;
                }
            }
        }

        /// <summary>
        /// 进入场景失败
        /// </summary>
        /// <param name="info"></param>
        public static void OnEnterWorldSpaceFailed(WorldSpaceInfo info)
        {
            Debug.LogError($"[Zion] DllMain::OnEnterWorldSpaceFailed world:{info.world} space:{info.space} message:{info.message}");

            var go = Addressables.LoadAssetAsync<GameObject>(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"));
            go.Completed += obj =>
            {
                var uiGo = UnityEngine.Object.Instantiate(obj.Result);
                var cvMsg = (CommonRemindWindow)uiGo.GetComponent("CommonRemindWindow");
                cvMsg.Init(Lang.Instance.FormatString("error_prompt"), info.message, RemindWindowType.CONFIRM, "", Lang.Instance.FormatString("return_to_default_scene"));
                Zion.Instance.uiCanvas.Open(uiGo);
                cvMsg.onConfirmClick.AddListener(() =>
                {
                    Zion.Instance.uiCanvas.Close(uiGo);
                    UnityEngine.Object.Destroy(uiGo);

                    LoadScene_BigWorld();
                });
            };
        }

        /// <summary>
        /// Linear scan by name. worlds must be non-null here, since both this and FindWorld iterate
        /// it unchecked.
        /// </summary>
        public static bool WorldExisted(string world)
        {
            foreach (World w in worlds)
            {
                if (w.name == world)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first match, or -1 when the name is absent.
        /// </summary>
        public static int FindWorld(string world)
        {
            for (int i = 0; i < worlds.Length; ++i)
            {
                if (worlds[i].name == world)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A null list or no match gives false.
        /// </summary>
        public static bool hasSpace(string space){
            bool exist = false;
            if(spaces != null){
                foreach(Baidu.VR.Zion.Internal.Message.Space s in spaces){
                    if(s.name == space){
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }

        /// <summary>
        /// Returns the id of the first match, or 0 when the list is null or has no match, so a
        /// caller cannot tell a missing space from one whose id is 0.
        /// </summary>
        public static ulong findSpace(string space){
            ulong id = 0;
            if(spaces != null){
                foreach(Baidu.VR.Zion.Internal.Message.Space s in spaces){
                    if(s.name == space){
                        id = s.id;
                        break;
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Checks once per frame. Without ignoreNetwork it also ends as soon as NetworkConnected is
        /// false, so the caller may resume with StepFinished still false. The callers here then
        /// look at the lists instead.
        /// </summary>
        public static IEnumerator WaitStepFinished(bool ignoreNetwork = false)
        {
            if (!ignoreNetwork)
            {
                while (!StepFinished && ClientManager.Instance.NetworkConnected)
                {
                    yield return null;
                }
            }
            else
            {
                while (!StepFinished)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Ends at once if no CG is playing; otherwise it polls each frame.
        /// </summary>
        public static IEnumerator WaitCGPlayFinished()
        {
            while (ClientManager.Instance.CGPlaying)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Order matters. The network check is stopped, the empty scene switch is sent, and the
        /// player is detached and marked DontDestroyOnLoad so it outlives the scene unload. Voice
        /// is closed unless on a cloud phone, with any exception swallowed so the restart always
        /// continues. Finally init is rerun with step -1, which disconnects first.
        /// </summary>
        public static void ReStart()
        {
            if (checkNetworkConnectStatus != null)
            {
                CoroutineZion.Instance.StopCoroutine(checkNetworkConnectStatus);
                checkNetworkConnectStatus = null;
            }

            //让Player从场景中移除
            LoadScene_Empty();
            Player.Instance.transform.parent = null;
            UnityEngine.Object.DontDestroyOnLoad(Player.Instance.gameObject);

            try
            {
                if (!ClientManager.Instance.CloudPhone)
                {
                    VoiceCheck.Instance.CloseXiaoDu();
                }
            }
            catch (Exception)
            {
            }
            
            //重新认证角色登录
            CoroutineZion.Instance.StopCoroutine(clientInit);
            clientInit = CoroutineZion.Instance.StartCoroutine(ClientInit(-1));
        }

        /// <summary>
        /// Returns the Flutter flag whether or not anything was sent. In guest mode it sends
        /// "StopGusetLogic" instead of opening the widget. msg is a JSON payload such as
        /// flutterGotoMine.
        /// </summary>
        public static bool EnterFlutter(string msg)
        {
            bool isFlutter = ClientManager.Instance.Flutter;
            if(isFlutter)
            {
                //游客登录
                if(GuestLogic.NeedGuestLogic)
                {
                    MessageDispatcher.SendMessage("StopGusetLogic");
                    return isFlutter;
                }
                MessageDispatcher.SendMessageData(Message.Type.ENTER_FLUTTER_WIDGET.ToString(),msg);
            }
            return isFlutter;
        }

        /// <summary>
        /// The command carries the type as text: type 3 gives "#cliAddCoupon 3". It is sent with an
        /// empty instance list, and the caller's callback receives the result code and message.
        /// </summary>
        public static void Pick(int type, Action<NetworkErrorCode, string> response)
        {
            Debug.Log("[Zion] Pick");

            SyncObject msg = new SyncObject();
            msg.instanceIds = new List<ulong>();
            msg.cmd = $"#cliAddCoupon {type}";
            msg.response = response;
            MessageDispatcher.SendMessageData(Global.Message.Type.SYNC_CMD.ToString(), msg);
        }
    }
}

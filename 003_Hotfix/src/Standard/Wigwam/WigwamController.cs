/*
 * Runs the local player's stay in a shared viewing room. Awake gathers scene references from
 * BaseMono.ExtralDatas, joins the RTC conference, turns the radio off, switches non-VR players to
 * first person, registers message listeners and starts two coroutines on CoroutineZion. Remote
 * players arrive and leave through CORE_EVENT messages and are placed into a SeatsPool, and a loop
 * replays their sitting animation. String messages switch between single (immersive) mode and the
 * shared view, fly the player along two points, or start a forced-leave countdown. ExitWigwam
 * undoes Awake's changes using state captured earlier: radioStatus, _thirdCamDistance and
 * m_SingleModelUI.
 */
using com.ootii.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Global.Message;
using UnityEngine.AddressableAssets;
using Hotfix.Core;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.Zion.Internal.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.UI;
using Baidu.VR;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;

namespace Hotfix.Standard.Wigwam
{
    public class WigwamController : XRBehaviour
    {
        #region Param

        //仅用于事件派发，不用于其他
        //初次登录窝棚，窝棚模式开启会使用
        public static string WigwamModel = "WIGWAM_MODEL";

        //退出窝棚时发送的消息，发送后通知其他窝棚走Exit的流程
        public static string ExitMode = "EXIT_MODE";

        //主穿越玩法开始，其他窝棚走飞行的流程
        public static string FlyMode = "FLY_MODE";

        //进单例
        public static string EnterSingleModeEvent = "ENTER_SINGLE_MDOE";

        //退出单例
        public static string ExitSingleModeEvent = "Exit_SINGLE_MDOE";

        //BillBoardmanager
        private SeatsPool m_BillBoardM;

        //单例位置
        private Transform m_SingleModelMain;

        //部分穿越位置
        private Transform m_PartModelMain;

        private Transform m_StageRoot;

        //WigwamMain的控制器
        private WigwamMainUI m_SingleModelUI;
        //摇杆
        private GameObject joystickGo;


        //摄像机
        private PlayerThirdCamera playerThirdCamera;
        //player的头
        private Transform head;

        //第一个点
        private Transform m_FirstPoint;

        //第二个点
        private Transform m_SecondPoint;

        private Vector3 _thirdCamPos;

        private Quaternion _thirdCamRot;

        #endregion
        private float _thirdCamDistance;
        private Transform m_PlayerRoot;
        private Vector3 m_originPosition;
        //Wigwam
        private WigwamPlayer m_wigwamPlayer;

        //是否在单例
        private bool m_SingleMode;

        //是否允许传送
        private bool m_Flying;

        //player
        private GameObject avatar;

        //controller
        private WigwamKind wigwamKind;

        private MediaPlayerCtrl m_MediaPlayerCtrlMain;

        private MediaPlayerCtrl m_MediaPlayerCtrlPart;

        private IEnumerator SwitchFirstPerspectiveIEnumerator;
        /// <summary>
        /// The handles are kept because the coroutines run on CoroutineZion rather than on this
        /// behaviour, so only these handles let ExitWigwam and forceLeaveConference stop them.
        /// </summary>
        private Coroutine m_OpeningSteps, m_UserAdd, m_ForceLeaveWindow;

        //电台原本的播放状态
        private bool radioStatus;

        /// <summary>
        /// One WaitForSeconds instance is reused by every pass of UserAdd instead of allocating a
        /// new one each time.
        /// </summary>
        WaitForSeconds m_WaitForAddUser = new WaitForSeconds(5f);

        // 汇演室空间id
        private const int WIGWAM_SPACEID = 19;
        private TraversseRouteDoTween doTween;

        #region 基础方法
        /// <summary>
        /// Mirrors the remote players currently seated: appended on CreateNetworkPlayer, removed by
        /// seat number on RemoveNetworkPlayer, and emptied in ExitWigwam.
        /// </summary>
        private List<Baidu.VR.Zion.NetworkPlayer> _networkPlayers = new List<NetworkPlayer>();

        /// <summary>
        /// Handles every CORE_EVENT message, but only the remove and create player types act; other
        /// types fall through untouched. The data is cast with "as", so player holds the sender's
        /// NetworkPlayer only when the payload is one.
        /// </summary>
        public void OnCoreEvent(IMessage rMessage)
        {
            CoreEvent param = (CoreEvent)rMessage.Data;
            NetworkPlayer player = param.data as NetworkPlayer;
            if (param.type == Baidu.VR.Zion.Internal.Message.CoreEventType.RemoveNetworkPlayer.ToString())
            {
                bool scusse = false;

                // Matching is by seat number, not by object reference, and stops at the first hit;
                // if no entry matches, the seat pool is left as it is.
                for (int i = 0; i < _networkPlayers.Count; i++)
                {
                    if (_networkPlayers[i].nSitNO == player.nSitNO)
                    {
                        scusse = true;
                        _networkPlayers.RemoveAt(i);
                        break;
                    }
                }
                if (scusse)
                {
                    // The seat pool is indexed from zero while nSitNO starts at one, so seat 3
                    // maps to pool slot 2.
                    m_BillBoardM.UserDelete((int)player.nSitNO.Value - 1);
                }
            }
            else if (param.type == CoreEventType.CreateNetworkPlayer.ToString())
            {
                // No duplicate check is made here, so a second create for the same seat adds
                // another list entry and calls UserAdd on the pool again.
                _networkPlayers.Add(player);
                m_BillBoardM.UserAdd(player.Avatar.gameObject, (int)player.nSitNO.Value - 1);
            }
        }

        /// <summary>
        /// Never ends by itself: every 5 seconds it replays "sit_down_2" on each tracked avatar.
        /// The null-conditional chain skips avatars without a GPUSkinningPlayerMono or player, and
        /// it must be stopped through m_UserAdd.
        /// </summary>
        private IEnumerator UserAdd()
        {
            while (true)
            {
                yield return m_WaitForAddUser;
                var count = _networkPlayers.Count;
                for (int i = 0; i < count; i++)
                {
                    //播放坐下
                    _networkPlayers[i].Avatar?.GetComponentInChildren<GPUSkinningPlayerMono>()?.Player?.Play("sit_down_2");
                }
            }

        }


        public override void OnDestroy()
        {
            if (SwitchFirstPerspectiveIEnumerator != null)
            {
                CoroutineZion.Instance.StopCoroutine(SwitchFirstPerspectiveIEnumerator);
            }

        }


        public override void Awake()
        {
            // Must be set before getRidOfOpPanel runs below, because that method hides this avatar
            // on non-VR platforms.
            avatar = GlobalData.Instance.Me.Avatar.gameObject;
            doTween = new TraversseRouteDoTween();

            //播报消息
            MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnCoreEvent);
            Singleton2<ClientManager>.Instance.GetRtcManager().EnterConference();
            // Each slot of ExtralDatas is addressed by casting a WigwamExtralData value to int,
            // and its parama is a Transform, from which components are fetched where needed.
            m_BillBoardM = BaseMono.ExtralDatas[(int)WigwamExtralData.BillBoardM].parama.GetComponent<SeatsPool>();
            m_SingleModelMain = BaseMono.ExtralDatas[(int)WigwamExtralData.SingleModelMain].parama;
            m_PartModelMain = BaseMono.ExtralDatas[(int)WigwamExtralData.PartModelMain].parama;
            m_StageRoot = BaseMono.ExtralDatas[(int)WigwamExtralData.StageRoot].parama;
            m_FirstPoint = BaseMono.ExtralDatas[(int)WigwamExtralData.FirstPoint].parama;
            m_SecondPoint = BaseMono.ExtralDatas[(int)WigwamExtralData.SecondPoint].parama;
            m_MediaPlayerCtrlMain = BaseMono.ExtralDatas[(int)WigwamExtralData.MediaPlayerCtrlMain].parama.GetComponent<MediaPlayerCtrl>();
            m_MediaPlayerCtrlPart = BaseMono.ExtralDatas[(int)WigwamExtralData.MediaPlayerCtrlPart].parama.GetComponent<MediaPlayerCtrl>();

            //步骤一 关闭Player上给传送去骗事件上的Binder
            if (Player.Instance.GetComponent<SelfPlayerBinder_MobilePhone>() != null)
                Player.Instance.GetComponent<SelfPlayerBinder_MobilePhone>().enabled = false;

            m_wigwamPlayer = BaseMono.ExtralDatas[(int)WigwamExtralData.WigwamPlayer].parama.GetXRComponent<WigwamPlayer>();
            //变成第一人称
            getRidOfOpPanel();


            //关闭电台
            radioStatus = RadioManager.Instance.GetPlayStatus();
            RadioManager.Instance.SetPlayStatus(false);

            //设置主机摇杆使用
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                Player.Instance.origin = Player.Origin.ROOM;
            }

            playerThirdCamera = Player.Instance.gameObject.GetComponent<PlayerThirdCamera>();
            head = Player.Instance.transform.Find("Interlining/Head");

            //step4 创建并监听
            RegiestListener();

            // In the room space wigwamKind is not assigned and keeps its default value; in any
            // other space it becomes Part and background music is turned off before the player is
            // initialised.
            if (DllMain.findSpace(DllMain.curSpace) == WIGWAM_SPACEID)
            {
                m_wigwamPlayer.Init(wigwamKind);
            }
            else
            {
                wigwamKind = WigwamKind.Part;
                Singleton2<ClientManager>.Instance.GetRtcClient().DisableBGM();
                m_wigwamPlayer.Init(wigwamKind);
            }

            // OpeningSteps yields for the UI prefab, so the fields it sets (m_SingleModelUI,
            // m_PlayerRoot, m_originPosition) are still unset when Awake returns.
            m_OpeningSteps = CoroutineZion.Instance.StartCoroutine(OpeningSteps());

            //开始另开的踩点检测协程
            m_UserAdd = CoroutineZion.Instance.StartCoroutine(UserAdd());
            //处于穿越中的tag
            DllMain.isExitWigwam = true;

        }

        //除了VR平台，其他平台关闭OPPANEL；
        public void getRidOfOpPanel()
        {
            // VR keeps its own view; every other platform gets the first-person view, the mobile
            // joystick and a hidden local avatar.
            if (DllMain.curPlatform != PlatformPath.VR)
            {


                SwitchFirstPerspective();
                MessageDispatcher.SendMessage(CoreEventType.MobileJoystickShow.ToString(), 0);
                avatar.SetActive(false);
            }
        }

        //切换为第一人称摄像机
        private void SwitchFirstPerspective()
        {
            // Saves the current follow distance in _thirdCamDistance before forcing it to 0, so
            // the camera sits at the head; restoreOpPanel reads that saved value back.
            playerThirdCamera = Player.Instance.gameObject.GetComponent<PlayerThirdCamera>();
            _thirdCamDistance = playerThirdCamera.Distance;
            playerThirdCamera.ForceOverrideDistance = true;
            playerThirdCamera.Distance = 0;
            _thirdCamPos = Player.Instance.hmdTransform.position;
        }


        //恢复OPPANEL状态
        public void restoreOpPanel()
        {
            if (DllMain.curPlatform != PlatformPath.VR)
            {

                // Both this method and getRidOfOpPanel use the same platform test, so the distance
                // restored here is only the one saved when switching to first person.
                playerThirdCamera.Distance = _thirdCamDistance;
                playerThirdCamera.ForceOverrideDistance = false;
                avatar.SetActive(true);
            }
        }


        /// <summary>
        /// 进入WigMain场景的动作
        /// </summary>
        /// <returns></returns>
        private IEnumerator OpeningSteps()
        {
            avatar = GlobalData.Instance.Me.Avatar.gameObject;
            int index = 0;
            index = (int)GlobalData.Instance.Me.nSitNO;
            m_BillBoardM.PlayerLogin(index, Player.Instance.gameObject);


            if (DllMain.curPlatform != PlatformPath.VR)
            {

                MessageDispatcher.SendMessageData(CoreEventType.EnterConference.ToString());
            }
            //设置主界面
            var asyncObj = Addressables.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/WigwamMain.prefab"));
            // Yielding the handle suspends the coroutine until the prefab has been instantiated;
            // asyncObj.Result is only read after that.
            yield return asyncObj;
            m_SingleModelUI = asyncObj.Result.GetXRComponent<WigwamMainUI>();
            Zion.Instance.uiCanvas.Open(asyncObj.Result);
            m_SingleModelUI.Init(WigwamKind.Main, this);


            //纠正人朝向与舞台的关系
            PeopleRelativeToTheStage();

            m_PlayerRoot = Player.Instance.transform;
            // Recorded after PeopleRelativeToTheStage has turned the player, and ExitSingleMode
            // teleports back to this point.
            m_originPosition = m_PlayerRoot.position;

            //设置强制单例
            if (Singleton2<ClientManager>.Instance.ForceSingleMode)
            {
                // Passes force so the isPlaying check in EnterSingleMode is skipped.
                EnterSingleMode(true);
            }

            yield return null;
        }


        //纠正人获任与舞台的朝向
        private void PeopleRelativeToTheStage()
        {
            // The stage's forward becomes the flat vector from stage to head, with y set to 0 so
            // the stage stays upright. For example, stage at (0,0,0) and head at (3,1.6,4) gives
            // forward (3,0,4). The player then looks at the stage.
            m_StageRoot.forward =new Vector3(Player.Instance.hmdTransform.position.x, 0, Player.Instance.hmdTransform.position.z) - new Vector3(m_StageRoot.position.x, 0, m_StageRoot.position.z);
            Player.Instance.transform.LookAt(m_StageRoot);
        }

        /// <summary>
        /// 事件监听
        /// </summary>
        private void RegiestListener()
        {
            //监听所有事件
            MessageDispatcher.AddListener(WigwamModel, PTSEnterWigwamMode);
            MessageDispatcher.AddListener(ExitMode, PTSExitWigwamMode);
            MessageDispatcher.AddListener(FlyMode, PTSFlyWigwamMode);
            MessageDispatcher.AddListener(EnterSingleModeEvent, PTSEnterSingleMode);
            MessageDispatcher.AddListener(ExitSingleModeEvent, PTSExitSingleMode);
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        private void UnRegiestListener()
        {
            //取消事件
            MessageDispatcher.RemoveListener(WigwamModel, PTSEnterWigwamMode);
            MessageDispatcher.RemoveListener(ExitMode, PTSExitWigwamMode);
            MessageDispatcher.RemoveListener(FlyMode, PTSFlyWigwamMode);
            MessageDispatcher.RemoveListener(EnterSingleModeEvent, PTSEnterSingleMode);
            MessageDispatcher.RemoveListener(ExitSingleModeEvent, PTSExitSingleMode);
            // Also removes the CORE_EVENT listener, which Awake adds directly rather than through
            // RegiestListener.
            MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnCoreEvent);
        }

        /// <summary>
        /// 进入单例模式
        /// </summary>
        /// <param name="message"></param>
        private void PTSEnterSingleMode(IMessage message)
        {
            // Only a Main-kind room reacts, and the m_SingleMode check stops a repeated message
            // from teleporting the player and switching the UI again.
            if (wigwamKind == WigwamKind.Main)
            {
                if (m_SingleMode) return;
                EnterSingleMode(true);
            }
        }
        /// <summary>
        /// 退出单例
        /// </summary>
        /// <param name="message"></param>
        private void PTSExitSingleMode(IMessage message)
        {
            if (wigwamKind == WigwamKind.Main)
            {
                ExitSingleMode();
            }
        }
        #endregion


        //wigwam模式开启
        private void PTSEnterWigwamMode(IMessage message)
        {
            // A room-mode message only matters when the player is in single mode, which it leaves;
            // otherwise nothing happens.
            if (m_SingleMode)
            {
                ExitSingleMode();
            }
        }

        //传送飞行模式开启
        private void PTSFlyWigwamMode(IMessage message)
        {
            //单例穿越模式飞行
            if (wigwamKind == WigwamKind.Main)
            {
                // Only Main-kind rooms fly. The tween moves the player root through the first and
                // then the second point; EnterSingleMode breaks it if single mode starts
                // mid-flight.
                doTween.DoTween(m_PlayerRoot, new Vector3[2] { m_FirstPoint.position, m_SecondPoint.position });
            }
        }

        //窝棚模式退出
        private void PTSExitWigwamMode(IMessage message)
        {

            // The exit message opens the countdown window instead of leaving at once; the actual
            // leave happens in forceLeaveConference.
            OnRecieveForceLeaveMessage(message);
        }



        /// <summary>
        /// 退出窝棚，会对各物体，事件，组件，坐标进行初始化赋值
        /// </summary>
        public void ExitWigwam()
        {

            // VR returns the player origin to LOBBY, matching the ROOM origin set in Awake; other
            // platforms hide the joystick shown in getRidOfOpPanel.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                Player.Instance.origin = Player.Origin.LOBBY;
            }
            else
            {

                MessageDispatcher.SendMessageData(CoreEventType.MobileJoystickHide.ToString());
            }

            //取消事件
            UnRegiestListener();
            RadioManager.Instance.SetPlayStatus(radioStatus);
            //设置avatar初始状态为站立状态

            avatar.GetComponentInChildren<Animator>()?.SetBool("isSitdown", false);


            // The coroutines are stopped before the main UI is destroyed, so none of them runs on
            // after this point.
            CoroutineZion.Instance.StopCoroutine(m_UserAdd);
            CoroutineZion.Instance.StopCoroutine(m_OpeningSteps);
            CoroutineZion.Instance.StopCoroutine(m_ForceLeaveWindow);
            Zion.Instance.uiCanvas.Close(m_SingleModelUI.BaseMono.transform);
            GameObject.Destroy(m_SingleModelUI.BaseMono.gameObject);

            if (Player.Instance.GetComponent<SelfPlayerBinder_MobilePhone>() != null)
                Player.Instance.GetComponent<SelfPlayerBinder_MobilePhone>().enabled = true;


            _networkPlayers.Clear();

            //将视角转回第三人称
            restoreOpPanel();

            Singleton2<ClientManager>.Instance.GetRtcManager().LeaveConference();
            // Cleared so the next entry does not start in forced single mode.
            Singleton2<ClientManager>.Instance.ForceSingleMode = false;
        }


        #region 单例相关
        //进入或者退出窝棚单例模式
        public void EnterOrExitCloseMode()
        {
            // Calls without force, so the meeting-not-started check still applies to this path.
            EnterSingleMode();
        }


        /// <summary>
        /// When force is false and the player is not playing yet, a tip is shown and no state
        /// changes. Otherwise any running tween is broken first so it cannot move the player after
        /// the teleport, then the UI, voice and flag switch to single mode.
        /// </summary>
        public void EnterSingleMode(bool force = false)
        {
            if (!force)
            {
                if (!m_wigwamPlayer.isPlaying)
                {
                    Hotfix.Standard.UI.Tips.ShowTips("会议还未开始，请稍后再试");
                    return;
                }
            }

            if(doTween != null)
            {
                doTween.Break();
            }
            //传送到单例位置
            m_PlayerRoot.position = wigwamKind == WigwamKind.Main ? m_SingleModelMain.position : m_PartModelMain.position;
            //视野打开后按钮的改变
            m_SingleModelUI.SwitchMode(WigwamMode.Immerse, force);
            //关闭本地Voice
            DisableRTCVoice();
            //设置为单例模式
            m_SingleMode = true;

        }
        public void ExitSingleMode()
        {
            //标记单例模式
            m_SingleMode = false;
            m_SingleModelUI.SwitchMode(WigwamMode.NoneImmerse);

            m_PlayerRoot.position = m_originPosition;

            //打开本地听见声音
            EnableRTCVoice();
            //回归朝向
            Player.Instance.transform.forward = new Vector3(m_StageRoot.position.x, 0, m_StageRoot.position.z) - new Vector3(Player.Instance.hmdTransform.position.x, 0, Player.Instance.hmdTransform.position.z);


        }
        /// <summary>
        /// Mirrors DisableRTCVoice: Main toggles both background music and near volume, while other
        /// kinds only toggle near volume. For those kinds, Awake's DisableBGM call is not undone
        /// here.
        /// </summary>
        private void EnableRTCVoice()
        {
            if (wigwamKind == WigwamKind.Main)
            {
                Singleton2<ClientManager>.Instance.GetRtcClient().EnableNearVolume();
                Singleton2<ClientManager>.Instance.GetRtcClient().EnableBGM();

            }
            else
            {
                Singleton2<ClientManager>.Instance.GetRtcClient().EnableNearVolume();

            }

        }

        private void DisableRTCVoice()
        {
            if (wigwamKind == WigwamKind.Main)
            {
                Singleton2<ClientManager>.Instance.GetRtcClient().DisableBGM();
                Singleton2<ClientManager>.Instance.GetRtcClient().DisableNearVolume();

            }
            else
            {
                Singleton2<ClientManager>.Instance.GetRtcClient().DisableNearVolume();
            }
        }
        #endregion


        #region 收到窝棚时间强制退出会议室
        /// <summary>
        /// Shared by the load callback, the countdown coroutine and the confirm handler; each of
        /// them closes and destroys the same window object.
        /// </summary>
        GameObject go;

        CommonRemindWindow window;

        /// <summary>
        /// Counts down from 15, once per second. After the first second the text shows 14, and when
        /// it reaches 0 the loop ends and the player leaves.
        /// </summary>
        private IEnumerator ForceLeaveWindow()
        {
            string content = "百度开发者大会已结束\n您将在" + "<color=#FFA07A><b> 15 </b></color>秒后自动离开会场";
            int waitForSeconds = 15;

            while (waitForSeconds > 0)
            {
                yield return new WaitForSeconds(1);
                waitForSeconds--;

                content = $"百度开发者大会已结束\n您将在" + "<color=#FFA07A><b> " + waitForSeconds.ToString() + " </b></color>秒后自动离开会场";
                window.content.text = content;
            }
            forceLeaveConference();
            Zion.Instance.uiCanvas.Close(go);
            GameObject.Destroy(go);
        }

        /// <summary>
        /// The window prefab is loaded asynchronously, so the countdown starts only when loading
        /// completes. From then on, pressing confirm and the countdown reaching zero both call
        /// forceLeaveConference and remove the window.
        /// </summary>
        private void OnRecieveForceLeaveMessage(IMessage rMessage)
        {
            Addressables.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed +=
           (obj =>
            {
                go = GameObject.Instantiate(obj.Result);
                window = go.GetComponent<CommonRemindWindow>();
                string content = "百度开发者大会已结束\n您将在" + "<color=#FFA07A><b> 15 </b></color>秒后自动离开会场";
                window.Init("", content, RemindWindowType.SingleChoose, "", "确定");
                Zion.Instance.uiCanvas.Open(go);
                m_ForceLeaveWindow = CoroutineZion.Instance.StartCoroutine(ForceLeaveWindow());
                window.onConfirmClick.AddListener(() =>
                {
                    forceLeaveConference();
                    Zion.Instance.uiCanvas.Close(go);
                    GameObject.Destroy(go);
                });
            });

        }

        void forceLeaveConference()
        {
            // Sends a "#leaveScn" command over the BCP message; the response callback ignores its
            // error code and reason. Then the countdown coroutine is stopped, so a confirm press
            // also ends the timer.
            SyncObject syncObject = new SyncObject();
            syncObject.cmd = "#leaveScn";
            syncObject.response = (delegate (NetworkErrorCode code, string reason)
            {
            });
            MessageDispatcher.SendMessageData(Baidu.VR.Zion.Global.Message.Type.BCP.ToString(), syncObject);
            CoroutineZion.Instance.StopCoroutine(m_ForceLeaveWindow);
        }
        #endregion
    }

}

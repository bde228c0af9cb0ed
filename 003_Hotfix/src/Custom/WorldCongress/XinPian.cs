/*
 * Runs an exhibit whose three buttons call baidu_danao_controller and publish the resulting
 * XinPian animator state over NetworkCustomStatus; received states are applied to AnimatorManager.
 * A WorldCongressTriggerEnter message with the data StartXinPianAnimTrigger starts the video once.
 * On ElevatorArriveAndActive it waits about a second. It then either plays the xiaoduAudio effect
 * or, on the first arrival on this device, plays an introduction clip chained to it and opens a
 * ShellActive window. All wiring happens in Start and is undone in OnDestroy.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Hotfix.DeveloperTool;
using Hotfix.Standard;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using InternalAddressable = Baidu.VR.Zion.Internal.ILRuntimeAddition.InternalAddressable;

namespace Hotfix.Custom.WorldCongress
{
    internal class XinPian : StandardXRBehaviour
    {
        private NetworkCustomStatus networkCustomStatus;
        private XinpianVideoController xinPianVideoCtrl;
        private TeleportEventListener renZhiButton;
        private TeleportEventListener ganZhiButton;
        private TeleportEventListener daNaoButton;
        private baidu_danao_controller baiduDanaoCtrl;

        /// <summary>
        /// Set on the first matching trigger message and never cleared, so the video plays at most
        /// once per component.
        /// </summary>
        private bool animTriggered;

        public override void Start()
        {
            inputMode(true);
            networkCustomStatus = BaseMono.GetComponent<NetworkCustomStatus>();
            networkCustomStatus.OnStatusUpdated += OnStatusUpdated;

            xinPianVideoCtrl = BaseMono.ExtralDatas[0].parama.GetComponent<XinpianVideoController>();
            renZhiButton = BaseMono.ExtralDatas[1].parama.GetComponent<TeleportEventListener>();
            ganZhiButton = BaseMono.ExtralDatas[2].parama.GetComponent<TeleportEventListener>();
            daNaoButton = BaseMono.ExtralDatas[3].parama.GetComponent<TeleportEventListener>();

            baiduDanaoCtrl = BaseMono.ExtralDatas[4].parama.GetComponent<baidu_danao_controller>();

            renZhiButton.onTriggerClick += OnRenZhiButtonClick;
            ganZhiButton.onTriggerClick += OnGanZhiButtonClick;
            daNaoButton.onTriggerClick += OnDaNaoButtonClick;

            com.ootii.Messages.MessageDispatcher.AddListener("WorldCongressTriggerEnter", OnWorldCongressTriggerEnter, true);
            // 播放语音解说
            com.ootii.Messages.MessageDispatcher.AddListener("ElevatorArriveAndActive", OnArriveBaiduWorld);

            // Same spawn pose fallback as WurenChe, used only when CurPlayerCG is empty.
            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                Transform tf = GameObject.Find("StartPoint").transform;

                ClientManager.Instance.InitPosition = tf.position;
                ClientManager.Instance.InitRotation = tf.rotation;
            }
        }

        public override void OnDestroy()
        {
            renZhiButton.onTriggerClick -= OnRenZhiButtonClick;
            ganZhiButton.onTriggerClick -= OnGanZhiButtonClick;
            daNaoButton.onTriggerClick -= OnDaNaoButtonClick;
            networkCustomStatus.OnStatusUpdated -= OnStatusUpdated;

            com.ootii.Messages.MessageDispatcher.RemoveListener("WorldCongressTriggerEnter", OnWorldCongressTriggerEnter, true);
            com.ootii.Messages.MessageDispatcher.RemoveListener("ElevatorArriveAndActive", OnArriveBaiduWorld);
        }

        private void OnRenZhiButtonClick(Teleport.GazeType type)
        {
            baiduDanaoCtrl.OnClickRenZhiJiShu();
            SetNewStatus();
        }

        private void OnGanZhiButtonClick(Teleport.GazeType type)
        {
            baiduDanaoCtrl.OnClickGanZhiJiShu();
            SetNewStatus();
        }

        private void OnDaNaoButtonClick(Teleport.GazeType type)
        {
            baiduDanaoCtrl.OnClickBaiDuDaNao();
            SetNewStatus();
        }

        private void OnStatusUpdated(string status, float process)
        {
            if (!string.IsNullOrEmpty(status))
            {
                if (AnimatorManager.Instance != null)
                {
                    AnimatorManager.Instance.SetCurAnimatorState(status, 0);
                }
            }
        }

        private void SetNewStatus()
        {
            if (AnimatorManager.Instance != null)
            {
                string newStatus = AnimatorManager.Instance.GetCurAniamtorState(AnimatorItem.XinPian);
                networkCustomStatus.SetStatusStr(newStatus);
            }
        }

        /// <summary>
        /// Shared by every CountdownClosePanel run and never reset, so only the first arrival
        /// waits. A later arrival finds it below zero and runs the callback at once.
        /// </summary>
        private float _countDownTime = 1;

        public void OnArriveBaiduWorld(com.ootii.Messages.IMessage rMessage)
        {
            Singleton2<CoroutineZion>.Instance.StartCoroutine(CountdownClosePanel(() =>
            {
                //打开提示
                CheckActive();
            }));

        }

        /// <summary>
        /// 外壳激活检测
        /// </summary>
        private void CheckActive()
        {
            // PlayerPrefs keeps ShellFirst across sessions, so the introduction and window appear
            // only on the first arrival on a device; later arrivals just play xiaoduAudio.
            if (PlayerPrefs.GetInt("ShellFirst", 0) == 1)
            {
                PlayXiaoDuAudio();
                return;
            }

            // Set before the window starts loading, so the next arrival takes the short path even
            // if this load never completes.
            PlayerPrefs.SetInt("ShellFirst", 1);

            NearByAudio();
            InternalAddressable.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ShellActive.prefab")).Completed
                += OnWindowLoadComplete;
        }

        /// <summary>
        /// Subtracts each frame's delta from _countDownTime until it drops below zero. Starting
        /// from 1 at 60 frames per second, that takes about 60 frames. The callback is then invoked
        /// and must not be null.
        /// </summary>
        private IEnumerator CountdownClosePanel(System.Action cb)
        {
            while (_countDownTime >= 0)
            {
                yield return null;
                _countDownTime -= Time.deltaTime;
            }
            cb.Invoke();
            yield return null;
        }

        /// <summary>
        /// 附近音频
        /// </summary>
        private void NearByAudio()
        {
            // Platform 1 picks one of two named effects by channel, and any other platform plays
            // the clip by path; each passes PlayXiaoDuAudio as the callback.
            if (DllMain.curPlatform == 1)
            {
                if(DllMain.curChannel == 7)
                {
                    AudioEffectPlayer.Instance.PlayEffect("first_find_vr_guest", PlayXiaoDuAudio);
                }
                else
                {
                    AudioEffectPlayer.Instance.PlayEffect("first_find_vr", PlayXiaoDuAudio);
                }
                
            }
            else
            {
                AudioEffectPlayer.Instance.PlayEffect("Audio/shellFirst.mp3", PlayXiaoDuAudio);
            }
        }

        private void PlayXiaoDuAudio()
        {
            AudioEffectPlayer.Instance.PlayEffect("xiaoduAudio");
        }

        /// <summary>
        /// Instantiates the loaded prefab and sends the new instance as the data of a
        /// ShowSpecialWindow message.
        /// </summary>
        private void OnWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject gameObject = GameObject.Instantiate(obj.Result);
            com.ootii.Messages.MessageDispatcher.SendMessageData(Baidu.VR.Zion.Global.Message.Type.ShowSpecialWindow.ToString(), gameObject);
        }

        public void OnWorldCongressTriggerEnter(com.ootii.Messages.IMessage rMessage)
        {
            // Only the data StartXinPianAnimTrigger starts the video; other
            // WorldCongressTriggerEnter messages are ignored.
            if ((string)rMessage.Data == "StartXinPianAnimTrigger" && !animTriggered)
            {
                animTriggered = true;
                xinPianVideoCtrl.PlayVideoPlayer();
            }
        }
    }
}

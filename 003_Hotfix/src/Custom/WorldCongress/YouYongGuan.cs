/*
 * Scene script that applies networked animation states and plays a one-time animation when a
 * trigger message arrives. Start enables input, subscribes to NetworkCustomStatus updates and to
 * the "WorldCongressTriggerEnter" message, and, when CurPlayerCG is empty, takes the client's
 * initial position and rotation from the "StartPoint" object. OnDestroy removes both
 * subscriptions.
 */
using System;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using DG.Tweening;
using Hotfix.DeveloperTool;
using Hotfix.Standard;
using Newtonsoft.Json;
using static Teleport;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Hotfix.Custom.WorldCongress
{
    class YouYongGuan : StandardXRBehaviour
    {
        NetworkCustomStatus networkCustomStatus;
        baidu_renwu1_controller baiduRenwu1Ctrl;
        /// <summary>
        /// Latches after the first matching trigger, so later triggers do not restart the
        /// animation; nothing shown resets it.
        /// </summary>
        bool animTriggered;

        public override void Start()
        {
            inputMode(true);

            networkCustomStatus = this.BaseMono.GetComponent<NetworkCustomStatus>();
            networkCustomStatus.OnStatusUpdated += OnStatusUpdated;
            baiduRenwu1Ctrl = BaseMono.ExtralDatas[0].parama.GetComponent<baidu_renwu1_controller>();

            com.ootii.Messages.MessageDispatcher.AddListener("WorldCongressTriggerEnter", OnWorldCongressTriggerEnter, true);

            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                Transform initPos = GameObject.Find("StartPoint").transform;
                ClientManager.Instance.InitPosition = initPos.position;
                ClientManager.Instance.InitRotation = initPos.rotation;
            }

        }

        /// <summary>
        /// Empty status strings are ignored, as are updates that arrive while AnimatorManager has
        /// no instance.
        /// </summary>
        void OnStatusUpdated(string status, float process)
        {
            if (! string.IsNullOrEmpty(status) && AnimatorManager.Instance != null)
            {
                AnimatorManager.Instance.SetCurAnimatorState(status, 0);
            }
        }

        /// <summary>
        /// Publishes the animator's current state as the network status string.
        /// </summary>
        void SetNewStatus()
        {
            if (AnimatorManager.Instance != null)
            {
                var targetStatus =
                    AnimatorManager.Instance.GetCurAniamtorState(AnimatorItem.BaiduGirl2);
                networkCustomStatus.SetStatusStr(targetStatus);
            }
        }

        public override void OnDestroy()
        {
            com.ootii.Messages.MessageDispatcher.RemoveListener("WorldCongressTriggerEnter", OnWorldCongressTriggerEnter, true);
            networkCustomStatus.OnStatusUpdated -= OnStatusUpdated;

        }

        public void OnWorldCongressTriggerEnter(com.ootii.Messages.IMessage rMessage)
        {
            // Data is cast to string. Any other string, or any repeat after the first match, is
            // ignored.
            if ((string)rMessage.Data == "StartYouYongGuanAnimTrigger" && !animTriggered)
            {
                animTriggered = true;
                baiduRenwu1Ctrl.StartDivingAnimation();
            }
        }
    }
}

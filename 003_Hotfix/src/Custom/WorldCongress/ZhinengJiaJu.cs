/*
 * Scene script in which four teleport-event buttons each run an action on a character controller
 * and then publish the resulting animator state through NetworkCustomStatus. Incoming status
 * strings are applied to AnimatorManager, so the shared status and the local animator follow each
 * other. Start reads the controller and buttons from ExtralDatas and hooks their click events.
 * When CurPlayerCG is empty, it also sets the client's initial position and rotation from the
 * "StartPoint" object. OnDestroy unhooks every handler that Start added.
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
    class ZhinengJiaJu : StandardXRBehaviour
    {
        NetworkCustomStatus networkCustomStatus;
        baidu_renwu2_controller renwu2Ctrl;

        /// <summary>
        /// These four listeners are taken from ExtralDatas 1 to 4 in the order rest, study,
        /// recreation, get up.
        /// </summary>
        TeleportEventListener restButton;
        TeleportEventListener studyButton;
        TeleportEventListener recreationButton;
        TeleportEventListener getUpButton;

        public override void Start()
        {
            inputMode(true);

            networkCustomStatus = this.BaseMono.GetComponent<NetworkCustomStatus>();
            networkCustomStatus.OnStatusUpdated += OnStatusUpdated;
            // ExtralDatas 0 must carry the character controller that the button handlers drive.
            renwu2Ctrl = BaseMono.ExtralDatas[0].parama.GetComponent<baidu_renwu2_controller>();

            restButton = BaseMono.ExtralDatas[1].parama.GetComponent<TeleportEventListener>();
            studyButton = BaseMono.ExtralDatas[2].parama.GetComponent<TeleportEventListener>();
            recreationButton = BaseMono.ExtralDatas[3].parama.GetComponent<TeleportEventListener>();
            getUpButton = BaseMono.ExtralDatas[4].parama.GetComponent<TeleportEventListener>();

            restButton.onTriggerClick += OnRestButtonClick;
            studyButton.onTriggerClick += OnStudyButtonClick;
            recreationButton.onTriggerClick += OnRecreationButtonClick;
            getUpButton.onTriggerClick += OnGetUpButtonButtonClick;

            // The start point is used only when CurPlayerCG is empty; otherwise the client's
            // existing initial position is left unchanged.
            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                Transform initPos = GameObject.Find("StartPoint").transform;
                ClientManager.Instance.InitPosition = initPos.position;
                ClientManager.Instance.InitRotation = initPos.rotation;
            }

        }

        public override void OnDestroy()
        {
            restButton.onTriggerClick -= OnRestButtonClick;
            studyButton.onTriggerClick -= OnStudyButtonClick;
            recreationButton.onTriggerClick -= OnRecreationButtonClick;
            getUpButton.onTriggerClick -= OnGetUpButtonButtonClick;
            networkCustomStatus.OnStatusUpdated -= OnStatusUpdated;
        }

        /// <summary>
        /// Empty status strings and a missing AnimatorManager instance are both ignored, so nothing
        /// is applied before the manager exists.
        /// </summary>
        void OnStatusUpdated(string status, float process)
        {
            if (!string.IsNullOrEmpty(status) && AnimatorManager.Instance != null)
            {
                AnimatorManager.Instance.SetCurAnimatorState(status, 0);
            }
        }

        /// <summary>
        /// Reads the current state of the animator item used here and sends it as the status
        /// string; it does nothing if AnimatorManager has no instance.
        /// </summary>
        void SetNewStatus()
        {
            if (AnimatorManager.Instance != null)
            {
                var targetStatus =
                    AnimatorManager.Instance.GetCurAniamtorState(AnimatorItem.BaiduGirl1);
                networkCustomStatus.SetStatusStr(targetStatus);
            }
        }

        /// <summary>
        /// The controller call runs before SetNewStatus, so the published state is whatever
        /// AnimatorManager reports right after the action. The other three handlers follow the same
        /// order.
        /// </summary>
        void OnRestButtonClick(GazeType type)
        {
            renwu2Ctrl.OnClickRest();
            SetNewStatus();
        }

        void OnStudyButtonClick(GazeType type)
        {
            renwu2Ctrl.OnClickStudy();
            SetNewStatus();
        }

        void OnRecreationButtonClick(GazeType type)
        {
            renwu2Ctrl.OnClickRecreation();
            SetNewStatus();
        }

        void OnGetUpButtonButtonClick(GazeType type)
        {
            renwu2Ctrl.OnClickGetUp();
            SetNewStatus();
        }

    }
}

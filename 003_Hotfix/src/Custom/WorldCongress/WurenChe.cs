/*
 * Wires a vehicle exhibit's buttons to its two controllers and keeps the vehicle animation in step
 * across the network through NetworkCustomStatus. Three buttons call the vehicle controller, then
 * publish the AnimatorManager state read back for WuRenChe; incoming statuses are applied to
 * AnimatorManager at time 0. The vehicle root starts hidden in Awake and is shown when the
 * ShowWurenChe message arrives, which WurenCheController sends from its Start. OnDestroy removes
 * each handler and listener added in Awake.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Hotfix.DeveloperTool;
using Hotfix.Standard;
using UnityEngine;

namespace Hotfix.Custom.WorldCongress
{
    internal class WurenChe : StandardXRBehaviour
    {
        private NetworkCustomStatus networkCustomStatus;
        private baidu_wurenche_alpha_controller wurencheCtrl;
        private TeleportEventListener intelligentExperienceButton;
        private TeleportEventListener timeFreedomButton;
        private TeleportEventListener socialInterconnectionButton;

        // baidu_renwu3
        private baidu_renwu3_controller baiduRenwu3Ctrl;
        private TeleportEventListener chuXingButton;

        private GameObject wurenCheRoot;

        public override void Awake()
        {
            inputMode(true);
            networkCustomStatus = BaseMono.GetComponent<NetworkCustomStatus>();
            networkCustomStatus.OnStatusUpdated += OnStatusUpdated;

            wurencheCtrl = BaseMono.ExtralDatas[0].parama.GetComponent<baidu_wurenche_alpha_controller>();
            intelligentExperienceButton = BaseMono.ExtralDatas[1].parama.GetComponent<TeleportEventListener>();
            timeFreedomButton = BaseMono.ExtralDatas[2].parama.GetComponent<TeleportEventListener>();
            socialInterconnectionButton = BaseMono.ExtralDatas[3].parama.GetComponent<TeleportEventListener>();

            baiduRenwu3Ctrl = BaseMono.ExtralDatas[4].parama.GetComponent<baidu_renwu3_controller>();
            chuXingButton = BaseMono.ExtralDatas[5].parama.GetComponent<TeleportEventListener>();

            // Slot 6 is the root hidden below; slots 0 to 5 are the two controllers and four
            // buttons.
            wurenCheRoot = BaseMono.ExtralDatas[6].parama.gameObject;

            intelligentExperienceButton.onTriggerClick += OnIntelligentExperienceButtonClick;
            timeFreedomButton.onTriggerClick += OnTimeFreedomButtonClick;
            socialInterconnectionButton.onTriggerClick += OnSocialInterconnectionButtonClick;

            chuXingButton.onTriggerClick += OnChuXingButtonClick;

            wurenCheRoot.SetActive(false);

            // Registered in Awake so that a ShowWurenChe message sent from another object's Start
            // can reach it.
            com.ootii.Messages.MessageDispatcher.AddListener("ShowWurenChe", OnShowWurenChe, true);
        }

        public override void Start()
        {
            // Only when CurPlayerCG is empty is the spawn pose taken from the scene object named
            // StartPoint, which must then exist.
            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                Transform tf = GameObject.Find("StartPoint").transform;

                ClientManager.Instance.InitPosition = tf.position;
                ClientManager.Instance.InitRotation = tf.rotation;
            }
        }

        public override void OnDestroy()
        {
            intelligentExperienceButton.onTriggerClick -= OnIntelligentExperienceButtonClick;
            timeFreedomButton.onTriggerClick -= OnTimeFreedomButtonClick;
            socialInterconnectionButton.onTriggerClick -= OnSocialInterconnectionButtonClick;

            chuXingButton.onTriggerClick -= OnChuXingButtonClick;
            networkCustomStatus.OnStatusUpdated -= OnStatusUpdated;

            com.ootii.Messages.MessageDispatcher.RemoveListener("ShowWurenChe", OnShowWurenChe, true);
        }

        public void OnShowWurenChe(com.ootii.Messages.IMessage rMessage)
        {
            wurenCheRoot.SetActive(true);
        }

        /// <summary>
        /// Receives status strings from the network; empty strings are ignored, and nothing happens
        /// if AnimatorManager has no instance.
        /// </summary>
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

        /// <summary>
        /// Reads the state name after the controller call has changed it and sends it out, so other
        /// clients apply it through OnStatusUpdated.
        /// </summary>
        private void SetNewStatus()
        {
            if (AnimatorManager.Instance != null)
            {
                string newStatus = AnimatorManager.Instance.GetCurAniamtorState(AnimatorItem.WuRenChe);
                networkCustomStatus.SetStatusStr(newStatus);
            }
        }

        private void OnIntelligentExperienceButtonClick(Teleport.GazeType type)
        {
            wurencheCtrl.OnIntelligentExperienceClick();
            SetNewStatus();
        }

        private void OnTimeFreedomButtonClick(Teleport.GazeType type)
        {
            wurencheCtrl.OnTimeFreedomClick();
            SetNewStatus();
        }

        private void OnSocialInterconnectionButtonClick(Teleport.GazeType type)
        {
            wurencheCtrl.OnSocialInterconnectionClick();
            SetNewStatus();
        }

        /// <summary>
        /// Unlike the other three buttons, this one publishes no status.
        /// </summary>
        private void OnChuXingButtonClick(Teleport.GazeType type)
        {
            baiduRenwu3Ctrl.OnClickChuXing();
        }
    }
}

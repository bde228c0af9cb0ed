/*
 * Drives the wrist bracelet. Start finds its child UI and collider by fixed paths, sets a fixed
 * local pose, and hooks the model's hover event so it toggles the main panel. While guide mode is
 * on, Update shows the first guide step once, and hovering moves the guide past step 1. It also
 * listens for marquee messages and shows map-activity notices as tips. Instance holds the last
 * bracelet to run Awake so that other UI can reach it.
 */
using System;
using static Teleport;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Newtonsoft.Json;
using Baidu.VR.Zion;
using com.ootii.Messages;
using Object = UnityEngine.Object;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;

namespace Hotfix.Standard.UI.Bracelet
{
    public class BraceletModel : XRBehaviour
    {
        private TeleportEventListener teleportEventListener;

        /// <summary>
        /// Set in Awake. VR_MarqueePupWindow reads pupWindowParentNode from it to attach its
        /// popups.
        /// </summary>
        public static BraceletModel Instance;

        /// <summary>
        /// Stays 0 until the first guide step has been shown and is then 1, so Update shows that
        /// step only once.
        /// </summary>
        private int step = 0;

        private Collider trigger;

        public Baidu.VR.Zion.Global.AudioTTS atts;

        public GameObject guideTips;

        public Text guideTitle;

        public Text guideContent;


        public Transform pupWindowParentNode;

        public GameObject handleTips;

        /// <summary>
        /// Both event names are checked separately, and the base handler always runs afterwards and
        /// supplies the return value.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "CloseGuidePupWindow")
            {
                guideTips?.gameObject.SetActive(false);
            }

            if (EventType == "CloseHandleTips")
            {
                OnClickCloseHandleTips();
            }

            return base.OnUIEventListener(EventType, go);
        }

        public override void Awake()
        {
            Instance = this;
        }

        public override void Start()
        {
            // Every lookup uses a fixed child path. If a child is missing, the call chained onto
            // it throws, and the rest of Start does not run, including the hover hook and the
            // marquee listener.
            atts = BaseMono.transform.Find("AudioTTS").GetComponent<Baidu.VR.Zion.Global.AudioTTS>();
            trigger = BaseMono.transform.Find("Model").GetComponent<Collider>();
            guideTips = BaseMono.transform.Find("PupWindowParent/VRGuidePupWindow").gameObject;
            guideTitle = BaseMono.transform.Find("PupWindowParent/VRGuidePupWindow/Title").GetComponent<Text>();
            guideContent = BaseMono.transform.Find("PupWindowParent/VRGuidePupWindow/Content").GetComponent<Text>();
            pupWindowParentNode = BaseMono.transform.Find("PupWindowParent");
            handleTips = BaseMono.transform.Find("PupWindowParent/HandleTips").gameObject;
            teleportEventListener = BaseMono.transform.Find("Model").GetComponent<TeleportEventListener>();
            // Hovering over the model, not pressing a button, is what toggles the main panel.
            teleportEventListener.onHoverEnter += OnHoverEnter;
            BaseMono.transform.localPosition = new Vector3(-0.03f, 0f, -0.1f);
            BaseMono.transform.localRotation = Quaternion.identity;
            BaseMono.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            // Outside guide mode the guide popup is destroyed here. Update never needs it in that
            // case because its condition requires guide mode.
            if (GuideManager.Instance.isGuideMode == false)
            {
                UnityEngine.Object.Destroy(guideTips);
            }

            // This listener is added here and removed in OnDestroy.
            MessageDispatcher.AddListener(Type.MARQUEE_MESSAGE.ToString(), OnMarqueeMessage);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener(Type.MARQUEE_MESSAGE.ToString(), OnMarqueeMessage);
        }

        public override void Update()
        {
            // Runs on the first frame where the guide manager is at step 1. step is raised only
            // after every call in the block succeeds, so an exception leaves it at 0 and the block
            // is tried again next frame.
            if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep == 1 && step == 0)
            {
                try
                {
                    teleportEventListener.transform.DOShakePosition(1.0f, 0.01f, 15).SetEase(Ease.Linear);
                    guideTips.SetActive(true);
                    atts.TTSKey = "vr_guide_step_1";
                    atts.Play();
                    guideTitle.text = "希壤全能手环";
                    guideContent.text = "试试用手柄扳机键点击打开全能手环吧！";
                    step++;
                }
                catch (System.Exception exception)
                {
                    Debug.LogError(exception);
                }
            }
        }

        private void OnHoverEnter(GazeType obj)
        {
            Debug.Log("ShouHuan Trigger");
            // The toggle reads activeInHierarchy. If a parent is inactive, the panel reads as
            // closed and is switched on even if its own flag was already set.
            bool isActive = BaseMono.transform.Find("PupWindowParent/BraceletMainPanel").gameObject.activeInHierarchy;
            BaseMono.transform.Find("PupWindowParent/BraceletMainPanel").gameObject.SetActive(!isActive);
            // Opening or closing the panel moves the guide from step 1 to 2, and only while guide
            // mode is on.
            if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep == 1)
            {
                GuideManager.Instance.currStep++;
            }
        }

        public void OpenTrigger()
        {
            trigger.enabled = true;
        }

        public void CloseTrigger()
        {
            trigger.enabled = false;
        }

        /// <summary>
        /// Does what OnClickCloseHandleTips does, hiding the handle tips and re-enabling the
        /// collider, but only after the Timer delay of 10.
        /// </summary>
        public void HideLastTips()
        {
            Timer.DelayInvoke(10, () =>
            {
                HideTips();
                OpenTrigger();
            });
        }

        private void HideTips()
        {
            handleTips.SetActive(false);
        }

        public void OnClickCloseHandleTips()
        {
            HideTips();
            OpenTrigger();
        }

        /// <summary>
        /// Handles only MARQUEE_UP core events with a non-empty message. The JSON is parsed first
        /// as BasicMsg to read its type, then parsed again as the matching concrete type.
        /// </summary>
        private void OnMarqueeMessage(IMessage rMessage)
        {
            CoreEvent coreEvent = rMessage.Data as CoreEvent;
            if (coreEvent.type == CoreEventType.MARQUEE_UP.ToString())
            {
                NotifyMsg msg = coreEvent.data as NotifyMsg;
                if (!string.IsNullOrEmpty(msg.message))
                {
                    BasicMsg basicMsg = JsonConvert.DeserializeObject(msg.message, typeof(BasicMsg)) as BasicMsg;
                    if (basicMsg.type == "photo_share")
                    {
                        PhotoShareMsg photoShareMsg = JsonConvert.DeserializeObject(msg.message, typeof(PhotoShareMsg)) as PhotoShareMsg;
                        // 照相管理器不在这里做处理
                        return;
                    }
                    else if (basicMsg.type == "map_activity")
                    {
                        MapActivityMsg mapActivityMsg = JsonConvert.DeserializeObject(msg.message, typeof(MapActivityMsg)) as MapActivityMsg;
                        // Shows desc as the tip text, or name when desc is empty.
                        var tipsContent = string.IsNullOrEmpty(mapActivityMsg.data.desc) ? mapActivityMsg.data.name : mapActivityMsg.data.desc;
                        TipsManager.Instance.ShowMarqueeTips("最新公告", tipsContent, 10, null);
                    }
                }
            }
        }
    }
}

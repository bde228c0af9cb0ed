/*
 * Backs a call panel prefab that has two layouts, chosen by DllMain.curPlatform. When that value
 * is not 1, Awake binds ten slots, including the waiting marker, and wires the minimize button.
 * When it is 1, slot 0 separates a large variant that has minimize and a tips block from a small
 * variant without them, and the waiting marker stays unbound. Button presses arrive as named
 * events in OnUIEventListener, which asks VoiceCallManager to swap the shown button pair and then
 * sets the RTC client. _voiceCallManager is read for isPlay and currentPhone, so it must be
 * assigned before SetCallDuration, InitUI, OpenMini or any event.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VoiceCallPanel : XRBehaviour
    {
        /// <summary>
        /// Not assigned in this class; the event handlers, InitUI, OpenMini and SetCallDuration all
        /// dereference it.
        /// </summary>
        public VoiceCallManager _voiceCallManager;

        //界面的最小化按钮, 头像, 昵称, 等待对方接听, 通话计时, 麦克风开, 麦克风闭, 挂断按钮, 麦克风
        private Button minimize, micClose, hangUP, microphoneClose, micOpen, microphoneOpen;

        private Transform waitReceive;

        private Image avatarPicture;

        private Text avatarName;

        private Text callTime;

        /// <summary>
        /// 关闭麦克风
        /// </summary>
        private const string MIC_CLOSE = "MicClose";

        /// <summary>
        /// 开启麦克风
        /// </summary>
        private const string MIC_OPEN = "MicOpen";

        /// <summary>
        /// 挂断
        /// </summary>
        private const string HANGUP = "Cancel";

        /// <summary>
        /// 关闭扬声器
        /// </summary>
        private const string MICROPHONE_CLOSE = "MicrophoneClose";

        /// <summary>
        /// 开启扬声器
        /// </summary>
        private const string MICROPHONE_OPEN = "MicrophoneOpen";

        private GameObject tips;

        private Text tipsText;

        private Button returnBtn;

        public bool isWait = false;

        /// <summary>
        /// True for the large layout; it is set only on the curPlatform 1 path.
        /// </summary>
        bool isBig;
        public override void Awake()
        {
            // Any platform value other than 1 binds the full set. waitReceive is bound only on
            // this path, which is why SetData and SetCallDuration null-check it.
            if (DllMain.curPlatform != 1)
            {
                minimize = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
                avatarPicture = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
                avatarName = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
                waitReceive = BaseMono.ExtralDatas[3].parama;
                callTime = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
                micClose = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();
                hangUP = BaseMono.ExtralDatas[6].parama.GetComponent<Button>();
                microphoneClose = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
                micOpen = BaseMono.ExtralDatas[8].parama.GetComponent<Button>();
                microphoneOpen = BaseMono.ExtralDatas[9].parama.GetComponent<Button>();
                minimize.onClick.AddListener(OpenMini);
            }
            else
            {
                // A null entry at slot 0 marks the small layout, which skips minimize and tips
                // slots 11 and 12 and sets isBig to false. On this path the minimize click
                // listener is not added even in the large layout.
                if (BaseMono.ExtralDatas[0] != null)
                {
                    minimize = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
                    tips = BaseMono.ExtralDatas[11].parama.gameObject;
                    tipsText = BaseMono.ExtralDatas[12].parama.GetComponent<Text>();
                    tips.gameObject.SetActive(false);
                    isBig = true;
                    Debug.Log("是大界面");
                }
                else
                {
                    isBig = false;
                    Debug.Log("是小界面");
                }
                avatarPicture = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
                avatarName = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
                callTime = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
                micClose = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();
                hangUP = BaseMono.ExtralDatas[6].parama.GetComponent<Button>();
                microphoneClose = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
                micOpen = BaseMono.ExtralDatas[8].parama.GetComponent<Button>();
                microphoneOpen = BaseMono.ExtralDatas[9].parama.GetComponent<Button>();
            }
        }

        public override void OnDestroy()
        {
            // minimize is null in the small layout, hence the check; removing a listener that was
            // never added leaves the UnityEvent unchanged.
            if (minimize != null)
            {
                minimize.onClick.RemoveListener(OpenMini);
            }
        }

        private void OpenMini()
        {
            Debug.Log("关闭CallPanel");
            //打开通话小界面
            _voiceCallManager.OpenCallMini();
            
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
        }

        public void SetCallDuration(string callDuration)
        {
            // While the manager reports isPlay, the first update hides the waiting marker and
            // shows the timer, and later updates skip this because callTime is already active.
            // Without isPlay only the text changes, and callTime may stay hidden.
            if (_voiceCallManager.isPlay)
            {
                if (!callTime.gameObject.activeSelf)
                {
                    if (waitReceive != null)
                    {
                        waitReceive.gameObject.SetActive(false);
                    }
                    callTime.gameObject.SetActive(true);
                }
            }
            callTime.text = callDuration;
        }


        public void SetData(Sprite sprite, Phone phone, bool isWait = true)
        {
            //打开通话页面设置界面
            avatarPicture.sprite = sprite;
            // A null phone gives an empty name instead of throwing; the sprite is assigned either
            // way, so a null sprite leaves the Image without one.
            if (phone == null)
            {
                avatarName.text = "";
            }
            else
            {
                avatarName.text = phone.strSrcRoleName;
            }
            if (isWait)
            {
                if (waitReceive != null)
                {
                    waitReceive.gameObject.SetActive(true);
                }
                callTime.gameObject.SetActive(false);
            }
            else
            {
                if (waitReceive != null)
                {
                    waitReceive.gameObject.SetActive(false);
                }
                callTime.gameObject.SetActive(true);
            }
        }

        public void InitUI()
        {
            //初始化UI
            ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(true);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(true);

            // Both are enabled just above, so the manager is told to show the on halves, speaker
            // pair first and then microphone, each passed as the on and off button objects.
            _voiceCallManager.OnOpenMicrophoneClick(microphoneOpen.gameObject, microphoneClose.gameObject)
                ;
            

            _voiceCallManager.OnOpenMicClick(micOpen.gameObject, micClose.gameObject);
        }

        /// <summary>
        /// Maps event names from the prefab to actions. The five audio and hang-up events have the
        /// manager update the buttons, also set the RTC client for the audio events, and return
        /// false without calling the base handler. Every other name, including return, magnify and
        /// minimize, falls through to base.OnUIEventListener after its own action.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == MIC_CLOSE)
            {//关闭麦克风
                _voiceCallManager.OnCloseMicClick(micOpen.gameObject, micClose.gameObject);
                ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(false);
                return false;
            }
            else if (EventType == MIC_OPEN)
            {//开启麦克风
                _voiceCallManager.OnOpenMicClick(micOpen.gameObject, micClose.gameObject);
                ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(true);
                return false;
            }
            else if (EventType == HANGUP)
            {//挂断(红色那个)
                // The hang-up message goes out before the manager handles this panel's GameObject.
                FriendDefine.SendPhoneHungUp();
                _voiceCallManager.OnHangUPClick(BaseMono.gameObject);
                return false;
            }
            else if (EventType == MICROPHONE_CLOSE)
            {//关闭扬声器
                _voiceCallManager.OnCloseMicrophoneClick(microphoneOpen.gameObject, microphoneClose.gameObject);
                ClientManager.Instance.GetRtcClient().SetSpeakerEnable(false);
                return false;
            }
            else if (EventType == MICROPHONE_OPEN)
            {//开启扬声器
                _voiceCallManager.OnOpenMicrophoneClick(microphoneOpen.gameObject, microphoneClose.gameObject);
                ClientManager.Instance.GetRtcClient().SetSpeakerEnable(true);
                return false;
            }
            else if (EventType == "return")
            {
                Debug.Log("后退到哪?????????????");
            }
            else if (EventType == "magnify")
            {
                // Reopens the full panel for the manager's currentPhone.
                _voiceCallManager.OpenCallPanel(_voiceCallManager.currentPhone);
            }
            else if (EventType == "minimize")
            {
                _voiceCallManager.OpenCallMini();
            }

            return base.OnUIEventListener(EventType, go);
        }

        private void VoiceCallReturn()
        {
            Zion.Instance.uiCanvas.Close(BaseMono.transform);
        }
    }
}

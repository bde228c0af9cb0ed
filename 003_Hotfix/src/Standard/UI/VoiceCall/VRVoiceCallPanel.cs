/*
 * Runs the full-size VR call panel, which is used both while waiting for an answer and during the
 * call. Awake binds thirteen UI parts from BaseMono.ExtralDatas by index, wires the buttons, and
 * opens then closes the panel through the UI canvas, which leaves it closed. SetData fills in the
 * avatar and name and chooses between the waiting marker and the call timer; SetCallDuration later
 * switches to the timer and writes the time. The microphone and speaker each use a button pair
 * that swaps on click and sets the RTC client. InitUI resets both to on, and SyncUI redraws the
 * pairs from the RTC client.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.UI.Bracelet;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace Hotfix.Standard.UI.VoiceCall
{
    public class VRVoiceCallPanel : XRBehaviour
    {
        public PhoneListenerManager _voiceCallManager;
        //界面的最小化按钮, 头像, 昵称, 等待对方接听, 通话计时, 麦克风开, 麦克风闭, 挂断按钮, 麦克风
        private Button minimize, micClose,hangUP, microphoneClose, micOpen, microphoneOpen, returnBtn;

        /// <summary>
        /// Marker shown while the other side has not answered; SetData and SetCallDuration toggle
        /// it against callTime.
        /// </summary>
        private Transform waitReceive;

        /// <summary>
        /// Notice area filled by SetCallTips and hidden again three seconds later by TipsWaitHide.
        /// </summary>
        private Transform tips;

        private Image avatarPicture;

        private Text avatarName;

        private Text callTime;

        private Text tipsText;

        public VRFriendPanel vrFriendPanel;

        

        public override void Awake()
        {
            // The slot order differs from VRMiniVoiceCall: slot 3 is the waiting marker Transform,
            // used as it is, and slots 11 and 12 hold the tips block and its text.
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
            returnBtn = BaseMono.ExtralDatas[10].parama.GetComponent<Button>();
            
            tips = BaseMono.ExtralDatas[11].parama;
            tipsText = BaseMono.ExtralDatas[12].parama.GetComponent<Text>();

            minimize.onClick.AddListener(OpenMini);
            returnBtn.onClick.AddListener(VoiceCallReturn);
            micOpen.onClick.AddListener(MicOpen);
            micClose.onClick.AddListener(MicClose);
            hangUP.onClick.AddListener(HangUP);
            microphoneOpen.onClick.AddListener(MicroPhoneOpen);
            microphoneClose.onClick.AddListener(MicroPhoneClose);

            // Open immediately followed by Close runs the canvas's open and close handling once
            // and ends with the panel closed.
            Zion.Instance.uiCanvas.Open(BaseMono.gameObject);
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            returnBtn.gameObject.SetActive(false);
            tips.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets audio for a call by enabling the RTC microphone and speaker, then shows the on
        /// half of each pair, so the UI and the RTC state agree without reading back.
        /// </summary>
        public void InitUI()
        {
            //初始化UI
            ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(true);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(true);

            micOpen.gameObject.SetActive(true);
            micClose.gameObject.SetActive(false);

            microphoneOpen.gameObject.SetActive(true);
            microphoneClose.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike InitUI this reads the RTC client instead of writing it, so it picks up changes
        /// made through another view, such as VRMiniVoiceCall.
        /// </summary>
        public void SyncUI()
        {
            if (ClientManager.Instance.GetRtcClient().GetMicrophoneEnable())
            {
                micOpen.gameObject.SetActive(true);
                micClose.gameObject.SetActive(false);
            }
            else
            {
                micOpen.gameObject.SetActive(false);
                micClose.gameObject.SetActive(true);
            }

            if (ClientManager.Instance.GetRtcClient().GetSpeakerEnable())
            {
                microphoneOpen.gameObject.SetActive(true);
                microphoneClose.gameObject.SetActive(false);
            }
            else
            {
                microphoneOpen.gameObject.SetActive(false);
                microphoneClose.gameObject.SetActive(true);
            }
        }

        public void SetCallTips(string content)
        {
            tipsText.text = content;
            tips.gameObject.SetActive(true);
            // Each call starts its own three-second timer on the shared CoroutineZion singleton
            // and none is stopped. With two calls one second apart, the first timer hides the
            // second tip two seconds after it appeared.
            Baidu.VR.Singleton2<CoroutineZion>.Instance.StartCoroutine(TipsWaitHide());
        }

        /// <summary>
        /// 提示延时关闭
        /// </summary>
        /// <returns></returns>
        private IEnumerator TipsWaitHide()
        {
            yield return new WaitForSeconds(3f);

            tips.gameObject.SetActive(false);
        }

        private void OpenMini()
        {
            // The full panel closes before PhoneListenerManager opens the mini view, the reverse
            // of VRMiniVoiceCall.UnWind.
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);

            PhoneListenerManager.Instance.OpenCallMini();
        }

        /// <summary>
        /// 关闭麦克风
        /// </summary>
        private void MicOpen()
        {
            // micOpen is the on-state button; clicking it shows micClose and mutes the RTC
            // microphone.
            micOpen.gameObject.SetActive(false);
            micClose.gameObject.SetActive(true);
            ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(false);
        }

        /// <summary>
        /// 打开麦克风
        /// </summary>
        private void MicClose()
        {
            micOpen.gameObject.SetActive(true);
            micClose.gameObject.SetActive(false);
            ClientManager.Instance.GetRtcClient().SetMicrophoneEnable(true);
        }

        /// <summary>
        /// 挂断
        /// </summary>
        private void HangUP()
        {
            FriendDefine.SendPhoneHungUp();
            PhoneListenerManager.Instance.CloseCall();
            Zion.Instance.uiCanvas.Close(BaseMono.transform);
        }

        /// <summary>
        /// 关闭扬声器
        /// </summary>
        private void MicroPhoneOpen()
        {
            // This pair controls the speaker: a visible microphoneOpen means the speaker is on,
            // and clicking it turns the speaker off.
            microphoneOpen.gameObject.SetActive(false);
            microphoneClose.gameObject.SetActive(true);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(false);
        }

        /// <summary>
        /// 打开扬声器
        /// </summary>
        private void MicroPhoneClose()
        {
            microphoneOpen.gameObject.SetActive(true);
            microphoneClose.gameObject.SetActive(false);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(true);
        }

        /// <summary>
        /// 设置通话时间
        /// </summary>
        /// <param name="callDuration"></param>
        public void SetCallDuration(string callDuration)
        {
            // Every duration update hides the waiting marker and shows the timer, so the first
            // tick after an answer is enough to switch the view.
            waitReceive.gameObject.SetActive(false);
            callTime.gameObject.SetActive(true);
            callTime.text = callDuration;
        }

        /// <summary>
        /// 设置头像昵称
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="phone"></param>
        /// <param name="isWait"></param>
        public void SetData(Sprite sprite, Phone phone, bool isWait = true)
        {
            avatarPicture.sprite = sprite;
            avatarName.text = phone.strSrcRoleName;
            // isWait defaults to true, so a caller opening an already connected call must pass
            // false to show the timer at once.
            if (isWait)
            {
                waitReceive.gameObject.SetActive(true);
                callTime.gameObject.SetActive(false);
            }
            else
            {
                waitReceive.gameObject.SetActive(false);
                callTime.gameObject.SetActive(true);
            }
        }

        private void VoiceCallReturn()
        {
            // Reachable only through returnBtn, which Awake hides.
            Zion.Instance.uiCanvas.Close(BaseMono.transform);
        }

    }
}

/*
 * Drives a compact in-call view for the VR layout. Awake pulls ten UI parts from
 * BaseMono.ExtralDatas by fixed index and wires the buttons; callers then push the friend's avatar
 * and name through SetData and the running time through SetCallDuration. The microphone and the
 * speaker each use a pair of buttons with one shown at a time. Clicking the visible one swaps the
 * pair and sets the RTC client to the opposite state, and SyncUI redraws both pairs from the RTC
 * client's current state. Return, expand and hang-up all remove this transform from the UI canvas.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.UI.Bracelet;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VRMiniVoiceCall : XRBehaviour
    {
        //界面的上个按钮, 切换按钮, 伙伴头像, 伙伴昵称, 时间, 麦克风开, 麦克风关, 挂断, 麦克风

        private Button returnBtn, unWind, micOpen, micClose, hangUP, microPhoneOpen, microPhoneClose;

        private Image friendPicture;

        private Text friendName;

        /// <summary>
        /// 通话时间
        /// </summary>
        private Text time;

        public override void Awake()
        {
            // Slots 0 to 9 must be in this order in the prefab's ExtralDatas; an index past the
            // end throws, and GetComponent returns null if the object lacks that component.
            returnBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            unWind = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            friendPicture = BaseMono.ExtralDatas[2].parama.GetComponent<Image>();
            friendName = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();
            time = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
            micOpen = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();
            micClose = BaseMono.ExtralDatas[6].parama.GetComponent<Button>();
            hangUP = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
            microPhoneOpen = BaseMono.ExtralDatas[8].parama.GetComponent<Button>();
            microPhoneClose = BaseMono.ExtralDatas[9].parama.GetComponent<Button>();

            returnBtn.onClick.AddListener(Return);
            unWind.onClick.AddListener(UnWind);
            micOpen.onClick.AddListener(MicOpen);
            micClose.onClick.AddListener(MicClose);
            hangUP.onClick.AddListener(HangUP);
            microPhoneOpen.onClick.AddListener(MicroPhoneOpen);
            microPhoneClose.onClick.AddListener(MicroPhoneClose);

            // The return button is wired above but hidden from the start, so Return runs only if
            // something shows it again.
            returnBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the RTC state rather than writing it, so the buttons match even when another view,
        /// such as VRVoiceCallPanel, changed the microphone or speaker. A true microphone state
        /// shows micOpen and false shows micClose, and the speaker pair follows the same rule.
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
                microPhoneOpen.gameObject.SetActive(true);
                microPhoneClose.gameObject.SetActive(false);
            }
            else
            {
                microPhoneOpen.gameObject.SetActive(false);
                microPhoneClose.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="sprite">头像</param>
        /// <param name="phone">好友信息</param>
        public void SetData(Sprite sprite, Phone phone)
        {
            friendPicture.sprite = sprite;
            // phone is dereferenced without a check, so a null Phone throws here;
            // VoiceCallPanel.SetData has an empty-name fallback instead.
            friendName.text = phone.strSrcRoleName;
        }

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="duration"></param>
        public void SetCallDuration(string duration)
        {
            time.text = duration;
        }

        private void Return()
        {
            Zion.Instance.uiCanvas.Close(BaseMono.transform);
        }

        private void UnWind()
        {
            Debug.Log("打开通话面板");
            // The mini view closes itself before asking PhoneListenerManager to open the full call
            // panel.
            Zion.Instance.uiCanvas.Close(BaseMono.transform);
            PhoneListenerManager.Instance.OpenCallPanel();
        }

        /// <summary>
        /// 关闭麦克风
        /// </summary>
        private void MicOpen()
        {
            // micOpen is the button shown while the microphone is on, so clicking it flips the
            // pair to micClose and mutes the RTC microphone.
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
            // The hang-up message is sent before PhoneListenerManager closes the call, and then
            // this view removes itself from the canvas.
            FriendDefine.SendPhoneHungUp();
            PhoneListenerManager.Instance.CloseCall();

            Zion.Instance.uiCanvas.Close(BaseMono.transform);
        }

        /// <summary>
        /// 关闭扬声器
        /// </summary>
        private void MicroPhoneOpen()
        {
            // This pair controls the speaker, not the microphone: a visible microPhoneOpen means
            // the speaker is on, and clicking it turns the speaker off.
            microPhoneOpen.gameObject.SetActive(false);
            microPhoneClose.gameObject.SetActive(true);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(false);
        }

        /// <summary>
        /// 打开扬声器
        /// </summary>
        private void MicroPhoneClose()
        {
            microPhoneOpen.gameObject.SetActive(true);
            microPhoneClose.gameObject.SetActive(false);
            ClientManager.Instance.GetRtcClient().SetSpeakerEnable(true);
        }
    }
}

/*
 * Shows an incoming call with a ten-second countdown to answer. Awake binds six UI slots, wires
 * answer and decline, and clears the view through SetData; OpenCallRequest then arms the
 * countdown, which Update drives by draining countDownBG's fill. Answering or declining sends the
 * reply for VoiceCallManager.currentPhone, stops the countdown and closes the view, and letting
 * the timer run out declines.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VoiceCallRequest : XRBehaviour
    {
        //界面的倒计时背景, 头像, 昵称, 挂断, 接听
        private Image countDownBG, avatarPicture;

        private Text avatarNameText;

        private Text speakToInvite;

        private Button hangUp, answer;

        public VoiceCallManager _voiceCallManager;

        private bool isPlay;

        private float timer;

        public override void Awake()
        {
            countDownBG = BaseMono.ExtralDatas[0].parama.GetComponent<Image>();
            avatarPicture = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
            avatarNameText = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            speakToInvite = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();
            hangUp = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            answer = BaseMono.ExtralDatas[5].parama.GetComponent<Button>();

            hangUp.onClick.AddListener(HangUP);
            answer.onClick.AddListener(AnswerVoice);
            // With no arguments this clears the avatar and name and refills the countdown, but
            // only if the object is already active in the hierarchy.
            SetData();
        }

        /// <summary>
        /// 挂断时间
        /// </summary>
        private float duration = 10f;

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="phone"></param>
        public void SetData(Sprite sprite = null, Phone phone = null)
        {
            // Skipped while the object is inactive in the hierarchy, so data passed to a hidden
            // request view is dropped.
            if (!BaseMono.gameObject.activeInHierarchy)
            {
                return;
            }
            countDownBG.fillAmount = 1f;
            avatarPicture.sprite = sprite;
            if (phone == null)
            {
                avatarNameText.text = "";
                return;
            }
            avatarNameText.text = phone.strSrcRoleName;

        }

        public void OpenCallRequest()
        {
            // SetData does not start the timer; only this does. timer is not reset here and relies
            // on StopCountDown having zeroed it.
            isPlay = true;
        }

        private void AnswerVoice()
        {
            StopCountDown();
            // The accept message is sent before the manager opens the mini view and starts the
            // call; StopCountDown has already closed this view, so the Close below repeats it.
            FriendDefine.SendPhoneAnswer(_voiceCallManager.currentPhone.id, true);            

            _voiceCallManager.OpenCallMini();
            _voiceCallManager.StartCall();

            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
        }

        /// <summary>
        /// Declines the ringing call by id, which needs currentPhone to be set; a call already
        /// going on stays.
        /// </summary>
        private void HangUP()
        {
            FriendDefine.SendPhoneAnswer(_voiceCallManager.currentPhone.id, false);
            Debug.Log("!电话应答");

            // StopCountDown also closes the view, which is how both a click and a timeout dismiss
            // it.
            StopCountDown();
            
        }

        /// <summary>
        /// 停止倒计时
        /// </summary>
        private void StopCountDown()
        {
            isPlay = false;
            timer = 0f;

            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
        }

        
        public override void Update()
        {
            if (isPlay)
            {
                timer += Time.deltaTime;
                // Example: 2.5 s after OpenCallRequest, timer/duration is 0.25 and the fill is
                // 0.75. Mathf.Lerp clamps its factor, so a timer past 10 s gives 0.
                countDownBG.fillAmount = Mathf.Lerp(1, 0, timer / duration);
                // HangUP clears isPlay through StopCountDown, so a timeout sends the decline once.
                if (timer >= duration)
                {
                    HangUP();
                }
            }
        }
    }
}

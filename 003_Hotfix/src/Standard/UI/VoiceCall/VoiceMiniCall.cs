/*
 * Small floating call badge: the whole badge is a button that reopens the full panel through
 * VoiceCallManager and closes itself. SetData shows the avatar with either the waiting marker or
 * the green in-call dot and resets the time to 00:00. SetCallDuration then updates the time and,
 * once the manager reports isPlay, swaps the waiting marker for the dot.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VoiceMiniCall : XRBehaviour
    {
        public VoiceCallManager _voiceCallManager;
        //界面的关闭按钮, 头像, 通话时间, 通话状态,等待呼叫
        private Button close;
        //头像
        private Image avatarPicture;
        //通话时间
        private Text callTime;
        //状态
        private Image greenPoint;
        //等待对方接听
        private Transform waitCall;

        public bool isWait=false;
        

        public override void Awake()
        {
            avatarPicture = BaseMono.ExtralDatas[0].parama.GetComponent<Image>();
            callTime = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            greenPoint = BaseMono.ExtralDatas[2].parama.GetComponent<Image>();
            waitCall = BaseMono.ExtralDatas[3].parama;
            // The button sits on the badge's own object, not in an ExtralDatas slot.
            close = BaseMono.GetComponent<Button>();
            close.onClick.AddListener(Close);
        }

        public override void OnDestroy()
        {
            close.onClick.RemoveListener(Close);
        }

        private void Close()
        {
            _voiceCallManager.OpenCallPanel(_voiceCallManager.currentPhone);

            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
        }

        public void SetData(Sprite sprite, bool isWait = true)
        {
            avatarPicture.sprite = sprite;
            if (isWait)
            {
                waitCall.gameObject.SetActive(true);
                greenPoint.gameObject.SetActive(false);
            }
            else
            {
                waitCall.gameObject.SetActive(false);
                greenPoint.gameObject.SetActive(true);
            }

            // This goes through SetCallDuration, so if the manager already reports isPlay the dot
            // is shown even when isWait is true.
            SetCallDuration("00:00");
        }

        public void SetCallDuration(string callDuration)
        {
            // Only the first update after isPlay becomes true swaps the waiting marker for the
            // dot; later ones find the dot active and only set the text.
            if (_voiceCallManager.isPlay)
            {
                if (!greenPoint.gameObject.activeSelf)
                {
                    greenPoint.gameObject.SetActive(true);
                    waitCall.gameObject.SetActive(false);
                }
            }
            callTime.text = callDuration;
        }
    }
}

/*
 * Shows the shell count on a hand-held panel. Each frame, and on every "UpdateShellCount" message,
 * it compares the coin count with the last value it showed. On a change it updates the text and
 * plays the show animation, and after 10 s with no further change it plays the hide animation.
 */
using com.ootii.Messages;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using MessageConfig = Baidu.VR.Zion.Internal.Message.Type;

namespace Hotfix.Standard
{
    public class ShellHandUI : XRBehaviour
    {
        private Text _shellNum;

        private Animation _ani;

        private bool _isShowing;

        /// <summary>
        /// Starts at 0, so the first nonzero count seen triggers a show.
        /// </summary>
        private long _currentNum;

        private float _passTime;

        public override void Awake()
        {
            _shellNum = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _ani = BaseMono.ExtralDatas[1].parama.GetComponent<Animation>();
            MessageDispatcher.AddListener("UpdateShellCount", OnUpdateShellEvent);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener("UpdateShellCount", OnUpdateShellEvent);
        }

        public void OnUpdateShellEvent(IMessage rMessage)
        {
            UpdateShellNum();
        }

        public override void OnEnable()
        {
            // Sets the text without updating _currentNum, so a count that differs from the last
            // shown value still triggers the show animation on the next Update.
            _shellNum.text = Singleton2<ClientManager>.Instance.coinXirang.ToString();
        }

        public override void Update()
        {
            UpdateShellNum();
            if (_isShowing)
            {
                _passTime += Time.deltaTime;
                // Time is counted from the last change; each new change resets it, so a pick at 9
                // s keeps the panel up for another 10 s.
                if (_passTime > 10f)
                {
                    _isShowing = false;
                    _ani.Play("PickShellHandHide");
                }
            }
        }

        void UpdateShellNum()
        {
            var curNum = Singleton2<ClientManager>.Instance.coinXirang;
            if (_currentNum != curNum)
            {
                _shellNum.text = Singleton2<ClientManager>.Instance.coinXirang.ToString();
                _currentNum = curNum;
                _passTime = 0f;
                // The show animation is not restarted if the panel is already visible.
                if (!_isShowing)
                {
                    _ani.Play("PickShellHandUI");
                }
                _isShowing = true;
            }
        }
    }
}

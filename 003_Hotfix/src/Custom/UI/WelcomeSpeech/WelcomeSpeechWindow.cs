/*
 * Welcome window with a greeting text, a login/register button and a look-around button, wired in
 * Awake from ExtralDatas slots 0 to 3. The two buttons report through the onConfirmLogin and
 * onConfirmLookAround callbacks, which callers assign and which may stay null because they are
 * invoked with ?.
 */
using com.ootii.Messages;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using UnityEngine;
using UnityEngine.UI;
using baidu.VR.SpeechAsistant;

namespace Hotfix.Custom.UI.WelcomeSpeech
{
    public class WelcomeSpeechWindow : XRBehaviour
    {
        Button _loginRegisterBtn;

        public AudioPlay _audioPlay;
        Button _goToSee;
        
        Text _welecomeTxt;

        public System.Action onConfirmLogin;
        public System.Action onConfirmLookAround;
        
        public override void Awake()
        {
            _loginRegisterBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            // Only the login button is null-checked; the look-around button in slot 3 must be
            // present.
            if (_loginRegisterBtn != null)
            {
                _loginRegisterBtn.onClick.AddListener(LoginRegisterButtonClick);
            }

            _audioPlay = BaseMono.ExtralDatas[1].parama.GetComponent<AudioPlay>();

            _welecomeTxt = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            _goToSee = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            _goToSee.onClick.AddListener(GoToSee);
        }

        public void SetText(string txt)
        {
            _welecomeTxt.text = txt;
        }
        
        private void LoginRegisterButtonClick()
        {
            onConfirmLogin?.Invoke();
        }

        private void GoToSee()
        {
            // LOGIN_SUCCESS goes out through the dispatcher before the callback runs, so its
            // listeners are reached before onConfirmLookAround.
            MessageDispatcher.SendMessage(Baidu.VR.Zion.Internal.Message.Type.LOGIN_SUCCESS.ToString(), 0f);
            onConfirmLookAround?.Invoke();
        }
    }
}

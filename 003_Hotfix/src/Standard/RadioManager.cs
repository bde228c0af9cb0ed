/*
 * Runs a background radio stream whose URL and on/off state come from the "radio_config" setting
 * fetched through the message dispatcher. Public calls and the config callback only set flags.
 * Update then does the work each frame in a fixed order: send a request, apply the response,
 * enable or disable the player, and refresh the play/stop button. Nothing happens until Open is
 * called, because Update returns at once while isEnable is false. The play choice persists in
 * PlayerPrefs under "IsRadioOpen", where 0 means play and 1 means stopped.
 */
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using Message = Baidu.VR.Zion.Internal.Message;

namespace Hotfix.Standard
{
    public class RadioManager : XRBehaviour
    {
        private struct RadioInfo
        {
            public int state;
            public string play_url;
        }

        private static RadioManager _instance;

        public static RadioManager Instance => _instance;

        /// <summary>
        /// Gate for Update; set only by the Open overloads.
        /// </summary>
        public bool isEnable;

        public bool isPlay = true;

        /// <summary>
        /// Config state from the last successful response; 0 means off and is also used when there
        /// is no response.
        /// </summary>
        public int radioState;

        private bool _isLink;

        /// <summary>
        /// Real time of the last request. It starts at 0, so an unforced first poll waits until
        /// realtimeSinceStartup reaches 60.
        /// </summary>
        private float _lastCheck;

        private bool _forceCheck;
        private bool _updateData;
        private bool _updatePlay;

        private bool _updateUI;

        private MediaPlayerCtrl _mediaPlayerCtrl;

        private Transform _playerTf;

        private RadioLinkResponse _response;
        
        private GameObject _radioBtn;

        /// <summary>
        /// Every instance survives scene loads, but only the first one becomes Instance.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            UnityEngine.Object.DontDestroyOnLoad(BaseMono.gameObject);
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public override void Start()
        {
            base.Start();
            // The player lives on a child object so that Update can move it to the player's
            // position without moving this object.
            var go = new GameObject("RadioAudio");
            _mediaPlayerCtrl = go.AddComponent<MediaPlayerCtrl>();
            go.transform.parent = BaseMono.transform;
            _playerTf = go.transform;
        }

        IEnumerator DelayTimeOpen()
        {
            yield return new WaitForSeconds(6);
            _forceCheck = true;
        }

        public void checkState()
        {
            _forceCheck = true;
        }

        public void ChangePlayStatus(GameObject btn)
        {
            if (btn != null)
            {
                _radioBtn = btn;
            }
            isPlay = !isPlay;
            // The stored value is inverted: playing saves 0 and stopped saves 1, matching the
            // default of 0 read by Open.
            PlayerPrefs.SetInt("IsRadioOpen", isPlay ? 0 : 1);
            if (isPlay)
            {
                _forceCheck = true;
            }
            _updatePlay = true;
            _updateUI = true;
        }

        public void SetPlayStatus(bool play)
        {
            isPlay = play;
            PlayerPrefs.SetInt("IsRadioOpen", isPlay ? 0 : 1);
            if (isPlay)
            {
                _forceCheck = true;
            }
            _updatePlay = true;
            _updateUI = true;
        }

        public bool GetPlayStatus()
        {
            return isPlay;
        }

        public void Open()
        {
            isEnable = true;
            Debug.Log("Radio Manager Open!");
            if (PlayerPrefs.GetInt("IsRadioOpen", 0) == 0)
            {
                isPlay = true;
            }
            else
            {
                isPlay = false;
            }
            if (isPlay)
            {
                _forceCheck = true;
            }
        }

        public void SetUi(GameObject btn)
        {
            if (btn == null)
            {
                return;
            }
            _radioBtn = btn;
            _updateUI = true;
        }

        /// <summary>
        /// Unlike Open(), this overload does not force a config request and only schedules a button
        /// refresh.
        /// </summary>
        public void Open(GameObject btn)
        {
            isEnable = true;
            _radioBtn = btn;
            Debug.Log("Radio Manager Open!");
            if (PlayerPrefs.GetInt("IsRadioOpen", 0) == 0)
            {
                isPlay = true;
            }
            else
            {
                isPlay = false;
            }
            _updateUI = true;
        }

        public override void Update()
        {
            // Returning before base.Update keeps a disabled manager fully idle.
            if (!isEnable)
            {
                return;
            }
            
            base.Update();
            var send = false;
            var realSecond = Time.realtimeSinceStartup;
            var forceGap = realSecond - _lastCheck;
            // Polling only happens while the stream is wanted and live or not linked. It retries
            // every 60 s after a failed or absent link and refreshes every 600 s once linked.
            if ((radioState != 0 || !_isLink) && isPlay)
            {
                if (Time.frameCount % 2 == 0)
                {
                    // The audio object follows the player only while polling is active, and only
                    // on even frames.
                    _playerTf.transform.position = Singleton2<Player>.Instance.transform.position;
                }
                if (!_isLink)
                {
                    if (forceGap >= 60)
                    {
                        send = true;
                    }
                }
                else
                {
                    if (forceGap >= 600)
                    {
                        send = true;
                    }
                }
            }
            // A forced check ignores the interval. For example, Open with play enabled makes the
            // first request in the next frame instead of 60 s after startup.
            if (_forceCheck)
            {
                send = true;
                _forceCheck = false;
            }
            if (send)
            {
                // The timer restarts on every send, forced or not, so the next periodic poll
                // counts from here.
                _lastCheck = realSecond;
                SendRadioLink("radio_config",RadioLinkRespones);
            }

            // These flags are handled in this order so that flags set by CheckData (play and UI)
            // are applied later in the same frame.
            if (_updateData)
            {
                _updateData = false;
                CheckData();
            }
            if (_updatePlay)
            {
                _updatePlay = false;
                UpdateAudioState();
            }

            if (_updateUI)
            {
                _updateUI = false;
                UpdateUI();
            }
        }

        public void SendRadioLink(string configname, System.Action<int, object> response)
        {
            try
            {
                var msg = new Message.GetConfig()
                {
                    config_name = configname,
                    response = response
                };

                com.ootii.Messages.MessageDispatcher.SendMessageData(Message.Type.GetConfig.ToString(), msg);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("SendRadioLink send Info error ,info :" + ex);
            }
        }

        /// <summary>
        /// Code 0 is success, and o is then cast to RadioLinkResponse. Any other code clears the
        /// link, which returns polling to the 60 s retry.
        /// </summary>
        public void RadioLinkRespones(int code, object o)
        {
            if (code == 0)
            {
                var resp = (RadioLinkResponse) o;
                _response = resp;
                _isLink = true;
            }
            else
            {
                _response = null;
                _isLink = false;
            }

            _updateData = true;
        }

        private void CheckData()
        {
            if (_response != null)
            {
                radioState = _response.data.state;
                // Each successful response reloads the URL into the player, even when it has not
                // changed.
                _mediaPlayerCtrl.Load(_response.data.play_url);
                _updatePlay = true;
            }
            else
            {
                radioState = 0;
            }
            _updateUI = true;
        }
        
        private void UpdateUI()
        {
            if (_radioBtn != null)
            {
                if (isPlay)
                {
                    _radioBtn.transform.GetChild(0).gameObject.SetActive(true);
                    _radioBtn.transform.GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    _radioBtn.transform.GetChild(0).gameObject.SetActive(false);
                    _radioBtn.transform.GetChild(1).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Audio plays only when the config state is nonzero and the user wants play. For example,
        /// radioState 1 with isPlay false disables the player.
        /// </summary>
        public void UpdateAudioState()
        {
            _mediaPlayerCtrl.enabled = radioState != 0 && isPlay;
        }
    }
}

/*
 * Drives the mobile beginner guide as a four-step state machine that Update polls every frame. The
 * steps are moving along z, moving along x, turning the camera's yaw by more than 60 degrees, and
 * then its pitch by more than 30 degrees. Awake reads the scene references from ExtralDatas by
 * index, adds a joystick controller to the player, plays the first TTS line, schedules the guide
 * panel for 5 s later and hides two main UI children, which OnDestroy shows again. Each step fills
 * the progress image by another 20% over 0.5 s. It also sets isCheck, so no further step is tested
 * until the tween completes and resets the baseline. Both the voice button and the close button
 * finish through OnXiaoduAwake.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Standard.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Custom.UI.BeginnerGuide
{
    /// <summary>
    /// 新手引导Mobile
    /// </summary>
    public class BeginnerGuideMobile : XRBehaviour
    {
        private GameObject _guidePart;
        private Vector3 initialPos;
        private Vector3 initialRot;
        /// <summary>
        /// Number of completed steps, from 0 to 4. The fill is offset * state / 100, giving 0.2,
        /// 0.4, 0.6 and 0.8.
        /// </summary>
        private int state = 0;
        private Button _xiaoduBtn;
        private Text _title;
        private Text _content;
        private Animator _anim;
        private Image _progress;

        private GameObject _bubble_PupWindow;
        private GameObject _mask;
        private Transform _animSwitchPos;
        private AudioTTS _atts;
        private GameObject _XiaoduPanel;
        private Button _closeBtn;

        Joystick moveJoystick;
        PlayerJoystickController playerJoystickController;
        /// <summary>
        /// Progress, in percent, added per completed step.
        /// </summary>
        private float offset = 20f;
        /// <summary>
        /// Set while a progress tween runs. It blocks every step check until the tween's OnComplete
        /// clears it.
        /// </summary>
        bool isCheck = false;

        /// <summary>
        /// Kept so OnClickCloseGuideBtn can stop the pending ShowGuidePart coroutine.
        /// </summary>
        IEnumerator ie;

        /// <summary>
        /// 移动了的距离
        /// </summary>
        private float startDistance = 0.0f;
        private float currDistance = 0.0f;

        public override void Awake()
        {
            // Baseline for the first movement step. Update compares against it from the first
            // frame onward.
            initialPos = Player.Instance.transform.position;
            // Indices 0 to 11 must match the order of the ExtralDatas entries on the attached
            // object. Each parama is used as a Transform.
            _guidePart = BaseMono.ExtralDatas[0].parama.gameObject;
            _xiaoduBtn = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            _title = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            _content = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();
            _anim = BaseMono.ExtralDatas[4].parama.GetComponent<Animator>();
            _progress = BaseMono.ExtralDatas[5].parama.GetComponent<Image>();
            _bubble_PupWindow = BaseMono.ExtralDatas[6].parama.gameObject;
            _mask = BaseMono.ExtralDatas[7].parama.gameObject;
            _animSwitchPos = BaseMono.ExtralDatas[8].parama;
            _atts = BaseMono.ExtralDatas[9].parama.GetComponent<AudioTTS>();
            _XiaoduPanel = BaseMono.ExtralDatas[10].parama.gameObject;
            _closeBtn = BaseMono.ExtralDatas[11].parama.GetComponent<Button>();

            _xiaoduBtn.onClick.AddListener(OnXiaoduAwake);
            _closeBtn.onClick.AddListener(OnClickCloseGuideBtn);

            // Added at runtime so the guide's joystick can move the player. OnDestroy removes it
            // again.
            playerJoystickController = Player.Instance.gameObject.AddComponent<PlayerJoystickController>();
            moveJoystick = _guidePart.GetComponentInChildren<Joystick>();
            playerJoystickController.moveJoystick = moveJoystick;

            _atts.TTSKey = "mobile_guide_step_1";
            _atts.Play();
            // Runs on CoroutineZion.Instance rather than on this object.
            ie = DelayInvoke(5f, ShowGuidePart);
            CoroutineZion.Instance.StartCoroutine(ie);


            // The main UI's status allatro and phone controls are hidden while the guide runs.
            // OnDestroy shows them again.
            GameObject mainUIPanel = UIManager.Instance.GetPanel("MainUIPanel");
            if (mainUIPanel != null)
            {
                mainUIPanel.transform.Find("StatusAllatro").gameObject.SetActive(false);
                mainUIPanel.transform.Find("PhoneOperationWindow").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Waits the given seconds, measured with WaitForSeconds, then invokes the action if it is
        /// not null.
        /// </summary>
        IEnumerator DelayInvoke(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action?.Invoke();
        }

        /// <summary>
        /// Shows the panel for the first movement step, with its text, its TTS line and the left
        /// hand up/down animation.
        /// </summary>
        void ShowGuidePart()
        {
            _guidePart.SetActive(true);
            _title.text = "四处转转";
            _content.text = "你可以向各个方向滑动控制盘，在希壤世界中自由行走";
            _atts.TTSKey = "mobile_guide_step_2";
            _atts.Play();
            _anim.gameObject.SetActive(true);
            _anim.Play("Guide_LeftHand_UpDown_Mobile");
        }

        public override void OnDestroy()
        {
            if(playerJoystickController != null)
            {
                UnityEngine.Object.Destroy(playerJoystickController);
            }

            GameObject mainUIPanel = UIManager.Instance.GetPanel("MainUIPanel");
            if (mainUIPanel != null)
            {
                mainUIPanel.transform.Find("StatusAllatro").gameObject.SetActive(true);
                mainUIPanel.transform.Find("PhoneOperationWindow").gameObject.SetActive(true);
            }
        }

        public override void Update()
        {
            if(Input.GetKeyDown(KeyCode.K))
            {
                Debug.Log(Player.Instance.transform.position);
            }

            // Step 0 to 1. For example, with a baseline z of 10 and the player at 10.6, the
            // difference of 0.6 exceeds 0.5, and the bar fills to 20 * 1 / 100 = 0.2.
            if (Mathf.Abs(Player.Instance.transform.position.z - initialPos.z) > (0.5f) && state == 0 && !isCheck)
            {
                state = 1;
                Debug.Log("State:" + state);
                _anim?.Play("Guide_LeftHand_LeftRight_Mobile");
                // The baseline is reset now and again when the tween completes. This way, movement
                // during the 0.5 s tween does not count toward the x step.
                initialPos = Player.Instance.transform.position;
                isCheck = true;

                _progress.DOFillAmount(offset * state / 100f, 0.5f).OnComplete(
                    () =>
                    {
                        isCheck = false;
                        initialPos = Player.Instance.transform.position;
                    });
            }

            // Step 1 to 2: the sideways x movement exceeds 0.5 units since the last baseline, and
            // the bar fills to 0.4.
            if (Mathf.Abs(Player.Instance.transform.position.x - initialPos.x) > (0.5f) && state == 1 && !isCheck)
            {
                state = 2;
                Debug.Log("State:" + state);
                // Moves the hand animation to the alternate anchor for the camera-drag hints.
                _anim.transform.position = _animSwitchPos.position;
                _anim.Play("Guide_RightHand_LeftRight_Mobile");
                _title.text = "看看四周";
                _content.text = "按住屏幕向任意方向拖动，可以旋转视角";
                _atts.TTSKey = "mobile_guide_step_3";
                _atts.Play();
                isCheck = true;
                _progress.DOFillAmount(offset * state / 100f, 0.5f).OnComplete(
                    () =>
                    {
                        isCheck = false;
                        // The yaw and pitch baseline is taken only here. The step 2 check cannot
                        // run before this, because isCheck stays true until this callback.
                        initialRot = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.eulerAngles;
                    });
            }

            // Step 2 to 3. For example, with a baseline yaw of 90 and a current yaw of 160, the
            // difference of 70 exceeds 60, and the bar fills to 0.6.
            if (Mathf.Abs(Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.eulerAngles.y - initialRot.y) > (60f) && state == 2 && !isCheck)
            {
                state = 3;
                Debug.Log("State:" + state);
                _anim.Play("Guide_RightHand_UpDown_Mobile");
                isCheck = true;
                _progress.DOFillAmount(offset * state / 100f, 0.5f).OnComplete(
                    () =>
                    {
                        isCheck = false;
                        initialRot = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.eulerAngles;
                    });
            }

            // Step 3 to 4: the pitch differs by more than 30 degrees, and the bar fills to 0.8. No
            // branch matches state 4, so the polling stops having any effect after this.
            if (Mathf.Abs(Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.eulerAngles.x - initialRot.x) > (30f) && state == 3 && !isCheck)
            {
                state = 4;
                Debug.Log("State:" + state);
                isCheck = true;
                _progress.DOFillAmount(offset * state / 100f, 0.5f).OnComplete(
                    () =>
                    {
                        isCheck = false;
                        _title.text = "小度语音助手";
                        _content.text = "有需要点击按钮，或直接喊“小度小度”，我一直都在";
                        _atts.TTSKey = "mobile_guide_step_4";
                        _atts.Play();
                        // Shows the voice button, whose click runs OnXiaoduAwake to finish the
                        // guide.
                        _xiaoduBtn.gameObject.SetActive(true);
                        _anim.gameObject.SetActive(false);
                    });
            }
        }

        /// <summary>
        /// Set by the owner. It is invoked 5 s after the final fill completes.
        /// </summary>
        public Action onComplete;
        /// <summary>
        /// This is the shared finish path for both the voice button and the close button. It fills
        /// the allatro, shows the bubble for 5 s, then calls onComplete.
        /// </summary>
        public void OnXiaoduAwake()
        {
            // Xiaodu is started only when the client is not running as a cloud phone.
            if (!ClientManager.Instance.CloudPhone)
            {
                VoiceCheck.Instance.StartXiaodu();
            }

            // Fills to 1 whatever the current step. The panel is hidden and the bubble is shown
            // only once the fill finishes.
            _progress.DOFillAmount(1, 0.5f).OnComplete(() =>
            {
                _guidePart.SetActive(false);
                _xiaoduBtn.gameObject.SetActive(false);
                _bubble_PupWindow.SetActive(true);
                _XiaoduPanel.SetActive(false);

                Timer.DelayInvoke(5f, () =>
                {
                    _bubble_PupWindow.SetActive(false);
                    _mask.SetActive(false);

                    onComplete?.Invoke();
                    // isCheck is cleared after onComplete has run.
                    isCheck = false;

                });
            });
        }


        /// <summary>
        /// Can be pressed at any step. It applies the final step's text, hides the hand animation
        /// and stops the delayed ShowGuidePart before taking the common finish path.
        /// </summary>
        public void OnClickCloseGuideBtn()
        {
            Debug.Log("CloseGuide");
            _title.text = "小度语音助手";
            _content.text = "有需要点击按钮，或直接喊“小度小度”，我一直都在";
            _anim.gameObject.SetActive(false);
            CoroutineZion.Instance.StopCoroutine(ie);
            OnXiaoduAwake();


        }
    }
}

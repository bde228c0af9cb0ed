/*
 * Drives an in-world camera panel that takes photos and records up to 60-second videos, then hands
 * the results to upload and sharing panels. On Windows, one camera renders into the panel's
 * existing RenderTexture. On the WSA, Android and iOS builds, the panel makes its own screen-sized
 * RenderTexture, shared by a first-person and a third-person camera, and only one of them is
 * active at a time. Button events come in through OnUIEventListener and switch between photo and
 * video mode, start or stop capture, and open the album. Update advances the recording timer and
 * stops recording automatically at 60 seconds. The recorder reports a finished video through
 * OnRecorderingCall, which may arrive before or after the share panel is ready.
 */
using Baidu.VR;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Baidu.VR.Zion;
using System;
using System.Collections;
using NatSuite.Recorders;
using Hotfix.Core;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// Every platform-specific branch checks DllMain.curPlatform against the constants below. An id
    /// outside those constants skips all setup, so any later branch that reads an unassigned field
    /// would hit null.
    /// </summary>
    public class CameraShootPanel : XRBehaviour
    {
        // platform ids as reported by DllMain.curPlatform
        private const int PLATFORM_WINDOWS = 1;
        private const int PLATFORM_WSA_X64 = 2;
        private const int PLATFORM_WSA_X86 = 3;
        private const int PLATFORM_ANDROID = 4;
        private const int PLATFORM_IOS = 5;

        /// <summary>
        /// Event Interface, proccess the button motion
        /// </summary>
        /// <param name="EventType"> Type of the motion </param>
        /// <param name="go"> The event-trigger gameObject</param>
        /// <returns></returns>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // The event strings must match the names sent by the panel's buttons. An unrecognised
            // string is not handled here and only reaches the base handler.
            switch (EventType)
            {
                case "SelectShoot":
                    OnSelectShootBtn();
                    break;
                case "SelectVideo":
                    OnSelectVideoBtn();
                    break;
                case "ClickShoot":
                    OnClickShootBtn();
                    break;
                case "ClickVideo":
                    OnClickVideoBtn();
                    break;
                case "ClickVideoStop":
                    OnClickVideoStopBtn();
                    break;
                case "CloseShootPage":
                    OnClickCloseBtn();
                    break;
                case "ClickAlbum":
                    OnClickAlbumBtn();
                    break;
                case "OnClickSwitch":
                    OnClickSwitchBtn();
                    break;
            }
            // Base handling runs after every event, whether or not it was handled above.
            return base.OnUIEventListener(EventType, go);
        }

        // video duration counter
        private Text _videoDuration;
        // copies of extral datas(gameobjects)
        private Image _countDownSlider;
        private GameObject _cameraBtn;
        private GameObject _videoNode;
        private GameObject _videoBtn;
        private GameObject _videoBtn_Stop;
        private GameObject _checkMark_Camera;
        private GameObject _checkMark_Video;
        private GameObject _albumBtn;
        private RawImage _shootImage;
        private Transform _pupWindow;
        private Transform _cameraEye;
        private Transform _countDownAnim;
        private Transform _whiteImage;
        private Camera _VR_Camera;
        private Camera FPS_Camera;
        private Camera TPS_Camera;
        private RawImage _shootImage_Scale;
        private RawImage _screenShootIcon;
        private GameObject mask;
        private GameObject _cameraMode;
        private GameObject _videoMode;
        private GameObject _closeBtn;
        /// <summary>
        /// Recorder component added to this GameObject in Awake. It takes screenshots, records MP4
        /// files and raises onRecorderingCall when a recording is finished.
        /// </summary>
        private NatCorderShoot _shooting;

        /// <summary>
        /// Set by OnSelectShootBtn and OnSelectVideoBtn. OnClickCloseBtn reads it to decide whether
        /// the video counter needs resetting.
        /// </summary>
        private CameraMode cameraMode = CameraMode.Shoot;
        /// <summary>
        /// When true, Update advances the timer and the duration display each frame.
        /// OnClickVideoStopBtn and ResetVideoCountDown clear it.
        /// </summary>
        private bool isStartRecord = false;

        // identifies the current recording countdown; a stop makes pending countdowns stale
        private int recordCountdownId = 0;

        // Video duration's counter
        private float timer = 0f;

        // duration of last recording video (using to exam a video whether be a shareable video)
        private long lastVideoRecordsDuration = 0;

        // render texture of camera
        private RenderTexture renderTexture;

        // loading GameObject
        private GameObject _photoAlbum;
        /// <summary>
        /// Share panel instance, loaded once through Addressables on the first non-Windows video
        /// stop and reused afterwards. OnRecorderingCall checks it to decide whether it can play
        /// the new video at once.
        /// </summary>
        private GameObject _sharePhoto;

        // border GameObject when startup
        private GameObject _shootBorder;
        // light effect when recording video
        private GameObject _breathLight;

        // to identify whether player is moving when swtich camera rotation
        private Vector3 lastPosition;
        private Vector3 currPosition;

        // have been taken a photo ? 
        private bool isContainPhoto = false;

        // using to identify front/back camera
        private bool isSelfShoot = true;

        // disstance between this UI and camera
        private float UI_FAR = 3f;
        /// <summary>
        /// Subtracted from the head's height when Awake places the panel on Windows.
        /// </summary>
        private float UI_HEIGHT;

        // player's joystick
        FixedJoystick playerJoystick;
        // this UI's joystick
        FixedJoystick thisJoystick;

        /// <summary>
        /// Upload record of the latest video. OnClickVideoBtn clears it on mobile when recording
        /// starts, and OnRecorderingCall fills it. A null value means the recorder has not yet
        /// reported the new file.
        /// </summary>
        private PhotoFileCache cache_Video = null;

        // panel's yaw while facing the player
        private float Y;

        /// <summary>
        /// Awake
        /// </summary>
        public override void Awake()
        {
            // The ExtralDatas indices differ between the two branches, so the inspector list on
            // each platform's prefab must keep exactly this order. Shifting one entry would bind
            // every later field to the wrong object.
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                _videoDuration = (BaseMono.ExtralDatas[0].parama as Component).GetComponent<Text>();
                _countDownSlider = (BaseMono.ExtralDatas[1].parama as Component).GetComponent<Image>();
                _cameraBtn = (BaseMono.ExtralDatas[2].parama as Component).gameObject;
                _videoNode = (BaseMono.ExtralDatas[3].parama as Component).gameObject;
                _videoBtn = (BaseMono.ExtralDatas[4].parama as Component).gameObject;
                _videoBtn_Stop = (BaseMono.ExtralDatas[5].parama as Component).gameObject;
                _checkMark_Camera = (BaseMono.ExtralDatas[6].parama as Component).gameObject;
                _checkMark_Video = (BaseMono.ExtralDatas[7].parama as Component).gameObject;
                _shootImage = (BaseMono.ExtralDatas[8].parama as Component).GetComponent<RawImage>();
                _cameraEye = (BaseMono.ExtralDatas[9].parama as Component).GetComponent<Transform>();
                _countDownAnim = (BaseMono.ExtralDatas[10].parama as Component).GetComponent<Transform>();
                _VR_Camera = (BaseMono.ExtralDatas[11].parama as Component).GetComponent<Camera>();
                _whiteImage = (BaseMono.ExtralDatas[12].parama as Component).GetComponent<Transform>();
                _shootImage_Scale = (BaseMono.ExtralDatas[13].parama as Component).GetComponent<RawImage>();
                _screenShootIcon = (BaseMono.ExtralDatas[14].parama as Component).GetComponent<RawImage>();
                _shootBorder = (BaseMono.ExtralDatas[15].parama as Component).gameObject;
                _breathLight = (BaseMono.ExtralDatas[16].parama as Component).gameObject;
                _albumBtn = (BaseMono.ExtralDatas[17].parama as Component).gameObject;
                _cameraMode = (BaseMono.ExtralDatas[18].parama as Component).gameObject;
                _videoMode = (BaseMono.ExtralDatas[19].parama as Component).gameObject;

                // The close button is found by child name, and the name differs from the mobile
                // prefab's "CloseBtn".
                _closeBtn = BaseMono.transform.Find("close_btn").gameObject;
                _shooting = BaseMono.gameObject.AddComponent<NatCorderShoot>();

                _shooting.rawImage = _shootImage;
                // The Windows preview reuses the texture already assigned to the RawImage, so that
                // texture must be a RenderTexture for the camera to draw into it.
                renderTexture = _shootImage.texture as RenderTexture;
                _VR_Camera.targetTexture = renderTexture;
                // The subscription is made once here, so the recorder's finished callback reaches
                // OnRecorderingCall for the whole lifetime of the component.
                _shooting.onRecorderingCall += OnRecorderingCall;

                mask = BaseMono.transform.Find("Mask").gameObject;

                // VR UI 面板朝向和位置
                Transform hmdTransform = Player.Instance.hmdTransform;

                // The head rotation is briefly flattened to yaw only, so that forward is
                // horizontal and head pitch cannot tilt the panel up or down. The original angles
                // are restored straight after.
                Vector3 preRot = hmdTransform.eulerAngles;
                hmdTransform.eulerAngles = new Vector3(0, hmdTransform.rotation.eulerAngles.y, 0);
                Vector3 lookAtPos = hmdTransform.position + hmdTransform.forward * UI_FAR;
                // The second point, twice as far ahead as lookAtPos, gives LookAt a target on the
                // same line. The panel's forward axis therefore points away from the player.
                Vector3 posAtPos = hmdTransform.position + hmdTransform.forward * UI_FAR * 2.0f;
                hmdTransform.eulerAngles = preRot;

                BaseMono.transform.position = lookAtPos;
                BaseMono.transform.LookAt(posAtPos);
                // The height is set after LookAt, so the panel stays level while sitting below
                // head height.
                BaseMono.transform.position = new Vector3(lookAtPos.x, hmdTransform.position.y - UI_HEIGHT, lookAtPos.z);

                // Guide step 3 is the point where the guide asks for the first photo.
                // OnClickShootBtn advances the guide past this step.
                if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep == 3)
                {
                    UnityEngine.Debug.Log("点击快⻔键拍下你在希壤的第一张照片吧！");
                }
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 || DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                _videoDuration = (BaseMono.ExtralDatas[0].parama as Component).GetComponent<Text>();
                _countDownSlider = (BaseMono.ExtralDatas[1].parama as Component).GetComponent<Image>();
                _cameraBtn = (BaseMono.ExtralDatas[2].parama as Component).gameObject;
                _videoNode = (BaseMono.ExtralDatas[3].parama as Component).gameObject;
                _videoBtn = (BaseMono.ExtralDatas[4].parama as Component).gameObject;
                _videoBtn_Stop = (BaseMono.ExtralDatas[5].parama as Component).gameObject;
                _checkMark_Camera = (BaseMono.ExtralDatas[6].parama as Component).gameObject;
                _checkMark_Video = (BaseMono.ExtralDatas[7].parama as Component).gameObject;
                _shootImage = (BaseMono.ExtralDatas[8].parama as Component).GetComponent<RawImage>();
                _pupWindow = (BaseMono.ExtralDatas[9].parama as Component).GetComponent<Transform>();
                _whiteImage = (BaseMono.ExtralDatas[10].parama as Component).GetComponent<Transform>();
                // The recorder is added here between the lookups. Unlike the Windows branch, the
                // RawImage gets its texture from the new RenderTexture below.
                _shooting = BaseMono.gameObject.AddComponent<NatCorderShoot>();
                _albumBtn = (BaseMono.ExtralDatas[11].parama as Component).gameObject;
                _cameraMode = (BaseMono.ExtralDatas[12].parama as Component).gameObject;
                _videoMode = (BaseMono.ExtralDatas[13].parama as Component).gameObject;

                _closeBtn = BaseMono.transform.Find("CloseBtn").gameObject;

                // The RenderTexture is screen-sized with a 24-bit depth buffer. Both capture
                // cameras share it, and whichever camera is active fills the preview.
                renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
                _shootImage.texture = renderTexture;
                _shooting.rawImage = _shootImage;

                GameObject camera1 = new GameObject("FPS_Camera");
                FPS_Camera = camera1.AddComponent<Camera>();
                FPS_Camera.targetTexture = renderTexture;
                // A far clip of 2000 lets the capture cameras see distant scenery.
                FPS_Camera.farClipPlane = 2000;

                GameObject camera2 = new GameObject("TPS_Camera");
                TPS_Camera = camera2.AddComponent<Camera>();
                TPS_Camera.targetTexture = renderTexture;
                TPS_Camera.farClipPlane = 2000;

                _shooting.onRecorderingCall += OnRecorderingCall;
            }

            // Only the WSA builds use on-screen joysticks. One belongs to the player's main UI and
            // one to this panel, and OnEnable and OnDisable swap them.
            if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86)
            {
                GameObject equipEmptyWindow = GameObject.Find("PhoneOperationWindow");
                playerJoystick = equipEmptyWindow.transform.GetChild(0).GetComponent<FixedJoystick>();
                thisJoystick = BaseMono.transform.Find("PhoneOperationWindow1").GetChild(0).GetComponent<FixedJoystick>();
            }
        }

        //-------------------------------------------------------------
        // events
        //-------------------------------------------------------------
        private void OnRecorderingCall(Texture2D startTexture,string path, byte[] data)
        {
            // Runs when the recorder finishes a file. lastVideoRecordsDuration is already set by
            // OnClickVideoStopBtn at this point, so the upload carries the recorded length in
            // whole seconds.
            UnityEngine.Debug.Log("[CameraShootPanel][OnRecorderingCall]end, duration:" + lastVideoRecordsDuration);
            cache_Video = PhotoDefine.UploadFile(Baidu.VR.Zion.Internal.Message.MaterialType.VIDEO, data, path, startTexture, lastVideoRecordsDuration);

            // _sharePhoto is only assigned in the mobile stop path. On Windows this step only
            // uploads. On mobile it covers the case where the share panel opened before the
            // recording was reported.
            if (_sharePhoto != null)
            {
                UnityEngine.Debug.Log("[CameraShootPanel][OnRecorderingCall]PlayLocalVideo");
                _sharePhoto.GetXRComponent<SharePhoto>().PlayLocalVideo(cache_Video);
            }
        }

        public override void OnEnable()
        {
            // The movement joystick is cleared first, and the panel's joystick is assigned 0.1 s
            // later. The player is not moved by either stick during the switch.
            if (DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86)
            {
                //禁用主控制摇杆
                Player.Instance.GetComponent<PlayerJoystickController>().moveJoystick = null;
                Timer.DelayInvoke(0.1f, () =>
                {
                    Player.Instance.GetComponent<PlayerJoystickController>().moveJoystick = thisJoystick;
                });

                UIManager.Instance.ClosePanel("MainUIPanel");
            }
            // Each time the panel opens it returns to photo mode with a reset video counter.
            OnSelectShootBtn();
            //重置旋转角度
            if (DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                // The eye is reset to its default facing and the VR camera is copied from it,
                // which undoes any 180° flip from OnClickSwitchBtn while the panel was closed.
                _cameraEye.localRotation = Quaternion.identity;
                _VR_Camera.transform.rotation = _cameraEye.rotation;
                // Both positions start equal, so Update's movement check begins from the panel's
                // current spot.
                lastPosition = BaseMono.transform.localPosition;
                currPosition = BaseMono.transform.localPosition;
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                if(isSelfShoot)
                {
                    // Selfie mode starts from the player's third-person camera pose. The SetParent
                    // call below keeps that world pose and then follows the third-person camera.
                    TPS_Camera.transform.position = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.position;
                    TPS_Camera.transform.rotation = Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform.rotation;
                }
                else
                {
                    FPS_Camera.transform.rotation = Player.Instance.transform.rotation;
                }

                TPS_Camera.transform.SetParent(Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform);
                // The first-person camera follows the player at 1.6 units above the player's
                // origin, looking along the player's facing.
                FPS_Camera.transform.SetParent(Player.Instance.transform);

                FPS_Camera.transform.localRotation = Quaternion.identity;
                FPS_Camera.transform.localPosition = Vector3.zero + new Vector3(0, 1.6f, 0);

                // Only one capture camera stays active, matching isSelfShoot. Both write to the
                // same RenderTexture.
                TPS_Camera.gameObject.SetActive(isSelfShoot);
                FPS_Camera.gameObject.SetActive(!isSelfShoot);
            }
        }

        public override void OnDisable()
        {
            // Mirrors OnEnable. The main joystick is given back after a 0.1 s gap with no stick
            // assigned.
            if (DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86)
            {
                //启用主控制摇杆
                Player.Instance.GetComponent<PlayerJoystickController>().moveJoystick = null;
                Timer.DelayInvoke(0.1f, () =>
                {
                    Player.Instance.GetComponent<PlayerJoystickController>().moveJoystick = playerJoystick;
                });
            }
        }

        /// <summary>
        /// Passing true shows both mode buttons and false hides them, despite the parameter name.
        /// Recording hides them so the mode cannot change mid-recording.
        /// </summary>
        private void activeCaptureModeButton(bool isHidden)
        {
          _cameraMode.gameObject.SetActive(isHidden);
          _videoMode.gameObject.SetActive(isHidden);
        }

        /// <summary>
        /// Update frame by frame, to keep face to player, and calculate video duration
        /// </summary>
        public override void Update()
        {
            // Windows shows the duration as "00:ss" and mobile as "00:00:ss". ResetVideoCountDown
            // uses the same formats.
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                if (isStartRecord)
                {
                    timer += Time.deltaTime;
                    // Example: at timer = 7.4 the floor is 7, padded to "07", which shows "00:07".
                    _videoDuration.text = "00:" + Mathf.Floor(timer).ToString().PadLeft(2, '0');
                    // The slider drains over 60 s. At timer = 15 the fill is (60 − 15) / 60 =
                    // 0.75.
                    _countDownSlider.fillAmount = (60 - timer) / 60;
                    // The check runs after the display update, so the frame that passes 60 s first
                    // shows "00:60" and then gets overwritten with "01:00" before recording stops.
                    if (timer > 60)
                    {
                        _videoDuration.text = "01:00";
                        OnClickVideoStopBtn();
                    }
                }
                //始终朝向相机
                BaseMono.transform.LookAt(Player.Instance.transform);
                // LookAt points the panel's forward axis at the player, and adding 180° to the yaw
                // turns it to face away. This keeps the orientation set in Awake, with pitch
                // forced to zero.
                Y = BaseMono.transform.localEulerAngles.y + 180;
                BaseMono.transform.localEulerAngles = new Vector3(0, Y, BaseMono.transform.localEulerAngles.z);

                // 检测是否在移动，处理相机旋转时相璇耳机的问题
                currPosition = BaseMono.transform.localPosition;
                // lastPosition only moves once the panel has drifted more than 0.1 units from it,
                // so several small moves add up until they cross the threshold.
                if (Vector3.Distance(currPosition, lastPosition) > 0.1f)
                {
                    Debug.Log("Dragging");
                    lastPosition = currPosition;
                    return;
                }
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                if (isStartRecord)
                {
                    timer += Time.deltaTime;
                    _videoDuration.text = "00:00:" + Mathf.Floor(timer).ToString().PadLeft(2, '0');
                    _countDownSlider.fillAmount = (60 - timer) / 60;
                    if (timer > 60)
                    {
                        _videoDuration.text = "00:01:00";
                        OnClickVideoStopBtn();
                    }
                }
            }
        }

        /// <summary>
        /// Event of selecting photo shooting mode
        /// </summary>
        private void OnSelectShootBtn()
        {
            cameraMode = CameraMode.Shoot;

            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                _shootBorder.SetActive(true);
                // DOKill stops the looping fade started by OnClickVideoBtn. The zero-length fade
                // then puts the light back to full alpha before it is hidden.
                _breathLight.GetComponent<Image>().DOKill();
                _breathLight.GetComponent<Image>().DOFade(endValue: 1f, duration: 0f);
                _breathLight.SetActive(false);
            }

            // 2. Reset check mark for recording mode selection 
            _checkMark_Camera.SetActive(true);
            _checkMark_Video.SetActive(false);
            // 3. Show related buttons
            _cameraBtn.SetActive(true);
            _videoNode.SetActive(false);
            // 4. Show live capture scene
             _shootImage.texture = renderTexture;
            // 5. Reset video counter 
            ResetVideoCountDown();
        }

        /// <summary>
        /// Event of selecting video shooting mode
        /// </summary>
        private void OnSelectVideoBtn()
        {
            // The recorder is prepared as soon as video mode is chosen, before the record button
            // can be pressed.
            _shooting.PrepareRecord();
            cameraMode = CameraMode.Video;
          // 1. Reset check mark for recording mode selection 
            _checkMark_Video.SetActive(true);
            _checkMark_Camera.SetActive(false);
          
            // 2. Show related buttons
            _videoNode.SetActive(true);
            _cameraBtn.SetActive(false);

            // 3. Active using videos' render target
            _shootImage.texture = renderTexture;
        }

        // capture screenshot event
        private void OnClickShootBtn()
        {
            // Windows takes the photo after a 3 s countdown from the VR camera. Mobile takes it at
            // once from whichever capture camera is active.
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                // 1.  Active count down animation
                _countDownAnim.gameObject.SetActive(true);

                // 2.  Wait 3 seconds, for count down effect
                Timer.DelayInvoke(3f, ()=>
                {
                    // 3.  Disable animation
                    _countDownAnim.gameObject.SetActive(false);

                    // 4.  Capture screen shot
                    string fullname = "";
                    // GetScreenShotTexture fills fullname through the ref parameter, and that name
                    // is then passed to the upload.
                    Texture2D t2 = _shooting.GetScreenShotTexture(_VR_Camera, PathUtils.TexturesFolderPath, ref fullname);
                    // The camera is turned off so the RawImage keeps showing the still photo
                    // instead of live rendering. It is turned back on after the flash.
                    _VR_Camera.enabled = false;

                    Debug.Log("PATH : " + PathUtils.TexturesFolderPath);
                    _shootImage.texture = t2;
                    // The white image is shown for 0.1 s as a shutter flash. The upload and the
                    // thumbnail animation start when it ends.
                    _whiteImage.gameObject.SetActive(true);

                    Timer.DelayInvoke(0.1f, () =>
                    {
                        _whiteImage.gameObject.SetActive(false);

                        // upload photo
                        PhotoDefine.UploadFile(Baidu.VR.Zion.Internal.Message.MaterialType.PHOTO, t2.EncodeToPNG(), fullname);

                        // 5.  Active square photo UI
                        _shootImage_Scale.gameObject.SetActive(true);
                        _shootImage_Scale.texture = t2;

                        // 6.  play tween, scale down to 0.2 in 1s, then show the photo icon
                        _shootImage_Scale.transform.DOScale(0.2f, 1f).OnComplete(() =>
                        {
                            _screenShootIcon.texture = t2;
                            _screenShootIcon.gameObject.SetActive(true);
                            _shootImage_Scale.gameObject.SetActive(false);
                            _shootImage_Scale.transform.DOScale(1f, 0f);

                            // Finishing the first photo during guide step 3 moves the guide on.
                            // After 0.5 s it plays the next spoken prompt, updates the bracelet
                            // tips, ends guide mode and closes this panel.
                            if (GuideManager.Instance.isGuideMode && GuideManager.Instance.currStep == 3)
                            {
                                GuideManager.Instance.currStep++;
                                Debug.Log("你的相片已经保存到XX环的相册里咯，你可以随时呼喊“小度小度”找到我，那么让我们一起去探索无限的希壤吧");
                                Timer.DelayInvoke(0.5f, () =>
                                {
                                    Standard.UI.Bracelet.BraceletModel.Instance.atts.TTSKey = "vr_guide_step_3";
                                    Standard.UI.Bracelet.BraceletModel.Instance.atts.Play();
                                    Standard.UI.Bracelet.BraceletModel.Instance.guideTips.SetActive(false);
                                    Standard.UI.Bracelet.BraceletModel.Instance.guideTips.transform.SetAsLastSibling();
                                    Standard.UI.Bracelet.BraceletModel.Instance.handleTips.SetActive(true);
                                    Standard.UI.Bracelet.BraceletModel.Instance.HideLastTips();
                                    GuideManager.Instance.isGuideMode = false;

                                    Zion.Instance.uiCanvas.Close(this.BaseMono.gameObject);
                                });
                            }
                        });

                        // These lines run right after the tween starts, not when it completes, so
                        // the live preview returns while the thumbnail is still shrinking.
                        _shootImage.texture = renderTexture;
                        _VR_Camera.targetTexture = renderTexture;
                        _VR_Camera.enabled = true;
                    });
                });
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                // 1.  Capture screen shot
                string fullname = "";
                // isSelfShoot picks the third-person camera for selfies and the first-person
                // camera otherwise.
                Texture2D t2 = _shooting.GetScreenShotTexture(isSelfShoot ? TPS_Camera : FPS_Camera, PathUtils.TexturesFolderPath, ref fullname);
                _shootImage.texture = t2;
                _whiteImage.gameObject.SetActive(true);

                Timer.DelayInvoke(0.1f, () =>
                {
                    _whiteImage.gameObject.SetActive(false);

                    // upload photo
                    PhotoFileCache cache = PhotoDefine.UploadFile(Baidu.VR.Zion.Internal.Message.MaterialType.PHOTO, t2.EncodeToPNG(), fullname);

                    // A new share panel is made for every photo through Addressables. It gets the
                    // texture and the upload record once it has loaded.
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/PhotoSharePanel.prefab"), null, false, true).Completed += delegate (AsyncOperationHandle<GameObject> obj)
                    {
                        SharePhoto sharePhoto = obj.Result.GetXRComponent<SharePhoto>();
                        Zion.Instance.uiCanvas.Open(obj.Result);
                        sharePhoto.SetPhoto(t2, cache);
                    };

                    _shootImage.texture = renderTexture;
                    TPS_Camera.targetTexture = renderTexture;

                });
            }
        }

        /// <summary>
        /// A coroutine that checks the upload once a second, logging its progress until IsSync
        /// becomes true.
        /// </summary>
        private IEnumerator WaitUploading(PhotoFileCache res)
        {
            while(!res.IsSync)
            {
                yield return new WaitForSeconds(1);
                Debug.Log(string.Format("上传中 : {0}", res.upload));
            }
        }

        /// <summary>
        /// Event of recording video
        /// </summary>
        private void OnClickVideoBtn()
        {
            // Close, album and mode buttons are hidden while recording, so the panel cannot be
            // left or switched mid-recording. OnClickVideoStopBtn shows them again.
            _closeBtn.gameObject.SetActive(false);
            _albumBtn.gameObject.SetActive(false);
            activeCaptureModeButton(false);
            if (DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                _countDownAnim.gameObject.SetActive(true);
                _videoBtn.SetActive(false);
                _videoBtn_Stop.SetActive(true);
                // Each countdown takes a new id. Stopping increments recordCountdownId, so a
                // countdown cancelled within its 3 s returns early. Example: start sets the id to
                // 1, stop raises it to 2, and the delayed callback sees 1 ≠ 2 and skips recording.
                int countdownId = ++recordCountdownId;
                Timer.DelayInvoke(3f, () =>
                {
                    if (countdownId != recordCountdownId) return;
                    _breathLight.SetActive(true);
                    // The breathing light fades between full and half alpha every second,
                    // repeating forever until OnSelectShootBtn or OnClickVideoStopBtn kills the
                    // tween.
                    _breathLight.GetComponent<Image>().DOFade(endValue: 0.5f, duration: 1f).SetLoops(-1,LoopType.Yoyo);

                    _countDownAnim.gameObject.SetActive(false);
                    isStartRecord = true;
                    // Records 1920×1080 MP4 into the videos folder. The camera's target texture is
                    // then set back to the preview RenderTexture.
                    _shooting.RecordingToMP4(1920, 1080, _VR_Camera, PathUtils.VideosFolderPath, null);
                    _VR_Camera.targetTexture = renderTexture;
                });
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                isStartRecord = true;
                // Clearing the previous video record means the stop handler will not replay an old
                // video before the recorder reports the new one.
                cache_Video = null;
                _shooting.RecordingToMP4(1920, 1080, isSelfShoot ? TPS_Camera : FPS_Camera, PathUtils.VideosFolderPath, null);
                if (isSelfShoot) TPS_Camera.targetTexture = renderTexture;
                else FPS_Camera.targetTexture = renderTexture;
                _videoBtn.SetActive(false);
                _videoBtn_Stop.SetActive(true);
            }
        }

        // stop recording events
        private void OnClickVideoStopBtn()
        {
            UnityEngine.Debug.Log("[CameraShootPanel][OnClickVideoStopBtn]start");

            _closeBtn.gameObject.SetActive(true);
            _albumBtn.gameObject.SetActive(true);
            activeCaptureModeButton(true);

            isStartRecord = false; 
            // Raising the id cancels a Windows countdown that has not yet started recording.
            recordCountdownId++;
            // The duration is cut to whole seconds, so 12.8 s is stored as 12. It is set before
            // StopRecording, so it is already in place whenever OnRecorderingCall runs.
            lastVideoRecordsDuration = (long)timer;
            timer = 0;

            _shooting.StopRecording();
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                _VR_Camera.targetTexture = renderTexture;
                _countDownAnim.gameObject.SetActive(false);

                _breathLight.GetComponent<Image>().DOKill();
                _breathLight.GetComponent<Image>().DOFade(endValue: 1f, duration: 0f);
                _breathLight.SetActive(false);
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                // The share panel loads only once. Whichever finishes second, the panel load or
                // the recorder callback, starts playback: here if cache_Video is already set,
                // otherwise in OnRecorderingCall.
                if(_sharePhoto == null)
                {
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/PhotoSharePanel.prefab"), null, false, true).Completed += delegate (AsyncOperationHandle<GameObject> obj)
                    {
                        _sharePhoto = obj.Result;
                        UnityEngine.Debug.Log("[CameraShootPanel][OnClickVideoStopBtn]Open _sharePhoto");
                        Zion.Instance.uiCanvas.Open(_sharePhoto);
                        if (cache_Video != null)
                        {
                            UnityEngine.Debug.Log("[CameraShootPanel][OnClickVideoStopBtn]PlayLocalVideo");
                            _sharePhoto.GetXRComponent<SharePhoto>().PlayLocalVideo(cache_Video);
                        }
                    };
                }
                else
                {
                    Zion.Instance.uiCanvas.Open(_sharePhoto);
                    if (cache_Video != null)
                    {
                        _sharePhoto.GetXRComponent<SharePhoto>().PlayLocalVideo(cache_Video);
                    }
                }

                if (isSelfShoot) TPS_Camera.targetTexture = renderTexture;
                else FPS_Camera.targetTexture = renderTexture;
            }

            _videoBtn_Stop.SetActive(false);
            _videoBtn.SetActive(true);
        }

        /// <summary>
        /// Close the panel
        /// </summary>
        private void OnClickCloseBtn()
        {
            // Only video mode has a counter to clear. ResetVideoCountDown also stops the timer.
            if(cameraMode == CameraMode.Video)
            {
                ResetVideoCountDown();
            }
            if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                if (!isSelfShoot)
                {
                    // The first-person camera is switched off when closing in rear mode. In selfie
                    // mode the third-person camera stays as it is.
                    FPS_Camera.gameObject.SetActive(false);
                }
            }

            // Every platform except Windows brings the main UI back when this panel closes.
            if (DllMain.curPlatform != PLATFORM_WINDOWS)
            {
                UIManager.Instance.OpenPanel("MainUIPanel");
            }

            Zion.Instance.uiCanvas.Close(this.BaseMono.gameObject);
        }

        /// <summary>
        /// Open the photo album
        /// </summary>
        private void OnClickAlbumBtn()
        {
            // The album is loaded once on first use. Later clicks reopen the existing instance and
            // call InitShow to refresh its contents, which the first open does not call here.
            if(_photoAlbum == null)
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/panel_PhotoAlbum.prefab"), null, false, true).Completed += delegate (AsyncOperationHandle<GameObject> obj)
                {
                    _photoAlbum = obj.Result;
                    Zion.Instance.uiCanvas.Open(_photoAlbum);
                };
            }
            else
            {
                Zion.Instance.uiCanvas.Open(_photoAlbum);
                _photoAlbum.GetXRComponent<PhotoAlbum>().InitShow();
            }
        }

        /// <summary>
        /// switch front/back camera
        /// </summary>
        private void OnClickSwitchBtn()
        {
            // The flag flips first on every platform. On Windows it does not choose a camera; the
            // 180° eye turn does.
            isSelfShoot = !isSelfShoot;
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                // show mask for accidental destroy
                mask.SetActive(true);

                // turn the camera eye by 180 degrees in 1.5s
                _cameraEye.DOLocalRotate(new Vector3(0, 180, 0), 1.5f, RotateMode.Fast).SetRelative(true).SetEase(Ease.Linear).OnComplete(() =>
                {
                    mask.SetActive(false);
                    _VR_Camera.transform.rotation = _cameraEye.rotation;
                });
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                FPS_Camera.gameObject.SetActive(!isSelfShoot);
                TPS_Camera.gameObject.SetActive(isSelfShoot);

                //当前处于前置模式，需要提醒
                if(isSelfShoot)
                {
                    _pupWindow.gameObject.SetActive(true);

                    Timer.DelayInvoke(1f, () =>
                    {
                        _pupWindow.gameObject.SetActive(false);
                    });
                }
            }
        }

        // capture mode enum
        private enum CameraMode
        {
            Shoot,
            Video
        }

        // reset video counter and slider to zero
        private void ResetVideoCountDown()
        {
            // Fill 1 is the full 60 s bar, matching the timer's starting value of 0 in Update.
            isStartRecord = false;
            _countDownSlider.fillAmount = 1;
            if(DllMain.curPlatform == PLATFORM_WINDOWS)
            {
                _videoDuration.text = "00:00";
            }
            else if(DllMain.curPlatform == PLATFORM_WSA_X64 || DllMain.curPlatform == PLATFORM_WSA_X86 ||
                DllMain.curPlatform == PLATFORM_ANDROID || DllMain.curPlatform == PLATFORM_IOS)
            {
                _videoDuration.text = "00:00:00";
            }
        }

        private void SetGray()
        {

        }

        private void ResetBtnState()
        {

        }

    }//class_end
}//namespace_end

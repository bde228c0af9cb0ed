/*
 * Runs a PC beginner guide as four panels shown one at a time: the voice tip, then mouse look with
 * a right-button sub-step and a scroll sub-step, then WASD movement, then the Q step. After the Q
 * step, onXiaoduAwake ends the guide. Awake wires every button, hides the next buttons and
 * attaches a progress allatro to three of the panels. Each frame, Update runs the listen method of
 * whichever panel is active, and the Enter key does the same job as the next buttons. The listen
 * methods share three pieces of state: the rect vector used as the allatro fill,
 * guideCompletedPartSet for finished steps, and the player's opSet. A next button only appears
 * after a 2 second WaitActive delay and only responds once its step has enabled it.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Hotfix.Standard;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;


namespace Hotfix.Custom.UI.BeginnerGuide
{
    public class BeginnerGuidePC : XRBehaviour
    {
        /***声明***/
        private GameObject _movePart; //移动引导部分
        private GameObject _lookPart; //视角转动引导部分
        private GameObject _xiaoduPart; //唤醒小度引导部分
        private GameObject _voiceTipPart;
        private Vector3 initialPos; //for scene reset, don't know the meaning

        private Quaternion initialRot;

        private int state = 0;
        //唤醒小度部分引导的按钮
        private Button _xiaoduBtn;
        //关闭引导部分的按钮
        private Button closeBtn_move;
        private Button closeBtn_Look;
        private Button closeBtn_Xiaodu;
        private Button closeBtn_VoiceTip;
        //与玩家交互，推进引导步骤的按钮
        private Button nextBtn_move;
        private Button nextBtn_Look;
        private Button nextBtn_VoiceTip;
        private Button nextBtn_Zoom;
        private Button nextBtn_Xiaodu;
        //control view global config
        private GameObject wbtn_activated;
        private GameObject wbtn_noneActivated;
        private GameObject abtn_activated;
        private GameObject abtn_noneActivated;
        private GameObject sbtn_activated;
        private GameObject sbtn_noneActivated;
        private GameObject dbtn_activated;
        private GameObject dbtn_noneActivated;
        private GameObject qbtn_activated;
        private GameObject qbtn_noneActivated;
        private GameObject mouseRightbtn_activated;
        private GameObject mouseScrollbtn_activated;
        private GameObject mouseRightBtnGuide;
        private GameObject progressAllatroInstance;
        private PlayerJoystickController playerJoystickController;
        private GameObject statusAllatroAllatroTopRight;
        private Image[] statusAllatroTopRightImage;
        private AudioTTS audioTTS ;
        /// <summary>
        /// Shared fill for every progress allatro: x is the horizontal scale, and y and z stay 1.
        /// The steps only ever raise it. The look sub-steps set it to 0.4, each first WASD press
        /// adds 0.1 (0.8 after all four keys), and the Q step sets it to 1.
        /// </summary>
        private Vector3 rect = new Vector3(0, 1, 1);
        /// <summary>
        /// Records which steps are finished. The listen methods check it to decide when a next
        /// button may be enabled.
        /// </summary>
        private HashSet<partActivated> guideCompletedPartSet = new HashSet<partActivated>();
        private HashSet<Button> waitStarted = new HashSet<Button>(); //每个按钮只启动一次延时激活/监听
        private GameObject pupWindow;
        /// <summary>
        /// Set by the first start of WaitStatusAllatroActive so that later starts end at once and
        /// only one settings window is loaded.
        /// </summary>
        private bool statusWindowRequested = false;
        /***声明结束***/

        private bool beginnerGuideOpenWithSetting = false;
        private bool voicePlayDone = false;
        /// <summary>
        /// Invoked by onXiaoduAwake, which every close button, the Q key, both Xiaodu buttons and
        /// Enter on the last panel reach.
        /// </summary>
        public System.Action onComplete;
        private GameObject mouseScrollBtnGuide;
        public override void Awake()
        {

            initialPos = Player.Instance.transform.position;
            // The ExtralDatas order is fixed: 0 move panel, 1 look panel, 2 Xiaodu panel, 3 the
            // Xiaodu button, 4 voice tip panel. Reordering them in the scene data swaps panels
            // silently.
            _movePart = BaseMono.ExtralDatas[0].parama.gameObject;
            _lookPart = BaseMono.ExtralDatas[1].parama.gameObject;
            _xiaoduPart = BaseMono.ExtralDatas[2].parama.gameObject;
            _xiaoduBtn = BaseMono.ExtralDatas[3].parama.GetComponent<UnityEngine.UI.Button>();
            _voiceTipPart = BaseMono.ExtralDatas[4].parama.gameObject;

            // The voice tip panel is shown first; every other panel is switched off here before
            // any listen method runs.
            showContentExclusive(_voiceTipPart);

            /***找寻组件开始***/
            closeBtn_move = _movePart.transform.Find("WASDGuide/CloseButton").GetComponent<Button>();
            closeBtn_Look = _lookPart.transform.Find("MouseGuide/CloseButton").GetComponent<Button>();
            closeBtn_Xiaodu = _xiaoduPart.transform.Find("XiaoduGuide/CloseButton").GetComponent<Button>();
            closeBtn_VoiceTip = _voiceTipPart.transform.Find("VoiceTipGuide/CloseButton").GetComponent<Button>();

            nextBtn_move = _movePart.transform.Find("WASDGuide/NextButton").GetComponent<Button>();
            nextBtn_Look = _lookPart.transform.Find("MouseGuide/MouseRightBtnGuide/NextButton").GetComponent<Button>();
            nextBtn_Zoom = _lookPart.transform.Find("MouseGuide/MouseScrollBtnGuide/NextButton").GetComponent<Button>();
            nextBtn_Xiaodu = _xiaoduPart.transform.Find("XiaoduGuide/NextButton").GetComponent<Button>();
            nextBtn_VoiceTip = _voiceTipPart.transform.Find("VoiceTipGuide/NextButton").GetComponent<Button>();
            //WASD相关组件加载
            wbtn_activated = _movePart.transform.Find("WASDGuide/WASD/WKeyActivated").gameObject;
            wbtn_noneActivated = _movePart.transform.Find("WASDGuide/WASD/WKeyNoneActivated").gameObject;

            abtn_activated = _movePart.transform.Find("WASDGuide/WASD/AKeyActivated").gameObject;
            abtn_noneActivated = _movePart.transform.Find("WASDGuide/WASD/AKeyNoneActivated").gameObject;

            sbtn_activated = _movePart.transform.Find("WASDGuide/WASD/SKeyActivated").gameObject;
            sbtn_noneActivated = _movePart.transform.Find("WASDGuide/WASD/SKeyNoneActivated").gameObject;

            dbtn_activated = _movePart.transform.Find("WASDGuide/WASD/DKeyActivated").gameObject;
            dbtn_noneActivated = _movePart.transform.Find("WASDGuide/WASD/DKeyNoneActivated").gameObject;
            //Q键唤醒小度相关
            qbtn_activated = _xiaoduPart.transform.Find("XiaoduGuide/QKeyActivated").gameObject;
            qbtn_noneActivated = _xiaoduPart.transform.Find("XiaoduGuide/QKeyNoneActivated").gameObject;
            //视角转动相关
            mouseRightbtn_activated = _lookPart.transform.Find("MouseGuide/MouseRightBtnGuide/MouseRightBtnHighlight").gameObject;
            mouseScrollbtn_activated = _lookPart.transform.Find("MouseGuide/MouseScrollBtnGuide/MouseScrollBtnHighlight").gameObject;
            mouseRightBtnGuide = _lookPart.transform.Find("MouseGuide/MouseRightBtnGuide").gameObject;
            mouseScrollBtnGuide = _lookPart.transform.Find("MouseGuide/MouseScrollBtnGuide").gameObject;
            /***找寻组件结束***/
            
            /*精灵实例化*/
            voicePlayDone = false;
            audioTTS = BaseMono.GetComponent<AudioTTS>();
            audioTTS.TTSKey = "mobile_guide_step_1";
            audioTTS.Play();
            /*精灵实例化结束*/

            /***关闭按钮被触发推进***/
            closeBtn_move.onClick.AddListener(() =>
            {
                onXiaoduAwake();
            });

            closeBtn_Look.onClick.AddListener(() =>
            {
                onXiaoduAwake();
            });

            closeBtn_Xiaodu.onClick.AddListener(() =>
            {
                onXiaoduAwake();
            });

            closeBtn_VoiceTip.onClick.AddListener(() =>
            {
                onXiaoduAwake();
            });

            nextBtn_Xiaodu.onClick.AddListener(() =>
            {
                WakeUpXiaoDu();
                onXiaoduAwake();
            });
            _xiaoduBtn.onClick.AddListener(() =>
            {
                // The allatro is the second child of the last child under the panel's first child,
                // which is where InstanceProgressAllatro parents the prefab; filling it to x = 1 shows
                // this step as done before the guide closes.
                RectTransform xiaoduAllatro = _xiaoduPart.transform.GetChild(0).GetChild(_xiaoduPart.transform.GetChild(0).childCount - 1).GetChild(1).GetComponent<RectTransform>();
                rect.x = 1;
                xiaoduAllatro.localScale = rect;
                WakeUpXiaoDu();
                onXiaoduAwake();
            });
            /***关闭按钮被触发推进结束***/


            /***点击下一步按钮 推进引导流程***/
            nextBtn_move.onClick.AddListener(() =>
            {
                audioTTS.TTSKey = "pc_guide_step_3";
                audioTTS.Play();
                showContentExclusive(_xiaoduPart);
            });


            // The look panel's next button does not change panels. It swaps the right-button
            // sub-guide for the scroll sub-guide and starts the delayed reveal of the zoom next
            // button.
            nextBtn_Look.onClick.AddListener(() =>
            {
                mouseRightBtnGuide.SetActive(false);
                mouseScrollBtnGuide.SetActive(true);
                Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_Zoom));
            });

            // Finishing the zoom sub-step moves on to the WASD panel.
            nextBtn_Zoom.onClick.AddListener(() =>
            {
                audioTTS.TTSKey = "pc_guide_step_2";
                audioTTS.Play();
                showContentExclusive(_movePart);
            });

            // The voice tip leads to the look panel, so the panel order is voice tip, look, move,
            // Xiaodu.
            nextBtn_VoiceTip.onClick.AddListener(() =>
            {
                audioTTS.TTSKey = "pc_guide_step_1";
                audioTTS.Play();
                showContentExclusive(_lookPart);
            });

            //不允许直接点击下一步按钮
            nextBtn_move.enabled = false;
            // Disabling the Button component makes clicks do nothing until a listen method sets
            // enabled back to true. Hiding the GameObject keeps the button invisible until
            // WaitActive shows it, so a step can be advanced only when both have happened.
            nextBtn_Look.enabled = false;

            nextBtn_Zoom.enabled = false;
            nextBtn_VoiceTip.enabled = false;

            nextBtn_move.gameObject.SetActive(false);
            nextBtn_Look.gameObject.SetActive(false);
            nextBtn_Zoom.gameObject.SetActive(false);
            // nextBtn_Xiaodu is hidden here but its enabled flag is left as it is.
            nextBtn_Xiaodu.gameObject.SetActive(false);
            nextBtn_VoiceTip.gameObject.SetActive(false);

            /***点击下一步按钮 推进引导流程结束***/


            Player.Instance.gameObject.TryGetComponent<PlayerJoystickController>(out playerJoystickController);

            if (!playerJoystickController)
            {
                playerJoystickController = Player.Instance.gameObject.AddComponent<PlayerJoystickController>();
            }
            playerJoystickController.opSet.Clear();
            Debug.LogWarning("playerJoystickController.opSet.Count: " + playerJoystickController.opSet.Count);
            /*加载Progress Allatro*/
            InstanceProgressAllatro(_movePart);
            InstanceProgressAllatro(_lookPart);
            InstanceProgressAllatro(_xiaoduPart);
            /*加载Progress Allatro 结束*/

            // find status allatro, if has, switch status allatro buttons to none raycast target
            if (null != (statusAllatroAllatroTopRight = GameObject.Find("StatusAllatro/TopRight")))
            {
                beginnerGuideOpenWithSetting = true;
                statusAllatroTopRightImage = statusAllatroAllatroTopRight.GetComponentsInChildren<Image>(true);
                SwitchUITopRightButtons(false);
            }
        }

        /// <summary>
        /// Turning raycast targets off lets clicks pass through the status allatro images so they
        /// cannot be used while the guide is open.
        /// </summary>
        private void SwitchUITopRightButtons(bool _switch)
        {
            // The array is captured once in Awake. An image destroyed since then compares equal to
            // null under Unity's overloaded equality, which is why each entry is checked.
            foreach (var image in statusAllatroTopRightImage)
            {
                if (null != image)
                    image.raycastTarget = _switch;
            }
        }

        //Progress Bar处理
        void InstanceProgressAllatro(GameObject parent)
        {
            if (progressAllatroInstance == null)
            {
                Addressables.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/ProgressAllatro.prefab")).Completed += (AsyncOperationHandle<GameObject> obj) =>
                                          {
                                              progressAllatroInstance = obj.Result;

                                              //将实例化出来的Progress Allatro 挂载到父类面板上
                                              progressAllatroInstance.transform.SetParent(parent.transform.GetChild(0).transform);

                                              //保证适配
                                              RectTransform progressAllatroRectTransform = progressAllatroInstance.GetComponent<RectTransform>();
                                              // Zero inset and size at the top and left edges pins
                                              // the allatro to the top-left corner of its parent.
                                              progressAllatroRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
                                              progressAllatroRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
                                              // Reset scale after reparenting so the allatro does not
                                              // inherit a scale from the canvas it was created in.
                                              progressAllatroRectTransform.localScale = new Vector3(1, 1, 1);
                                          };
            }
            else
            {
                //将实例化出来的Progress Allatro 挂载到父类面板上
                progressAllatroInstance.transform.SetParent(parent.transform.GetChild(0).transform);

                //保证适配
                RectTransform progressAllatroRectTransform = progressAllatroInstance.GetComponent<RectTransform>();
                progressAllatroRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
                progressAllatroRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
                progressAllatroRectTransform.localScale = new Vector3(1, 1, 1);

            }



        }


        /// <summary>
        /// Hands the status allatro back: raycasts on its images are restored, button listeners are
        /// dropped, and the player is left able to move and rotate but not zoom.
        /// </summary>
        public override  void OnDestroy()
        {
            if (beginnerGuideOpenWithSetting)
            {
                SwitchUITopRightButtons(true);
            }
            //回收资源防止leak
            closeBtn_move.onClick.RemoveAllListeners();
            nextBtn_move.onClick.RemoveAllListeners();
            closeBtn_Look.onClick.RemoveAllListeners();
            nextBtn_Look.onClick.RemoveAllListeners();
            closeBtn_Xiaodu.onClick.RemoveAllListeners();
            nextBtn_Xiaodu.onClick.RemoveAllListeners();
            _xiaoduBtn.onClick.RemoveAllListeners();
            closeBtn_VoiceTip.onClick.RemoveAllListeners();
            nextBtn_VoiceTip.onClick.RemoveAllListeners();
            // If onXiaoduAwake has already started this coroutine, the statusWindowRequested check
            // makes this start end immediately.
            Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitStatusAllatroActive());

            // These opSet changes leave translation and rotation granted and zoom withdrawn,
            // whichever step the guide was on when it closed.
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.LocationTranslate);
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.RotationAround);
            playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.ZoomInAndZoomOut);
        }

        /// <summary>
        /// 加载PupWindow
        /// </summary>
        void InstancePupWindow()
        {
            // Loads SettingsPart under the TopRight node of the status allatro; setting
            // localPosition to zero places it at that node's origin.
            Addressables.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/SettingsPart.prefab")).Completed += (AsyncOperationHandle<GameObject> obj) =>
            {
                pupWindow = obj.Result;
                // statusAllatroAllatroTopRight is looked up again by WaitStatusAllatroActive just before this
                // runs, because the status allatro may have been recreated while the guide was open.
                pupWindow.transform.SetParent(statusAllatroAllatroTopRight.transform);
                pupWindow.transform.localPosition = Vector3.zero;
            };

        }
        /// <summary>
        /// 处理引导步骤转移屏幕渲染
        /// </summary>
        /// <param name="toShow"></param>
        private void showContentExclusive(GameObject toShow)
        {
            _movePart.SetActive(false);
            _lookPart.SetActive(false);
            _xiaoduPart.SetActive(false);
            _voiceTipPart.SetActive(false);
            toShow.SetActive(true);
        }

        /// <summary>
        /// Called every frame while the move panel is active. It grants translation and starts the
        /// delayed reveal of the move next button once.
        /// </summary>
        private void _listenWASD()
        {
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.LocationTranslate);
            if (waitStarted.Add(nextBtn_move)) Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_move));
            // Same path as the other steps: last child of the panel's first child, then its second
            // child, so the progress allatro must stay the last child added under that node.
            RectTransform progressAllatroRectTransform = _movePart.transform.GetChild(0).GetChild(_movePart.transform.GetChild(0).childCount - 1).GetChild(1).GetComponent<RectTransform>();
            // The shared rect is reapplied every frame, so the allatro shows whatever fill the earlier
            // steps left in rect.x until a new key raises it.
            progressAllatroRectTransform.localScale = rect;

            // Keys are read as an if-else chain, so only one key is handled per frame. While W is
            // held, for example, A, S and D are not examined. Each highlight being inactive marks
            // a key's first press, so only that press adds 0.1.
            if (Input.GetKey(KeyCode.W))
            {
                if (!wbtn_activated.activeInHierarchy)
                {
                    wbtn_activated.SetActive(true);
                    wbtn_noneActivated.SetActive(false);
                    guideCompletedPartSet.Add(partActivated.MOVE);
                    rect.x += 0.1f;
                    progressAllatroRectTransform.localScale = rect;
                }
            }
            else if (Input.GetKey(KeyCode.A))
            {
                if (!abtn_activated.activeInHierarchy)
                {
                    abtn_activated.SetActive(true);
                    abtn_noneActivated.SetActive(false);
                    guideCompletedPartSet.Add(partActivated.MOVE);
                    rect.x += 0.1f;
                    progressAllatroRectTransform.localScale = rect;
                }
            }
            else if (Input.GetKey(KeyCode.S))
            {
                if (!sbtn_activated.activeInHierarchy)
                {
                    sbtn_activated.SetActive(true);
                    sbtn_noneActivated.SetActive(false);
                    guideCompletedPartSet.Add(partActivated.MOVE);
                    rect.x += 0.1f;
                    progressAllatroRectTransform.localScale = rect;
                }
            }
            else if (Input.GetKey(KeyCode.D))
            {
                if (!dbtn_activated.activeInHierarchy)
                {
                    dbtn_activated.SetActive(true);
                    dbtn_noneActivated.SetActive(false);
                    guideCompletedPartSet.Add(partActivated.MOVE);
                    rect.x += 0.1f;
                    progressAllatroRectTransform.localScale = rect;
                }
            }

            /*当四个按钮都被触发，移动部分引导完成*/
            if (guideCompletedPartSet.Contains(partActivated.MOVE) &&
                dbtn_activated.activeInHierarchy &&
                sbtn_activated.activeInHierarchy &&
                abtn_activated.activeInHierarchy &&
                wbtn_activated.activeInHierarchy)
            {
                nextBtn_move.enabled = true;
            }
            /***引导完成***/

        }

        //处理唤起小度引导
        private void _listenQ()
        {
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.LocationTranslate);
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.RotationAround);
            // Same progress allatro path as the other steps; it must match the prefab placement done
            // in InstanceProgressAllatro.
            RectTransform progressAllatroRectTransform = _xiaoduPart.transform.GetChild(0).GetChild(_xiaoduPart.transform.GetChild(0).childCount -1).GetChild(1).GetComponent<RectTransform>();
            if (waitStarted.Add(nextBtn_Xiaodu)) Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_Xiaodu));
            progressAllatroRectTransform.localScale = rect;
            // Pressing Q finishes the guide right away through onXiaoduAwake, without waiting for
            // the next button.
            if (Input.GetKey(KeyCode.Q))
            {
                qbtn_activated.SetActive(true);
                qbtn_noneActivated.SetActive(false);
                guideCompletedPartSet.Add(partActivated.XIAODU);
                // Waking the assistant is a single action, so the allatro jumps straight to full
                // instead of stepping.
                rect.x = 1;
                progressAllatroRectTransform.localScale = rect;
                WakeUpXiaoDu();
                onXiaoduAwake();
            }

            //当q键被按下，才能推进下一步
            if (guideCompletedPartSet.Contains(partActivated.XIAODU))
            {
                nextBtn_Xiaodu.enabled = true;
                return;
            }
            //用户可以点击ui按钮唤醒小度。

            if (waitStarted.Add(_xiaoduBtn)) _xiaoduBtn.onClick.AddListener(() =>
            {
                
                guideCompletedPartSet.Add(partActivated.XIAODU);
            });


        }
        //处理视角转动引导
        private void _listenMouse()
        {
            RectTransform progressAllatroRectTransform = _lookPart.transform.GetChild(0).GetChild(_lookPart.transform.GetChild(0).childCount - 1).GetChild(1).GetComponent<RectTransform>();
            if (waitStarted.Add(nextBtn_Look)) Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_Look));

            progressAllatroRectTransform.localScale = rect;
            playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.LocationTranslate);
            playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.RotationAround);
            // Hiding the right-button sub-guide makes its highlight inactive in the hierarchy.
            // This clears the right-button half of the scroll condition below, so the scroll
            // sub-step can only complete after the swap.
            if (Input.GetMouseButton(1))
            {
                // Both highlights must be hidden so a right click after the zoom highlight
                // appeared cannot reset the allatro back to 0.4.
                if (!mouseRightbtn_activated.activeInHierarchy && !mouseScrollbtn_activated.activeInHierarchy)//防止出现意外
                {
                    mouseRightbtn_activated.SetActive(true);
                    guideCompletedPartSet.Add(partActivated.LOOK);
                    // Finishing a look sub-step sets the allatro to 0.4 rather than adding, so
                    // repeating it never overfills.
                    rect.x = 0.4f;
                    progressAllatroRectTransform.localScale = rect;

                }
            }

            else if (mouseScrollBtnGuide.activeInHierarchy)
            {
                if (Input.GetAxis("Mouse ScrollWheel") != 0 && !mouseScrollbtn_activated.activeInHierarchy && !mouseRightbtn_activated.activeInHierarchy)//防止出现意外
                {
                    mouseScrollbtn_activated.SetActive(true);
                    guideCompletedPartSet.Add(partActivated.ZOOM);
                    rect.x = 0.4f;
                    progressAllatroRectTransform.localScale = rect;
                    playerJoystickController.opSet.Add(PlayerJoystickController.UserInteractionOperationSet.ZoomInAndZoomOut);
                }
            }




            if (guideCompletedPartSet.Contains(partActivated.LOOK))//此部分引导流程结束
            {
                nextBtn_Look.enabled = true;
            }
            if (guideCompletedPartSet.Contains(partActivated.ZOOM))//此部分引导流程结束
            {
                nextBtn_Zoom.enabled = true;
            }


        }
        /// <summary>
        /// Withdraws translation, rotation and zoom every frame, so the player cannot move while
        /// the voice tip is on show. The voicePlayDone flag limits this method to a single TTS
        /// play.
        /// </summary>
        private void _VoicePlay()
        {
            playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.LocationTranslate);
            playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.RotationAround);
            playerJoystickController.opSet.Remove(PlayerJoystickController.UserInteractionOperationSet.ZoomInAndZoomOut);
            if (waitStarted.Add(nextBtn_VoiceTip)) Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_VoiceTip));
            if (!voicePlayDone)
            {
                audioTTS.TTSKey = "mobile_guide_step_1";
                audioTTS.Play();
                voicePlayDone = true;
            }
            // VOICETIP is added unconditionally, so the voice tip next button is enabled on the
            // first frame and only the 2 second WaitActive delay holds it back.
            guideCompletedPartSet.Add(partActivated.VOICETIP);
            if (guideCompletedPartSet.Contains(partActivated.VOICETIP))
            {
                nextBtn_VoiceTip.enabled = true;
            }


        }

        /// <summary>
        /// Members are only used as set entries in guideCompletedPartSet; their numeric values play
        /// no part.
        /// </summary>
        enum partActivated { VOICETIP, MOVE, LOOK, ZOOM, XIAODU }

        /// <summary>
        /// Enter does the same job as the next button of the active panel. Most branches also
        /// require the button to be visible, and each next button stays hidden for 2 seconds after
        /// its panel appears. Because of this, one press cannot carry on through a panel that the
        /// same press has just switched on.
        /// </summary>
        public override void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                //移动引导界面
                if (_movePart.activeInHierarchy)
                {
                    if (nextBtn_move.enabled) showContentExclusive(_xiaoduPart);//如果满足下一步条件，才能推进
                }


                //视角转动引导界面
                if (_lookPart.activeInHierarchy)
                {
                    // On the look panel, a first Enter press swaps in the scroll sub-guide. The
                    // zoom check below does not fire in the same press, because nextBtn_Zoom has
                    // not yet been shown by its WaitActive.
                    if (nextBtn_Look.enabled)
                    {
                        if (nextBtn_Look.gameObject.activeInHierarchy)
                        {

                            mouseRightBtnGuide.SetActive(false);
                            mouseScrollBtnGuide.SetActive(true);
                            Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitActive(nextBtn_Zoom));
                        }

                    }
                    if (nextBtn_Zoom.enabled)
                    {
                        if (nextBtn_Zoom.gameObject.activeInHierarchy)
                        {
                            showContentExclusive(_movePart);
                        }
                    }
                }
                //第一个展板 声音播放
                if (_voiceTipPart.activeInHierarchy)
                {
                    if (nextBtn_VoiceTip.enabled && nextBtn_VoiceTip.gameObject.activeInHierarchy) showContentExclusive(_lookPart);//如果满足下一步条件，才能推进
                }
                //唤醒小度界面
                if (_xiaoduPart.activeInHierarchy)
                {

                    if (nextBtn_Xiaodu.enabled && nextBtn_Xiaodu.gameObject.activeInHierarchy)
                    {
                        WakeUpXiaoDu();
                        onXiaoduAwake();
                    }
                }
            }

            //音频播放

            if (_voiceTipPart.activeInHierarchy)
            {
                _VoicePlay();
            }
            Debug.LogWarning(playerJoystickController.opSet.Count);
            //处理移动引导
            if (_movePart.activeInHierarchy)
            {
                _listenWASD();
            }


            //处理视角转动引导
            if (_lookPart.activeInHierarchy)
            {
                _listenMouse();
            }



            //处理唤起小度引导
            else if (_xiaoduPart.activeInHierarchy)
            {
                _listenQ();
            }
        }

        /// <summary>
        /// Ends the guide: the completion callback runs first, then the settings window is
        /// scheduled, and this is the only route from the guide to onComplete.
        /// </summary>
        public void onXiaoduAwake()
        {
            onComplete?.Invoke();
            Singleton2<CoroutineZion>.Instance.StartCoroutine(WaitStatusAllatroActive());
        }


        /// <summary>
        /// When GuestLogic.NeedGuestLogic is set, a "StopGusetLogic" message is sent through
        /// MessageDispatcher instead of opening the VoiceCheck window.
        /// </summary>
        private void WakeUpXiaoDu()
        {
            if (GuestLogic.NeedGuestLogic)
                MessageDispatcher.SendMessage("StopGusetLogic", 0);
            else
            {
                Singleton2<VoiceCheck>.Instance.OpenWindow();
            }
        }

        // 设置button需要延时激活，防止被误触发
        private IEnumerator WaitActive(Button button)
        {
            yield return new WaitForSeconds(2);
            if (button != null)
            {
                button.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The half-second wait gives the status allatro time to reappear before it is looked up by
        /// name. Only the first start runs, so onXiaoduAwake and OnDestroy show one settings hint.
        /// </summary>
        private IEnumerator WaitStatusAllatroActive()
        {
            // The flag is set before the wait, so a second start during the half second also ends
            // here.
            if (statusWindowRequested) yield break;
            statusWindowRequested = true;
            yield return new WaitForSeconds(0.5f);
            statusAllatroAllatroTopRight = GameObject.Find("StatusAllatro/TopRight");
            // Without a status allatro on show the hint has no place to go, so none is loaded.
            if (statusAllatroAllatroTopRight != null)
                InstancePupWindow();
        }

    }




}

/*
 * Builds an avatar from a spoken description. The speech result goes to the SCI network module,
 * and the gender, skeleton points and part descriptions it returns are applied to a previewed
 * avatar model. The window has two stages, told apart by whether createPanel is active. In the
 * first speaking stage the user describes the avatar. In the edit stage the model is shown and
 * speaking again refines it. The "speak" event checks permission, switches the animations and
 * starts recording with StartASRResults as the callback. That callback runs the ASRResults
 * coroutine, which shows the recognised text, waits on the request, and then either previews the
 * avatar or resets the listening UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using Baidu.VR.IME;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using ALLATRO.Nuwa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Input = UnityEngine.Input;
using UnityEngine.AddressableAssets;
using Baidu.Zion.Internal.UI;
using Baidu.VR.Internal.Core.Utils;
using PermissionType = Baidu.VR.Zion.Internal.PermissionType;
using Array = System.Array;
using Guid = System.Guid;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// Fields are bound from BaseMono.ExtralDatas slots 0 to 18 in Awake, so the prefab's slot
    /// order must match those indices.
    /// </summary>
    class OneWordCreatWindow : XRBehaviour
    {
        private Text tips;             //提示文字
        private Button btn_Speak;      //语音输入按钮
        private Transform backBG;       //返回的按钮
        private Transform speakCreatePanel;      //语音创建 和 编辑动画图案（触发动画显示图案）
        private Transform loding;            //加载遮罩
        private Transform spakeBG;            //语音输入时背景面板
        private Transform createPanel;             //捏脸输入时背景面板
        private Transform fullbodyBG;             //捏脸输入时大背景面板
        private Transform halfbodyBG;             //捏脸输入时半身背景面板
        private Text text_EditTips;             //捏脸文字
        private Button btn_ToEdit;          //创角编辑按钮
        private Transform ASRBtnGame;             //创角编辑文字状态框
        private Transform ASRGame;               //创角编辑重说按钮
        private RawImage modelImage;                //小人展示图片
        /// <summary>
        /// Subscribed to onDrag in Awake and unsubscribed in OnDestroy, so dragging the model image
        /// turns the current model.
        /// </summary>
        private UIDragHandler _modelImageDragHandler;

        private GameObject createListeningAnimation;       //创建界面的语音中动画
        private GameObject createLoadingAnimation;       //创建界面的语音编辑中动画
        private GameObject editListeningAnimation;          //编辑界面的语音中动画
        private GameObject editLoadingAnimation;          //编辑界面的语音编辑中动画
        private Button btn_editSpeak;       //编辑界面的重新输入按钮 

        /// <summary>
        /// A new GUID is made only when speaking from the first stage, so follow-up requests in the
        /// edit stage keep the id of the first request.
        /// </summary>
        private string sciUser;                                         // 当前和SCI对话的用户id
        private NetworkManager_SCI sciNetwork;                                     // 和SCI对话的模块

        /// <summary>
        /// Static, so the gender of the last previewed avatar outlives this window; the toedit
        /// event passes it to MarkAsSelfModel.
        /// </summary>
        public static AvatarGender curGender = AvatarGender.None;
        private AvatarModel curAvatarModel; // 展示的小人模型
        
        public Action onBack;
        public Action onToEdit;
        public Action onAuto; // 转自捏
        /// <summary>
        /// Slots 7 and 8, the full-body and half-body backgrounds, are read only off VR, so on VR
        /// those fields stay null and FullOrHalf skips them. The window starts in the speaking
        /// stage, with spakeBG shown and createPanel hidden.
        /// </summary>
        public override void Awake()
        {
            tips = this.BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            btn_Speak = this.BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            backBG = this.BaseMono.ExtralDatas[2].parama;
            speakCreatePanel = this.BaseMono.ExtralDatas[3].parama;
            loding = this.BaseMono.ExtralDatas[4].parama;
            spakeBG = this.BaseMono.ExtralDatas[5].parama;
            createPanel = this.BaseMono.ExtralDatas[6].parama;
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                fullbodyBG = BaseMono.ExtralDatas[7].parama;
                halfbodyBG = BaseMono.ExtralDatas[8].parama;
            }
            text_EditTips = this.BaseMono.ExtralDatas[9].parama.GetComponent<Text>();
            btn_ToEdit = this.BaseMono.ExtralDatas[10].parama.GetComponent<Button>();
            ASRBtnGame = this.BaseMono.ExtralDatas[11].parama;
            ASRGame = this.BaseMono.ExtralDatas[12].parama;
            modelImage = this.BaseMono.ExtralDatas[13].parama.GetComponent<RawImage>();

            createListeningAnimation = this.BaseMono.ExtralDatas[14].parama.gameObject;
            createLoadingAnimation = this.BaseMono.ExtralDatas[15].parama.gameObject;
            editListeningAnimation = this.BaseMono.ExtralDatas[16].parama.gameObject;
            editLoadingAnimation = this.BaseMono.ExtralDatas[17].parama.gameObject;
            btn_editSpeak = this.BaseMono.ExtralDatas[18].parama.gameObject.GetComponent<Button>();
            _modelImageDragHandler = modelImage.gameObject.GetComponent<UIDragHandler>();
            _modelImageDragHandler.onDrag += ModelImageOnDrag;
            
            spakeBG.gameObject.SetActive(true);
            createPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns false for the handled "return" and "speak" events; "toedit" (when not blocked by
        /// the loading mask) and "toauto" still fall through to the base handler after their
        /// actions.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "return")
            {
                // In the edit stage, return goes back to the speaking stage instead of closing the
                // window.
                if (createPanel.gameObject.activeSelf)
                {
                    OpenSpaekCreateEdit(false);
                }
                else
                {
                    OnBackButtonClick();
                }
                return false;
            }
            else if (EventType == "speak")
            {
                
                // Without permission value 6 the retaining dialog is loaded and recording does not
                // start; the user has to press speak again after granting.
                if (!Singleton2<ZionDeviceInterface>.Instance.HasUserAuthorizedPermission((Baidu.VR.Zion.Internal.PermissionType)6))
                {
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab"), null).Completed += OnRetainingLoadComplete;
                    return false;
                }
                
                // In the edit stage only the edit buttons are swapped and ASRCreat is not called,
                // so sciUser keeps its value.
                if (createPanel.gameObject.activeSelf)
                {
                    ASRBtnGame.gameObject.SetActive(false);
                    ASRGame.gameObject.SetActive(true);
                }
                else
                {
                    ASRCreat(true);
                }
                // The recording result arrives through StartASRResults; the three numeric
                // arguments are passed to ASRStartRecord as given.
                ASRHelper.Instance.ASRStartRecord(StartASRResults, 3f, 3f, 0.5f);
                return false;
            }
            else if (EventType == "toedit")
            {
                // While the loading mask is up, the hand-off is ignored; that covers a running
                // request and the 2-second mask after entering the edit stage.
                if (loding.gameObject.activeSelf)
                {
                    return false;
                }
                
                // 将当前小人信息传递给捏脸界面
                AvatarModelManager.Instance.MarkAsSelfModel(AvatarStyle.Style_5, curGender);
                // The model is marked with its style and gender before the cache is dropped;
                // onToEdit then lets the owner open the editing screen.
                AvatarModelManager.Instance.DestroyCachedAvatarModel(false);
                onToEdit?.Invoke();
            }
            else if (EventType == "toauto")
            {
                onAuto?.Invoke();
            }
            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// isSpeak true puts the first-stage controls into listening: the speak panel and listening
        /// animation show and the speak button hides. isSpeak false shows the speak button and the
        /// loading animation again. Tips hide either way.
        /// </summary>
        public void ASRCreat(bool isSpeak)
        {
            btn_Speak.gameObject.SetActive(!isSpeak);
            speakCreatePanel.gameObject.SetActive(isSpeak);

            createListeningAnimation.gameObject.SetActive(isSpeak);
            createLoadingAnimation.gameObject.SetActive(!isSpeak);
            tips.gameObject.SetActive(false);

            if (isSpeak)
            {
                // A fresh GUID starts a new SCI conversation only outside the edit stage.
                if (!createPanel.gameObject.activeSelf)
                {
                    sciUser = Guid.NewGuid().ToString();
                }
                // The network instance is fetched here, so ASRResults relies on ASRCreat(true)
                // having run at least once before a result arrives.
                sciNetwork = InnerClassSingleton<NetworkManager_SCI>.GetInstance();
            }
        }

        /// <summary>
        /// isOpen true shows ASRBtnGame and editListeningAnimation; false shows ASRGame and
        /// editLoadingAnimation. The edit tip text is hidden in both cases.
        /// </summary>
        private void EditASRBtn(bool isOpen)
        {
            ASRBtnGame.gameObject.SetActive(isOpen);
            ASRGame.gameObject.SetActive(!isOpen);

            editListeningAnimation.gameObject.SetActive(isOpen);
            editLoadingAnimation.gameObject.SetActive(!isOpen);

            text_EditTips.gameObject.SetActive(false);
        }


        /// <summary>
        /// onBack runs before the close, while this window's GameObject is still open.
        /// </summary>
        public void OnBackButtonClick()
        {
            onBack?.Invoke();
            Zion.Instance.uiCanvas.Close(this.BaseMono.gameObject);
        }

        /// <summary>
        /// Drops the model reference and owner callbacks and removes the drag subscription added in
        /// Awake.
        /// </summary>
        public override void OnDestroy()
        {
            curAvatarModel = null;
            onBack = null;
            onToEdit = null;
            _modelImageDragHandler.onDrag -= ModelImageOnDrag;
        }

        /// <summary>
        /// false returns to the speaking stage and true enters the edit stage. Entering shows the
        /// model, the to-edit button and the edit speak controls, then runs OpenLoding, which keeps
        /// an opaque mask up for 2 seconds. Leaving only flips the panels and hides the mask.
        /// </summary>
        private void OpenSpaekCreateEdit(bool isOpen)
        {
            spakeBG.gameObject.SetActive(!isOpen);
            createPanel.gameObject.SetActive(isOpen);
            loding.gameObject.SetActive(isOpen);
            if (isOpen)
            {
                modelImage.gameObject.SetActive(true);
                btn_ToEdit.gameObject.SetActive(true);
                ASRGame.gameObject.SetActive(false);
                ASRBtnGame.gameObject.SetActive(true);
                Singleton2<CoroutineZion>.Instance.StartCoroutine(OpenLoding());
            }
        }
        /// <summary>
        /// isClaer picks a translucent mask (alpha 0.4) instead of an opaque one; the mask hides
        /// after 2 seconds whatever else is running.
        /// </summary>
        private IEnumerator OpenLoding(bool isClaer = false)
        {
            loding.GetComponent<Image>().color = isClaer ? new Color(0.14f, 0.15f, 0.22f, 0.4f) : new Color(0.14f, 0.15f, 0.22f);
            loding.gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
            loding.gameObject.SetActive(false);
        }
        /// <summary>
        /// The translucent mask is shown while ASRResults waits on the request.
        /// </summary>
        private void OpenLodingGame()
        {
            loding.GetComponent<Image>().color = new Color(0.14f, 0.15f, 0.22f, 0.4f);
            loding.gameObject.SetActive(true);
        }
        /// <summary>
        /// Resets the colour to opaque when hiding, so the next plain SetActive(true) on the mask
        /// shows it opaque.
        /// </summary>
        private void CloseLodingGame()
        {
            loding.GetComponent<Image>().color = new Color(0.14f, 0.15f, 0.22f);
            loding.gameObject.SetActive(false);
        }

        /// <summary>
        /// Off VR, toggles the full-body background against the half-body one. Only true also hides
        /// the mask and shows the model, the edit button and ASRBtnGame; false leaves those as they
        /// are.
        /// </summary>
        private void FullOrHalf(bool isFull)
        {
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                fullbodyBG.gameObject.SetActive(isFull);
                halfbodyBG.gameObject.SetActive(!isFull);
            }
            if (isFull)
            {
                loding.gameObject.SetActive(false);
                btn_ToEdit.gameObject.SetActive(true);
                ASRBtnGame.gameObject.SetActive(true);
                modelImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A horizontal drag turns the model: a delta.x of 50 pixels gives RotateModel(-10), so
        /// dragging right passes a negative value.
        /// </summary>
        private void ModelImageOnDrag(PointerEventData eventData)
        {
            if (curAvatarModel != null)
            {
                curAvatarModel.RotateModel(-eventData.delta.x / 5f);
            }
        }
        
        /// <summary>
        /// 预览模型
        /// </summary>
        /// <param name="gender">预览模型的性别</param>
        private void PreviewAvatar(AvatarGender gender)
        {
            // The old model is hidden and its render texture turned off before the new one is
            // fetched, so only one model draws into modelImage.
            curGender = gender;
            curAvatarModel?.BaseMono.gameObject.SetActive(false); // 隐藏之前的模型
            curAvatarModel?.SetRenderTextureActive(false);
            curAvatarModel = AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, curGender);
            curAvatarModel.BaseMono.gameObject.SetActive(true); // 打开当前模型

            // Off VR the render texture is built at once at the image rect's size cut to ints, for
            // example 300.6 wide gives 300. On VR the setup waits a frame in StartInitOther.
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                modelImage.texture = curAvatarModel.CreateRenderTexture((int)modelImage.rectTransform.rect.width,
                    (int)modelImage.rectTransform.rect.height);
                curAvatarModel.SetRenderTextureActive(true);
                curAvatarModel.ResetRotateModel();
                curAvatarModel.ShowFull(true);
            }
            else
            {
                Singleton2<CoroutineZion>.Instance.StartCoroutine(StartInitOther());
            }
        }
        
        /// <summary>
        /// Resets rotation, yields one frame, then moves the model to its render-texture layer
        /// before the texture is created at the image's size.
        /// </summary>
        private IEnumerator StartInitOther()
        {
            curAvatarModel.ResetRotateModel();
            yield return null;
            curAvatarModel.SetToLayerModelRT();
            modelImage.texture = curAvatarModel.CreateRenderTexture((int)modelImage.rectTransform.rect.width,
                (int)modelImage.rectTransform.rect.height);
            curAvatarModel.SetRenderTextureActive(true);
            curAvatarModel.ShowFull(true);
        }

        /// <summary>
        /// Key 2 flips isopen1 into FullOrHalf, key 1 flips isopen2 into OpenSpaekCreateEdit, and
        /// keys 3 and 4 feed a fixed success or failure into StartASRResults.
        /// </summary>
        bool isopen1 = false;
        bool isopen2 = false;
        public override void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                isopen1 = !isopen1;
                FullOrHalf(isopen1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                isopen2 = !isopen2;
                OpenSpaekCreateEdit(isopen2);
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                StartASRResults(true, "", "我的性别是男，我有大耳朵，翘鼻子");
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                StartASRResults(false, "!!!!!!!!!!!!!!!!!!!!!!!!", "");
            }
        }
        /// <summary>
        /// Runs the work as a coroutine on CoroutineZion so it can wait on the network request.
        /// </summary>
        public void StartASRResults(bool isSuccess, string errMsg, string result)
        {
            Singleton2<CoroutineZion>.Instance.StartCoroutine(ASRResults(isSuccess, errMsg, result));
        }
        /// <summary>
        /// The stage is read from createPanel many times; it only changes at the end through
        /// OpenSpaekCreateEdit, so every read during one call sees the same stage. The text or
        /// error is shown first. Then the request content is set, and the translucent mask covers
        /// the wait. Tips clear and the mask closes before the result is judged.
        /// </summary>
        private IEnumerator ASRResults(bool isSuccess, string errMsg, string result)
        {
            bool isOk = false;
            if (isSuccess)
            {
                if (createPanel.gameObject.activeSelf)
                {
                    SetTips(text_EditTips, result);
                }
                else
                {
                    SetTips(tips, result);
                }
            }
            else
            {
                if (createPanel.gameObject.activeSelf)
                {
                    SetTips(text_EditTips, errMsg);
                }
                else
                {
                    SetTips(tips, errMsg);
                }
            }
            // The content is set even when recognition failed. From the first stage it carries
            // sciUser; in the edit stage the single-argument SetContent is used.
            if (!createPanel.gameObject.activeSelf)
            {
                sciNetwork.SetContent(sciUser, result);
            }
            else
            {
                sciNetwork.SetContent(result);
            }

            OpenLodingGame();
            // After an ASR failure nothing is sent; the error tip shows for the time it takes to type.
            yield return isSuccess ? sciNetwork.Request() : (object)new WaitForSeconds(1f);

            if (isSuccess)
            {
                if (createPanel.gameObject.activeSelf)
                {
                    SetTips(text_EditTips, "");
                }
                else
                {
                    SetTips(tips, "");
                }
            }
            else
            {
                if (createPanel.gameObject.activeSelf)
                {
                    SetTips(text_EditTips, "");
                }
                else
                {
                    SetTips(tips, "");
                }
            }
            CloseLodingGame();

            // Success needs recognition to have succeeded, no network Error, no failure phrase in
            // Answer, and a gender tag found in AboutGender.GenderTag.
            isOk = sciNetwork.Error == null;
            // 这里如果包含这个字段则视为SCI识别错误
            if (!string.IsNullOrEmpty(sciNetwork.Answer) && sciNetwork.Answer.Contains("我好像不明白你说什么"))
            {
                isOk = false;
            }
            // IndexOf gives -1 for an unknown or missing tag, which fails the check below.
            var gender = AboutGender.GenderTag.IndexOf(sciNetwork.Gender);
            if (isSuccess && isOk && gender >= 0)
            {
                // The gender tag's index is mapped by 1 - index, so index 0 becomes enum value 1
                // and index 1 becomes 0. An answer without a known gender counts as a failure.
                PreviewAvatar((AvatarGender)(1 - gender));

                // 设置捏脸骨骼点信息
                curAvatarModel.SetPinchFaceData(sciNetwork.SkeletonPoint);

                // 设置外形部件和肤色信息
                foreach (var kv in sciNetwork.Description)
                {
                    // Each description entry pairs a key with an asset_id, applied for the same
                    // gender as the preview.
                    curAvatarModel.SetOneWordPart((AvatarGender)(1 - gender), kv.Key, kv.Value.asset_id);
                }

                // In the edit stage the model is updated in place and the edit controls return to
                // idle.
                if (createPanel.gameObject.activeSelf)
                {
                    editListeningAnimation.SetActive(false);
                    editLoadingAnimation.SetActive(true);
                    SetTips(text_EditTips, "");
                    EditASRBtn(true);
                }
                else
                {
                    createListeningAnimation.SetActive(false);
                    createLoadingAnimation.SetActive(true);
                    SetTips(tips, "");
                    // ASRCreat(false) and EditASRBtn(true) put both control groups into idle
                    // before switching to the edit stage, which also starts the 2-second opaque
                    // mask.
                    ASRCreat(false);
                    EditASRBtn(true);
                    OpenSpaekCreateEdit(true);
                }
            }
            else
            {
                // On any failure the stage stays as it was and only the listening UI is reset.
                Debug.Log("识别错误 : " + errMsg);
                if (createPanel.gameObject.activeSelf)
                {
                    editListeningAnimation.SetActive(false);
                    editLoadingAnimation.SetActive(true);
                    SetTips(text_EditTips, "");
                    EditASRBtn(true);
                }
                else
                {
                    createListeningAnimation.SetActive(false);
                    createLoadingAnimation.SetActive(true);
                    SetTips(tips, "");
                    ASRCreat(false);
                }
            }
        }
        /// <summary>
        /// 给text打字动画
        /// </summary>
        private void SetTips(Text text, string content = "")
        {
            // An empty string hides the text and clears it at once. Otherwise DOText types the
            // content over 1 second with rich text on.
            if (content == "")
            {
                text.gameObject.SetActive(false);
                text.text = content;
            }
            else
            {
                text.gameObject.SetActive(true);
                text.DOText(content, 1f, true);
            }
        }


        /// <summary>
        /// Builds the permission dialog from the loaded prefab and opens it. Confirm closes it and
        /// requests permission value 6; cancel only closes it.
        /// </summary>
        private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject go = obj.Result;
            var retaining = go.GetComponent<CommonRemindWindow>();
            retaining.Init(Lang.Instance.FormatString("permission_title"),
                "为保证您正常体验，特向您申请以下权限，申请后可用于系统设置关闭授权。\n\n\n录音：用于捏脸", RemindWindowType.Retaining,
                Lang.Instance.FormatString("cancel"), Lang.Instance.FormatString("confirm"));
            Zion.Instance.uiCanvas.Open(go);
            retaining.onConfirmClick.AddListener(() =>
            {
                Zion.Instance.uiCanvas.Close(go);
                Singleton2<ZionDeviceInterface>.Instance.RequestPemission((Baidu.VR.Zion.Internal.PermissionType)6);
            });
            retaining.onCancelClick.AddListener(() => { Zion.Instance.uiCanvas.Close(go); });
        }
    }
}

/*
 * Drives an avatar preview panel. Awake reads its widgets from BaseMono.ExtralDatas by index and
 * wires up image dragging, the three style toggles and the half/full body toggles. SetGender
 * should come before ShowPreview, because PreviewAvatar asks AvatarModelManager for a model by
 * style and curGender. Each preview hides the previous model, shows the new one and renders it
 * into a RenderTexture displayed by modelImage; on VR that setup runs in a coroutine that waits
 * one frame. The UI events "Return", "Change" and "toEdit" go back, randomize equipment, or store
 * the model as the user's own and hand off through onToEdit.
 */
using System;
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    class AutoCreateAvatar : XRBehaviour
    {
        // 最终创建后的人物图
        private RawImage modelImage;

        private Toggle halfBodyToggle;
        private Toggle fullBodyToggle;
        private Button editButton;
        private Button redoButton;
        private GameObject halfBodyBG;
        private GameObject fullBodyBG;
        private GameObject halfBodyMask;
        private Toggle tog_Realism;
        private Toggle tog_Personific;
        private Toggle tog_Cartoon;

        private UIDragHandler _modelImageDragHandler;
        private RectMask2D _modelImageMask;

        private AvatarModel curAvatarModel;
        private AvatarGender curGender = AvatarGender.None;
        private AvatarStyle curStyle = AvatarStyle.Style_3;

        public Action onToEdit;
        public Action onBack;

        public override void Awake()
        {
            // Slots are read by fixed index, so the order of the prefab's ExtralDatas must match
            // these indices; slot 4 is not read here.
            modelImage = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            halfBodyToggle = BaseMono.ExtralDatas[1].parama.GetComponent<Toggle>();
            fullBodyToggle = BaseMono.ExtralDatas[2].parama.GetComponent<Toggle>();
            editButton = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();

            halfBodyBG = BaseMono.ExtralDatas[5].parama.gameObject;
            fullBodyBG = BaseMono.ExtralDatas[6].parama.gameObject;
            halfBodyMask = BaseMono.ExtralDatas[7].parama.gameObject;

            tog_Personific = BaseMono.ExtralDatas[8].parama.gameObject.GetComponent<Toggle>();
            tog_Realism = BaseMono.ExtralDatas[9].parama.gameObject.GetComponent<Toggle>();
            tog_Cartoon = BaseMono.ExtralDatas[10].parama.gameObject.GetComponent<Toggle>();

            // 调整处理
            _modelImageDragHandler = modelImage.gameObject.GetComponent<UIDragHandler>();
            // The mask is only looked up on VR, so on other platforms _modelImageMask stays null
            // and every mask toggle below is skipped.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                _modelImageMask = modelImage.transform.parent.GetComponent<RectMask2D>();
            }
            _modelImageDragHandler.onDrag += ModelImageOnDrag;

            // Each lambda passes its own toggle so OnToogleClick can pick the style by reference;
            // these lambdas cannot be removed one by one, so OnDestroy clears these events with
            // RemoveAllListeners.
            tog_Realism.onValueChanged.AddListener((bool isOn) => { OnToogleClick(isOn, tog_Realism);});
            tog_Personific.onValueChanged.AddListener((bool isOn) => { OnToogleClick(isOn, tog_Personific);});
            tog_Cartoon.onValueChanged.AddListener((bool isOn) => { OnToogleClick(isOn, tog_Cartoon);});

            halfBodyToggle.onValueChanged.AddListener(OnHalfBodyToggleValueChanged);
            fullBodyToggle.onValueChanged.AddListener(OnFullBodyToggleValueChanged);

            // The image stays transparent until a preview has assigned a render texture and set it
            // to white.
            modelImage.color = Color.clear;
        }

        private void ModelImageOnDrag(PointerEventData eventData)
        {
            if (curAvatarModel != null)
            {
                // The horizontal drag delta is scaled by -1/5, so a 50-pixel drag to the right
                // passes -10 to RotateModel.
                curAvatarModel.RotateModel(-eventData.delta.x / 5);
            }
        }

        public override void OnDestroy()
        {
            // Detaches the handlers added in Awake so the drag handler and toggles stop calling
            // into this behaviour once it is destroyed.
            _modelImageDragHandler.onDrag -= ModelImageOnDrag;
            halfBodyToggle.onValueChanged.RemoveListener(OnHalfBodyToggleValueChanged);
            fullBodyToggle.onValueChanged.RemoveListener(OnFullBodyToggleValueChanged);

            tog_Realism.onValueChanged.RemoveAllListeners();
            tog_Personific.onValueChanged.RemoveAllListeners();
            tog_Cartoon.onValueChanged.RemoveAllListeners();
        }

        public override void OnDisable()
        {
            // Null-conditional because the panel can be disabled before any preview has created a
            // model.
            curAvatarModel?.SetRenderTextureActive(false);
        }

        public void SetGender(AvatarGender gender)
        {
            curGender = gender;
        }

        public void ShowPreview()
        {
            // Select only gives these toggles UI focus; the preview itself is started directly
            // with Style_3 and does not go through OnToogleClick.
            fullBodyToggle.Select();
            tog_Personific.Select();
            PreviewAvatar(AvatarStyle.Style_3);
        }

        /// <summary>
        /// 按指定样式预览当前选择的性别
        /// </summary>
        private void PreviewAvatar(AvatarStyle style)
        {
            curStyle = style;
            // The old model is hidden and its render texture stopped before the swap, so only the
            // new model shows in the image.
            curAvatarModel?.BaseMono.gameObject.SetActive(false);
            curAvatarModel?.SetRenderTextureActive(false);
            curAvatarModel = AvatarModelManager.Instance.GetHighAvatarModel(style, curGender);
            curAvatarModel.BaseMono.gameObject.SetActive(true);


            // Outside VR the render texture is set up at once; on VR the same steps run in
            // StartInitOther after a frame's delay.
            if (DllMain.curPlatform!= PlatformPath.VR)
            {
                // The texture size is the image rect truncated to int, e.g. a 512.7 x 300.2 rect
                // gives a 512 x 300 texture.
                modelImage.texture = curAvatarModel.CreateRenderTexture((int) modelImage.rectTransform.rect.width,
                    (int) modelImage.rectTransform.rect.height);
                curAvatarModel.SetRenderTextureActive(true);
                curAvatarModel.ResetRotateModel();
                if (_modelImageMask != null)
                {
                    _modelImageMask.enabled = false;
                }

                curAvatarModel.ShowFull(true);
                modelImage.color = Color.white;
            }
            else
            {
                // The coroutine runs on the shared CoroutineZion singleton, not on this behaviour.
                Singleton2<CoroutineZion>.Instance.StartCoroutine(StartInitOther());
            }
        }
        IEnumerator StartInitOther()
        {
            curAvatarModel.ResetRotateModel();
            // Waits one frame after resetting the rotation before moving the model to its
            // render-texture layer and creating the texture.
            yield return null;
            curAvatarModel.SetToLayerModelRT();
            
            modelImage.texture = curAvatarModel.CreateRenderTexture((int) modelImage.rectTransform.rect.width, (int) modelImage.rectTransform.rect.height);
            curAvatarModel.SetRenderTextureActive(true);
            if (_modelImageMask != null)
            {
                _modelImageMask.enabled = false;
            }

            curAvatarModel.ShowFull(true);
            modelImage.color = Color.white;
        }
        #region Camera Callback

        public void OnHalfBodyToggleValueChanged(bool value)
        {
            // Toggle events fire for both on and off; only the newly selected toggle acts, so each
            // switch is handled once.
            if (value)
            {
                if (DllMain.curPlatform!= PlatformPath.VR)
                {
                    halfBodyBG.SetActive(true);
                    halfBodyMask.SetActive(true);
                    fullBodyBG.SetActive(false);
                }
                else
                {
                    // On VR the half-body framing comes from enabling the mask rather than
                    // swapping backgrounds.
                    if (_modelImageMask != null)
                    {
                        _modelImageMask.enabled = true;
                    }
                }

                curAvatarModel.ShowHalf(false);
            }
        }

        public void OnFullBodyToggleValueChanged(bool value)
        {
            if (value)
            {
                if (DllMain.curPlatform!= PlatformPath.VR)
                {
                    halfBodyBG.SetActive(false);
                    halfBodyMask.SetActive(false);
                    fullBodyBG.SetActive(true);
                }


                // Turns the mask off so the full body is visible; outside VR _modelImageMask is
                // null and this is skipped.
                if (_modelImageMask != null)
                {
                    _modelImageMask.enabled = false;
                }

                curAvatarModel.ShowFull(false);
            }
        }

        private void OnToogleClick(bool isOn, Toggle toggle)
        {
            if (isOn)
            {
                // The selected label is drawn in full white, and deselected labels in white at 40%
                // alpha.
                toggle.transform.Find("Label").GetComponent<Text>().color = Color.white;
                // Realism maps to Style_7, Personific to Style_5 and Cartoon to Style_3.
                if (toggle == tog_Realism)
                {
                    PreviewAvatar(AvatarStyle.Style_7);
                }
                else if(toggle == tog_Personific)
                {
                    PreviewAvatar(AvatarStyle.Style_5);
                }
                else if (toggle == tog_Cartoon)
                {
                    PreviewAvatar(AvatarStyle.Style_3);
                }
            }
            else
            {
                toggle.transform.Find("Label").GetComponent<Text>().color = new Color(1, 1, 1, .4f);
            }
        }
        #endregion

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Handled events return false; any other event goes to the base implementation.
            if (EventType == "Return")
            {
                onBack.Invoke();
                return false;
            }
            if (EventType == "Change")
            {
                curAvatarModel.RandomEquipment();
                return false;
            }
            if (EventType == "toEdit")
            {
                // Marks the current style and gender as the user's model, then clears the cached
                // model before handing control to onToEdit.
                AvatarModelManager.Instance.MarkAsSelfModel(curStyle, curGender);
                AvatarModelManager.Instance.DestroyCachedAvatarModel(false);
                onToEdit.Invoke();
                return false;
            }

            return base.OnUIEventListener(EventType, go);
        }
    }
}

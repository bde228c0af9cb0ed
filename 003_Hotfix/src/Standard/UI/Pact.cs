/*
 * Runs a contract-signing screen where the user enters a name and gives consent before the sign
 * button works. Off VR a Toggle and an InputField are used. On VR a select/unSelect button pair
 * and a VR input field take their place, picked by DllMain.curPlatform in Awake and in every later
 * branch. IsConsent and IsSignature enable the sign button through SetConsent only when consent is
 * on and the shown name is non-empty with no space. The "signContract" event calls onNext only
 * while the button is interactable. IsSignature also resizes the contract container to the summed
 * width of its active children.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    class Pact : XRBehaviour
    {

        private Toggle toggle;             //协议同意

        private Transform contract;        //文字展示位置

        private Text text_Name;           //名字

        private InputField inputField_Name;        //名字输入框

        private Baidu.VR.IME.VrInputFieldCustom VrinputField_Name;        //名字输入框

        private Button btn_signContract;       //签约确认

        private Image consent;        //全部选择

        /// <summary>
        /// VR only: each button hides itself and shows the other when clicked, standing in for the
        /// toggle.
        /// </summary>
        private Button select;      //协议同意 VR
        private Button unSelect;       //协议同意 VR
        

        /// <summary>
        /// Last consent choice; IsSignature reads it to recheck the button after the name changes.
        /// </summary>
        private bool isConsent = false;

        public System.Action onBack;
        public System.Action onNext;
        /// <summary>
        /// Slots 0, 3 and 6 depend on platform. Slot 0 is the Toggle off VR and the select button
        /// on VR, slot 3 is the matching input field, and slot 6 is read only on VR. The sign
        /// button starts disabled.
        /// </summary>
        public override void Awake()
        {
            
            this.contract = this.BaseMono.ExtralDatas[1].parama;
            this.text_Name = this.BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                this.toggle = this.BaseMono.ExtralDatas[0].parama.GetComponent<Toggle>();
                this.inputField_Name = this.BaseMono.ExtralDatas[3].parama.GetComponent<InputField>();
            }
            else
            {
                this.select = this.BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
                this.unSelect = this.BaseMono.ExtralDatas[6].parama.GetComponent<Button>();
                this.VrinputField_Name = this.BaseMono.ExtralDatas[3].parama.GetComponent<Baidu.VR.IME.VrInputFieldCustom>();
            }
            btn_signContract = this.BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
            consent = this.BaseMono.ExtralDatas[5].parama.GetComponent<Image>();

            btn_signContract.interactable = false;
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                toggle.onValueChanged.AddListener((bool isOn) =>
                {
                    IsConsent(isOn);
                });
            }
            else
            {
                select.onClick.AddListener(() =>
                {
                    select.gameObject.SetActive(false);
                    unSelect.gameObject.SetActive(true);
                    IsConsent(true);
                });
                unSelect.onClick.AddListener(() =>
                {
                    unSelect.gameObject.SetActive(false);
                    select.gameObject.SetActive(true);
                    IsConsent(false);
                });
            }
        }

        /// <summary>
        /// 赋值
        /// </summary>
        public void SetInputFile(string _name)
        {
            // Sets the name on the platform's input field and on the display text, then runs
            // IsSignature with isAdvance true, which skips the field/text swap and only recomputes
            // width and consent.
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                VrinputField_Name.text = _name;
            }
            else
            {
                inputField_Name.text = _name;
            }
            text_Name.text = _name;
            Singleton2<CoroutineZion>.Instance.StartCoroutine(IsSignature());
        }
    

        /// <summary>
        /// Removes the listeners added in Awake for the current platform.
        /// </summary>
        public override void OnDestroy()
        {
            if (DllMain.curPlatform == PlatformPath.VR)
            {
                unSelect.onClick.RemoveAllListeners();
                select.onClick.RemoveAllListeners();
            }
            else
            {
                toggle.onValueChanged.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Stores the choice. With consent on, a name "ab" enables signing, while an empty name or
        /// "a b" keeps it disabled.
        /// </summary>
        private void IsConsent(bool _isConsent)
        {
            isConsent = _isConsent;
            if (isConsent)
            {
                if (!string.IsNullOrEmpty(text_Name.text) && !text_Name.text.Contains(" "))
                {
                    SetConsent(true);
                }
                else
                {
                    SetConsent(false);
                }
            }
            else
            {
                SetConsent(false);
            }
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "return")
            {
                onBack();
            }
            else if (EventType == "signature")
            {
                // Signing is disabled first, and IsSignature(false) swaps between editing and
                // showing the name; consent is rechecked only after its frame wait.
                SetConsent(false);
                Singleton2<CoroutineZion>.Instance.StartCoroutine(IsSignature(false));
            }
            else if (EventType == "signContract")
            {
                // onNext fires only if the last consent check enabled the button.
                if (btn_signContract.interactable)
                    onNext();
            }

            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// With isAdvance false, it toggles between the input field and the name text. If the field
        /// is shown it closes and the text shows; otherwise the field opens, and off VR it also
        /// takes focus. The text is then copied from the field either way.
        /// </summary>
        private IEnumerator IsSignature(bool isAdvance = true)
        {
            float distance = 0;
            if (!isAdvance)
            {

                if (DllMain.curPlatform != PlatformPath.VR)
                {
                    if (inputField_Name.gameObject.activeSelf)
                    {
                        inputField_Name.DeactivateInputField();
                        inputField_Name.gameObject.SetActive(false);
                        text_Name.gameObject.SetActive(true);
                    }
                    else
                    {
                        text_Name.gameObject.SetActive(false);
                        inputField_Name.gameObject.SetActive(true);
                        inputField_Name.ActivateInputField();
                    }
                }
                else
                {
                    if (VrinputField_Name.gameObject.activeSelf)
                    {
                        VrinputField_Name.gameObject.SetActive(false);
                        text_Name.gameObject.SetActive(true);
                    }
                    else
                    {
                        text_Name.gameObject.SetActive(false);
                        VrinputField_Name.gameObject.SetActive(true);
                    }
                }

            }

            if (DllMain.curPlatform != PlatformPath.VR)
            {
                text_Name.text = inputField_Name.text;
            }
            else
            {
                text_Name.text = VrinputField_Name.text;
            }
            // Waits for the end of the frame so the children's sizes reflect the new name. For
            // example, active children 120 and 80 wide make the container 200 wide, with its
            // height unchanged.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < contract.childCount; i++)
            {
                if (contract.GetChild(i).gameObject.activeSelf)
                {
                    distance += contract.GetChild(i).GetComponent<RectTransform>().sizeDelta.x;
                }
            }
            contract.GetComponent<RectTransform>().sizeDelta = new Vector2(distance, contract.GetComponent<RectTransform>().sizeDelta.y);
            // With consent off nothing changes here, so after the signature event the button stays
            // disabled.
            if (isConsent)
            {
                if (!string.IsNullOrEmpty(text_Name.text) && !text_Name.text.Contains(" "))
                {
                    SetConsent(true);
                }
                else
                {
                    SetConsent(false);
                }
            }
        }


        /// <summary>
        /// 检测是否勾选  && 名字输入正确
        /// </summary>
        private void SetConsent(bool isOpen)
        {
            // The consent image shows and hides together with the button's interactable state.
            btn_signContract.interactable = isOpen;
            consent.gameObject.SetActive(isOpen);
        }

    }
}

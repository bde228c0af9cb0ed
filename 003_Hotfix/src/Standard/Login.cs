/*
 * Runs a phone-number and SMS-code login screen. Start binds UI references from
 * BaseMono.ExtralDatas, wires button and pointer events, and turns user input into
 * MessageDispatcher requests: TransferSMSAuthRequest, SMSAuthLoginRequest and SkipSMSAuthRequest.
 * Replies come back as CORE_EVENT messages in OnInternalCoreEvent. A successful reply starts the
 * 60-second resend countdown and the "code sent" tip, and error codes become tips or title
 * changes. Input comes from an on-screen digit keypad or from speech recognition, and both write
 * into whichever field itemInputField points at; a pointer-down on a field sets that field. Update
 * re-checks both fields every frame to enable the two buttons, and ShowTips and HideTips fade tip
 * panels in and out, with showing a tip fading out the others.
 */
using ALLATRO.Nuwa;
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;
using Baidu.VR;
using Baidu.VR.Internal;
using Baidu.VR.Internal.Core;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Message;
using System.Collections;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using Lang = Baidu.VR.Internal.Core.Utils.Lang;
using Message = Baidu.VR.Zion.Internal.Message;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;
using Hotfix.DeveloperTool;

namespace Hotfix.Standard
{
    /// <summary>
    /// 登录逻辑
    /// </summary>
    class Login : StandardXRBehaviour
    {
        private GameObject loginUIRoot;
        private GameObject loginPanelRoot;
        private InputField phoneNumberInputField;
        private Button getVerifyNumberButton;
        private Text getVerifyNumberButtonText;
        private InputField verifyNumberInputField;
        private Text errorLabel;
        private Button loginButton;
        private Text loginButtonText;


        /// <summary>
        /// Clear buttons, found by name next to each field in Start. A keypad digit typed into that
        /// field shows its button, and clicking the button or pressing backspace on an already
        /// empty field hides it.
        /// </summary>
        private Button phoneNumbeDeleteButton;
        private Button verifyNumbeDeleteButton;
        private Button startASR;
        private GameObject asrTipsText;
        //数字键盘
        private Button keyboard_0;
        private Button keyboard_1;
        private Button keyboard_2;
        private Button keyboard_3;
        private Button keyboard_4;
        private Button keyboard_5;
        private Button keyboard_6;
        private Button keyboard_7;
        private Button keyboard_8;
        private Button keyboard_9;
        private Button backspace;
        private Button enter;
        /// <summary>
        /// CheckASRMode and CheckKeyboardMode each hide the switch button that was pressed and show
        /// the other one, so only one of the pair is visible after either call.
        /// </summary>
        private Button switchASRButton;
        private Button switchkeyboardButton;
        private GameObject keyboardPanel;
        private GameObject ASRPanel;

        private Text titleText;
        private Text particularText;

        private Button visitorButton;
        private Button selectAccountButton;

        //验证码发送提示框
        private Transform verifyNumberSendHeadTips;
        /// <summary>
        /// Shown together with the login_tophone and login_anomaly particulars views, and hidden
        /// for login_pastdue and for the normal form.
        /// </summary>
        private Transform fiveTipsText;
        //电话号码格式错误
        private Transform tipsPhotoError;
        //该账号未注册
        private Transform unregistered;
        //被封停使用
        private Transform ban;
        //验证码错误或失效
        private Transform verifyError;
        //短信发送频率超限(账号24小时验证码限制)
        private Transform errorTip;
        //登陆失败
        private Transform succeedTip;
        //语音输入图片
        private Transform listeningAnimation;
        private Transform loadingAnimation;


        /// <summary>
        /// Target of keypad, backspace and speech input. It is set by pointer-down on a field and
        /// set to null by either deselect method; keypad digits are then dropped, and speech
        /// results are not written.
        /// </summary>
        private InputField itemInputField;
        /// <summary>
        /// Copied when the code request is sent, so the login request uses the number the code was
        /// sent to, not whatever the phone field holds later.
        /// </summary>
        private string phoneNumber;
        /// <summary>
        /// Set on the first successful code response and not reset here. Until it is set,
        /// UpdateVerifyNumber leaves the login button disabled.
        /// </summary>
        private bool verifyNumberSended;
        /// <summary>
        /// True for the whole resend countdown, so UpdatePhoneNumber does not re-enable the
        /// get-code button while the countdown text is showing.
        /// </summary>
        private bool inCountdown;
        private static readonly Color BUTTON_NORMAL_COLOR = Color.white;
        /// <summary>
        /// Same white as the normal colour but at 30% opacity, used for the label of a disabled
        /// button.
        /// </summary>
        private static readonly Color BUTTON_DISABLE_COLOR = new Color(1f, 1f, 1f, 0.3f);
        private Coroutine getVerifyNumberCountdownCoroutine;
        /// <summary>
        /// Seconds left before the "code sent" tip hides. Each successful response adds 5 to it,
        /// and ShowSendVerifyNumber subtracts 1 per second.
        /// </summary>
        private int heidSendVerifyNumberCountDown;
        private Coroutine HeidSendVerifyNumberCoroutine;

        private EventTrigger loginBGEventTrigger;
        private EventTrigger phoneNumberEventTrigger;
        private EventTrigger verifyNumberEventTrigger;
        /// <summary>
        /// Chooses which sprite Update puts on itemInputField each frame: the selected sprite while
        /// true, the disabled sprite otherwise.
        /// </summary>
        private bool isSelectInputField;

        /// <summary>
        /// Tips that ShowTips has made visible. The list is created lazily in ShowTips, and an
        /// entry leaves it only when its HideTips fade completes.
        /// </summary>
        private List<Transform> tipsList;

        /// <summary>
        /// Also used in MoveTips as the vertical spacing between stacked tips.
        /// </summary>
        private const int VERIFY_NUMBER_COUNTDOWN_TIME = 60;
        private const string TEXT_GET_VERIFY_NUMBER = "获取短信验证码";
        /// <summary>
        /// {0} receives the remaining seconds from GetVerifyNumberCountdown, e.g. 60, 59 and so on
        /// down to 1.
        /// </summary>
        private const string TEXT_VERIFY_NUMBER_COUNTDOWN = "验证码已发送（{0}）";
        private const string TEXT_VERIFY_NUMBER_SEND = "已下发验证码至";

        public override void Start()
        {
            // Each ExtralDatas index maps to one fixed widget, so the order of entries on the host
            // object must match indices 0 to 40 exactly.
            loginUIRoot = BaseMono.ExtralDatas[0].parama.gameObject;
            loginPanelRoot = BaseMono.ExtralDatas[1].parama.gameObject;
            phoneNumberInputField = BaseMono.ExtralDatas[2].parama.GetComponent<InputField>();
            getVerifyNumberButton = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            getVerifyNumberButtonText = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
            verifyNumberInputField = BaseMono.ExtralDatas[5].parama.GetComponent<InputField>();
            errorLabel = BaseMono.ExtralDatas[6].parama.GetComponent<Text>();
            loginButton = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
            loginButtonText = BaseMono.ExtralDatas[8].parama.GetComponent<Text>();
            // The digit keys take indices 9 to 18 in the order 1 to 9 and then 0. A key's digit
            // comes from its child Text label, not from this order.
            keyboard_1 = BaseMono.ExtralDatas[9].parama.GetComponent<Button>();
            keyboard_2 = BaseMono.ExtralDatas[10].parama.GetComponent<Button>();
            keyboard_3 = BaseMono.ExtralDatas[11].parama.GetComponent<Button>();
            keyboard_4 = BaseMono.ExtralDatas[12].parama.GetComponent<Button>();
            keyboard_5 = BaseMono.ExtralDatas[13].parama.GetComponent<Button>();
            keyboard_6 = BaseMono.ExtralDatas[14].parama.GetComponent<Button>();
            keyboard_7 = BaseMono.ExtralDatas[15].parama.GetComponent<Button>();
            keyboard_8 = BaseMono.ExtralDatas[16].parama.GetComponent<Button>();
            keyboard_9 = BaseMono.ExtralDatas[17].parama.GetComponent<Button>();
            keyboard_0 = BaseMono.ExtralDatas[18].parama.GetComponent<Button>();
            backspace = BaseMono.ExtralDatas[19].parama.GetComponent<Button>();
            enter = BaseMono.ExtralDatas[20].parama.GetComponent<Button>();
            switchASRButton = BaseMono.ExtralDatas[21].parama.GetComponent<Button>();
            switchkeyboardButton = BaseMono.ExtralDatas[22].parama.GetComponent<Button>();
            keyboardPanel = BaseMono.ExtralDatas[23].parama.gameObject;
            ASRPanel = BaseMono.ExtralDatas[24].parama.gameObject;
            titleText = BaseMono.ExtralDatas[25].parama.GetComponent<Text>();
            particularText = BaseMono.ExtralDatas[26].parama.GetComponent<Text>();
            visitorButton = BaseMono.ExtralDatas[27].parama.GetComponent<Button>();
            selectAccountButton = BaseMono.ExtralDatas[28].parama.GetComponent<Button>();
            // These direct casts assume entries 29 to 38 hold Transform references; the other
            // entries are read through gameObject or GetComponent.
            verifyNumberSendHeadTips = (Transform)BaseMono.ExtralDatas[29].parama;
            fiveTipsText = (Transform)BaseMono.ExtralDatas[30].parama;
            tipsPhotoError = (Transform)BaseMono.ExtralDatas[31].parama;
            unregistered = (Transform)BaseMono.ExtralDatas[32].parama;
            ban = (Transform)BaseMono.ExtralDatas[33].parama;
            verifyError = (Transform)BaseMono.ExtralDatas[34].parama;
            errorTip = (Transform)BaseMono.ExtralDatas[35].parama;
            succeedTip = (Transform)BaseMono.ExtralDatas[36].parama;
            listeningAnimation = (Transform)BaseMono.ExtralDatas[37].parama;
            loadingAnimation = (Transform)BaseMono.ExtralDatas[38].parama;
            startASR = BaseMono.ExtralDatas[39].parama.GetComponent<Button>();
            asrTipsText = BaseMono.ExtralDatas[40].parama.gameObject;
            // The clear buttons are found by child name under each input field's parent, so
            // renaming those objects breaks Start here.
            phoneNumbeDeleteButton = phoneNumberInputField.transform.parent.Find("PhoneNumbeDeleteButton").GetComponent<Button>();
            verifyNumbeDeleteButton = verifyNumberInputField.transform.parent.Find("VerifyNumbeDeleteButton").GetComponent<Button>();

            // Clearing also deactivates the field's editing and hides this button until a keypad
            // digit is typed into the field again.
            phoneNumbeDeleteButton.onClick.AddListener(() =>
            {
                phoneNumberInputField.text = null;
                phoneNumberInputField.DeactivateInputField();
                phoneNumbeDeleteButton.gameObject.SetActive(false);
            });

            verifyNumbeDeleteButton.onClick.AddListener(() =>
            {
                verifyNumberInputField.text = null;
                verifyNumberInputField.DeactivateInputField();
                verifyNumbeDeleteButton.gameObject.SetActive(false);
            });

            // Both buttons start disabled. Update then re-enables the get-code button once the
            // phone field passes CheckIsPhoneNumber, and the login button only after a code has
            // been sent.
            getVerifyNumberButton.onClick.AddListener(OnGetVerifyNumberButtonClick);
            SetButtonEnable(false, getVerifyNumberButton, getVerifyNumberButtonText);
            SetButtonEnable(false, loginButton, loginButtonText);

            // Every core event reaches OnInternalCoreEvent, which sorts events by type. OnDestroy
            // removes this listener with the same key.
            MessageDispatcher.AddListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
            loginButton.onClick.AddListener(OnLoginButtonClick);
            // Each key handler reads itemInputField at click time, so a digit goes to whichever
            // field was selected most recently, or is dropped when no field is selected.
            keyboard_1.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_1.transform);
            });

            keyboard_3.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_3.transform);
            });

            keyboard_4.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_4.transform);
            });

            keyboard_2.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_2.transform);
            });

            keyboard_5.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_5.transform);
            });

            keyboard_6.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_6.transform);
            });

            keyboard_7.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_7.transform);
            });

            keyboard_8.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_8.transform);
            });

            keyboard_9.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_9.transform);
            });

            keyboard_0.onClick.AddListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_0.transform);
            });

            backspace.onClick.AddListener(NumberBackspace);
            enter.onClick.AddListener(Enter);
            switchASRButton.onClick.AddListener(CheckASRMode);
            switchkeyboardButton.onClick.AddListener(CheckKeyboardMode);
            selectAccountButton.onClick.AddListener(OnSelectAccountClick);
            // Besides requesting visitor login, this closes the keypad and clears the current
            // target field.
            visitorButton.onClick.AddListener(() =>
            {
                OnVisitorButtonClick();
                DeSelectPhoneNumberInputField();
            });
            // login_welcome matches none of the special titles in CheckTitleText, so this shows
            // the normal phone and code form.
            CheckTitleText(Lang.Instance.FormatString("login_welcome"));
            SetInputFieldEvent();
        }

        private void SetInputFieldEvent()
        {
            // Assigning new lists drops any entries already set on these EventTriggers, leaving
            // only the pointer-down handlers added here.
            loginBGEventTrigger = loginPanelRoot.GetComponent<EventTrigger>();
            loginBGEventTrigger.triggers = new List<EventTrigger.Entry>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // Pointer-down on the panel background closes the keypad; pointer-down on either
            // field, added below, selects that field and opens the keypad.
            entry.callback.AddListener(DeSelectPhoneNumberInputField);
            loginBGEventTrigger.triggers.Add(entry);

            phoneNumberEventTrigger = phoneNumberInputField.GetComponent<EventTrigger>();
            phoneNumberEventTrigger.triggers = new List<EventTrigger.Entry>();
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerDown;
            entry2.callback.AddListener(SelectPhoneNumberInputField);
            phoneNumberEventTrigger.triggers.Add(entry2);

            verifyNumberEventTrigger = verifyNumberInputField.GetComponent<EventTrigger>();
            verifyNumberEventTrigger.triggers = new List<EventTrigger.Entry>();
            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            entry3.eventID = EventTriggerType.PointerDown;
            entry3.callback.AddListener(SelectVerifyNumberInputField);
            verifyNumberEventTrigger.triggers.Add(entry3);
        }

        private void SelectPhoneNumberInputField(BaseEventData baseEventData)
        {
            itemInputField = phoneNumberInputField;
            phoneNumberInputField.ActivateInputField();
            // keyboard_1's grandparent is used as the keypad container: the select methods show it
            // and both deselect methods hide it.
            keyboard_1.transform.parent.parent.gameObject.SetActive(true);
            isSelectInputField = true;
        }

        private void SelectVerifyNumberInputField(BaseEventData baseEventData)
        {
            itemInputField = verifyNumberInputField;
            verifyNumberInputField.ActivateInputField();
            keyboard_1.transform.parent.parent.gameObject.SetActive(true);
            isSelectInputField = true;
        }

        private void DeSelectPhoneNumberInputField(BaseEventData baseEventData)
        {
            if (baseEventData.selectedObject == null || baseEventData.selectedObject.tag != "PhoneNumberRoot" || baseEventData.selectedObject.tag != "VerifyNumberRoot")
            {
                // Clears the selection flag, puts the disabled sprite back on the old target
                // field, hides the keypad and forgets the target; the log lines below only report
                // what was selected.
                isSelectInputField = false;
                if (itemInputField != null)
                {
                    itemInputField.image.sprite = itemInputField.spriteState.disabledSprite;
                }
                keyboard_1.transform.parent.parent.gameObject.SetActive(false);
                itemInputField = null;
                if (baseEventData.selectedObject == null)
                {
                    Debug.Log("关闭键盘");
                }
                else
                {
                    Debug.Log("关闭键盘 : " + baseEventData.selectedObject.tag);
                }
            }
            else
            {
                Debug.Log(baseEventData.selectedObject.tag);
            }
        }

        /// <summary>
        /// Overload without event data, called from the visitor button. It ends editing on the
        /// target field instead of swapping its sprite, and leaves isSelectInputField unchanged.
        /// </summary>
        private void DeSelectPhoneNumberInputField()
        {
            if (itemInputField != null)
            {
                itemInputField.DeactivateInputField();
            }
            keyboard_1.transform.parent.parent.gameObject.SetActive(false);
            itemInputField = null;
        }

        public override void OnDestroy()
        {
            // Uses the same message key as Start so that the core-event handler is detached when
            // this object is destroyed.
            MessageDispatcher.RemoveListener(Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
            getVerifyNumberButton.onClick.RemoveListener(OnGetVerifyNumberButtonClick);
            loginButton.onClick.RemoveListener(OnLoginButtonClick);
            keyboard_1.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_1.transform);
            });

            keyboard_3.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_3.transform);
            });

            keyboard_4.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_4.transform);
            });

            keyboard_2.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_2.transform);
            });

            keyboard_5.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_5.transform);
            });

            keyboard_6.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_6.transform);
            });

            keyboard_7.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_7.transform);
            });

            keyboard_8.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_8.transform);
            });

            keyboard_9.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_9.transform);
            });

            keyboard_0.onClick.RemoveListener(() =>
            {
                KeyboardInput(itemInputField, keyboard_0.transform);
            });

            backspace.onClick.RemoveListener(NumberBackspace);
            enter.onClick.RemoveListener(Enter);
            switchASRButton.onClick.RemoveListener(CheckASRMode);
            switchkeyboardButton.onClick.RemoveListener(CheckKeyboardMode);
            selectAccountButton.onClick.RemoveListener(OnSelectAccountClick);
            visitorButton.onClick.RemoveListener(OnVisitorButtonClick);

            // The coroutines run on CoroutineZion.Instance rather than on this object, so they are
            // stopped there.
            if (getVerifyNumberCountdownCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(getVerifyNumberCountdownCoroutine);
            }
            if (HeidSendVerifyNumberCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(HeidSendVerifyNumberCoroutine);
            }

            PassportManager.Instance.StopLooperLoginCheck();
        }

        private void SetButtonEnable(bool enable, Button button, Text buttonText)
        {
            // Toggles the Button component's enabled flag rather than interactable. A disabled
            // component no longer reacts to clicks, but its look only changes through the label
            // colour below.
            button.enabled = enable;
            if (buttonText != null)
            {
                buttonText.color = enable ? BUTTON_NORMAL_COLOR : BUTTON_DISABLE_COLOR;
            }
        }

        private void OnGetVerifyNumberButtonClick()
        {
            // Sends the request only for a valid number, e.g. "10000000000": it starts with 1, has
            // 11 characters and all of them are numeric. Otherwise the phone-format tip is shown.
            if (CheckIsPhoneNumber(phoneNumberInputField.text))
            {
                phoneNumber = phoneNumberInputField.text;
                MessageDispatcher.SendMessageData(Message.Type.TransferSMSAuthRequest.ToString(), phoneNumber);
            }
            else
            {
                ShowTips(tipsPhotoError);
            }
        }

        private void OnLoginButtonClick()
        {
            // Only checks that the code is non-empty and numeric; its length is not checked here.
            // A failed check sends nothing and shows no tip.
            if (CheckIsVerifyNumber(verifyNumberInputField.text))
            {
                AccountVerifyNumberLoginInfo accountVerifyNumberLoginInfo = new AccountVerifyNumberLoginInfo();
                accountVerifyNumberLoginInfo.phoneNumber = phoneNumber;
                accountVerifyNumberLoginInfo.verifyNumber = verifyNumberInputField.text;
                MessageDispatcher.SendMessageData(Message.Type.SMSAuthLoginRequest.ToString(), accountVerifyNumberLoginInfo);
            }
        }

        public override void Update()
        {
            base.Update();
           
            // Both checks run every frame, so the button states follow the field text without any
            // change callbacks.
            UpdatePhoneNumber();
            UpdateVerifyNumber();

            // While a field is the target, its sprite is rewritten every frame, selected or
            // disabled depending on isSelectInputField.
            if (isSelectInputField && itemInputField != null)
            {
                itemInputField.image.sprite = itemInputField.spriteState.selectedSprite;
            }
            else if (!isSelectInputField && itemInputField != null)
            {
                itemInputField.image.sprite = itemInputField.spriteState.disabledSprite;
            }
        }

        private void UpdatePhoneNumber()
        {
            if (!inCountdown)
            {
                // Skipped during the countdown, which keeps the get-code button disabled while the
                // remaining seconds are shown.
                SetButtonEnable(CheckIsPhoneNumber(phoneNumberInputField.text), getVerifyNumberButton, getVerifyNumberButtonText);

                // Only the length and first character are checked for this tip, not the digits. A
                // length of 11 starting with "2" shows it, lengths 1 to 10 leave it as it is, and
                // an empty field hides it.
                if (phoneNumberInputField.text.Length == 11)
                {
                    if (phoneNumberInputField.text.StartsWith("1"))
                    {
                        HideTips(tipsPhotoError);
                    }
                    else
                    {
                        ShowTips(tipsPhotoError);
                    }
                }
                else if (phoneNumberInputField.text.Length == 0)
                {
                    HideTips(tipsPhotoError);
                }
            }
        }

        private void UpdateVerifyNumber()
        {
            if (verifyNumberSended)
            {
                // Re-evaluated every frame once a code has been sent, e.g. "1234" enables login
                // and an empty field disables it again.
                SetButtonEnable(CheckIsVerifyNumber(verifyNumberInputField.text), loginButton, loginButtonText);
            }
        }

        private void OnGetVerifyNubmerSuccess()
        {
            verifyNumberSended = true;
            // Disables the keypad's enter key, which only ever requests a code; it is not
            // re-enabled in this class.
            enter.enabled = false;
            // Every successful response restarts the 60-second countdown from the top, even if one
            // was already running.
            if (getVerifyNumberCountdownCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(getVerifyNumberCountdownCoroutine);
            }
            getVerifyNumberCountdownCoroutine = CoroutineZion.Instance.StartCoroutine(GetVerifyNumberCountdown());

            // If the "code sent" tip is still counting down, this extends it by 5 seconds instead
            // of restarting it. For example, a second success with 3 seconds left makes the count
            // 8.
            if (heidSendVerifyNumberCountDown != 0)
            {
                heidSendVerifyNumberCountDown += 5;
                return;
            }

            // The coroutine reference is not cleared when the coroutine finishes, so a later
            // success with the count at 0 goes to the else branch, which stops the old run and
            // starts a fresh one.
            if (HeidSendVerifyNumberCoroutine == null)
            {
                HeidSendVerifyNumberCoroutine = CoroutineZion.Instance.StartCoroutine(ShowSendVerifyNumber());
            }
            else
            {
                CoroutineZion.Instance.StopCoroutine(HeidSendVerifyNumberCoroutine);
                HeidSendVerifyNumberCoroutine = null;
                HeidSendVerifyNumberCoroutine = CoroutineZion.Instance.StartCoroutine(ShowSendVerifyNumber());
            }
        }

        private IEnumerator GetVerifyNumberCountdown()
        {
            // Disables the button and raises inCountdown before the first yield, so
            // UpdatePhoneNumber cannot re-enable the button in between.
            SetButtonEnable(false, getVerifyNumberButton, getVerifyNumberButtonText);
            inCountdown = true;
            // Shows 60 down to 1, one value per second, so the button is blocked for about 60
            // seconds before its original label returns.
            for (int count = VERIFY_NUMBER_COUNTDOWN_TIME; count >= 1; count--)
            {
                getVerifyNumberButtonText.text = string.Format(TEXT_VERIFY_NUMBER_COUNTDOWN, count);
                yield return new WaitForSeconds(1);
            }
            getVerifyNumberButtonText.text = TEXT_GET_VERIFY_NUMBER;
            inCountdown = false;
        }

        private void OnSMSError(SMSErrorInfo info)
        {
            Debug.LogError("##### Login OnSMSError:" + info.resultCode);
            // Result codes are handled one by one. Code 2 shows errorTip with the server's
            // message, and code 1 is accepted silently. Unlisted codes are only logged.
            if (info.resultCode == 2)//验证码错误或失效
            {
                ShowTips(errorTip, info.resultMsg);
            }
            else if (info.resultCode == 3)//电话号码格式错误
            {
                ShowTips(tipsPhotoError);
            }
            else if (info.resultCode == 1)
            {
            }
            else if (info.resultCode == 33)//账号被封禁
            {
                ShowTips(ban);
            }
            else if (info.resultCode == 14)//账号异常
            {
                // Replaces the form with the anomaly particulars view via CheckTitleText.
                CheckTitleText(Lang.Instance.FormatString("login_anomaly"));
            }
            else
            {
                Debug.Log(string.Format("OnSMSError = code : {0} info : {1}", info.resultCode, info.resultMsg));
            }
        }

        private void OnVrLoginError(SMSErrorInfo info)
        {
            Debug.LogError($"#####OnSMSError = code : {info.resultCode} info : {info.resultMsg}");
            // The login_tophone title makes CheckTitleText show the login_particulars_toomany
            // text, the fiveTipsText tip and the account-switch button instead of the form.
            CheckTitleText(Lang.Instance.FormatString("login_tophone"));
        }

        public void OnInternalCoreEvent(IMessage rMessage)
        {
            // The event type is compared with the CoreEventType names as strings. The data is cast
            // to SMSErrorInfo for the two error types, so other data on those types would throw.
            CoreEvent coreEvent = (CoreEvent)rMessage.Data;
            Debug.LogError("#####:OnInternalCoreEvent:" + coreEvent.data);
            if (coreEvent.type == CoreEventType.TransferSMSAuthResponse.ToString())
            {
                OnGetVerifyNubmerSuccess();
            }
            else if (coreEvent.type == CoreEventType.TransferSMSError.ToString())
            {
                OnSMSError((SMSErrorInfo)coreEvent.data);
            }
            else if (coreEvent.type == CoreEventType.VrLoginError.ToString())
            {
                OnVrLoginError((SMSErrorInfo)coreEvent.data);
            }
        }

        private static bool CheckIsPhoneNumber(string str)
        {
            // The checks are joined with &&, so null or empty input never reaches StartsWith or
            // CheckIsAllNumber.
            return !string.IsNullOrEmpty(str)
                   && str.StartsWith("1")
                   && str.Length == 11
                   && CheckIsAllNumber(str);
        }

        private static bool CheckIsVerifyNumber(string str)
        {
            return !string.IsNullOrEmpty(str) && CheckIsAllNumber(str);
        }

        /// <summary>
        /// char.IsNumber accepts any Unicode numeric character, e.g. full-width digits, not only 0
        /// to 9. An empty string returns true, which is why both callers test for empty first.
        /// </summary>
        private static bool CheckIsAllNumber(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (!char.IsNumber(str, i))
                {
                    return false;
                }
            }
            return true;
        }

        private void KeyboardInput(InputField inputField, Transform _transform)
        {
            if (inputField == null) return;
            // Appends the text of the key's child label, so each key's label must be exactly the
            // character it should type.
            inputField.text += _transform.GetComponentInChildren<Text>().text;
            CoroutineZion.Instance.StartCoroutine(IeInputField(inputField));
            // Shows the clear button of whichever field received the digit; a keystroke also hides
            // the errorTip and ban tips.
            if (inputField == phoneNumberInputField)
            {
                phoneNumbeDeleteButton.gameObject.SetActive(true);
            }
            if (inputField == verifyNumberInputField)
            {
                verifyNumbeDeleteButton.gameObject.SetActive(true);
            }
            HideTips(errorTip);
            HideTips(ban);
        }

        //输入
        private IEnumerator IeInputField(InputField inputField)
        {
            // The caret moves to the end at the end of the frame, after the field's own processing
            // of the new text for this frame.
            yield return new WaitForEndOfFrame();
            inputField.MoveTextEnd(false);
        }

        //后退
        private void NumberBackspace()
        {
            // Removes the last character, e.g. "1380" becomes "138". The clear button is hidden
            // only when the key is pressed on an already empty field.
            if (itemInputField.text.Length > 0)
            {
                itemInputField.text = itemInputField.text.Substring(0, itemInputField.text.Length - 1);
            }
            else
            {
                if (itemInputField == phoneNumberInputField)
                {
                    phoneNumbeDeleteButton.gameObject.SetActive(false);
                }

                if (itemInputField == verifyNumberInputField)
                {
                    verifyNumbeDeleteButton.gameObject.SetActive(false);
                }
            }
            HideTips(errorTip);
            HideTips(ban);
        }

        //回车
        private void Enter()
        {
            // Enter only requests a verification code and never submits the login; the field check
            // in OnGetVerifyNumberButtonClick still applies.
            OnGetVerifyNumberButtonClick();
            Debug.Log("回车");
        }

        //键盘输入模式
        private void CheckKeyboardMode()
        {
            // Back to keypad input. This panel toggle does not stop a recognition that is already
            // running.
            keyboardPanel.gameObject.SetActive(true);
            switchASRButton.gameObject.SetActive(true);
            ASRPanel.SetActive(false);
            switchkeyboardButton.gameObject.SetActive(false);
        }

        //语音输入模式
        private void CheckASRMode()
        {
            keyboardPanel.gameObject.SetActive(false);
            switchASRButton.gameObject.SetActive(false);
            ASRPanel.SetActive(true);
            switchkeyboardButton.gameObject.SetActive(true);
            // Switching to speech mode starts listening immediately, without waiting for the speak
            // button.
            StartASRInput();
        }

        //开始语音输入
        private void StartASRInput()
        {
            listeningAnimation.gameObject.SetActive(true);
            loadingAnimation.gameObject.SetActive(false);
            // StartASRResults is the callback and receives the success flag, error text and
            // recognised text; it may arrive after the target field has changed.
            ASRHelper.Instance.ASRStartRecord(StartASRResults, 3f, 3f, 0.5f);
        }

        //认识结果
        public void StartASRResults(bool isSuccess, string errMsg, string result)
        {
            if (isSuccess)
            {
                Debug.Log("识别成功 : " + result);
                if (itemInputField == verifyNumberInputField)
                {
                    // Only the code field is cut to six characters, e.g. "12345678" becomes
                    // "123456". Phone results are written in full, and neither is checked for
                    // digits here; the per-frame checks in Update do that.
                    if (result.Length > 6)
                    {
                        result = result.Substring(0, 6);
                    }
                }
                // The result is written only if a field is still selected when recognition returns.
                if (itemInputField != null)
                {
                    itemInputField.text = result;
                }
            }
            else
            {
                Debug.Log("识别错误 : " + errMsg);
            }
            // Runs after success and failure alike: it hides the listening animation, shows the
            // loading one and brings back the speak button while hiding its tip text.
            listeningAnimation.gameObject.SetActive(false);
            loadingAnimation.gameObject.SetActive(true);
            startASR.gameObject.SetActive(true);
            asrTipsText.gameObject.SetActive(false);
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {

            // The "speak" UI event restarts recognition and swaps the speak button for its tip
            // text; this event returns false without reaching the base handler.
            if (EventType == "speak")
            {
                StartASRInput();
                startASR.gameObject.SetActive(false);
                asrTipsText.gameObject.SetActive(true);
                return false;
            }
            return base.OnUIEventListener(EventType, go);
        }

        private IEnumerator ShowSendVerifyNumber()
        {
            ShowTips(verifyNumberSendHeadTips);
            // The tip shows the fixed prefix followed by the phone field's current text. The
            // prefix alone is restored when the tip hides.
            verifyNumberSendHeadTips.GetComponentInChildren<Text>().text = TEXT_VERIFY_NUMBER_SEND + " " + phoneNumberInputField.text;
            // Adds rather than sets, because OnGetVerifyNubmerSuccess may already have added
            // seconds to the shared counter.
            heidSendVerifyNumberCountDown += 5;
            // The loop ends only when the count reaches exactly 0, and the extensions from
            // OnGetVerifyNubmerSuccess keep it running longer.
            while (heidSendVerifyNumberCountDown != 0)
            {
                yield return new WaitForSeconds(1);
                heidSendVerifyNumberCountDown--;
            }
            HideTips(verifyNumberSendHeadTips);
            verifyNumberSendHeadTips.GetComponentInChildren<Text>(true).text = TEXT_VERIFY_NUMBER_SEND;
        }

        private void CheckTitleText(string info)
        {
            // Hides the keypad panel's parent on every title change, whichever view follows.
            keyboardPanel.transform.parent.gameObject.SetActive(false);
            titleText.text = info;
            // The branch is chosen by comparing localized strings, so the info argument must come
            // from Lang.Instance.FormatString with one of these keys to reach a special view.
            if (info == Lang.Instance.FormatString("login_tophone"))
            {
                CheckParticularText(Lang.Instance.FormatString("login_particulars_toomany"));
                fiveTipsText.gameObject.SetActive(true);
            }
            else if (info == Lang.Instance.FormatString("login_anomaly"))
            {
                CheckParticularText(Lang.Instance.FormatString("login_particulars_anomaly"));
                fiveTipsText.gameObject.SetActive(true);
            }
            else if (info == Lang.Instance.FormatString("login_pastdue"))
            {
                CheckParticularText(Lang.Instance.FormatString("login_particulars_pastdue"));
                fiveTipsText.gameObject.SetActive(false);
            }
            else
            {
                // For any other title, including login_welcome, this restores the login button,
                // both input rows and hides the particulars and the account-switch button.
                loginButton.gameObject.SetActive(true);
                phoneNumberInputField.transform.parent.gameObject.SetActive(true);
                getVerifyNumberButton.transform.parent.gameObject.SetActive(true);
                particularText.gameObject.SetActive(false);
                selectAccountButton.gameObject.SetActive(false);
                fiveTipsText.gameObject.SetActive(false);
            }
        }

        private void CheckParticularText(string info)
        {
            // Hides the login form and shows the explanation text with the account-switch button,
            // which returns to the welcome form through OnSelectAccountClick.
            loginButton.gameObject.SetActive(false);
            phoneNumberInputField.transform.parent.gameObject.SetActive(false);
            getVerifyNumberButton.transform.parent.gameObject.SetActive(false);
            particularText.text = info;
            particularText.gameObject.SetActive(true);
            selectAccountButton.gameObject.SetActive(true);
        }

        private void ShowTips(Transform _transform, string content = "")
        {
            // A tip that is already active is left alone, including one still fading out, so
            // calling this again neither restarts its fade nor replaces its text.
            if (_transform.gameObject.activeSelf)
            {
                return;
            }

            if (tipsList == null)
            {
                tipsList = new List<Transform>();
            }

            // HideTips removes entries only in its fade-complete callback, so looping over
            // tipsList here is not disturbed by those removals.
            if (tipsList.Count != 0)
            {
                for (int i = 0; i < tipsList.Count; i++)
                {
                    HideTips(tipsList[i]);
                }
            }

            _transform.gameObject.SetActive(true);
            // The default empty content keeps the tip's existing text; only errorTip gets server
            // text, from OnSMSError.
            if (content != "")
            {
                _transform.GetComponentInChildren<Text>().text = content;
            }
            // The tip needs a CanvasGroup, since its alpha fades to 1 over 0.5 seconds.
            _transform.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            tipsList.Add(_transform);
        }

        private void HideTips(Transform _transform, bool isAll = false)
        {
            // Hiding an inactive tip does nothing, so this is safe to call every frame, as
            // UpdatePhoneNumber does.
            if (!_transform.gameObject.activeSelf)
            {
                return;
            }

            // The object stays active during the 0.3-second fade and is deactivated and removed
            // from tipsList only when the fade completes.
            _transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
            {
                _transform.gameObject.SetActive(false);
                if (tipsList.Contains(_transform))
                {
                    tipsList.Remove(_transform);
                }
            });
        }

        private IEnumerator MoveTips(Transform _transform)
        {
            // Moves every tracked tip into a column, one every 0.3 seconds, each move lasting 0.2
            // seconds.
            for (int i = 0; i < tipsList.Count; i++)
            {
                // The x comes from _transform, and y is half the parent height minus half the tip
                // height plus i times 60. For example, a 400-high parent and an 80-high tip give
                // 160 for i = 0 and 220 for i = 1.
                Vector3 _v3 = new Vector3(_transform.localPosition.x, _transform.parent.GetComponent<RectTransform>().sizeDelta.y / 2 - _transform.GetComponent<RectTransform>().sizeDelta.y / 2 + i * VERIFY_NUMBER_COUNTDOWN_TIME);
                tipsList[i].DOLocalMove(_v3, 0.2f);
                yield return new WaitForSeconds(0.3f);
            }
        }

        //游客模式
        private void OnVisitorButtonClick()
        {
            Debug.Log("游客模式");
            // Visitor login sends a request only; any result comes back through other handlers.
            MessageDispatcher.SendMessage(Message.Type.SkipSMSAuthRequest.ToString(), 0);
        }

        //切换账号
        private void OnSelectAccountClick()
        {
            // Goes back to the welcome form from any particulars view, bringing back the phone and
            // code inputs.
            CheckTitleText(Lang.Instance.FormatString("login_welcome"));
            Debug.Log("切换账号");
        }
    }
}

/*
 * Runs the role-name step. The user types a name, it is checked against a pattern, and the step
 * completes when the server accepts it. Start picks a VrInputField on win64 or an InputField on
 * pico4, android, iOS and wasm, seeds it from the static roleName or the account name, and
 * registers for CORE_EVENT messages; OnDestroy removes that registration. Update copies the text
 * into roleName every frame and shows or hides the format tip. Next sends a matching name through
 * MessageDispatcher, and OnInternalCoreEvent handles the MODIFY_PROFILE reply.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using LitJson;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Global.Message;
using Baidu.VR;
using Baidu.VR.IME;
using MessageType = Baidu.VR.Zion.Internal.Message.Type;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;

namespace Hotfix.Standard.UI.Role
{
    class CreateName : XRBehaviour
    {
        public static string createNameTips = "支持1-15个数字或中英文字符";

        public static string roleName = "";

        /// <summary>
        /// One to fifteen characters, each an ASCII digit, a Latin letter or a character from
        /// U+4E00 to U+9FA5; e.g. "Li2" matches, "Li 2" fails on the space and an empty string
        /// fails the minimum.
        /// </summary>
        public static string createNameRegex = "^[\\da-zA-Z\\u4e00-\\u9fa5]{1,15}$";

        private Text title;

        private VrInputField inputField;

        private InputField mobileInputField;

        private Text tips;

        private Button clear;

        private Text nextText;

        private Text placeholderText;

        public Action onCreateNameComplete;

        private Regex mRegular;

        public override void Start()
        {
            title = BaseMono.ExtralDatas[0].parama.gameObject.GetComponent<Text>();
            if (DllMain.curPlatform == (int)ClientPlatformType.win64)
                inputField = BaseMono.ExtralDatas[1].parama.gameObject.GetComponent<VrInputField>();
            else if (DllMain.curPlatform == (int)ClientPlatformType.pico4 || 
                     DllMain.curPlatform == (int)ClientPlatformType.android ||
                     DllMain.curPlatform == (int)ClientPlatformType.iOS ||
                     DllMain.curPlatform == (int)ClientPlatformType.wasm)
            {
                mobileInputField = BaseMono.ExtralDatas[1].parama.gameObject.GetComponent<InputField>();
                // Mobile fields cap length here; win64 has no cap and is truncated in Update
                // instead.
                mobileInputField.characterLimit = 15;
            }
            
            placeholderText = BaseMono.ExtralDatas[2].parama.gameObject.GetComponent<Text>();
            tips = BaseMono.ExtralDatas[3].parama.gameObject.GetComponent<Text>();

            nextText = BaseMono.ExtralDatas[4].parama.gameObject.GetComponent<Text>();

            title.text = Lang.Instance.FormatString("createname_title");
            placeholderText.text = Lang.Instance.FormatString("createname_placeholder");
            tips.text = Lang.Instance.FormatString("createname_tips");
            nextText.text = Lang.Instance.FormatString("createname_next");

            clear = BaseMono.transform.Find("Clear").GetComponent<Button>();

            // A name kept from an earlier visit wins; the account name is used only when roleName
            // is empty.
            if (string.IsNullOrEmpty(roleName))
                roleName = ClientManager.Instance.AccountInfo.name;
            SetInputFieldText(roleName);

            // Guests get a fixed title and a locked field, with Clear and the tips hidden; the
            // Clear event is ignored for them as well.
            if (GuestLogic.NeedGuestLogic)
            {
                title.text = "进入希壤之前，先来创建自己的专属角色吧\n游客名称";
                if (DllMain.curPlatform == (int)ClientPlatformType.win64)
                    inputField.enabled = false;
                else
                    mobileInputField.enabled = false;
                clear?.gameObject.SetActive(false);
                tips?.gameObject.SetActive(false);
            }

            mRegular = new Regex(createNameRegex);

            AddListener();
        }

        public override void Update()
        {
            roleName = GetInputFieldText();
            // Longer win64 text is cut to its first 15 characters, e.g. 17 typed become 15;
            // roleName keeps the long value until the next frame reads the field again.
            if ((DllMain.curPlatform == (int)ClientPlatformType.win64) &&
                (roleName.Length > 15))
                SetInputFieldText(roleName.Substring(0, 15));

            if (mRegular.IsMatch(roleName))
            {
                // Clears the tips only while they show exactly this format text, so a server error
                // message written by OnInternalCoreEvent stays visible.
                if (createNameTips.Equals(tips.text))
                    tips.text = "";
            }
            else
                tips.text = createNameTips;
        }

        private void SetInputFieldText(string text)
        {
            if (DllMain.curPlatform == (int)ClientPlatformType.win64)
                inputField.text = text;
            else if (DllMain.curPlatform == (int)ClientPlatformType.pico4 || 
                     DllMain.curPlatform == (int)ClientPlatformType.android ||
                     DllMain.curPlatform == (int)ClientPlatformType.iOS ||
                     DllMain.curPlatform == (int)ClientPlatformType.wasm)
                mobileInputField.text = text;
        }

        public string GetInputFieldText()
        {
            if (DllMain.curPlatform == (int)ClientPlatformType.win64)
                return inputField.text;
            else if (DllMain.curPlatform == (int)ClientPlatformType.pico4 || 
                     DllMain.curPlatform == (int)ClientPlatformType.android ||
                     DllMain.curPlatform == (int)ClientPlatformType.iOS ||
                     DllMain.curPlatform == (int)ClientPlatformType.wasm)
                return mobileInputField.text;
            // Other platforms have no field; the empty result fails the pattern, so Next sends
            // nothing.
            return "";
        }

        public override void OnDestroy()
        {
            // Pairs with AddListener in Start, so the dispatcher stops calling into a destroyed
            // screen.
            RemoveListener();
        }

        public void AddListener()
        {
            MessageDispatcher.AddListener(MessageType.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public void RemoveListener()
        {
            MessageDispatcher.RemoveListener(MessageType.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            Debug.Log("CreateName::OnUIEventListener EventType:" + EventType);
            switch (EventType)
            {
                case "Clear":
                {
                    if(!GuestLogic.NeedGuestLogic)
                        SetInputFieldText("");
                }
                break;
                case "Next":
                {
                    roleName = GetInputFieldText();
                    // Only a matching name is sent; otherwise nothing happens and the tip set by
                    // Update stays.
                    if (mRegular.IsMatch(roleName))
                    {
                        MessageDispatcher.SendMessageData(MessageType.ZION_MESSAGE__UPDATE_MESSAGE_UI.ToString(),
                            roleName, 0);
                    }
                }
                break;
            }
            return true;
        }

        public void OnInternalCoreEvent(IMessage rMessage)
        {
            // The cast assumes every CORE_EVENT carries a CoreEvent; only MODIFY_PROFILE events
            // are acted on.
            CoreEvent core = (CoreEvent)rMessage.Data;

            if (core.type == CoreEventType.MODIFY_PROFILE.ToString())
            {
                string serverCode = (string)(core.data);
                // The reply data is a code string, and only OP_DONE counts as success.
                if (serverCode == NetworkErrorCode.OP_DONE.ToString())
                {
                    tips.text = "";
                    onCreateNameComplete?.Invoke();
                }
                else
                {
                    if(GuestLogic.NeedGuestLogic)
                    {
                        // A rejected guest name is replaced with a time-based one, and the tips
                        // hidden for guests in Start are shown again; the user must press Next
                        // once more.
                        SetInputFieldText($"游客{GetCurrentTimeMillis()}");
                        tips.text = "真遗憾！您的游客名被抢用了。\n我们已为您重新生成，\n请再次点击“下一步”。";
                        tips?.gameObject.SetActive(true);
                    }
                    else
                    {
                        tips.text = Lang.Instance.FormatErrorString(serverCode, "CreateNameErrorTips");
                    }
                }
            }
        }

        /// <summary>
        /// DateTime.Now ticks are 100 ns, so the difference from the start of 1970 divided by
        /// 10,000 gives milliseconds on the local clock; e.g. 25,000 ticks give 2 after integer
        /// division.
        /// </summary>
        private long GetCurrentTimeMillis()
        {
            long ticks = System.DateTime.Now.Ticks;
            DateTime dtFrom = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (ticks - dtFrom.Ticks) / 10000;
        }
    }
}

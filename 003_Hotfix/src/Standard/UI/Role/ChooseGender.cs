/*
 * Drives the gender-choice step of role creation and reports how the user wants to continue. Start
 * pulls texts and buttons from BaseMono.ExtralDatas and fills them with localized strings. It
 * shows or hides the auto, manual and cloud-phone buttons by platform and client channel, then
 * redraws both toggles from the static gender. OnUIEventListener handles button events: Man and
 * Girl set gender and their visuals. The continue events fall back to the man value when nothing
 * was picked and pass their event name to onChooseGenderComplete. Because gender and select are
 * static, a new instance of the screen starts from the last choice.
 */
using System;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion;
using com.ootii.Messages;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;

namespace Hotfix.Standard.UI.Role
{
    class ChooseGender : XRBehaviour
    {
        /// <summary>
        /// -1 means no choice yet; otherwise it holds (int)Gender.m or (int)Gender.f. Being static,
        /// it outlives the screen, and Start restores the toggles from it.
        /// </summary>
        public static int gender = -1;
        /// <summary>
        /// Name of the last UI event received; in cloud-phone mode the Man and Girl branches
        /// overwrite it with "Auto".
        /// </summary>
        public static string select = "";

        private Text title;
        private Text tips;

        private Text man;
        private Text girl;

        private Text autoOrconfirm;
        private Text manual;

        private Button btnAutoOrConfirm;
        private Button btnManual;

        private Text text_OneWordCreate;
        private Button btn_OneWordCreate;
        private Button btnManualCloudPhone;

        private Toggle mantgl;
        private Toggle girltgl;

        /// <summary>
        /// True only on pico4, android, iOS or wasm builds whose version channel is one of the two
        /// cloud-phone channels; picking a gender then completes the step at once.
        /// </summary>
        bool cloudphone;

        /// <summary>
        /// Receives "Auto", "Manual", "OneWordCreate" or "Confirm" from OnUIEventListener; in
        /// cloud-phone mode the Man and Girl branches send "Auto".
        /// </summary>
        public System.Action<string> onChooseGenderComplete;
        public System.Action Return;

        public override void Start()
        {
            title = BaseMono.ExtralDatas[0].parama.gameObject.GetComponent<Text>();
            tips = BaseMono.ExtralDatas[1].parama.gameObject.GetComponent<Text>();
            man = BaseMono.ExtralDatas[2].parama.gameObject.GetComponent<Text>();
            girl = BaseMono.ExtralDatas[3].parama.gameObject.GetComponent<Text>();
            autoOrconfirm = BaseMono.ExtralDatas[4].parama.gameObject.GetComponent<Text>();
            // GetComponentInParent searches the text's own object and then its ancestors, so the
            // Button can sit on the label or on a parent.
            btnAutoOrConfirm = autoOrconfirm.GetComponentInParent<Button>();

            // ExtralDatas slots 5 to 7 are read only on pico4 and android; on other platforms
            // manual, btnManual, text_OneWordCreate and the two buttons stay null.
            if (DllMain.curPlatform == (int)ClientPlatformType.pico4 ||
                DllMain.curPlatform == (int)ClientPlatformType.android)
            {
                manual = BaseMono.ExtralDatas[5].parama.gameObject.GetComponent<Text>();
                btnManual = manual.GetComponentInParent<Button>();
                text_OneWordCreate = BaseMono.ExtralDatas[6].parama.gameObject.GetComponent<Text>();
                btn_OneWordCreate = text_OneWordCreate.transform.parent.GetComponent<Button>();
                btnManualCloudPhone = BaseMono.ExtralDatas[7].parama.gameObject.GetComponent<Button>();
                // A CloudPhone client swaps the ordinary manual button for its cloud-phone
                // counterpart.
                if(ClientManager.Instance.CloudPhone)
                {
                    btnManual.gameObject.SetActive(false);
                    btnManualCloudPhone.gameObject.SetActive(true);
                }
                else
                    btnManualCloudPhone.gameObject.SetActive(false);
            }

            title.text = Lang.Instance.FormatString("choosegender_title");
            tips.text = Lang.Instance.FormatString("choosegender_tips");
            man.text = Lang.Instance.FormatString("choosegender_man");
            girl.text = Lang.Instance.FormatString("choosegender_girl");

            mantgl = man.GetComponentInParent<Toggle>();
            girltgl = girl.GetComponentInParent<Toggle>();

            if (DllMain.curPlatform == (int)ClientPlatformType.win64)
            {
                autoOrconfirm.text = Lang.Instance.FormatString("choosegender_confirm");
            }
            else if (DllMain.curPlatform == (int)ClientPlatformType.pico4 ||
                     DllMain.curPlatform == (int)ClientPlatformType.android)
            {
                autoOrconfirm.text = Lang.Instance.FormatString("choosegender_auto");
                manual.text = Lang.Instance.FormatString("choosegender_manual");
            }

            // iOS and wasm also reach this branch, where btnManual was never assigned; the
            // null-conditional calls below keep that from throwing.
            if ((DllMain.curPlatform == (int)ClientPlatformType.pico4)  || 
                (DllMain.curPlatform == (int)ClientPlatformType.android) ||
                (DllMain.curPlatform == (int)ClientPlatformType.iOS) ||
                (DllMain.curPlatform == (int)ClientPlatformType.wasm))
            {
                if ((uint)ClientVersionChannelType.ClientChannelAndroidOpenCloudPhone == ClientManager.Instance.VersionChannelType ||
                      (uint)ClientVersionChannelType.ClientChannelAndroidPurpleCloudPhone == ClientManager.Instance.VersionChannelType)
                {
                    cloudphone = true;

                    btnManual?.gameObject.SetActive(false);
                    btnAutoOrConfirm?.gameObject.SetActive(false);
                }
            }

            // Redraws toggles, label colors and the MBackground/GBackground highlights from the
            // static gender, so a reopened screen shows the earlier pick; any other value shows
            // both unselected.
            if (gender == (int)Gender.m)
            {
                mantgl.isOn = true;
                girltgl.isOn = false;
                man.color = Color.white;
                girl.color = Color.gray;
                mantgl.transform.Find("MBackground").gameObject.SetActive(true);
                girltgl.transform.Find("GBackground").gameObject.SetActive(false);
            }
            else if (gender == (int)Gender.f)
            {
                mantgl.isOn = false;
                girltgl.isOn = true;
                man.color = Color.gray;
                girl.color = Color.white;
                mantgl.transform.Find("MBackground").gameObject.SetActive(false);
                girltgl.transform.Find("GBackground").gameObject.SetActive(true);
            }
            else
            {
                mantgl.isOn = false;
                girltgl.isOn = false;
                man.color = Color.gray;
                girl.color = Color.gray;
                mantgl.transform.Find("MBackground").gameObject.SetActive(false);
                girltgl.transform.Find("GBackground").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true for every EventType; an unknown name only updates select.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            Debug.Log("CreateName::OnUIEventListener EventType:" + EventType);
            select = EventType;

            switch (EventType)
            {
                case "Auto":
                    {
                        // With nothing picked, Auto falls back to man before the callback; e.g.
                        // gender -1 becomes (int)Gender.m, so a set callback is always reached.
                        if (gender == -1)
                        {
                            gender = (int)Gender.m;
                        }
                        if (onChooseGenderComplete != null && gender != -1)
                        {
                            onChooseGenderComplete(EventType);
                        }
                    }
                    break;
                case "Manual":
                    {
                        if (gender == -1)
                        {
                            gender = (int)Gender.m;
                        }
                        // On a CloudPhone client, Manual still sets the default gender but fires
                        // no callback.
                        if (!ClientManager.Instance.CloudPhone)
                        {
                            if (onChooseGenderComplete != null && gender != -1)
                            {
                                onChooseGenderComplete(EventType);
                            }
                        }
                    }
                    break;
                case "OneWordCreate":
                    {
                        Debug.Log("一句话生成");
                        if (gender == -1)
                        {
                            gender = (int)Gender.m;
                        }
                        // Unlike the other continue events, this one calls back without checking
                        // gender.
                        if (onChooseGenderComplete != null)
                        {
                            onChooseGenderComplete(EventType);
                        }
                    }
                    break;
                case "Confirm":
                    {
                        // Confirm has no default: while gender is still -1 the click does nothing,
                        // so Man or Girl must be picked first.
                        if (onChooseGenderComplete != null && gender != -1)
                        {
                            onChooseGenderComplete(EventType);
                        }
                    }
                    break;
                // Like Start, this branch hides MBackground. The Man branch likewise
                // hides GBackground.
                case "Girl":
                    girl.color = Color.white;
                    man.color = Color.gray;
                    gender = (int)Gender.f;
                    mantgl.isOn = false;
                    girltgl.isOn = true;
                    girltgl.transform.Find("GBackground").gameObject.SetActive(true);
                    mantgl.transform.Find("MBackground").gameObject.SetActive(false);
                    // In cloud-phone mode the auto and manual buttons are hidden, so choosing a
                    // gender is itself the continue action and is reported as Auto.
                    if (cloudphone)
                    {
                        select = "Auto";
                        if (onChooseGenderComplete != null && gender != -1)
                        {
                            onChooseGenderComplete("Auto");
                        }
                    }
                    break;
                case "Man":
                    {
                        man.color = Color.white;
                        girl.color = Color.gray;
                        gender = (int)Gender.m;
                        girltgl.isOn = false;
                        mantgl.isOn = true;
                        mantgl.transform.Find("MBackground").gameObject.SetActive(true);
                        girltgl.transform.Find("GBackground").gameObject.SetActive(false);
                        if (cloudphone)
                        {
                            select = "Auto";
                            if (onChooseGenderComplete != null && gender != -1)
                            {
                                onChooseGenderComplete("Auto");
                            }
                        }
                    }
                    break;
                //返回按钮
                case "Return":
                    {
                        // Only calls a handler if one is set; gender keeps its value.
                        Return?.Invoke();
                        break;
                    }
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sets the two toggles from a status: -1 clears both, 0 turns on the man toggle and 1 the
        /// girl toggle, while other values change nothing. Unlike Start, it leaves colors and
        /// backgrounds alone and takes the toggles from the labels' direct parents.
        /// </summary>
        private void Select(int status)
        {
            Toggle manTg = man.transform.parent.GetComponent<Toggle>();
            Toggle girlTg = girl.transform.parent.GetComponent<Toggle>();

            switch (status)
            {
                case -1:
                    {
                        manTg.isOn = false;
                        girlTg.isOn = false;
                    }
                    break;
                case 0:
                    {
                        manTg.isOn = true;
                        girlTg.isOn = false;
                    }
                    break;
                case 1:
                    {
                        manTg.isOn = false;
                        girlTg.isOn = true;
                    }
                    break;
            }
        }
    }
}

// Stand-in for the main app's UI components that the hot-fix's prefabs carry and fetches with
// GetComponent: the common remind dialog, privacy dialog, loading panel, web view, VR input
// fields and keyboard, the UI-mode marker, and the sender that turns button clicks into UI
// events for the hot-fix (UIEventSender). The dialogs work: texts, buttons and events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Baidu.Zion.Internal.UI
{
    /// <summary>
    /// Which buttons a remind dialog shows. Callers spell the three kinds in many ways; each
    /// spelling is an alias with the meaning its caller shows (labels and listeners it sets).
    /// </summary>
    public enum RemindWindowType
    {
        NONE = 0, CONFIRM = 1, CONFIRM_CANCEL = 2,
        None = NONE,
        Confirm = CONFIRM, OnlyConfirm = CONFIRM, Simple = CONFIRM, SingleChoose = CONFIRM, Title = CONFIRM,
        Confirm_Cancel = CONFIRM_CANCEL, confirm_cancel = CONFIRM_CANCEL, CancelOrConfig = CONFIRM_CANCEL, Double = CONFIRM_CANCEL,
        CANCEL = CONFIRM_CANCEL, OneButton = CONFIRM_CANCEL, Permission = CONFIRM_CANCEL, CameraPermission = CONFIRM_CANCEL,
        Retaining = CONFIRM_CANCEL,
    }

    /// <summary>
    /// The common dialog: a title, a text and up to two buttons. Init sets the texts and shows
    /// the buttons of its kind; the buttons raise onConfirmClick and onCancelClick.
    /// </summary>
    public class CommonRemindWindow : MonoBehaviour
    {
        public Text title;
        public Text content;
        public Button confirmBtn;
        public Button cancelBtn;
        public UnityEvent onConfirmClick = new UnityEvent();
        public UnityEvent onCancelClick = new UnityEvent();
        bool wired;

        void Awake() => Wire();

        void Wire()
        {
            if (wired) return;
            wired = true;
            if (confirmBtn != null) confirmBtn.onClick.AddListener(() => onConfirmClick.Invoke());
            if (cancelBtn != null) cancelBtn.onClick.AddListener(() => onCancelClick.Invoke());
        }

        public void Init(string title, string content, RemindWindowType type, string cancelText, string confirmText)
        {
            Wire();
            if (this.title != null) this.title.text = title;
            if (this.content != null) this.content.text = content;
            bool confirm = type != RemindWindowType.NONE, cancel = type == RemindWindowType.CONFIRM_CANCEL;
            // A one-button dialog shows whichever label the caller gave.
            if (type == RemindWindowType.CONFIRM && string.IsNullOrEmpty(confirmText)) confirmText = cancelText;
            SetButton(confirmBtn, confirm, confirmText);
            SetButton(cancelBtn, cancel, cancelText);
            // No screen shows the dialog: the log does.
            Debug.Log($"[Dialog] {title}: {content} [{(confirm ? confirmText : "")}{(cancel ? "|" + cancelText : "")}]");
        }

        static void SetButton(Button button, bool show, string label)
        {
            if (button == null) return;
            button.gameObject.SetActive(show);
            var text = button.GetComponentInChildren<Text>(true);
            if (text != null) text.text = label;
        }
    }

    /// <summary>The privacy-agreement dialog: agree or disagree.</summary>
    public class PrivacyProtection : MonoBehaviour
    {
        public Button agreeBtn;
        public Button disagreeBtn;
        public UnityEvent onAgreeClick = new UnityEvent();
        public UnityEvent onDisagreeClick = new UnityEvent();

        void Awake()
        {
            if (agreeBtn != null) agreeBtn.onClick.AddListener(() => onAgreeClick.Invoke());
            if (disagreeBtn != null) disagreeBtn.onClick.AddListener(() => onDisagreeClick.Invoke());
        }
    }

    /// <summary>The scene-loading panel: a progress bar, its text and the version line.</summary>
    public class LoadingPanel : MonoBehaviour
    {
        public Text _versionInfo;
        public Text _loadingText;
        public Slider progressBar;
        public float Progress { get; private set; }

        public void UpdateProcess(float progress)
        {
            Progress = progress;
            if (progressBar != null) progressBar.value = progress;
        }
    }

    /// <summary>An embedded web page: keeps (and logs) the address it loads; its close button raises closeClickEvent.</summary>
    public class CommonWebView : MonoBehaviour
    {
        public Button closeBtn;
        public string Url { get; private set; }
        public event Action closeClickEvent;

        void Awake()
        {
            if (closeBtn != null) closeBtn.onClick.AddListener(() => closeClickEvent?.Invoke());
        }

        public void LoadUrl(string url)
        {
            Url = url;
            Debug.Log("[WebView] " + url);
        }
    }
}

namespace Baidu.VR.Zion.Global.Event.UI
{
    public enum UIMode { PANEL, WINDOW, TIPS }

    /// <summary>Marks a UI root with the layer the canvas puts it in.</summary>
    public class ZionBaseUI : MonoBehaviour
    {
        public UIMode uiMode;
        /// <summary>True when the window wants the dimmed backdrop behind it.</summary>
        public bool hasModel;
    }
}

namespace Baidu.VR.IME
{
    /// <summary>An input field typed into with the VR keyboard.</summary>
    public class VrInputField : InputField { }

    /// <summary>The custom-styled VR input field.</summary>
    public class VrInputFieldCustom : InputField { }
}

namespace Baidu.VR.IME.Keyboard
{
    /// <summary>The VR keyboard; Instance is null while none is in the scene.</summary>
    public class VRKeyboard : MonoBehaviour
    {
        public static VRKeyboard Instance { get; private set; }
        void Awake() => Instance = this;
        void OnDestroy() { if (Instance == this) Instance = null; }
    }
}

namespace Baidu.VR
{
    public static class DebugWrapper
    {
        /// <summary>Prefix of the framework's log lines.</summary>
        public static string identified = "";
    }
}

namespace Baidu.VR.Zion.Internal.ILRuntimeAddition
{
    /// <summary>
    /// Turns a click of the Button (or the user's flip of the Toggle, not one made by code) on
    /// this object into the UI event eventType for the hot-fix: the nearest XRBehaviourUnity
    /// above gets it first, then the next ones up while the handler returns true (false: it
    /// took the event).
    /// </summary>
    public class UIEventSender : MonoBehaviour, IPointerClickHandler
    {
        public string eventType;

        void Start()
        {
            var button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(Send);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var toggle = GetComponent<Toggle>();
            if (toggle != null && GetComponent<Button>() == null && toggle.IsActive() && toggle.IsInteractable()) Send();
        }

        public void Send() => Send(gameObject, eventType);

        /// <summary>Delivers eventType from the object up its parents; true when a handler took it (returned false).</summary>
        public static bool Send(GameObject from, string eventType)
        {
            for (var t = from.transform; t != null; t = t.parent)
                foreach (var host in t.GetComponents<XRBehaviourUnity>())
                    if (host.isActiveAndEnabled && !host.OnUIEventListener(eventType, from)) return true;
            return false;
        }
    }
}

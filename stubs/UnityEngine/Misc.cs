// Stands in for Unity's device and settings classes (SystemInfo, QualitySettings, Cursor, GUIUtility, Handheld, Gizmos),
// UnityEngine.Assertions and TextMeshPro (TMPro), whose components hold their values and fire their events like the UGUI ones.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static partial class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static string deviceName { get; set; } = "Stand-in Device";
        public static string deviceModel { get; set; } = "Stand-in Model";
        public static DeviceType deviceType => Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static string processorType => "Stand-in CPU";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceVersion => "Null";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 8192;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => Application.isMobilePlatform;
        public static bool supportsVibration => Application.isMobilePlatform;
        public static bool supportsInstancing => true;
        public static bool supportsAudio => true;
        public static bool supportsLocationService => false;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static float batteryLevel { get; set; } = -1f;
        public static BatteryStatus batteryStatus { get; set; }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
    }
    public enum NPOTSupport { None, Restricted, Full }

    public static partial class QualitySettings
    {
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level + 1);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level - 1);
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static float lodBias { get; set; } = 1f;
        public static int pixelLightCount { get; set; } = 4;
        public static int masterTextureLimit { get; set; }
        public static int maxQueuedFrames { get; set; } = 2;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; } = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public partial class GUIUtility
    {
        // The clipboard is kept in memory.
        public static string systemCopyBuffer { get; set; } = "";
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        public static Vector2 GUIToScreenPoint(Vector2 p) => p;
        public static Vector2 ScreenToGUIPoint(Vector2 p) => p;
        public static void ExitGUI() { }
    }

    public static partial class Handheld
    {
        // Vibrations asked for, for tests to read.
        public static int vibrationCount { get; private set; }
        public static bool use32BitDisplayBuffer { get; set; } = true;
        public static void Vibrate() => vibrationCount++;
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static int GetActivityIndicatorStyle() => 0;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh, Vector3 position = default, Quaternion rotation = default, Vector3 scale = default) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position = default, Quaternion rotation = default, Vector3 scale = default) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }

    public partial class TouchScreenKeyboard
    {
        public static bool isSupported => Application.isMobilePlatform;
        public static bool hideInput { get; set; }
        public static bool visible => false;
        public string text { get; set; }
        public bool active { get; set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false) => new TouchScreenKeyboard { text = text, active = true };
    }

    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var m = new Mesh { name = type.ToString() };
            m.vertices = new[] { new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, .5f, .5f) };
            go.AddComponent<MeshFilter>().sharedMesh = m;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<MeshCollider>().sharedMesh = m;
            return go;
        }
    }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception { public AssertionException(string message, string userMessage) : base(message + (userMessage == null ? "" : " " + userMessage)) { } }
    // As in Unity, a failed assertion logs an error unless raiseExceptions is set.
    public static class Assert
    {
        public static bool raiseExceptions = false;
        static void Fail(string msg, string user) { if (raiseExceptions) throw new AssertionException(msg, user); Debug.LogAssertion(msg + (user == null ? "" : " " + user)); }
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value, string message = null) where T : class { if (!(value == null || (value is Object o && o == null))) Fail("Value was not Null", message); }
        public static void IsNotNull<T>(T value, string message = null) where T : class { if (value == null || (value is Object o && o == null)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are equal. Expected: {expected} != {actual}", message); }
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance = 1e-5f, string message = null) { if (Math.Abs(expected - actual) > tolerance) Fail($"Values are not close enough. {expected} {actual}", message); }
        public static void AreNotApproximatelyEqual(float expected, float actual, float tolerance = 1e-5f, string message = null) { if (Math.Abs(expected - actual) <= tolerance) Fail($"Values are close. {expected} {actual}", message); }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, Left = 513, Center = 514, Right = 516, Justified = 520, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, MidlineLeft = 4097, Midline = 4098, CaplineLeft = 8193, Capline = 8194, Converted = 65535 }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public enum TextWrappingModes { NoWrap, Normal, PreserveWhitespace, PreserveWhitespaceNoWrap }
    public partial class TMP_FontAsset : ScriptableObject { public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>(); public Material material { get; set; } }
    public partial class TMP_SpriteAsset : ScriptableObject { }
    public class TMP_TextInfo { public int characterCount, lineCount, wordCount, pageCount; }

    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
        public void SetText(System.Text.StringBuilder sb) => text = sb.ToString();
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public Material fontMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public Vector4 margin { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public int pageToDisplay { get; set; } = 1;
        public bool isRightToLeftText { get; set; }
        public bool enableKerning { get; set; } = true;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color outlineColor { get; set; } = Color.black;
        public float outlineWidth { get; set; }
        public bool autoSizeTextContainer { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        string Plain => System.Text.RegularExpressions.Regex.Replace(m_text, richText ? "<[^>]+>" : "$^", "");
        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = Plain.Length, lineCount = Plain.Split('\n').Length, wordCount = Plain.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length, pageCount = 1 };
        public bool isTextOverflowing => false;
        public int firstOverflowCharacterIndex => -1;
        public virtual float preferredWidth => Plain.Split('\n').Max(l => l.Sum(c => c > 0x2E80 ? fontSize : fontSize * 0.55f));
        public virtual float preferredHeight => Plain.Split('\n').Length * fontSize * 1.2f;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) { var o = m_text; m_text = t; var r = GetPreferredValues(); m_text = o; return r; }
        public string GetParsedText() => Plain;
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public void UpdateMeshPadding() { }
        public void SetAllDirtyTMP() { }
    }
    public partial class TextMeshProUGUI : TMP_Text { }
    public partial class TextMeshPro : TMP_Text { public Renderer renderer => GetComponent<Renderer>(); public int sortingOrder { get; set; } }

    public partial class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }
        [Serializable] public class TouchScreenKeyboardEvent : UnityEvent<TouchScreenKeyboard.Status> { }
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public RectTransform textViewport { get; set; }
        public SubmitEvent onEndEdit = new SubmitEvent(), onSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent(), onDeselect = new SelectionEvent();
        public TextSelectionEvent onTextSelection = new TextSelectionEvent(), onEndTextSelection = new TextSelectionEvent();
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool richText { get; set; } = true;
        public bool isRichTextEditingAllowed { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool shouldHideSoftKeyboard { get; set; }
        public bool resetOnDeActivation { get; set; } = true;
        public bool restoreOriginalTextOnEscape { get; set; } = true;
        public bool onFocusSelectAll { get; set; } = true;
        public char asteriskChar { get; set; } = '*';
        public float pointSize { get; set; } = 14f;
        public int caretPosition { get; set; }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public Color caretColor { get; set; }
        public Color selectionColor { get; set; }
        public bool isFocused { get; private set; }
        public bool wasCanceled { get; private set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value ??= "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (onValidateInput != null) { var sb = new System.Text.StringBuilder(); foreach (var c in value) { var v = onValidateInput(sb.ToString(), sb.Length, c); if (v != 0) sb.Append(v); } value = sb.ToString(); }
            m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            caretPosition = Math.Min(caretPosition, m_Text.Length);
            if (sendCallback) onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }
        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password || inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
        public void ForceLabelUpdate() => UpdateLabel();
        public void ActivateInputField() { if (IsActive() && IsInteractable() && !isFocused) { isFocused = true; onSelect.Invoke(m_Text); } }
        public void DeactivateInputField(bool clearSelection = false) { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); onDeselect.Invoke(m_Text); }
        public void MoveTextEnd(bool shift) => caretPosition = m_Text.Length;
        public void MoveTextStart(bool shift) => caretPosition = 0;
        public void SetGlobalPointSize(float size) => pointSize = size;
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) { onSubmit.Invoke(m_Text); DeactivateInputField(); } }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { isFocused = false; base.OnDisable(); }
    }

    public partial class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable] public class OptionData
        {
            [SerializeField] string m_Text; [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }
        [Serializable] public class OptionDataList { [SerializeField] List<OptionData> m_Options = new List<OptionData>(); public List<OptionData> options { get => m_Options; set => m_Options = value; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public RectTransform template { get; set; }
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }
        public TMP_Text itemText { get; set; }
        public Image itemImage { get; set; }
        public Graphic placeholder { get; set; }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public bool IsExpanded { get; private set; }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool sendCallback)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            var d = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (captionText != null) captionText.text = d?.text ?? "";
            if (captionImage != null) { captionImage.sprite = d?.image; captionImage.enabled = d?.image != null; }
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() => IsExpanded = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
        protected override void Start() { base.Start(); RefreshShownValue(); }
    }
}

namespace UnityEngine
{
    public partial class TouchScreenKeyboard { public enum Status { Visible, Done, Canceled, LostFocus } public Status status { get; set; } }
}

// Stands in for Unity's UGUI (UnityEngine.UI), Canvas, CanvasGroup and CanvasRenderer: the components hold their values,
// fire their UnityEvents and lay out their children; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        /// <summary>
        /// Builds a new Material on each call, so two calls never return the same object; Unity
        /// hands back one shared default material.
        /// </summary>
        public static Material GetDefaultCanvasMaterial() => new Material(Shader.Find("UI/Default"));
        // A root screen-space canvas covers the screen (its RectTransform is driven, as in Unity).
        internal void Drive()
        {
            // A ScreenSpaceCamera canvas is laid out in screen pixels like an overlay here; Unity
            // places it in front of its worldCamera at planeDistance when one is set.
            if (!isRootCanvas || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            float s = Math.Max(1e-4f, scaleFactor);
            rt.anchorMin = rt.anchorMax = Vector2.zero; rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            rt.localRotation = Quaternion.identity;
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
        void OnEnable() => Drive();
        void LateUpdate() => Drive();
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        // Whether groups from this object up allow interaction / raycasts.
        internal static bool Allows(GameObject go, bool forRaycast)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (forRaycast ? !g.blocksRaycasts : !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public sealed partial class CanvasRenderer : Component
    {
        float alphaValue = 1f; Color colorValue = Color.white;
        public void SetAlpha(float alpha) => alphaValue = alpha;
        public void SetColor(Color color) => colorValue = color;
        public Color GetColor() => colorValue;
        /// <summary>
        /// Ignores the texture, and Clear below does nothing; in Unity these hand the texture to
        /// the renderer and drop the mesh.
        /// </summary>
        public void SetTexture(Texture texture) { }
        public void Clear() { }
    }

    [Serializable]
    public partial class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
        /// <summary>
        /// Moves yMin by bottom and yMax by top, taking y as upward; Unity's Add and Remove move
        /// yMin by top, as in GUI coordinates. With top 10 and bottom 0, Add turns (0,0,100,100)
        /// into yMax 110 here but yMin -10 in Unity.
        /// </summary>
        public Rect Add(Rect r) => Rect.MinMaxRect(r.xMin - m_Left, r.yMin - m_Bottom, r.xMax + m_Right, r.yMax + m_Top);
        public Rect Remove(Rect r) => Rect.MinMaxRect(r.xMin + m_Left, r.yMin + m_Bottom, r.xMax - m_Right, r.yMax - m_Top);
        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }

    public static class RectTransformUtility
    {
        // Screen-space overlay canvases use screen pixels as world units; otherwise the camera's ray meets the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null) return true;
            var ray = cam.ScreenPointToRay(screenPoint);
            var n = rect.rotation * Vector3.back; float d = Vector3.Dot(ray.direction, n);
            if (Math.Abs(d) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, n) / d;
            if (t < 0) return false;
            worldPoint = ray.GetPoint(t);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p) && rect.rect.Contains(p);
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4]; var b = new Bounds(); bool first = true;
            foreach (var rt in child.GetComponentsInChildren<RectTransform>())
            {
                rt.GetWorldCorners(corners);
                foreach (var c in corners) { var p = root.InverseTransformPoint(c); if (first) { b = new Bounds(p, Vector3.zero); first = false; } else b.Encapsulate(p); }
            }
            return b;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) => cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100), Vector3.forward);
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }
    public interface IMaskable { void RecalculateMasking(); }
    public interface IClippable { }
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }
    public interface IMeshModifier { }
    public interface ILayoutElement { float minWidth { get; } float preferredWidth { get; } float flexibleWidth { get; } float minHeight { get; } float preferredHeight { get; } float flexibleHeight { get; } int layoutPriority { get; } void CalculateLayoutInputHorizontal(); void CalculateLayoutInputVertical(); }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        // Its place in the canvas's drawing order (the hierarchy's order; later draws on top), -1 outside a canvas.
        public int depth { get { var c = canvas; return c == null ? -1 : Array.IndexOf(c.GetComponentsInChildren<Transform>(), transform); } }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
        /// <summary>
        /// Sets the colour at once and ignores duration, ignoreTimeScale and useRGB; Unity tweens
        /// the CanvasRenderer's colour over duration.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => canvasRenderer.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, canvasRenderer.GetColor().a));
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
        /// <summary>
        /// Ignores the point and camera and answers yes for any active graphic; Unity's
        /// Graphic.Raycast also asks the ICanvasRaycastFilter components on itself and its parents,
        /// such as a Mask.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
    }
    public abstract partial class MaskableGraphic : Graphic, IMaskable, IClippable
    {
        /// <summary>
        /// Returns the material as given; under a Mask Unity substitutes a stencil material.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
        public virtual void RecalculateMasking() { }
    }

    public partial class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField, TextArea(3, 10)] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        /// <summary>
        /// Fixed at 1; Unity derives it from the canvas scale factor and the font.
        /// </summary>
        public float pixelsPerUnit => 1f;
        public override Texture mainTexture => font?.material?.mainTexture;
        // Layout sizes from a plain estimate: CJK glyphs a full em wide, others about half.
        static float Width(string line, int size) => line.Sum(c => c > 0x2E80 ? size : size * 0.55f);
        string[] Lines => System.Text.RegularExpressions.Regex.Replace(m_Text, supportRichText ? "<[^>]+>" : "$^", "").Split('\n');
        public virtual float preferredWidth => Lines.Max(l => Width(l, fontSize));
        public virtual float preferredHeight => Lines.Length * fontSize * 1.15f * lineSpacing;
        public virtual float minWidth => 0;
        public virtual float minHeight => 0;
        public virtual float flexibleWidth => -1;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }
    public struct UILineInfo { public int startCharIdx, height; public float topY, leading; }
    public struct UICharInfo { public Vector2 cursorPos; public float charWidth; }
    public partial class TextGenerator
    {
        readonly string text;
        public TextGenerator() : this("") { }
        public TextGenerator(string text) { this.text = text ?? ""; }
        public TextGenerator(int initialCapacity) : this("") { }
        public IList<UILineInfo> lines => text.Split('\n').Select((l, i) => new UILineInfo { startCharIdx = i }).ToList();
        public IList<UICharInfo> characters => text.Select(c => new UICharInfo()).ToList();
    }

    public partial class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        /// <summary>
        /// Divides by a fixed 100 rather than the canvas's referencePixelsPerUnit, as Unity does; a
        /// 200-ppu sprite gives 2 here whatever the canvas holds.
        /// </summary>
        public float pixelsPerUnit => overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f;
        public override Texture mainTexture => overrideSprite?.texture;
        /// <summary>
        /// Only sizeDelta is set; Unity first sets anchorMax to anchorMin so the size becomes
        /// absolute. Here, with stretched anchors, rect still adds the parent's share to this size.
        /// </summary>
        public override void SetNativeSize() { var s = overrideSprite; if (s != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / pixelsPerUnit; }
        /// <summary>
        /// The sprite's pixel size, not divided by pixelsPerUnit as Unity does for a Simple image:
        /// a 64-pixel sprite at 200 ppu prefers 64 here and 32 in Unity.
        /// </summary>
        public virtual float preferredWidth => overrideSprite?.rect.width ?? 0;
        public virtual float preferredHeight => overrideSprite?.rect.height ?? 0;
        public virtual float minWidth => 0;
        public virtual float minHeight => 0;
        public virtual float flexibleWidth => -1;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => m_Texture;
        /// <summary>
        /// Like Image above, leaves the anchors alone where Unity first sets anchorMax to
        /// anchorMin.
        /// </summary>
        public override void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height); }
    }

    [Serializable] public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f };
    }
    [Serializable] public struct SpriteState { public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite; }
    [Serializable] public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode; public bool wrapAround; public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public partial class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        static readonly List<Selectable> all = new List<Selectable>();
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Animator animator => GetComponent<Animator>();
        /// <summary>
        /// Only recorded: nothing here tints targetGraphic, swaps sprites or sets animator triggers
        /// as Unity's transitions do.
        /// </summary>
        [NonSerialized] bool hovered, pressed, selected;
        // Interactable unless this or a CanvasGroup above says no.
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, false);
        protected override void OnEnable() { base.OnEnable(); all.Add(this); }
        protected override void OnDisable() { all.Remove(this); hovered = pressed = false; base.OnDisable(); }
        /// <summary>
        /// Without an EventSystem this just marks itself selected; Unity's Select does nothing in
        /// that case.
        /// </summary>
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); else selected = true; }
        /// <summary>
        /// Empty, so move events never change the selection; Unity follows navigation to the next
        /// Selectable.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) { pressed = true; Select(); } }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) pressed = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) => hovered = true;
        public virtual void OnPointerExit(PointerEventData eventData) => hovered = false;
        public virtual void OnSelect(BaseEventData eventData) => selected = true;
        public virtual void OnDeselect(BaseEventData eventData) => selected = false;
    }

    public partial class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public partial class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group { get => m_Group; set { SetGroup(value, true); PlayEffect(); } }
        void SetGroup(ToggleGroup g, bool notify)
        {
            m_Group?.UnregisterToggle(this);
            if (g != null && IsActive()) g.RegisterToggle(this);
            if (g != null && notify && m_IsOn && IsActive()) g.NotifyToggleOn(this);
            m_Group = g;
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            PlayEffect();
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
        /// <summary>
        /// Shows or hides the graphic at once; Unity fades its alpha over a short time when
        /// toggleTransition is Fade.
        /// </summary>
        void PlayEffect() { if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f); }
        protected override void OnEnable() { base.OnEnable(); SetGroup(m_Group, false); PlayEffect(); }
        protected override void OnDisable() { SetGroup(null, false); base.OnDisable(); }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
        public void GraphicUpdateComplete() { }
        public void LayoutComplete() { }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public partial class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        [NonSerialized] protected List<Toggle> m_Toggles = new List<Toggle>();
        protected override void Start() { EnsureValidState(); base.Start(); }
        protected override void OnEnable() { EnsureValidState(); base.OnEnable(); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (!m_Toggles.Contains(toggle)) throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
            foreach (var t in m_Toggles.ToArray()) { if (t == toggle) continue; if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) { m_Toggles[0].isOn = true; NotifyToggleOn(m_Toggles[0]); }
            var on = ActiveToggles().ToList();
            if (on.Count > 1) { var first = GetFirstActiveToggle(); foreach (var t in on) if (t != first) t.isOn = false; }
        }
        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
    }

    public partial class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public char asteriskChar { get; set; } = '*';
        public bool wasCanceled { get; private set; }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                characterValidation = value == ContentType.IntegerNumber || value == ContentType.Pin ? CharacterValidation.Integer : value == ContentType.DecimalNumber ? CharacterValidation.Decimal
                    : value == ContentType.Alphanumeric ? CharacterValidation.Alphanumeric : value == ContentType.Name ? CharacterValidation.Name : value == ContentType.EmailAddress ? CharacterValidation.EmailAddress : CharacterValidation.None;
                inputType = value == ContentType.Password || value == ContentType.Pin ? InputType.Password : InputType.Standard;
                UpdateLabel();
            }
        }
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value ??= "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (onValidateInput != null || characterValidation != CharacterValidation.None)
            {
                var sb = new System.Text.StringBuilder();
                foreach (char c in value)
                {
                    char v = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c) : Validate(sb.ToString(), c);
                    if (v != 0) sb.Append(v);
                    if (characterLimit > 0 && sb.Length >= characterLimit) break;
                }
                m_Text = sb.ToString();
            }
            else m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            caretPosition = selectionAnchorPosition = selectionFocusPosition = Math.Min(caretPosition, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }
        char Validate(string t, char c)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Integer: return char.IsDigit(c) || (c == '-' && t.Length == 0) ? c : '\0';
                case CharacterValidation.Decimal: return char.IsDigit(c) || (c == '-' && t.Length == 0) || (c == '.' && !t.Contains(".")) ? c : '\0';
                case CharacterValidation.Alphanumeric: return char.IsLetterOrDigit(c) && c < 128 ? c : '\0';
                // Letters, apostrophes and single spaces pass as typed; Unity's Name validation
                // also changes case so each word starts with a capital.
                case CharacterValidation.Name: return char.IsLetter(c) || (c == ' ' && t.Length > 0 && t[t.Length - 1] != ' ') || c == '\'' ? c : '\0';
                // Any number of '@' and repeated dots pass; Unity accepts one '@' and no dot next
                // to another.
                case CharacterValidation.EmailAddress: return char.IsLetterOrDigit(c) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(c) >= 0 ? c : '\0';
                default: return c;
            }
        }
        // Shows the text (asterisks for passwords) in the text component and the placeholder when empty.
        protected void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
        /// <summary>
        /// Only sets flags: no keyboard opens and no typing reaches the field, whose text changes
        /// only through text or SetTextWithoutNotify.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) { isFocused = true; wasCanceled = false; } }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; m_OnEndEdit.Invoke(m_Text); }
        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; if (!shift) selectionAnchorPosition = caretPosition; }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); if (shouldActivateOnSelect) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        /// <summary>
        /// Fires onSubmit and ends editing; Unity's InputField.OnSubmit instead focuses the field
        /// if it isn't already.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) { m_OnSubmit.Invoke(m_Text); DeactivateInputField(); } }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { isFocused = false; base.OnDisable(); }
    }

    public partial class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        float Clamp(float v) { v = Mathf.Clamp(v, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue)); return m_WholeNumbers ? Mathf.Round(v) : v; }
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Clamp(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        /// <summary>
        /// Empty, so dragging never moves the value; Unity maps the pointer along the slider's fill
        /// or handle area.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// Stored only: nothing here clamps, springs back or applies velocity, which Unity's
        /// ScrollRect does each frame.
        /// </summary>
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        RectTransform View => m_Viewport != null ? m_Viewport : transform as RectTransform;
        // 0 = content at its left/bottom end, 1 = right/top end, from where the content sits in the viewport.
        float Get(int axis)
        {
            if (m_Content == null) return 0;
            float hidden = m_Content.rect.size[axis] - View.rect.size[axis];
            var cmin = View.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.min))[axis];
            float vmin = View.rect.min[axis];
            if (hidden <= 0) return vmin > cmin ? 1 : 0;
            return (vmin - cmin) / hidden;
        }
        void Set(int axis, float v)
        {
            if (m_Content == null) return;
            float hidden = m_Content.rect.size[axis] - View.rect.size[axis];
            float want = View.rect.min[axis] - v * hidden;
            float cur = View.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.min))[axis];
            var ap = m_Content.anchoredPosition; ap[axis] += want - cur;
            if (Math.Abs(ap[axis] - m_Content.anchoredPosition[axis]) < 1e-4f) return;
            m_Content.anchoredPosition = ap;
            // Fires at once and only from this setter; Unity raises onValueChanged from LateUpdate
            // whenever the content has moved, including moves made on content directly.
            m_OnValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }
        public Vector2 normalizedPosition { get => new Vector2(Get(0), Get(1)); set { Set(0, value.x); Set(1, value.y); } }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        /// <summary>
        /// These pointer handlers are empty, so drags and the wheel never scroll; Unity moves
        /// content with them.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public virtual float minWidth => -1;
        public virtual float preferredWidth => -1;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => -1;
        public virtual float preferredHeight => -1;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => -1;
    }

    public partial class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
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
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        public Text itemText { get; set; }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool sendCallback)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
        public bool IsExpanded { get; private set; }
        public void RefreshShownValue()
        {
            var d = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (captionText != null) captionText.text = d?.text ?? "";
            if (captionImage != null) { captionImage.sprite = d?.image; captionImage.enabled = d?.image != null; }
        }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        /// <summary>
        /// Only sets IsExpanded; Unity builds the option list from template so an item can be
        /// picked.
        /// </summary>
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() => IsExpanded = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
        protected override void Start() { base.Start(); RefreshShownValue(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Mask : UIBehaviour, IMaterialModifier
    {
        public RectTransform rectTransform => transform as RectTransform;
        public Graphic graphic => GetComponent<Graphic>();
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }
    [RequireComponent(typeof(RectTransform))]
    public partial class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }
    public abstract partial class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic => GetComponent<Graphic>();
    }
    public partial class Shadow : BaseMeshEffect
    {
    }
    public partial class Outline : Shadow { }

    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas => GetComponent<Canvas>();
        /// <summary>
        /// Falls back to Camera.main for a ScreenSpaceCamera canvas with no worldCamera; Unity
        /// returns null there, treating it like an overlay.
        /// </summary>
        public override Camera eventCamera => canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera ?? Camera.main;
        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        // Graphics of this canvas (raycast targets, visible, not blocked by a CanvasGroup) whose rectangle holds the point.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas; if (c == null) return;
            var cam = eventCamera;
            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c || !CanvasGroup.Allows(g.gameObject, true)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                bool clipped = false;
                for (var t = g.transform.parent; t != null && !clipped; t = t.parent)
                {
                    var m = t.GetComponent<Mask>(); var m2 = t.GetComponent<RectMask2D>();
                    clipped = (m != null && !m.IsRaycastLocationValid(eventData.position, cam)) || (m2 != null && !m2.IsRaycastLocationValid(eventData.position, cam));
                }
                if (clipped) continue;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, eventData.position, cam, out var wp);
                // Hits are appended in hierarchy order; Unity's raycaster first sorts its hits by
                // depth, topmost first, which also sets index.
                resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = g.depth, sortingOrder = c.sortingOrder, distance = cam == null ? 0 : Vector3.Distance(cam.transform.position, wp), worldPosition = wp, screenPosition = eventData.position, index = resultAppendList.Count });
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        // Sets the canvas scale the way Unity's scaler computes it.
        protected virtual void Handle()
        {
            // ConstantPhysicalSize is not computed and keeps scaleFactor, where Unity derives the
            // scale from Screen.dpi.
            var c = GetComponent<Canvas>(); if (c == null || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
            float s = scaleFactor;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
                s = screenMatchMode == ScreenMatchMode.Expand ? Math.Min(w, h) : screenMatchMode == ScreenMatchMode.Shrink ? Math.Max(w, h)
                    : Mathf.Pow(2, Mathf.Lerp(Mathf.Log(w, 2), Mathf.Log(h, 2), matchWidthOrHeight));
            }
            c.scaleFactor = s; c.referencePixelsPerUnit = referencePixelsPerUnit; c.Drive();
        }
        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() => Handle();
    }
}

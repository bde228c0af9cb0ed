// Stands in for Unity's UnityEngine.Assertions, GameObject.CreatePrimitive and TextMeshPro's text components (TMPro).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{

    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var m = new Mesh { name = type.ToString() };
            // Two corner points and no triangles stand in for the shape; Unity builds a full mesh
            // for each primitive.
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
        public static void IsNull<T>(T value, string message = null) where T : class { if (!(value == null || (value is Object o && o == null))) Fail("Value was not Null", message); }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, Left = 513, Center = 514, Right = 516, Justified = 520, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, MidlineLeft = 4097, Midline = 4098, CaplineLeft = 8193, Capline = 8194, Converted = 65535 }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
        public void SetText(System.Text.StringBuilder sb) => text = sb.ToString();
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public float lineSpacing { get; set; }
        string Plain => System.Text.RegularExpressions.Regex.Replace(m_text, richText ? "<[^>]+>" : "$^", "");
        /// <summary>
        /// A rough width from the font size per character, not the font metrics TextMeshPro
        /// measures with.
        /// </summary>
        public virtual float preferredWidth => Plain.Split('\n').Max(l => l.Sum(c => c > 0x2E80 ? fontSize : fontSize * 0.55f));
        public virtual float preferredHeight => Plain.Split('\n').Length * fontSize * 1.2f;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) { var o = m_text; m_text = t; var r = GetPreferredValues(); m_text = o; return r; }
    }
    public partial class TextMeshProUGUI : TMP_Text { }

}

// Stands in for Unity's UI auto-layout: layout groups place their active children, fitters size their rect.
// Layout runs on LayoutRebuilder.ForceRebuildLayoutImmediate and every frame (LateUpdate), as Unity's canvas update would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
        public virtual int layoutPriority { get; set; } = 1;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => transform.children.OfType<RectTransform>().Where(c => c.gameObject.activeInHierarchy && !(c.GetComponent<LayoutElement>()?.ignoreLayout ?? false)).ToList();
        public virtual float preferredWidth => Preferred(0);
        public virtual float preferredHeight => Preferred(1);
        public virtual float minWidth => 0;
        public virtual float minHeight => 0;
        public virtual float flexibleWidth => -1;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        /// <summary>
        /// Empty here; Unity's layout groups gather their children's sizes in these calls, while
        /// this stub reads sizes only when Preferred or Arrange runs.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() => Arrange();
        public virtual void SetLayoutVertical() => Arrange();
        internal abstract float Preferred(int axis);
        internal abstract void Arrange();
        /// <summary>
        /// Arranges every frame; Unity rearranges only after the layout has been marked for
        /// rebuild.
        /// </summary>
        protected virtual void LateUpdate() { if (transform is RectTransform) Arrange(); }
        // Where a block of this size starts inside the free space, by childAlignment (axis 0 from the left, 1 from the top).
        protected float AlignedStart(int axis, float size)
        {
            float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
            int a = (int)m_ChildAlignment; float f = axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + (inner - size) * f;
        }
        protected static void Place(RectTransform child, int axis, float pos, float size) =>
            child.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100), m_Spacing;
        [SerializeField] protected Corner m_StartCorner;
        [SerializeField] protected Axis m_StartAxis;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
        // Columns and rows for n cells.
        (int x, int y) Grid(int n)
        {
            int cols;
            if (m_Constraint == Constraint.FixedColumnCount) cols = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) cols = Mathf.CeilToInt(n / (float)m_ConstraintCount - 0.001f);
            else cols = Math.Max(1, Mathf.FloorToInt((rectTransform.rect.width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            cols = Math.Max(1, Math.Min(cols, Math.Max(1, n)));
            int rows = m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount : Mathf.CeilToInt(n / (float)cols);
            return (cols, Math.Max(1, rows));
        }
        internal override float Preferred(int axis)
        {
            // With a Flexible constraint, Unity's preferred width uses about the square root of
            // the child count as the column count, but here Grid takes the columns that fit the
            // current width.
            var g = Grid(rectChildren.Count); int k = axis == 0 ? g.x : g.y;
            return (axis == 0 ? padding.horizontal : padding.vertical) + k * m_CellSize[axis] + (k - 1) * m_Spacing[axis];
        }
        internal override void Arrange()
        {
            var cs = rectChildren; var g = Grid(cs.Count);
            var block = new Vector2(g.x * m_CellSize.x + (g.x - 1) * m_Spacing.x, g.y * m_CellSize.y + (g.y - 1) * m_Spacing.y);
            float x0 = AlignedStart(0, block.x), y0 = AlignedStart(1, block.y);
            for (int i = 0; i < cs.Count; i++)
            {
                int col = m_StartAxis == Axis.Horizontal ? i % g.x : i / g.y, row = m_StartAxis == Axis.Horizontal ? i / g.x : i % g.y;
                if (m_StartCorner == Corner.UpperRight || m_StartCorner == Corner.LowerRight) col = g.x - 1 - col;
                if (m_StartCorner == Corner.LowerLeft || m_StartCorner == Corner.LowerRight) row = g.y - 1 - row;
                Place(cs[i], 0, x0 + col * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                Place(cs[i], 1, y0 + row * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] protected FitMode m_HorizontalFit, m_VerticalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }
        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);
        internal void Fit(int axis)
        {
            var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained || !(transform is RectTransform rt)) return;
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis));
        }
        protected virtual void LateUpdate() { Fit(0); Fit(1); }
    }

    public static class LayoutUtility
    {
        // A LayoutElement's value when set, else the layout group's or the text/image's own, else the current size.
        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            var le = rect.GetComponent<LayoutElement>();
            float v = le != null && le.enabled ? (axis == 0 ? le.preferredWidth : le.preferredHeight) : -1;
            if (v >= 0) return v;
            var g = rect.GetComponent<LayoutGroup>();
            if (g != null && g.enabled) return g.Preferred(axis);
            foreach (var e in rect.GetComponents<ILayoutElement>()) if (!(e is Behaviour b) || b.enabled) return axis == 0 ? e.preferredWidth : e.preferredHeight;
            // Falls back on the rect's current size; Unity gives 0 when no component supplies a
            // preferred size.
            return rect.rect.size[axis];
        }
        internal static float GetMinSize(RectTransform rect, int axis)
        {
            var le = rect.GetComponent<LayoutElement>();
            float v = le != null && le.enabled ? (axis == 0 ? le.minWidth : le.minHeight) : -1;
            // Only a LayoutElement's minimum counts here, else 0; Unity also takes the minimum
            // from layout groups and from text or image components.
            return v >= 0 ? v : 0;
        }
    }

    public class LayoutRebuilder
    {
        // Children first, so a group sees its children's final sizes.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Transform c in layoutRoot) if (c is RectTransform rc && c.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(rc);
            foreach (var f in layoutRoot.GetComponents<ContentSizeFitter>()) if (f.enabled) { f.Fit(0); f.Fit(1); }
            // All children finish, fitters included, before this group arranges them; Unity
            // computes sizes from the children up but sets them from the root down.
            foreach (var g in layoutRoot.GetComponents<LayoutGroup>()) if (g.enabled) g.Arrange();
        }
    }
}

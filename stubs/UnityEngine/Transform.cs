// Stands in for Unity's Transform and RectTransform: the hierarchy and local/world position, rotation and scale with real math.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentInternal;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        public bool hasChanged { get; set; }

        public Transform parent { get => parentInternal; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => SetParentInternal(p, worldPositionStays);
        internal void SetParentInternal(Transform p, bool worldStays)
        {
            if (p == parentInternal) return;
            for (var a = p; a != null; a = a.parentInternal) if (a == this) return;
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (parentInternal != null) parentInternal.children.Remove(this); else GameObject.sceneRoots.Remove(go);
            parentInternal = p;
            if (p != null) p.children.Add(this);
            else if (go.inScene) GameObject.sceneRoots.Add(go);
            if (p != null) go.dontDestroyOnLoad = false;
            if (worldStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (was != now && go.inScene) LifeCycle.ActivationChanged(go, now);
            OnParentChanged();
            hasChanged = true;
        }
        internal virtual void OnParentChanged() { }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Walks a copy of the child list taken at the start, so children added or reparented
        /// inside the loop don't change what is visited; Unity's enumerator reads the live list by
        /// index, where such changes shift or skip children.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Transform root { get { var t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
        public Transform Find(string path)
        {
            if (path == null) return null;
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        IList<Transform> Siblings => parentInternal != null ? parentInternal.children : (IList<Transform>)GameObject.sceneRoots.Select(g => g.transform).ToList();
        public int GetSiblingIndex() => parentInternal != null ? parentInternal.children.IndexOf(this) : GameObject.sceneRoots.IndexOf(go);
        public void SetSiblingIndex(int index)
        {
            if (parentInternal == null) { Move(GameObject.sceneRoots, go, index); return; }
            Move(parentInternal.children, this, index);
        }
        static void Move<T>(List<T> list, T item, int index)
        {
            if (!list.Remove(item)) return;
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal virtual Vector3 GetLocalPosition() => lp;
        internal virtual void SetLocalPosition(Vector3 v) => lp = v;
        public Vector3 localPosition { get => GetLocalPosition(); set { SetLocalPosition(value); hasChanged = true; } }
        public Quaternion localRotation { get => lr; set { lr = value.Normalized(); hasChanged = true; } }
        public Vector3 localScale { get => ls; set { ls = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentInternal == null ? localPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentInternal == null ? lr : parentInternal.rotation * lr;
            set => localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentInternal == null ? ls : Vector3.Scale(parentInternal.lossyScale, ls);
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, lr, ls);
                return parentInternal == null ? m : parentInternal.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(t) : t;
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo != null ? relativeTo.TransformDirection(t) : t;

        // Swaps this Transform for a RectTransform in place (AddComponent<RectTransform>), keeping the hierarchy.
        internal RectTransform BecomeRect()
        {
            var rt = new RectTransform { go = go, parentInternal = parentInternal, children = children, lp = lp, lr = lr, ls = ls };
            if (parentInternal != null) parentInternal.children[parentInternal.children.IndexOf(this)] = rt;
            foreach (var c in children) c.parentInternal = rt;
            go.components[0] = rt;
            destroyed = true;
            return rt;
        }
    }

    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100, 100), m_Anchored;

        Vector2 ParentSize => parentInternal is RectTransform p ? p.rect.size : Vector2.zero;
        Vector2 ParentMin => parentInternal is RectTransform p ? p.rect.min : Vector2.zero;
        // Where anchoredPosition is measured from, in the parent's local space.
        Vector2 AnchorRef
        {
            get
            {
                var ps = ParentSize; var pm = ParentMin;
                var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return new Vector2(pm.x + a.x * ps.x, pm.y + a.y * ps.y);
            }
        }
        internal override Vector3 GetLocalPosition() { var r = AnchorRef; return new Vector3(r.x + m_Anchored.x, r.y + m_Anchored.y, lp.z); }
        internal override void SetLocalPosition(Vector3 v) { var r = AnchorRef; m_Anchored = new Vector2(v.x - r.x, v.y - r.y); lp.z = v.z; }

        public Vector2 anchoredPosition { get => m_Anchored; set => m_Anchored = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var size = new Vector2(m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x, m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => m_Anchored - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; m_Anchored += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => m_Anchored + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; m_Anchored += Vector2.Scale(d, m_Pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var s = m_SizeDelta; s[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]); m_SizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var amin = m_AnchorMin; var amax = m_AnchorMax; amin[axis] = amax[axis] = end ? 1 : 0; m_AnchorMin = amin; m_AnchorMax = amax;
            var sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
            var ap = m_Anchored; ap[axis] = end ? -inset - size * (1 - m_Pivot[axis]) : inset + size * m_Pivot[axis]; m_Anchored = ap;
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }
    }
}

// Stands in for Unity's physics queries: raycasts and overlaps against the scene's colliders with real geometry
// (box, sphere, capsule; a mesh collider counts as its mesh's bounding box). There is no simulation: a collider is
// moved into a trigger (Physics.MoveIn) and out of it by a test or HostApp, and stays there, getting OnTriggerStay each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public partial class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        // The shape in local space: a box (centre, size) unless overridden.
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds => Renderer.WorldBounds(transform, LocalBox);
        internal virtual bool Cast(Ray ray, float max, out RaycastHit hit)
        {
            var m = transform.worldToLocalMatrix;
            var lo = m.MultiplyPoint3x4(ray.origin); var ld = m.MultiplyVector(ray.direction);
            hit = default;
            var lb = LocalBox;
            if (!lb.IntersectRay(new Ray(lo, ld), out float lt)) return false;
            var lp = lo + ld.normalized * lt;
            var wp = transform.TransformPoint(lp);
            float d = Vector3.Distance(ray.origin, wp);
            if (d > max) return false;
            var rel = lp - lb.center; Vector3 n = Vector3.zero; float best = -1;
            for (int i = 0; i < 3; i++) { float f = Math.Abs(rel[i]) / Math.Max(1e-6f, lb.extents[i]); if (f > best) { best = f; n = Vector3.zero; n[i] = Math.Sign(rel[i]); } }
            hit = new RaycastHit { point = wp, normal = transform.TransformDirection(n).normalized, distance = d, collider = this };
            return true;
        }
        internal virtual float DistanceTo(Vector3 p) => Math.Max(0, Vector3.Distance(ClosestPoint(p), p));
        /// <summary>
        /// For every collider type the point is taken on LocalBox, so a sphere or capsule answers
        /// with a point on its enclosing box. Unity uses the collider's actual shape. DistanceTo is
        /// overridden for spheres and capsules, but this method is not.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            var lp = transform.InverseTransformPoint(position);
            return transform.TransformPoint(LocalBox.ClosestPoint(lp));
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray, maxDistance, out hitInfo);
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }
    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? new Bounds(Vector3.zero, Vector3.one);
    }
    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2);
        internal override bool Cast(Ray ray, float max, out RaycastHit hit)
        {
            hit = default;
            if (!Geometry.RaySphere(ray, transform.TransformPoint(center), WorldRadius, out float t) || t > max) return false;
            var p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, normal = (p - transform.TransformPoint(center)).normalized, distance = t, collider = this };
            return true;
        }
        internal override float DistanceTo(Vector3 p) => Math.Max(0, Vector3.Distance(p, transform.TransformPoint(center)) - WorldRadius);
    }
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox { get { var s = Vector3.one * radius * 2; s[direction] = Math.Max(height, radius * 2); return new Bounds(center, s); } }
        internal override bool Cast(Ray ray, float max, out RaycastHit hit) => Geometry.CapsuleCast(this, center, radius, height, direction, ray, max, out hit);
        internal override float DistanceTo(Vector3 p) => Geometry.CapsuleDistance(this, center, radius, height, direction, p);
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        bool sleeping;
        /// <summary>
        /// Moves the transform at once, whereas Unity's MovePosition moves the body at the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// Velocity changes at once rather than at Unity's next physics step. The math is the same:
        /// Force adds force * fixedDeltaTime / mass, Acceleration adds force * fixedDeltaTime,
        /// Impulse adds force / mass, and VelocityChange adds force. For example, force (10,0,0)
        /// with mass 2 and fixedDeltaTime 0.02 adds 0.1 to x.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / (mode == ForceMode.Acceleration ? 1 : mass); }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    internal static class Geometry
    {
        internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
        {
            var oc = ray.origin - c; float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
            t = 0;
            if (cc <= 0) return true;
            float disc = b * b - cc;
            if (disc < 0 || b > 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }
        static void Segment(Collider col, Vector3 center, float radius, float height, int dir, out Vector3 a, out Vector3 b, out float r)
        {
            var s = col.transform.lossyScale;
            float rs = Math.Max(Math.Abs(s[(dir + 1) % 3]), Math.Abs(s[(dir + 2) % 3]));
            r = radius * rs;
            float half = Math.Max(0, height * Math.Abs(s[dir]) / 2 - r);
            var axis = Vector3.zero; axis[dir] = 1;
            var wc = col.transform.TransformPoint(center); var wa = col.transform.TransformDirection(axis).normalized;
            a = wc - wa * half; b = wc + wa * half;
        }
        static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p) { var ab = b - a; float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude); return a + ab * t; }
        internal static float CapsuleDistance(Collider col, Vector3 center, float radius, float height, int dir, Vector3 p)
        {
            Segment(col, center, radius, height, dir, out var a, out var b, out float r);
            return Math.Max(0, Vector3.Distance(Closest(a, b, p), p) - r);
        }
        // Ray against the swept sphere: the two end spheres and the side of the cylinder between them.
        internal static bool CapsuleCast(Collider col, Vector3 center, float radius, float height, int dir, Ray ray, float max, out RaycastHit hit)
        {
            Segment(col, center, radius, height, dir, out var a, out var b, out float r);
            hit = default; float best = float.MaxValue;
            if (RaySphere(ray, a, r, out float t1)) best = Math.Min(best, t1);
            if (RaySphere(ray, b, r, out float t2)) best = Math.Min(best, t2);
            var ab = b - a; float len = ab.magnitude;
            if (len > 1e-6f)
            {
                var axis = ab / len; var oc = ray.origin - a;
                var d = ray.direction - axis * Vector3.Dot(ray.direction, axis); var o = oc - axis * Vector3.Dot(oc, axis);
                float qa = d.sqrMagnitude, qb = 2 * Vector3.Dot(d, o), qc = o.sqrMagnitude - r * r, disc = qb * qb - 4 * qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
                    if (qc <= 0) t = 0;
                    float along = Vector3.Dot(ray.GetPoint(t) - a, axis);
                    if (t >= 0 && along >= 0 && along <= len) best = Math.Min(best, t);
                }
            }
            if (best > max || best == float.MaxValue) return false;
            var p = ray.GetPoint(best);
            hit = new RaycastHit { point = p, normal = (p - Closest(a, b, p)).normalized, distance = best, collider = col };
            return true;
        }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & mask) != 0 && (triggers || !c.isTrigger));
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<RaycastHit>();
            // As in Unity, a ray does not hit a collider it starts inside (the head in the own avatar's body).
            foreach (var c in Candidates(layerMask, q)) if (c.DistanceTo(ray.origin) > 0 && c.Cast(ray, maxDistance, out var h)) list.Add(h);
            // Sorted nearest first, which Raycast relies on when it takes the first hit; Unity's
            // RaycastAll returns hits in no set order.
            return list.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = RaycastAll(ray, maxDistance, layerMask, q);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, q).Where(c => c.DistanceTo(position) <= radius).ToArray();

        // The colliders that whoever moves them (a test, HostApp's `enter`) put inside triggers: as at Unity's physics
        // step, each gets OnTriggerStay every frame until it is moved out or either object is gone (none while inactive).
        static readonly List<(GameObject trigger, Collider other)> inside = new List<(GameObject, Collider)>();

        /// <summary>Moves other into the trigger object: OnTriggerEnter now, then OnTriggerStay each frame until MoveOut.</summary>
        public static void MoveIn(GameObject trigger, Collider other)
        {
            if (!inside.Any(e => ReferenceEquals(e.trigger, trigger) && ReferenceEquals(e.other, other))) inside.Add((trigger, other));
            trigger.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Moves other out of the trigger object: OnTriggerExit, and no more stays.</summary>
        public static void MoveOut(GameObject trigger, Collider other)
        {
            inside.RemoveAll(e => ReferenceEquals(e.trigger, trigger) && ReferenceEquals(e.other, other));
            trigger.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
        }

        internal static void SendStays()
        {
            inside.RemoveAll(e => e.trigger == null || e.other == null);
            foreach (var (trigger, other) in inside.ToArray())
                if (trigger != null && other != null && trigger.activeInHierarchy && other.gameObject.activeInHierarchy && other.enabled)
                    trigger.SendMessage("OnTriggerStay", other, SendMessageOptions.DontRequireReceiver);
        }
        internal static void ResetTriggers() => inside.Clear();
    }
}

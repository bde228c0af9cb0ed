// Stands in for Unity's physics queries: raycasts and overlaps against the scene's colliders with real geometry
// (box, sphere, capsule; a mesh collider counts as its mesh's bounding box). There is no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum PhysicMaterialCombine { Average, Minimum = 2, Multiply = 1, Maximum = 3 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public int triangleIndex => -1;
        public Vector2 textureCoord => Vector2.zero;
        public Vector2 lightmapCoord => Vector2.zero;
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public partial class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public partial class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get => material; set => material = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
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
        public Vector3 ClosestPoint(Vector3 position)
        {
            var lp = transform.InverseTransformPoint(position);
            return transform.TransformPoint(LocalBox.ClosestPoint(lp));
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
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
        public bool convex { get; set; }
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
    public partial class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));
        internal override bool Cast(Ray ray, float max, out RaycastHit hit) => Geometry.CapsuleCast(this, center, radius, height, 1, ray, max, out hit);
        // Moves without collision response (there is no simulation); y motion down counts as grounded.
        public CollisionFlags Move(Vector3 motion)
        {
            if (motion.magnitude < minMoveDistance) return collisionFlags = CollisionFlags.None;
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            isGrounded = motion.y <= 0;
            return collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
        public bool SimpleMove(Vector3 speed) { Move(new Vector3(speed.x, 0, speed.z) * Time.deltaTime); return isGrounded = true; }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        bool sleeping;
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / (mode == ForceMode.Acceleration ? 1 : mass); }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime / mass; }
        public void AddExplosionForce(float force, Vector3 pos, float radius, float upwards = 0, ForceMode mode = ForceMode.Force)
        {
            var d = transform.position - pos; if (d.magnitude > radius) return;
            AddForce(d.normalized * force * (1 - d.magnitude / radius), mode);
        }
        public void Sleep() => sleeping = true;
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
    }
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float separation { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }
    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
        public float moveLength { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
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
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static float defaultContactOffset { get; set; } = 0.01f;
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { if (ignore) ignoredLayers.Add((a, b)); else ignoredLayers.Remove((a, b)); }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignoredLayers.Contains((a, b)) || ignoredLayers.Contains((b, a));
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void SyncTransforms() { }
        public static void Simulate(float step) { }

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & mask) != 0 && (triggers || !c.isTrigger));
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Candidates(layerMask, q)) if (c.Cast(ray, maxDistance, out var h)) list.Add(h);
            return list.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = RaycastAll(ray, maxDistance, layerMask, q); int n = Math.Min(all.Length, results.Length); Array.Copy(all, results, n); return n;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = RaycastAll(ray, maxDistance, layerMask, q);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(start, end - start, (end - start).magnitude, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, q);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray, out hitInfo, maxDistance, layerMask, q);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, q).Where(c => c.DistanceTo(position) <= radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var all = OverlapSphere(position, radius, layerMask, q); int n = Math.Min(all.Length, results.Length); Array.Copy(all, results, n); return n;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => OverlapSphere(position, radius, layerMask, q).Length > 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, q).Where(c => c.bounds.Intersects(new Bounds(center, halfExtents * 2))).ToArray();
    }
}

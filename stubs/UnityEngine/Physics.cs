// Stand-in for Unity's physics: raycasts against box and mesh colliders, trigger and collision messages
// from overlapping bounds, and a rigidbody's spin.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Bounds
    {
        public Vector3 min, max;
        public Bounds(Vector3 center, Vector3 size) { min = center - size / 2f; max = center + size / 2f; }
        public Vector3 center { get { return (min + max) / 2f; } }
        public Vector3 size { get { return max - min; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
        internal static Bounds Of(IEnumerable<Vector3> points)
        {
            var b = new Bounds { min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue };
            foreach (var p in points)
            {
                b.min = new Vector3(Math.Min(b.min.x, p.x), Math.Min(b.min.y, p.y), Math.Min(b.min.z, p.z));
                b.max = new Vector3(Math.Max(b.max.x, p.x), Math.Max(b.max.y, p.y), Math.Max(b.max.z, p.z));
            }
            return b;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Bounds bounds { get { return Bounds.Of(WorldPoints()); } }
        internal bool live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
        internal abstract IEnumerable<Vector3> WorldPoints();
        internal abstract bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override IEnumerable<Vector3> WorldPoints()
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
        }

        // Slab test in the box's own space; a ray that starts inside the box does not hit it.
        internal override bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
            Vector3 min = center - size / 2f, max = center + size / 2f;
            float tMin = float.MinValue, tMax = float.MaxValue;
            int axis = -1;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float lo = a == 0 ? min.x : a == 1 ? min.y : min.z, hi = a == 0 ? max.x : a == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1e-9f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; axis = a; }
                tMax = Math.Min(tMax, t2);
            }
            if (tMin > tMax || tMin < 0 || axis < 0) return false;
            float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0 ? -1f : 1f;
            var n = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            hit = new RaycastHit { point = origin + dir * tMin, normal = (transform.rotation * n).normalized, distance = tMin, collider = this };
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool smoothSphereCollisions;

        internal override IEnumerable<Vector3> WorldPoints()
        {
            if (sharedMesh == null) yield break;
            foreach (var v in sharedMesh.m_vertices) yield return transform.TransformPoint(v);
        }

        // The nearest triangle along the ray; the normal is the face's, turned against the ray.
        internal override bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (sharedMesh == null) return false;
            var v = sharedMesh.m_vertices;
            var w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = transform.TransformPoint(v[i]);
            var tris = sharedMesh.m_triangles;
            float best = float.MaxValue;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = w[tris[i]], e1 = w[tris[i + 1]] - a, e2 = w[tris[i + 2]] - a;
                Vector3 p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float vv = Vector3.Dot(dir, q) / det;
                if (vv < 0 || u + vv > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t < 0 || t >= best) continue;
                best = t;
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                if (Vector3.Dot(n, dir) > 0) n = -n;
                hit = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = this };
            }
            return best < float.MaxValue;
        }
    }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7f;
        public Vector3 angularVelocity;
        Vector3 torque, impulse;

        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            Vector3 world = transform.rotation * t;
            // Both Force and Acceleration add the torque straight into angular velocity, and both
            // Impulse and VelocityChange add it once, with no inertia tensor and no angular drag;
            // Unity divides Force and Impulse by the body's inertia and damps the spin.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += world; else impulse += world;
        }

        internal void Step(float dt)
        {
            angularVelocity += torque * dt + impulse;
            torque = impulse = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            float speed = angularVelocity.magnitude;
            if (speed > 0) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = default(RaycastHit);
            foreach (var h in hits) if (hitInfo.collider is null || h.distance < hitInfo.distance) hitInfo = h;
            return !(hitInfo.collider is null);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (var c in Host.colliders.ToArray())
                if (c.live && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(origin, dir, out var hit) && hit.distance <= maxDistance)
                    hits.Add(hit);
            return hits;
        }

        /// <summary>The physics step of a frame: spins rigidbodies, then sends trigger and collision messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var go in Host.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var rb in go.GetComponents<Rigidbody>()) rb.Step(dt);

            var live = Host.colliders.FindAll(c => c.live);
            var bounds = live.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Contact is an overlap of world-axis boxes, not of the true collider shapes
                    // as in Unity; a trigger pair also fires here with no Rigidbody on either
                    // side, where Unity needs one.
                    if (a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j])) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    now.Add(key);
                    if (contacts.Contains(key)) continue;
                    // Only the Enter messages and OnTriggerExit are ever sent; unlike Unity there
                    // is no OnTriggerStay, OnCollisionStay or OnCollisionExit.
                    if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                    else { Send(a, "OnCollisionEnter", new Collision { collider = b }); Send(b, "OnCollisionEnter", new Collision { collider = a }); }
                }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && a.live && b.live && (a.isTrigger || b.isTrigger))
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Send(Collider target, string message, object arg)
        {
            if (!target.live) return;
            foreach (var mb in target.gameObject.GetComponents<MonoBehaviour>())
                if (mb.enabledState) Host.Call(mb, message, new[] { arg });
        }

        internal static void Clear() { contacts.Clear(); }
    }
}

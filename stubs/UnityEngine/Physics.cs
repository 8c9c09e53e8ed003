// Stand-in for the Unity engine (not Unity's code): colliders, ray and overlap queries and trigger
// messages; there are no dynamics (rigidbodies never move and OnCollisionEnter is never sent).
// Boxes and mesh colliders (as the box of their mesh's bounds) are oriented boxes in world space, spheres
// are spheres scaled by the largest axis of the transform's scale. A ray starting inside a collider does
// not hit it. Disabled colliders and inactive objects are left out; triggers are hit.
// Triggers: after each FixedUpdate, every pair of overlapping colliders of which one is a trigger and at
// least one has a Rigidbody (on its object or a parent, as Unity requires) gets OnTriggerEnter on the first
// step, OnTriggerStay on each later step and OnTriggerExit when they part; each side's scripts receive the
// other collider, disabled scripts too.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct ContactPoint { public Vector3 point { get; set; } public Vector3 normal { get; set; } }

    public class Collision
    {
        public ContactPoint[] contacts { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only the built-in layer names are known here, so a layer name set up in the project
        /// gives -1 in this stub, where Unity returns its index.
        /// </summary>
        public static int NameToLayer(string layerName) { int i = Array.IndexOf(builtIn, layerName); return string.IsNullOrEmpty(layerName) ? -1 : i; }
        /// <summary>
        /// Layers 6 to 31 give an empty string in this stub, where Unity returns whatever name the
        /// project gave them.
        /// </summary>
        public static string LayerToName(int layer) { return layer >= 0 && layer < builtIn.Length ? builtIn[layer] : ""; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
        // The collider as an oriented box (center, unit axes, half sizes) in world space.
        internal virtual Physics.Box Box() { return Physics.MakeBox(transform, Vector3.zero, Vector3.one); }
        public Bounds bounds { get { return Physics.Aabb(Box()); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float t; Vector3 n;
            if (!Live || !Cast(ray, out t, out n) || t > distance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = this };
            return true;
        }
        internal virtual bool Cast(Ray ray, out float t, out Vector3 normal)
        {
            var b = Box();
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero; t = 0f;
            var p = ray.origin - b.c;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(b.u[i], p), f = Vector3.Dot(b.u[i], ray.direction);
                if (Mathf.Abs(f) < 1e-9f) { if (Mathf.Abs(e) > b.h[i]) return false; continue; }
                float t1 = (-b.h[i] - e) / f, t2 = (b.h[i] - e) / f;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; normal = f > 0f ? -b.u[i] : b.u[i]; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return tmin >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Physics.Box Box() { return Physics.MakeBox(transform, center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        internal override Physics.Box Box()
        {
            float r = WorldRadius;
            return new Physics.Box { c = WorldCenter, u = new[] { Vector3.right, Vector3.up, Vector3.forward }, h = new[] { r, r, r } };
        }
        internal override bool Cast(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 c = WorldCenter, m = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
            t = 0f; normal = Vector3.zero;
            if (cc <= 0f || disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            if (t < 0f) return false;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Physics.Box Box()
        {
            var mesh = sharedMesh;
            if (mesh == null) { var mf = GetComponent<MeshFilter>(); mesh = mf == null ? null : mf.sharedMesh; }
            // Without a mesh the collider becomes a unit box here and is still hit and triggered,
            // whereas in Unity a mesh collider with no mesh collides with nothing.
            var b = mesh == null ? new Bounds(Vector3.zero, Vector3.one) : mesh.bounds;
            return Physics.MakeBox(transform, b.center, b.size);
        }
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
        internal struct Box { public Vector3 c; public Vector3[] u; public float[] h; }
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static Box MakeBox(Transform t, Vector3 center, Vector3 size)
        {
            var b = new Box { c = t.TransformPoint(center), u = new Vector3[3], h = new float[3] };
            for (int i = 0; i < 3; i++)
            {
                var e = Vector3.zero; e[i] = size[i] * 0.5f;
                var a = t.TransformPoint(center + e) - b.c;
                b.h[i] = a.magnitude;
                var unit = Vector3.zero; unit[i] = 1f;
                b.u[i] = b.h[i] > 1e-9f ? a / b.h[i] : t.TransformDirection(unit);
            }
            return b;
        }

        internal static Bounds Aabb(Box b)
        {
            var e = new Vector3();
            for (int i = 0; i < 3; i++) for (int k = 0; k < 3; k++) e[k] += b.h[i] * Mathf.Abs(b.u[i][k]);
            return new Bounds(b.c, e * 2f);
        }

        static IEnumerable<Collider> Colliders(int mask)
        {
            return Engine.Objects.Where(g => g.activeInHierarchy && (mask & 1 << g.layer) != 0)
                .SelectMany(g => g.comps.OfType<Collider>()).Where(c => c.Live).ToList();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            RaycastHit h;
            foreach (var c in Colliders(layerMask)) if (c.Raycast(ray, out h, distance)) hits.Add(h);
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.OrderBy(x => x.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        // As in Unity 4, tests the colliders' bounding boxes against the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => { var b = c.bounds; var q = Vector3.Max(b.min, Vector3.Min(b.max, position)); return (q - position).sqrMagnitude <= radius * radius; }).ToArray();
        }

        // x and y are the colliders' boxes (a sphere's box is the cube around it).
        static bool Overlap(Collider a, Box x, Collider b, Box y)
        {
            var sa = a as SphereCollider; var sb = b as SphereCollider;
            if (sa != null && sb != null) { float r = x.h[0] + y.h[0]; return (x.c - y.c).sqrMagnitude < r * r; }
            if (sa != null || sb != null)
            {
                Box s = sa != null ? x : y, box = sa != null ? y : x;
                var d = s.c - box.c; var q = box.c;
                for (int i = 0; i < 3; i++) q += box.u[i] * Mathf.Clamp(Vector3.Dot(d, box.u[i]), -box.h[i], box.h[i]);
                return (q - s.c).sqrMagnitude < s.h[0] * s.h[0];
            }
            var axes = x.u.Concat(y.u).Concat(x.u.SelectMany(p => y.u.Select(q => Vector3.Cross(p, q))));
            var tv = y.c - x.c;
            foreach (var ax in axes)
            {
                if (ax.sqrMagnitude < 1e-8f) continue;
                var l = ax.normalized;
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++) { ra += x.h[i] * Mathf.Abs(Vector3.Dot(x.u[i], l)); rb += y.h[i] * Mathf.Abs(Vector3.Dot(y.u[i], l)); }
                if (Mathf.Abs(Vector3.Dot(tv, l)) >= ra + rb) return false;
            }
            return true;
        }

        static void Tell(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.comps.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed && other.Live) Engine.Call(mb, message, other);
        }

        internal static void StepTriggers()
        {
            var cols = Colliders(AllLayers).ToList();
            var boxes = cols.Select(c => c.Box()).ToList();
            var aabbs = boxes.Select(Aabb).ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] != null && bodies[i] == bodies[j]) continue;
                    if (!aabbs[i].Intersects(aabbs[j]) || !Overlap(a, boxes[i], b, boxes[j])) continue;
                    var key = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(key);
                    string msg = touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
                    Tell(a, b, msg); Tell(b, a, msg);
                }
            foreach (var p in touching)
                if (!now.Contains(p) && p.Key.Live && p.Value.Live) { Tell(p.Key, p.Value, "OnTriggerExit"); Tell(p.Value, p.Key, "OnTriggerExit"); }
            touching = now;
        }
        internal static void Reset() { touching.Clear(); }
    }
}

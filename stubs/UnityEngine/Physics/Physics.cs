// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine): queries answered from the colliders' world boxes, and trigger enter/exit messages each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers { get; set; } = true;

        private static HashSet<(Collider trigger, Collider other)> _touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Trigger messages are worked out once per frame, after Update, through EngineLoop,
        /// whereas Unity sends them from its fixed physics step.
        /// </summary>
        static Physics() => EngineLoop.AfterUpdate += UpdateTriggers;
        internal static void Touch() { }

        // The enabled colliders of active objects on the mask's layers, triggers as the query asks.
        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.Live && (triggers || !c.isTrigger)) yield return c;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);

        // Casts a ray (radius 0) or a sphere (each box grown by the radius) with a slab test. Colliders the cast starts in
        // are left out, or, for SphereCastAll, reported at distance 0.
        private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, bool keepStartInside)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, q))
            {
                // Every collider counts as its axis-aligned world box here, so spheres, capsules
                // and meshes can be hit where Unity, which tests the real shape, would miss them.
                Bounds b = c.WorldBounds();
                Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
                float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = Get(origin, i), dir = Get(d, i), lo = Get(min, i), hi = Get(max, i);
                    if (Math.Abs(dir) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tNear) { tNear = t1; axis = i; }
                    tFar = Math.Min(tFar, t2);
                    miss = tNear > tFar;
                }
                if (miss || tFar < 0f) continue;
                if (tNear < 0f)
                {
                    if (keepStartInside) hits.Add(new RaycastHit { collider = c, distance = 0f, point = Vector3.zero, normal = -d });
                    continue;
                }
                if (tNear > maxDistance) continue;
                Vector3 normal = Vector3.zero;
                if (axis == 0) normal.x = d.x > 0 ? -1f : 1f; else if (axis == 1) normal.y = d.y > 0 ? -1f : 1f; else if (axis == 2) normal.z = d.z > 0 ? -1f : 1f;
                hits.Add(new RaycastHit { collider = c, distance = tNear, point = origin + d * tNear - normal * radius, normal = normal });
            }
            // Hits come back nearest first here, whereas Unity leaves the order of RaycastAll and
            // SphereCastAll results undefined.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        private static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = QueryBox(center, halfExtents, orientation);
            return Colliders(layerMask, queryTriggerInteraction).Where(c => c.WorldBounds().Intersects(box)).ToArray();
        }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction), results);
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, queryTriggerInteraction).Where(c =>
            {
                Bounds b = c.WorldBounds();
                return (Vector3.Max(b.min, Vector3.Min(b.max, position)) - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        // The axis-aligned box around a turned query box (a default quaternion counts as no turn).
        private static Bounds QueryBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f) return new Bounds(center, halfExtents * 2f);
            // A turned box is widened to the axis-aligned box around it. For example, a cube with
            // half-extents 1 turned 45 degrees about y is tested with half-widths of about 1.41 in
            // x and z. OverlapBox can therefore report colliders near the corners that Unity's
            // exact test would not.
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f), ay = orientation * new Vector3(0f, halfExtents.y, 0f), az = orientation * new Vector3(0f, 0f, halfExtents.z);
            return new Bounds(center, 2f * new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z)));
        }

        private static int Fill(Collider[] found, Collider[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        // Each frame: a trigger and another collider whose boxes start to overlap get OnTriggerEnter, those that stop get
        // OnTriggerExit, on both objects. A pair whose collider is disabled, deactivated or destroyed is dropped silently.
        private static void UpdateTriggers()
        {
            List<Collider> all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToList();
            var boxes = all.ToDictionary(c => c, c => c.WorldBounds());
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider t in all.Where(c => c.isTrigger))
            {
                Rigidbody body = t.attachedRigidbody;
                foreach (Collider o in all)
                {
                    if (o == t || o.gameObject == t.gameObject || o.isTrigger && o.GetInstanceID() < t.GetInstanceID() || !boxes[t].Intersects(boxes[o])) continue;
                    // A pair is reported even when neither collider has a Rigidbody, whereas Unity
                    // raises trigger events only if at least one side has one. Here the only pairs
                    // skipped are those whose two colliders share one body.
                    if (body == null || body != o.attachedRigidbody) now.Add((t, o));
                }
            }
            HashSet<(Collider, Collider)> before = _touching;
            _touching = now;
            foreach (var (t, o) in now) if (!before.Contains((t, o))) Send(t, o, "OnTriggerEnter");
            foreach (var (t, o) in before) if (!now.Contains((t, o)) && t.Live && o.Live) Send(t, o, "OnTriggerExit");
        }

        private static void Send(Collider a, Collider b, string message)
        {
            foreach (GameObject target in Targets(a)) foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>()) EngineLoop.Call(mb, message, b);
            foreach (GameObject target in Targets(b)) foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>()) EngineLoop.Call(mb, message, a);
        }

        // A collider's messages go to its own object and to the object of the body it belongs to.
        private static IEnumerable<GameObject> Targets(Collider c)
        {
            if (!c.Live) yield break;
            yield return c.gameObject;
            Rigidbody body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) yield return body.gameObject;
        }
    }
}

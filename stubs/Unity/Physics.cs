// Stand-in for Unity (UnityEngine): box colliders, raycasts against layer masks and trigger overlaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>Host-side: a trigger reports overlaps instead of blocking.</summary>
        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        internal bool Live { get { return !m_Destroyed && m_Enabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>Host-side: the box the stand-in's physics works with.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>Treated as its bounding box, upright along Y.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// Raycasts and trigger overlaps both use this box, so hits near the rounded ends count
        /// here, unlike Unity, which tests the capsule shape itself.
        /// </summary>
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f); } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        internal float distance { get; set; }
    }

    public class Physics
    {
        const int IgnoreRaycastLayer = 2;
        static readonly HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, ~(1 << IgnoreRaycastLayer));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest enabled collider on a masked layer that the ray enters within maxDistance; none
        /// when the ray starts inside it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f || maxDistance <= 0f)
                return false;
            float nearest = float.PositiveInfinity;
            foreach (Collider c in PlayerLoop.Live<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t = Entry(c, origin, dir);
                if (t <= maxDistance && t < nearest)
                {
                    nearest = t;
                    hitInfo = new RaycastHit { collider = c, point = origin + dir * t, distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Distance along a world ray (unit direction) to where it enters the collider's box;
        /// infinity on a miss or when it starts inside.</summary>
        static float Entry(Collider c, Vector3 origin, Vector3 dir)
        {
            Vector3 o = c.transform.InverseTransformPoint(origin);
            Vector3 d = c.transform.InverseTransformVector(dir);
            Vector3 min = c.LocalCenter - c.LocalSize * 0.5f, max = c.LocalCenter + c.LocalSize * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oi = Axis(o, axis), di = Axis(d, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi)
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (exit < enter || enter < 0f)
                return float.PositiveInfinity;
            return enter;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
            overlapping.Remove((collider1, collider2));
            overlapping.Remove((collider2, collider1));
        }

        /// <summary>OnTriggerEnter/OnTriggerExit on both objects when a trigger and another collider start or
        /// stop overlapping.</summary>
        internal static void UpdateTriggers()
        {
            List<Collider> live = PlayerLoop.Live<Collider>().FindAll(c => c.Live);
            var now = new HashSet<(Collider, Collider)>();
            var boxes = new Dictionary<Collider, Vector3[]>();
            foreach (Collider a in live)
            {
                if (!a.isTrigger)
                    continue;
                foreach (Collider b in live)
                {
                    // Neither object needs a Rigidbody here; Unity sends trigger messages only
                    // when at least one of the pair has one.
                    if (a.gameObject == b.gameObject || (b.isTrigger && b.m_Order < a.m_Order) || ignored.Contains((a, b)))
                        continue;
                    // Rotated colliders are compared by their world-aligned bounding boxes, so
                    // they can overlap here where Unity's exact shapes would not touch.
                    if (Overlap(Box(a, boxes), Box(b, boxes)))
                        now.Add((a, b));
                }
            }
            // Only enter and exit are sent; this stub never sends OnTriggerStay, which Unity sends
            // every physics step while a pair overlaps.
            foreach (var pair in now)
            {
                if (!overlapping.Contains(pair))
                    Notify(pair, "OnTriggerEnter");
            }
            foreach (var pair in overlapping)
            {
                if (!now.Contains(pair))
                    Notify(pair, "OnTriggerExit");
            }
            overlapping.Clear();
            overlapping.UnionWith(now);
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            if (pair.a)
                pair.a.gameObject.SendMessageQuietly(message, pair.b);
            if (pair.b)
                pair.b.gameObject.SendMessageQuietly(message, pair.a);
        }

        // A collider's world box (min, max), worked out once a step.
        static Vector3[] Box(Collider c, Dictionary<Collider, Vector3[]> boxes)
        {
            if (!boxes.TryGetValue(c, out Vector3[] box))
            {
                WorldBounds(c, out Vector3 min, out Vector3 max);
                boxes[c] = box = new[] { min, max };
            }
            return box;
        }

        static bool Overlap(Vector3[] a, Vector3[] b)
        {
            return a[0].x < b[1].x && b[0].x < a[1].x && a[0].y < b[1].y && b[0].y < a[1].y && a[0].z < b[1].z && b[0].z < a[1].z;
        }

        static void WorldBounds(Collider c, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            Vector3 half = c.LocalSize * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Vector3 p = c.transform.TransformPoint(c.LocalCenter + corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }

        internal static void Reset()
        {
            overlapping.Clear();
            ignored.Clear();
        }
    }
}

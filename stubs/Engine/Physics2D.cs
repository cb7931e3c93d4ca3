// Stand-in for Unity's 2D physics queries (no rigid-body simulation): BoxCollider2D and
// CircleCollider2D placed in world space through their transform (rotated and scaled), Physics2D
// raycasts that hit the enabled colliders on active objects in the layers asked for, nearest
// first, and circle overlaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        public bool isTrigger;
        public Vector2 offset;

        internal bool IsQueryable(int layerMask)
        {
            return !destroyed && enabled && (layerMask & (1 << gameObject.layer)) != 0 && gameObject.activeInHierarchy && !gameObject.IsAsset;
        }

        /// <summary>The distance along the ray (origin, unit direction) where it enters this collider, or -1.</summary>
        internal virtual float Intersect(Vector2 origin, Vector2 direction, float distance) { return -1f; }

        /// <summary>Whether a circle in world space touches this collider.</summary>
        internal virtual bool Overlaps(Vector2 center, float radius) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Intersect(Vector2 origin, Vector2 direction, float distance)
        {
            // In the box's own space the ray is still straight and keeps its parameter, so a slab
            // test against the axis-aligned box gives the world distance.
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
            float enter = 0f, exit = distance;
            if (!Slab(o.x - offset.x, d.x, size.x * 0.5f, ref enter, ref exit) || !Slab(o.y - offset.y, d.y, size.y * 0.5f, ref enter, ref exit))
                return -1f;
            return enter;
        }

        internal override bool Overlaps(Vector2 center, float radius)
        {
            // The nearest point of the box, found in its own space and brought back to the world.
            Vector3 local = transform.InverseTransformPoint(center);
            Vector2 half = size * 0.5f;
            var nearest = new Vector3(Math.Max(offset.x - half.x, Math.Min(offset.x + half.x, local.x)), Math.Max(offset.y - half.y, Math.Min(offset.y + half.y, local.y)), local.z);
            return Vector2.Distance(transform.TransformPoint(nearest), center) <= radius;
        }

        private static bool Slab(float start, float delta, float half, ref float enter, ref float exit)
        {
            if (Math.Abs(delta) < 1e-9f)
                return start >= -half && start <= half;
            float t1 = (-half - start) / delta, t2 = (half - start) / delta;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Intersect(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 center = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            Vector2 m = origin - center;
            float b = Vector2.Dot(m, direction), c = Vector2.Dot(m, m) - r * r;
            if (c <= 0f)
                return 0f;
            float discriminant = b * b - c;
            if (b > 0f || discriminant < 0f)
                return -1f;
            float t = -b - (float)Math.Sqrt(discriminant);
            return t <= distance ? t : -1f;
        }

        internal override bool Overlaps(Vector2 center, float radius)
        {
            Vector3 scale = transform.lossyScale;
            return Vector2.Distance(transform.TransformPoint(offset), center) <= radius + this.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider?.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Fills results with the hits nearest first and returns how many it wrote.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 unit = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in Collider2D.all.ToArray())
            {
                if (!collider.IsQueryable(layerMask))
                    continue;
                float t = collider.Intersect(origin, unit, distance);
                if (t >= 0f && t <= distance)
                    hits.Add(new RaycastHit2D { point = origin + unit * t, distance = t, collider = collider });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = hits[i];
            return count;
        }

        /// <summary>Fills results with the colliders a circle touches and returns how many it wrote.</summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int count = 0;
            foreach (Collider2D collider in Collider2D.all.ToArray())
                if (count < results.Length && collider.IsQueryable(layerMask) && collider.Overlaps(point, radius))
                    results[count++] = collider;
            return count;
        }
    }
}

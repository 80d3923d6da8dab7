// Stand-in for UnityEngine's 2D physics queries and bodies. Physics is not simulated: bodies keep
// velocity, gravity scale and kinematic state, and the host sends the collision and trigger
// messages. Raycast and OverlapCircleAll test the active, enabled box colliders by layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>An axis-aligned box of size times the object's scale, at its position plus
    /// offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            var scale = transform.lossyScale;
            var half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2;
            var centre = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            min = centre - half;
            max = centre + half;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
    }

    /// <summary>Built by the host to send with OnCollisionEnter2D: the other object's collider.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; }
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static IEnumerable<BoxCollider2D> Colliders(int layerMask) =>
            Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        /// <summary>The nearest box the ray enters within distance; a zero direction tests the
        /// origin point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            var bestT = float.MaxValue;
            var dir = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                c.Bounds(out var min, out var max);
                float tMin = 0, tMax = dir == Vector2.zero ? 0 : distance;
                if (!Slab(origin.x, dir.x, min.x, max.x, ref tMin, ref tMax) || !Slab(origin.y, dir.y, min.y, max.y, ref tMin, ref tMax)) continue;
                if (tMin < bestT)
                {
                    bestT = tMin;
                    best = new RaycastHit2D { collider = c, point = origin + dir * tMin, distance = tMin };
                }
            }
            return best;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c =>
            {
                c.Bounds(out var min, out var max);
                var nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return (nearest - point).magnitude <= radius;
            }).Cast<Collider2D>().ToArray();
    }
}

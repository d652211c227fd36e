// Stands in for UnityEngine's 2D physics queries: a "raycast" is a point test of its origin against every
// enabled Collider2D on an active object (the game casts along the camera axis, so the 2D direction is zero).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        /// <summary>
        /// Any Collider2D type other than the box and circle below never reports a hit in this
        /// stub; Unity tests each collider's real shape.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override bool OverlapPoint(Vector2 point)
        {
            var p = transform.InverseTransformPoint(point) - (Vector3)offset;
            return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override bool OverlapPoint(Vector2 point)
        {
            var s = transform.lossyScale;
            Vector2 centre = transform.TransformPoint(offset);
            return (point - centre).magnitude <= radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get { return 0f; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(origin, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(origin, layerMask).ToArray();
        }

        // Colliders under the point, in creation order of their objects.
        static List<RaycastHit2D> Hits(Vector2 point, int layerMask)
        {
            var list = new List<RaycastHit2D>();
            foreach (var o in Engine.FindLive(typeof(Collider2D)))
            {
                var c = (Collider2D)o;
                if (c.enabled && (layerMask & (1 << c.m_GameObject.layer)) != 0 && c.OverlapPoint(point))
                    list.Add(new RaycastHit2D { collider = c, point = point, normal = Vector2.zero });
            }
            return list;
        }
    }
}

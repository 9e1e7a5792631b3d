// Stand-in for UnityEngine's 2D colliders and PlatformEffector2D (inert: shapes stored; OverlapPoint measures circles and boxes).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>A shape without a measure here overlaps nothing, like the other physics queries.</summary>
        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Contains(point);

        protected virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        protected override bool Contains(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            return Mathf.Abs(local.x - offset.x) <= size.x * 0.5f && Mathf.Abs(local.y - offset.y) <= size.y * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>The radius grows with the larger of the x/y scales, as in the engine.</summary>
        protected override bool Contains(Vector2 point)
        {
            Vector3 center = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            float worldRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return (point - (Vector2)center).sqrMagnitude <= worldRadius * worldRadius;
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class PlatformEffector2D : Behaviour
    {
        public float rotationalOffset { get; set; }
    }
}

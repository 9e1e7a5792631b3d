// Stand-in for UnityEngine's Physics2D, RaycastHit2D, Collision2D and ContactPoint2D (no physics world: queries find nothing; the layer matrix and gravity are kept).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; }
        public Vector2 normal { get; }

        public ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }
    }

    /// <summary>Built by the host or a test and passed with SendMessage("OnCollisionEnter2D", ...).</summary>
    public class Collision2D
    {
        /// <summary>The incoming collider.</summary>
        public Collider2D collider { get; set; }
        /// <summary>The incoming body, if it has one.</summary>
        public Rigidbody2D rigidbody { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];

        /// <summary>The incoming body's object, or the incoming collider's without a body.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>Bit j of s_ignored[i]: layers i and j do not collide.</summary>
        private static readonly uint[] s_ignored = new uint[32];

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => default;

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => new RaycastHit2D[0];

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => new Collider2D[0];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                s_ignored[layer1] |= 1u << layer2;
                s_ignored[layer2] |= 1u << layer1;
            }
            else
            {
                s_ignored[layer1] &= ~(1u << layer2);
                s_ignored[layer2] &= ~(1u << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_ignored[layer1] & (1u << layer2)) != 0;
    }
}

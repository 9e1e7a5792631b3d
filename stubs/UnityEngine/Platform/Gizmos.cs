// Stand-in for UnityEngine's Gizmos (inert: there is no scene view to draw in; the colour is kept).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>Draws nothing: gizmos only show in an editor's scene view.</summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

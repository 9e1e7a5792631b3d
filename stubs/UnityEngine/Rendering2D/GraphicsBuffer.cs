// Stand-in for UnityEngine's GraphicsBuffer: src only imports its static members (a using static), none are used.
namespace UnityEngine
{
    public sealed class GraphicsBuffer
    {
    }
}

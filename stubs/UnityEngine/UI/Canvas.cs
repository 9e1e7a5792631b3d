// Stand-in for UnityEngine's Canvas (inert: only its enabled state is used).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

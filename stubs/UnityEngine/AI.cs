// Stand-in for the UnityEngine.AI namespace: src only imports it (UpgradeCard.cs) and uses none of its types.
namespace UnityEngine.AI
{
    internal static class NamespaceAnchor
    {
    }
}

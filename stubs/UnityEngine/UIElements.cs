// Stand-in for the UnityEngine.UIElements namespace: three game files import it but use none of its
// types, so it declares none (its Image, Button, Slider, Cursor... would clash with UnityEngine's).
namespace UnityEngine.UIElements
{
    internal static class UIElementsNamespace { }
}

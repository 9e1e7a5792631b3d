// Stand-in for UnityEngine.UI's ScrollRect, GridLayoutGroup and ContentSizeFitter (inert: no layout
// is computed; they store what they are told).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public Vector2 normalizedPosition { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing { get; set; }
    }

    public class ContentSizeFitter : UIBehaviour { }
}

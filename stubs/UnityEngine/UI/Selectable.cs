// Stand-in for UnityEngine.UI's Selectable and Navigation. Without a layout only explicit navigation
// finds neighbours.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        /// <summary>Turning it off while selected clears the selection.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                EventSystem eventSystem = EventSystem.current;
                if (!value && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
                {
                    eventSystem.SetSelectedGameObject(null);
                }
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void Select()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.alreadySelecting)
            {
                return;
            }
            eventSystem.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnUp() => Explicit(navigation.selectOnUp);
        public virtual Selectable FindSelectableOnDown() => Explicit(navigation.selectOnDown);
        public virtual Selectable FindSelectableOnLeft() => Explicit(navigation.selectOnLeft);
        public virtual Selectable FindSelectableOnRight() => Explicit(navigation.selectOnRight);

        private Selectable Explicit(Selectable _target)
        {
            return navigation.mode == Navigation.Mode.Explicit ? _target : null;
        }
    }
}

// Stand-in for UnityEngine.UI's Selectable and Navigation (interactable, selection through the EventSystem; navigation kept).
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
                // Unlike Unity, this stub plays no colour or sprite transition when interactable
                // changes.
                m_Interactable = value;
                EventSystem eventSystem = EventSystem.current;
                if (!value && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
                {
                    eventSystem.SetSelectedGameObject(null);
                }
            }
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
    }
}

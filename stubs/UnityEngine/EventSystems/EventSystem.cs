// Stand-in for UnityEngine.EventSystems' EventSystem: keeps the selected GameObject and tells
// IDeselectHandler/ISelectHandler of the old and new selection. There is no input module: the game,
// the host and the tests select.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>The last enabled EventSystem that is still alive.</summary>
        public static EventSystem current
        {
            get
            {
                s_Enabled.RemoveAll(_system => _system == null);
                // The most recently enabled system counts as current here. Unity also keeps its
                // list in enable order but answers the earliest enabled one.
                return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // Setting a system that is not enabled adds it here. Unity logs an error for an
                // unknown system and keeps the current one.
                s_Enabled.Remove(value);
                s_Enabled.Add(value);
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public GameObject firstSelectedGameObject { get; set; }
        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected)
            {
                return;
            }
            m_SelectionGuard = true;
            try
            {
                Send<IDeselectHandler>(m_CurrentSelected, _handler => _handler.OnDeselect(pointer));
                m_CurrentSelected = selected;
                Send<ISelectHandler>(m_CurrentSelected, _handler => _handler.OnSelect(pointer));
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        /// <summary>Calls the handlers of an active GameObject's enabled components.</summary>
        private static void Send<T>(GameObject target, Action<T> call)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    call(handler);
                }
            }
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            s_Enabled.Remove(this);
        }

        private void Start()
        {
            if (m_CurrentSelected == null && firstSelectedGameObject != null)
            {
                SetSelectedGameObject(firstSelectedGameObject);
            }
        }
    }
}

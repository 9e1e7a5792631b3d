// Stand-in for the Input System's InputActionAsset and InputActionMap: named groups of actions
// (AddActionMap/AddAction are Unity's setup calls, here members), looked up without case.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        /// <summary>Every phase of every action of the asset (PlayerInput listens).</summary>
        internal event Action<InputAction.CallbackContext> actionTriggered;

        public InputAction this[string actionNameOrId]
        {
            get
            {
                InputAction action = FindAction(actionNameOrId);
                if (action == null)
                {
                    throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "' in '" + name + "'");
                }
                return action;
            }
        }

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name) { asset = this };
            // A second map with the same name is accepted here, and lookups then find the first.
            // Unity's setup call throws for a duplicate map name.
            m_Maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            // Only names are compared; Unity also accepts the map's id here.
            InputActionMap map = m_Maps.Find(_map => string.Equals(_map.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException("Cannot find action map '" + nameOrId + "' in '" + name + "'");
            }
            return map;
        }

        /// <summary>"Map/Action" looks in that map; a bare name in every map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            }
            else
            {
                foreach (InputActionMap map in m_Maps)
                {
                    action = map.FindAction(actionNameOrId);
                    if (action != null)
                    {
                        break;
                    }
                }
            }
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in '" + name + "'");
            }
            return action;
        }

        public void Enable()
        {
            m_Maps.ForEach(_map => _map.Enable());
        }

        public void Disable()
        {
            m_Maps.ForEach(_map => _map.Disable());
        }

        internal void NotifyTriggered(InputAction.CallbackContext context)
        {
            actionTriggered?.Invoke(context);
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public bool enabled { get; private set; }

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputAction this[string actionNameOrId]
        {
            get
            {
                InputAction action = FindAction(actionNameOrId);
                if (action == null)
                {
                    throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "' in map '" + name + "'");
                }
                return action;
            }
        }

        public InputAction AddAction(string name)
        {
            InputAction action = new InputAction(name) { actionMap = this };
            // Duplicate action names are accepted here, and FindAction returns the first. Unity's
            // setup call throws for a duplicate action name in a map.
            m_Actions.Add(action);
            // An enabled map gets the new action enabled at once. Unity's setup call throws
            // instead of adding to an enabled map.
            if (enabled)
            {
                action.Enable();
            }
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = m_Actions.Find(_action => string.Equals(_action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            }
            return action;
        }

        public void Enable()
        {
            enabled = true;
            m_Actions.ForEach(_action => _action.Enable());
        }

        public void Disable()
        {
            enabled = false;
            m_Actions.ForEach(_action => _action.Disable());
        }

        internal void NotifyTriggered(InputAction.CallbackContext context)
        {
            actionTriggered?.Invoke(context);
            asset?.NotifyTriggered(context);
        }
    }
}

// Stand-in for UnityEngine's GameObject (real work: components, active state and its messages, tag/layer, Find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static GameObject s_constructingOwner;

        internal readonly List<Component> m_components = new List<Component>();
        private Transform m_transform;
        private bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        public GameObject(string name, params Type[] components)
            : this(name, Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)) ? typeof(RectTransform) : typeof(Transform), true)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            m_activeSelf = active;
            m_transform = (Transform)CreateComponent(transformType);
            m_components.Add(m_transform);
            Transform.s_roots.Add(m_transform);
        }

        #region State
        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Takes any string in this stub, while Unity throws when the tag is not one defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>Scenes load singly: an object is in the active scene unless its root is kept by DontDestroyOnLoad.</summary>
        public Scene scene => m_transform.root.gameObject.m_dontDestroyOnLoad ? SceneManager.DontDestroyScene : SceneManager.GetActiveScene();
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

        /// <summary>The old name of the active state: reads activeInHierarchy, writes through SetActive.</summary>
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        /// <summary>
        /// Plain string equality here, so an undefined tag simply gives false, while Unity reports
        /// an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy)
            {
                SyncHierarchy();
            }
        }

        /// <summary>Sends Awake/OnEnable/OnDisable down the hierarchy after the active state changed.</summary>
        internal void SyncHierarchy()
        {
            foreach (Component c in m_components.ToArray())
            {
                (c as Behaviour)?.SyncState();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.SyncHierarchy();
                }
            }
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not honoured here: required
        /// components are not added and a duplicate is added like any other component, whereas
        /// Unity adds the required components as well and refuses a second copy of a component
        /// marked DisallowMultipleComponent.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType.IsInstanceOfType(m_transform) ? m_transform : ReplaceTransform(componentType);
            }
            Component component = CreateComponent(componentType);
            m_components.Add(component);
            if (component is Behaviour behaviour)
            {
                PlayerLoopHost.Register(behaviour);
                behaviour.SyncState();
            }
            return component;
        }

        /// <summary>Creates a component owned by this object, through its parameterless constructor (public or not).</summary>
        internal Component CreateComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component type.");
            }
            GameObject previous = s_constructingOwner;
            s_constructingOwner = this;
            try
            {
                var component = (Component)Activator.CreateInstance(componentType, true);
                component.m_gameObject = this;
                return component;
            }
            finally
            {
                s_constructingOwner = previous;
            }
        }

        /// <summary>Swaps the plain Transform for a RectTransform, keeping the place in the hierarchy.</summary>
        private Transform ReplaceTransform(Type transformType)
        {
            Transform old = m_transform;
            var replacement = (Transform)CreateComponent(transformType);
            replacement.CopyLocalFrom(old);
            replacement.m_parent = old.m_parent;
            List<Transform> siblings = old.Siblings;
            siblings[siblings.IndexOf(old)] = replacement;
            replacement.m_children.AddRange(old.m_children);
            foreach (Transform child in replacement.m_children)
            {
                child.m_parent = replacement;
            }
            m_components[m_components.IndexOf(old)] = replacement;
            m_transform = replacement;
            old.m_destroyed = true;
            return replacement;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => m_components.Find(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children)
            {
                CollectInChildren(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInParent<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    list.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return list.ToArray();
        }
        #endregion

        #region Messages
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is Behaviour && !c.m_destroyed)
                {
                    received |= PlayerLoopHost.Send(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// options is ignored: every level sends with DontRequireReceiver, so no error is logged
        /// when nothing in the hierarchy takes the message, whereas Unity logs one under
        /// RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion

        #region Destroy
        internal override void DestroyNow()
        {
            if (m_destroyed || m_destroying)
            {
                return;
            }
            var hierarchy = new List<GameObject>();
            CollectHierarchy(this, hierarchy);
            foreach (GameObject go in hierarchy)
            {
                go.m_destroying = true;
            }
            SyncHierarchy();
            foreach (GameObject go in hierarchy)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c is Behaviour b && b.m_awoken && !b.m_destroyed)
                    {
                        PlayerLoopHost.Send(b, "OnDestroy");
                    }
                    c.MarkDestroyed();
                }
                go.m_destroyed = true;
            }
            m_transform.Siblings.Remove(m_transform);
            m_transform.m_parent = null;
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_transform.m_children)
            {
                CollectHierarchy(child.gameObject, list);
            }
        }
        #endregion

        #region Find
        /// <summary>Every live GameObject, depth first over the roots in creation order.</summary>
        internal static List<GameObject> AllGameObjects()
        {
            var list = new List<GameObject>();
            foreach (Transform root in Transform.s_roots.ToArray())
            {
                CollectHierarchy(root.gameObject, list);
            }
            return list;
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in AllGameObjects())
            {
                if (go.activeInHierarchy && MatchesPath(go.m_transform, path, path.Length - 1, name.StartsWith("/")))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] path, int index, bool fromRoot)
        {
            if (t == null || t.gameObject.name != path[index])
            {
                return false;
            }
            if (index == 0)
            {
                return !fromRoot || t.parent == null;
            }
            return MatchesPath(t.parent, path, index - 1, fromRoot);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An undefined tag just gives an empty array here, while Unity throws a UnityException for
        /// it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => AllGameObjects().FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
        #endregion
    }
}

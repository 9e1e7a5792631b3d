// Stand-in for UnityEngine's Object (real work: names, ids, destroy at end of frame, Instantiate, Find, destroyed == null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        private static int s_nextId;
        private static readonly List<(Object target, double due)> s_pendingDestroys = new List<(Object, double)>();

        private readonly int m_instanceId = --s_nextId;
        private string m_name = "";
        internal bool m_destroyed;
        internal bool m_destroying;

        /// <summary>
        /// Still usable after destroy here; Unity throws MissingReferenceException when a destroyed
        /// object's name is read or set.
        /// </summary>
        public virtual string name { get => m_name; set => m_name = value; }

        public int GetInstanceID() => m_instanceId;
        public override int GetHashCode() => m_instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        #region Destroy
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }
            s_pendingDestroys.Add((obj, Time.timeAsDoubleInternal + Math.Max(0f, t)));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            obj.DestroyNow();
        }

        /// <summary>Runs the destroys that are due (end of frame). Destroys queued by OnDestroy are run too.</summary>
        internal static void ProcessPendingDestroys()
        {
            Predicate<(Object target, double due)> isDue = p => p.due <= Time.timeAsDoubleInternal + 1e-6;
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_pendingDestroys.FindAll(isDue);
                if (due.Count == 0)
                {
                    return;
                }
                s_pendingDestroys.RemoveAll(isDue);
                foreach (var p in due)
                {
                    if (p.target != null)
                    {
                        p.target.DestroyNow();
                    }
                }
            }
        }

        internal static void ClearPendingDestroys() => s_pendingDestroys.Clear();

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
            PlayerLoopHost.Send(this, "OnDestroy");
        }
        #endregion

        #region Instantiate
        public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => ObjectCloner.Clone(original, parent, false, default, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => ObjectCloner.Clone(original, parent, instantiateInWorldSpace, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCloner.Clone(original, null, false, position, rotation, true);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => ObjectCloner.Clone(original, parent, false, position, rotation, true);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (T found in EnumerateObjects<T>(includeInactive))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => new List<T>(EnumerateObjects<T>(includeInactive)).ToArray();

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);

        /// <summary>GameObjects and their components in hierarchy order, active ones only unless asked.</summary>
        private static IEnumerable<T> EnumerateObjects<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in GameObject.AllGameObjects())
            {
                if (go.m_destroyed || go.m_destroying || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T asT)
                {
                    yield return asT;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c is T t && !c.m_destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }
        #endregion

        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object this marks its root, keeping the whole hierarchy; Unity keeps
            // only root objects and logs a warning for a child.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }
    }
}

// Stand-in for UnityEngine's Component and Behaviour (real work: owner, lookups, enabled state with OnEnable/OnDisable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        protected Component()
        {
            m_gameObject = GameObject.s_constructingOwner;
        }

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject?.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_gameObject.SendMessage(methodName, value, options);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_gameObject.BroadcastMessage(methodName, parameter, options);

        internal override void DestroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
                return;
            }
            m_destroying = true;
            if (this is Behaviour behaviour)
            {
                behaviour.SyncState();
                if (behaviour.m_awoken)
                {
                    PlayerLoopHost.Send(this, "OnDestroy");
                }
            }
            MarkDestroyed();
            m_gameObject.m_components.Remove(this);
        }

        /// <summary>Marks the component gone: no more messages, coroutines or invokes.</summary>
        internal void MarkDestroyed()
        {
            m_destroyed = true;
            if (this is MonoBehaviour mono)
            {
                mono.StopAllCoroutines();
                mono.CancelInvoke();
            }
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_onState;
        internal bool m_started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    SyncState();
                }
            }
        }

        public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy;

        /// <summary>
        /// Brings the messages in line with the state: Awake the first time the object is active, then
        /// OnEnable/OnDisable as the component becomes live or not. Coroutines stop when the object is inactive.
        /// </summary>
        internal void SyncState()
        {
            if (m_destroyed || m_gameObject == null)
            {
                return;
            }
            bool active = IsLive();
            if (active && !m_awoken)
            {
                m_awoken = true;
                PlayerLoopHost.Send(this, "Awake");
                if (m_destroyed)
                {
                    return;
                }
                active = IsLive();
            }
            bool on = active && m_enabled;
            if (on != m_onState)
            {
                m_onState = on;
                if (on)
                {
                    PlayerLoopHost.Send(this, "OnEnable");
                    if (!m_started)
                    {
                        PlayerLoopHost.QueueStart(this);
                    }
                }
                else
                {
                    PlayerLoopHost.Send(this, "OnDisable");
                }
            }
            if (!active && this is MonoBehaviour mono)
            {
                mono.StopAllCoroutines();
            }

            bool IsLive() => m_gameObject.activeInHierarchy && !m_gameObject.m_destroying && !m_destroying;
        }
    }
}

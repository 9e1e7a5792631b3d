// Stand-in for UnityEngine's ScriptableObject and StateMachineBehaviour (plain data objects; Awake/OnEnable on creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.SendCreated();
            return instance;
        }

        internal void SendCreated()
        {
            PlayerLoopHost.Send(this, "Awake");
            PlayerLoopHost.Send(this, "OnEnable");
        }
    }

    /// <summary>Base of the scripts put on animator states; src's subclasses override none of its callbacks.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject { }
}

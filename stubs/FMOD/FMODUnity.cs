// Stand-in for FMOD for Unity (FMODUnity): no sound; RuntimeManager records what the game asked for so tests can read it.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;

        /// <summary>Makes a reference to the event at a path such as "event:/Music/Menu".</summary>
        public static EventReference Find(string path) => new EventReference { Path = path };

        public override string ToString() => Path ?? "(null)";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        /// <summary>Recorder: the path of every event started, one-shots included, in order.</summary>
        public static List<string> StartedEvents { get; } = new List<string>();

        /// <summary>Recorder: every instance made (one-shots included, released ones too), in order.</summary>
        public static List<EventInstance> CreatedInstances { get; } = new List<EventInstance>();

        /// <summary>Recorder: the global parameters set so far, by name (also read by StudioSystem.getParameterByName).</summary>
        public static IReadOnlyDictionary<string, float> GlobalParameters => FMOD.Studio.System.s_Globals;

        internal static readonly Dictionary<string, bool> BusMutes = new Dictionary<string, bool>();

        public static FMOD.Studio.System StudioSystem => default;

        /// <summary>Host/test extra: forgets started events, instances, global parameter values and bus state.
        /// Parameter ids keep their names, as objects may hold them.</summary>
        public static void ResetRecording()
        {
            StartedEvents.Clear();
            CreatedInstances.Clear();
            FMOD.Studio.System.s_Globals.Clear();
            BusMutes.Clear();
        }

        /// <summary>An unset reference gives an empty handle whose calls fail, as an unknown event does.</summary>
        public static EventInstance CreateInstance(EventReference eventReference) => CreateInstance(eventReference.Path);

        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) return default;
            EventInstance instance = new EventInstance(new EventInstanceState { Path = path });
            CreatedInstances.Add(instance);
            return instance;
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default) => PlayOneShot(eventReference.Path, position);

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            EventInstance instance = CreateInstance(path);
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }

        public static void PlayOneShotAttached(EventReference eventReference, GameObject gameObject) => PlayOneShotAttached(eventReference.Path, gameObject);

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            EventInstance instance = CreateInstance(path);
            AttachInstanceToGameObject(instance, gameObject.transform, null);
            instance.start();
            instance.release();
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            if (!instance.isValid()) return;
            instance.handle.AttachedTo = transform;
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        }

        /// <summary>Any path names a bus; its mute state is kept per path.</summary>
        public static Bus GetBus(string path) => new Bus(path);
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this GameObject gameObject) => To3DAttributes(gameObject.transform);

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position) => new ATTRIBUTES_3D
        {
            position = ToFMODVector(position),
            forward = ToFMODVector(new Vector3(0f, 0f, 1f)),
            up = ToFMODVector(new Vector3(0f, 1f, 0f)),
        };

        internal static ATTRIBUTES_3D To3DAttributes(Transform transform) => new ATTRIBUTES_3D
        {
            position = ToFMODVector(transform.position),
            forward = ToFMODVector(transform.forward),
            up = ToFMODVector(transform.up),
        };

        internal static VECTOR ToFMODVector(Vector3 vector) => new VECTOR { x = vector.x, y = vector.y, z = vector.z };
    }

    /// <summary>Plays one event from a GameObject; parameters set before Play are applied when it starts.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        public bool AllowFadeout = true;

        private EventInstance instance;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public EventInstance EventInstance => instance;

        public void Play()
        {
            if (!instance.isValid())
            {
                instance = RuntimeManager.CreateInstance(EventReference);
                RuntimeManager.AttachInstanceToGameObject(instance, transform, null);
            }
            foreach (KeyValuePair<string, float> parameter in parameters)
            {
                instance.setParameterByName(parameter.Key, parameter.Value);
            }
            instance.start();
        }

        public void Stop()
        {
            if (!instance.isValid()) return;
            instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            instance.release();
            instance = default;
        }

        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            instance.setParameterByName(name, value, ignoreseekspeed);
        }

        private void OnDestroy()
        {
            Stop();
        }
    }
}

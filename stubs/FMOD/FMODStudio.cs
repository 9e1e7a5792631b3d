// Stand-in for the FMOD / FMOD.Studio API (no sound: instances, global parameters and buses only record what they are told).
using System.Collections.Generic;
using FMODUnity;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND,
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING,
    }

    public struct PARAMETER_ID
    {
        public uint data1;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
    }

    /// <summary>What one event instance has been told; shared by every copy of its handle.</summary>
    internal sealed class EventInstanceState
    {
        public string Path;
        public bool Released;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public ATTRIBUTES_3D Attributes;
        public UnityEngine.Transform AttachedTo;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
    }

    public struct EventInstance
    {
        internal EventInstanceState handle;

        internal EventInstance(EventInstanceState _state)
        {
            handle = _state;
        }

        /// <summary>Host/test extra: the event path the instance was made from (null for an empty handle).</summary>
        public string Path => handle?.Path;

        /// <summary>Host/test extra: the transform given to RuntimeManager.AttachInstanceToGameObject.</summary>
        public UnityEngine.Transform AttachedTo => handle?.AttachedTo;

        public bool isValid() => handle != null && !handle.Released;

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // Goes to PLAYING at once; real FMOD reports STARTING until the system's next update.
            handle.State = PLAYBACK_STATE.PLAYING;
            RuntimeManager.StartedEvents.Add(handle.Path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.State = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The handle turns invalid at once. In real FMOD a released instance stays valid and
            // keeps playing until it stops.
            handle.Released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? handle.State : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // An unknown name gives OK and 0 here, where real FMOD returns an error.
            handle.Parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.Attributes = attributes;
            return RESULT.OK;
        }
    }

    /// <summary>A mixer bus, known by its path; its state lives in RuntimeManager so every handle sees it.</summary>
    public struct Bus
    {
        internal string path;

        internal Bus(string _path)
        {
            path = _path;
        }

        public RESULT setMute(bool mute)
        {
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            RuntimeManager.BusMutes[path] = mute;
            return RESULT.OK;
        }

        public RESULT getMute(out bool mute)
        {
            mute = false;
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            RuntimeManager.BusMutes.TryGetValue(path, out mute);
            return RESULT.OK;
        }
    }

    /// <summary>The Studio system: global parameters, each with an id that stays the same for its name.</summary>
    public struct System
    {
        /// <summary>The names given an id so far; a name's id is its place here plus one.</summary>
        private static readonly List<string> s_ParameterNames = new List<string>();

        internal static readonly Dictionary<string, float> s_Globals = new Dictionary<string, float>();

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_INVALID_PARAM;
            s_Globals[name] = value;
            return RESULT.OK;
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            if (id.data1 == 0 || id.data1 > s_ParameterNames.Count) return RESULT.ERR_INVALID_PARAM;
            s_Globals[s_ParameterNames[(int)id.data1 - 1]] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_INVALID_PARAM;
            s_Globals.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default;
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_EVENT_NOTFOUND;
            int index = s_ParameterNames.IndexOf(name);
            // Any non-empty name is given an id, numbered from 1 in the order first asked. Real
            // FMOD describes only parameters defined in the project and returns ERR_EVENT_NOTFOUND
            // for others.
            if (index < 0)
            {
                index = s_ParameterNames.Count;
                s_ParameterNames.Add(name);
            }
            parameter = new PARAMETER_DESCRIPTION { name = name, id = new PARAMETER_ID { data1 = (uint)index + 1 } };
            return RESULT.OK;
        }
    }
}

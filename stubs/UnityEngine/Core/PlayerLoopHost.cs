// Stand-in extra (no Unity counterpart): the host's player loop that start/ and tests drive, and the message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopHost
    {
        private const BindingFlags k_instanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string, bool), Message> s_messageCache = new Dictionary<(Type, string, bool), Message>();
        private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> s_startQueue = new List<Behaviour>();
        internal static readonly Dictionary<string, Action> s_sceneHooks = new Dictionary<string, Action>();

        /// <summary>Raised at the start of each frame, after the clock advanced (stand-ins reset per-frame state).</summary>
        internal static event Action FrameStarted;
        /// <summary>Raised at the very end of each frame.</summary>
        internal static event Action FrameEnded;
        /// <summary>Raised by ResetWorld so stand-ins can drop their static state.</summary>
        internal static event Action WorldReset;

        /// <summary>Raised after a scene load completed (hook and sceneLoaded done), with the scene name.</summary>
        public static event Action<string> SceneLoaded;
        public static bool QuitRequested { get; private set; }
        /// <summary>Exceptions thrown by messages, coroutines, invokes and hooks (logged and swallowed, as Unity does).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        /// <summary>When true, an exception from a message is rethrown to the caller instead of being swallowed.</summary>
        public static bool RethrowExceptions { get; set; }

        public static void RequestQuit() => QuitRequested = true;

        public static void RegisterSceneHook(string sceneName, Action hook) => s_sceneHooks[sceneName] = hook;

        #region Frames
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            FrameStarted?.Invoke();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Time.s_inFixedStep = true;
                try
                {
                    SendToLive("FixedUpdate");
                    Coroutine.ResumeAll(Coroutine.Phase.Fixed);
                }
                finally
                {
                    Time.s_inFixedStep = false;
                }
            }
            SendToLive("Update");
            Coroutine.ResumeAll(Coroutine.Phase.Update);
            MonoBehaviour.RunInvokes();
            SendToLive("LateUpdate");
            Coroutine.ResumeAll(Coroutine.Phase.EndOfFrame);
            Object.ProcessPendingDestroys();
            SceneManager.ProcessPendingLoads();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            FrameEnded?.Invoke();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                RunFrame(deltaTime);
            }
        }

        /// <summary>Runs frames until done() is true (checked before each frame) or quit is requested; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 100000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames && !done() && !QuitRequested; i++)
            {
                RunFrame(deltaTime);
            }
            return done();
        }

        /// <summary>The application ends: OnApplicationQuit to every behaviour, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (!b.m_destroyed && b.m_awoken)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
            DestroyAll();
        }

        /// <summary>For tests: destroys everything (with OnDisable/OnDestroy) and clears time, scenes, hooks and queues.</summary>
        public static void ResetWorld()
        {
            DestroyAll();
            Coroutine.StopAll();
            MonoBehaviour.ClearInvokes();
            Object.ClearPendingDestroys();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_sceneHooks.Clear();
            SceneManager.Reset();
            Time.Reset();
            QuitRequested = false;
            Exceptions.Clear();
            SceneLoaded = null;
            WorldReset?.Invoke();
        }

        /// <summary>Destroys every object; objects made meanwhile by OnDisable/OnDestroy are destroyed too.</summary>
        private static void DestroyAll()
        {
            for (int pass = 0; pass < 10 && Transform.s_roots.Count > 0; pass++)
            {
                foreach (Transform root in Transform.s_roots.ToArray())
                {
                    Object.DestroyImmediate(root.gameObject);
                }
            }
        }

        internal static void DestroySceneObjects()
        {
            foreach (Transform root in Transform.s_roots.ToArray())
            {
                if (!root.gameObject.m_dontDestroyOnLoad)
                {
                    Object.DestroyImmediate(root.gameObject);
                }
            }
        }

        internal static void RaiseSceneLoaded(string sceneName) => SceneLoaded?.Invoke(sceneName);
        #endregion

        #region Behaviours
        internal static void Register(Behaviour behaviour) => s_behaviours.Add(behaviour);

        internal static void QueueStart(Behaviour behaviour)
        {
            if (!s_startQueue.Contains(behaviour))
            {
                s_startQueue.Add(behaviour);
            }
        }

        /// <summary>Start for every live component not started yet (those made during a Start are started too).</summary>
        private static void RunStarts()
        {
            for (int i = 0; i < s_startQueue.Count; i++)
            {
                Behaviour b = s_startQueue[i];
                if (!b.m_destroyed && !b.m_started && b.m_onState)
                {
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
            s_startQueue.Clear();
        }

        private static void SendToLive(string message)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_started && b.m_onState && !b.m_destroyed)
                {
                    Send(b, message);
                }
            }
        }
        #endregion

        #region Messages
        /// <summary>A message method found on a type, with whether it takes the argument (read once, not per call).</summary>
        internal sealed class Message
        {
            public readonly MethodInfo Method;
            private readonly bool m_takesArgument;

            public Message(MethodInfo method)
            {
                Method = method;
                m_takesArgument = method.GetParameters().Length == 1;
            }

            public object Invoke(object target, object argument) => Method.Invoke(target, m_takesArgument ? new[] { argument } : null);
        }

        /// <summary>
        /// The method named <paramref name="name"/> on the type or its bases, private ones too; one taking no
        /// argument or one argument (preferred when an argument is given). Cached per type.
        /// </summary>
        internal static Message FindMessage(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            if (s_messageCache.TryGetValue(key, out Message cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(k_instanceMembers))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && count <= 1 && (found == null || (count == 1) == withArgument))
                    {
                        found = m;
                    }
                }
            }
            Message message = found == null ? null : new Message(found);
            s_messageCache[key] = message;
            return message;
        }

        /// <summary>
        /// Calls a message on the target if it has one (one taking the argument preferred when one is given);
        /// a returned IEnumerator runs as a coroutine. True if found.
        /// </summary>
        internal static bool Send(Object target, string name, object argument = null)
        {
            Message message = FindMessage(target.GetType(), name, argument != null);
            if (message == null)
            {
                return false;
            }
            object result;
            try
            {
                result = message.Invoke(target, argument);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException, target, name);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mono && !mono.m_destroyed)
            {
                mono.StartCoroutine(routine);
            }
            return true;
        }

        internal static void ReportException(Exception e, object context, string where)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + where + " of " + context + ": " + e);
            if (RethrowExceptions)
            {
                ExceptionDispatchInfo.Capture(e).Throw();
            }
        }
        #endregion
    }
}

// Stand-in for UnityEngine's coroutines and yield instructions (real work: stepped by the simulated player loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A yield that is itself an enumerator: the coroutine waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_waitUntil = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_waitUntil < 0)
                {
                    m_waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup >= m_waitUntil - 1e-6)
                {
                    m_waitUntil = -1;
                    return false;
                }
                return true;
            }
        }

        public override void Reset() => m_waitUntil = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    /// <summary>A scene load in progress (see SceneManager.LoadSceneAsync).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority, which this stub lacks;
        /// isDone and progress can be set only by code in this assembly.
        /// </summary>
        internal string m_sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, EndOfFrame, Fixed }

        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal string m_methodName;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_wait;
        private int m_waitFrame;
        private double m_resumeTime;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal static void Start(Coroutine coroutine)
        {
            s_running.Add(coroutine);
            coroutine.Step();
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running.FindAll(match))
            {
                c.m_done = true;
            }
            s_running.RemoveAll(match);
        }

        internal static void StopAll()
        {
            StopWhere(c => true);
        }

        /// <summary>Resumes, once each, the coroutines whose wait ends in this phase of the frame.</summary>
        internal static void ResumeAll(Phase phase)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (!c.m_done && c.IsReady(phase))
                {
                    c.Step();
                }
            }
            s_running.RemoveAll(c => c.m_done);
        }

        private bool IsReady(Phase phase)
        {
            switch (m_wait)
            {
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == Phase.Fixed;
                case WaitForSeconds _:
                    return phase == Phase.Update && m_waitFrame < Time.frameCount && Time.timeAsDoubleInternal >= m_resumeTime - 1e-6;
                case Coroutine other:
                    return phase == Phase.Update && other.m_done;
                case AsyncOperation operation:
                    return phase == Phase.Update && operation.isDone;
                default:
                    return phase == Phase.Update && m_waitFrame < Time.frameCount;
            }
        }

        /// <summary>Ends the routine; coroutines waiting on it (yield return StartCoroutine(...)) go on at once.</summary>
        private void Finish()
        {
            m_done = true;
            foreach (Coroutine waiter in s_running.FindAll(c => c.m_wait == this && !c.m_done))
            {
                waiter.Step();
            }
        }

        /// <summary>Runs the routine until its next wait; nested enumerators run in place, as in Unity.</summary>
        private void Step()
        {
            while (!m_done)
            {
                if (m_stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_done = true;
                    PlayerLoopHost.ReportException(e, m_owner, "coroutine");
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = current;
                m_waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    m_resumeTime = Time.timeAsDoubleInternal + seconds.m_seconds;
                }
                return;
            }
        }
    }
}

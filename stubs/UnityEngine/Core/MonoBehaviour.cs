// Stand-in for UnityEngine's MonoBehaviour (real work: coroutines and Invoke on the simulated loop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
        }

        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                // Unity throws NullReferenceException for a null routine, not
                // ArgumentNullException, so a catch for one misses the other.
                throw new System.ArgumentNullException(nameof(routine));
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutine.Start(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            PlayerLoopHost.Message message = PlayerLoopHost.FindMessage(GetType(), methodName, value != null);
            if (message == null || !typeof(IEnumerator).IsAssignableFrom(message.Method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)message.Invoke(this, value);
            Coroutine coroutine = StartCoroutine(routine);
            if (coroutine != null)
            {
                coroutine.m_methodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Coroutine.StopWhere(c => c == routine && c.m_owner == this);
        public void StopCoroutine(IEnumerator routine) => Coroutine.StopWhere(c => c.m_owner == this && c.m_root == routine);
        public void StopCoroutine(string methodName) => Coroutine.StopWhere(c => c.m_owner == this && c.m_methodName == methodName);
        public void StopAllCoroutines() => Coroutine.StopWhere(c => c.m_owner == this);
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time) => AddInvoke(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0f)
            {
                throw new System.ArgumentException("Invoke repeat rate has to be larger than 0.");
            }
            AddInvoke(methodName, time, repeatRate);
        }

        private void AddInvoke(string methodName, float time, float rate)
        {
            if (PlayerLoopHost.FindMessage(GetType(), methodName, false) == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            s_invokes.Add(new InvokeEntry { Owner = this, Method = methodName, Due = Time.timeAsDoubleInternal + time, Rate = rate });
        }

        public void CancelInvoke() => s_invokes.RemoveAll(e => e.Owner == (object)this);
        public void CancelInvoke(string methodName) => s_invokes.RemoveAll(e => e.Owner == (object)this && e.Method == methodName);
        public bool IsInvoking() => s_invokes.Exists(e => e.Owner == (object)this);
        public bool IsInvoking(string methodName) => s_invokes.Exists(e => e.Owner == (object)this && e.Method == methodName);

        /// <summary>Calls the invokes that are due (once per frame each); repeating ones are rescheduled.</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_invokes.ToArray())
            {
                if (entry.Due > Time.timeAsDoubleInternal + 1e-6 || !s_invokes.Contains(entry))
                {
                    continue;
                }
                if (entry.Rate > 0f)
                {
                    entry.Due += entry.Rate;
                }
                else
                {
                    s_invokes.Remove(entry);
                }
                PlayerLoopHost.Send(entry.Owner, entry.Method);
            }
        }

        internal static void ClearInvokes() => s_invokes.Clear();
        #endregion
    }
}

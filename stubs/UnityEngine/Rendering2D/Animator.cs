// Stand-in for UnityEngine's Animator and AnimatorStateInfo (inert: keeps parameters, the state last played and the time spent in it).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; }
        public float normalizedTime { get; }
        public float length { get; }

        internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>No clips are loaded; a state without motion lasts one second.</summary>
        private const float k_stateLength = 1f;

        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        private int m_stateHash;
        private float m_stateTime;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_bools[name] = value;
        /// <summary>Triggers are bools that stay set: no transition consumes them here.</summary>
        public void SetTrigger(string name) => m_bools[name] = true;
        public void SetFloat(string name, float value) => m_floats[name] = value;
        public void SetInteger(string name, int value) => m_ints[name] = value;
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;

        /// <summary>Replaying the current state without a time keeps its clock, as the engine does.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!float.IsNegativeInfinity(normalizedTime)) m_stateTime = normalizedTime * k_stateLength;
            else if (stateNameHash != m_stateHash) m_stateTime = 0f;
            m_stateHash = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_stateHash, m_stateTime / k_stateLength, k_stateLength);
        }

        /// <summary>A stable hash: CRC-32 of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        private void Update()
        {
            m_stateTime += Time.deltaTime * speed;
        }
    }
}

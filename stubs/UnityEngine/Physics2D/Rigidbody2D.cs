// Stand-in for UnityEngine's Rigidbody2D and its enums (inert: keeps its settings and velocity; forces change velocity, nothing moves it).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        private RigidbodyType2D m_bodyType = RigidbodyType2D.Dynamic;

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }

        /// <summary>A static body has no velocity.</summary>
        public RigidbodyType2D bodyType
        {
            get { return m_bodyType; }
            set
            {
                m_bodyType = value;
                if (value == RigidbodyType2D.Static) velocity = Vector2.zero;
            }
        }

        /// <summary>Only a simulated dynamic body takes forces; a frozen axis keeps its velocity. A force acts for one fixed step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!simulated || m_bodyType != RigidbodyType2D.Dynamic) return;
            Vector2 change = force / mass;
            if (mode == ForceMode2D.Force) change *= Time.fixedDeltaTime;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) change.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) change.y = 0f;
            velocity += change;
        }

        public void Sleep() { }
        public void WakeUp() { }
    }
}

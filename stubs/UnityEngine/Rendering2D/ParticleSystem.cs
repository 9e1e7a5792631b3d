// Stand-in for UnityEngine's ParticleSystem (inert: play state and a particle count, no simulation).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play(bool withChildren = true)
        {
            // No particles are emitted here, so particleCount does not rise as it would in Unity.
            foreach (ParticleSystem system in Systems(withChildren)) system.isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren)) system.isPlaying = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren)) system.particleCount = 0;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}

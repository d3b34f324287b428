// Stand-in for UnityEngine.ParticleSystem: play, stop and clear state for the system and its child systems (no particles are simulated).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isEmitting { get; private set; }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.isPlaying = true;
                ps.isEmitting = true;
            }
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.isPlaying = false;
                ps.isEmitting = false;
            }
        }

        /// <summary>Removes the live particles; none are simulated here, so the play state is left as it is.</summary>
        public void Clear(bool withChildren = true)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}

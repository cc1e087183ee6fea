// Stand-in for UnityEngine.ParticleSystem (with MainModule, MinMaxCurve, Particle), written for this project;
// not Unity's code. No particles are simulated: Play/Stop set isPlaying (with the child systems, as Unity does),
// GetParticles gives 0, and main is a proxy whose setters reach the system.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        MinMaxCurve m_StartSize = new MinMaxCurve(1f);

        public bool isPlaying => m_Playing;

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = true;
            }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
            }
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        /// <summary>
        /// Always gives 0 and leaves the array untouched, since nothing is simulated; Unity's
        /// copies the live particles into it and returns their count.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;

        /// <summary>
        /// Ignores both arguments, where Unity's replaces the system's particles with the given
        /// ones.
        /// </summary>
        public void SetParticles(Particle[] particles, int size)
        {
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve startSize
            {
                get => m_System.m_StartSize;
                set => m_System.m_StartSize = value;
            }
        }

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constant
            {
                get => constantMax;
                set => constantMin = constantMax = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
        }
    }
}

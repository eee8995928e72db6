// Stand-in for UnityEngine.ParticleSystem: it keeps whether it plays and its main module's values; no particles are made.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                this.color = colorMin = colorMax = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        /// <summary>Like Unity's, a copy of the module still writes to its system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }
        }

        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        private bool m_Playing;
        private float m_StartTime;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>A system that does not loop stops emitting when its duration has passed in game time.</summary>
        public bool isEmitting
        {
            get { return m_Playing && (m_Loop || Time.time - m_StartTime < m_Duration); }
        }

        public bool isPlaying
        {
            get { return isEmitting; }
        }

        /// <summary>Nothing pauses a system here.</summary>
        public bool isPaused
        {
            get { return false; }
        }

        /// <summary>No particles are made here, so a system is alive while it or, with children, one of them emits.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isEmitting)
                {
                    return true;
                }
            }
            return false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system.isPlaying)
                {
                    system.m_StartTime = Time.time;
                    system.m_Playing = true;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}

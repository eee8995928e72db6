// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode (Hermite evaluation as Unity's).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keyframes are kept sorted by time and evaluated as cubic Hermite segments, with Loop and
    /// PingPong wrapping outside the key range and clamping for every other mode; tangent weights
    /// are not modeled, so unlike Unity's weighted keys each segment is an unweighted Hermite
    /// cubic.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
        [SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set
            {
                m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public Keyframe this[int index] { get { return m_Curve[index]; } }

        public int length { get { return m_Curve.Count; } }

        public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
        public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0)
            {
                return 0f;
            }
            float start = m_Curve[0].time, end = m_Curve[n - 1].time;
            if (n == 1 || end <= start)
            {
                return m_Curve[0].value;
            }
            if (time < start)
            {
                time = Wrap(time, start, end, m_PreInfinity);
            }
            else if (time > end)
            {
                time = Wrap(time, start, end, m_PostInfinity);
            }
            int i = 1;
            while (i < n - 1 && m_Curve[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent) || dt <= 0f)
            {
                return time < k1.time ? k0.value : k1.value;
            }
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }

        static float Wrap(float time, float start, float end, WrapMode mode)
        {
            float len = end - start;
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, len);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, len);
                default:
                    return Mathf.Clamp(time, start, end);
            }
        }
    }
}

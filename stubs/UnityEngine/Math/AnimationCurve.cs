// Engine stand-in: UnityEngine.AnimationCurve (Hermite keys, clamped outside them).
namespace UnityEngine
{
    public sealed class AnimationCurve
    {
        private float[] m_Time;
        private float[] m_Value;
        private float[] m_InTangent;
        private float[] m_OutTangent;

        /// <summary>
        /// Only Linear builds a curve here; Unity also offers a public constructor from keyframes
        /// and EaseInOut.
        /// </summary>
        private AnimationCurve(float[] time, float[] value, float[] inTangent, float[] outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new[] { timeStart }, new[] { valueStart }, new[] { 0f }, new[] { 0f });
            }
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd }, new[] { s, s }, new[] { s, s });
        }

        public float Evaluate(float time)
        {
            int n = m_Time.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_Time[0])
            {
                return m_Value[0];
            }
            if (time >= m_Time[n - 1])
            {
                return m_Value[n - 1];
            }
            int i = 0;
            while (time > m_Time[i + 1])
            {
                i++;
            }
            float dt = m_Time[i + 1] - m_Time[i];
            float t = (time - m_Time[i]) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = m_OutTangent[i] * dt, m1 = m_InTangent[i + 1] * dt;
            return (2f * t3 - 3f * t2 + 1f) * m_Value[i] + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * m_Value[i + 1] + (t3 - t2) * m1;
        }
    }
}

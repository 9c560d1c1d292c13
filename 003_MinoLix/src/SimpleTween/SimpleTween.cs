/*
 * Small frame-driven tweens on a Transform. A base class keeps a timer and a running flag, and
 * subclasses move in a straight line, spin about an axis, or swing the position around a base
 * point. The owner calls Init, then Start, then Update once per frame. Update adds Time.deltaTime,
 * calls Run, and stops and resets the timer once the duration is reached. The linear move sets
 * absolute positions, while the rotate and curved tweens apply a step each frame.
 */
using UnityEngine;

namespace SimpleTween
{
    public class TweenBase
    {
        protected Transform m_Transform;
        protected float m_Timer = 0f;
        /// <summary>
        /// Init must set a positive duration, because every Run divides by it.
        /// </summary>
        protected float m_fDuration = 1f;
        protected bool m_bRun = false;

        public TweenBase(Transform trans)
        {
            m_Transform = trans;
        }

        public void Start()
        {
            m_bRun = true;
        }

        protected virtual void Run()
        {
        }

        public virtual void Update()
        {
            if (m_bRun)
            {
                // On the last frame m_Timer is already past the duration when Run is called, so
                // subclasses must handle the overshoot.
                m_Timer += Time.deltaTime;

                Run();

                if (m_Timer >= m_fDuration)
                {
                    // The timer is reset so Start can replay the tween.
                    m_Timer = 0f;
                    m_bRun = false;
                }
            }
        }
    }

    public class LinearMoveTween : TweenBase
    {
        private Vector3 m_vStart = Vector3.zero;
        private Vector3 m_vEnd = Vector3.zero;

        public LinearMoveTween(Transform trans) : base(trans)
        {

        }

        public void Init(Vector3 vEnd, float duration)
        {
            m_fDuration = duration;
            // The start is captured here, so a later Start replays from this point rather than
            // from wherever the transform has moved.
            m_vStart = m_Transform.position;
            m_vEnd = vEnd;
        }

        protected override void Run()
        {
            // On the last frame the ratio can pass 1, for example 1.02 / 1, but Lerp clamps it, so
            // the move ends exactly at m_vEnd.
            m_Transform.position = Vector3.Lerp(m_vStart, m_vEnd, m_Timer / m_fDuration);
        }
    }

    public class RotateTween : TweenBase
    {
        private float m_fAngle = 0f;
        private Vector3 m_vAxis = Vector3.zero;

        public RotateTween(Transform trans) : base(trans)
        {

        }

        /// <summary>
        /// The axis goes to Transform.Rotate, which by default works in the transform's local
        /// space.
        /// </summary>
        public void Init(Vector3 axis, float angle, float duration)
        {
            m_fDuration = duration;
            m_vAxis = axis;
            m_fAngle = angle;
        }

        /// <summary>
        /// Rotation adds up frame by frame. For 90 degrees over 0.5 s at 0.02 s per frame, each
        /// frame turns 3.6 degrees. The last frame is limited to the time remaining.
        /// </summary>
        protected override void Run()
        {
            // Example: with duration 0.5, timer 0.48 and deltaTime 0.04, the timer becomes 0.52.
            // The overshoot of 0.02 is removed, so only 0.02 s is applied and the total comes to
            // exactly 0.5 s.
            float dt = Time.deltaTime - Mathf.Max(0f, m_Timer - m_fDuration);
            float angle = m_fAngle * dt / m_fDuration;
            m_Transform.Rotate(m_vAxis, angle);
        }
    }

    public class CurvedTween : TweenBase
    {
        private float m_fAngle = 0f;
        private Vector3 m_vBase = Vector3.zero;
        private Vector3 m_vAxis = Vector3.zero;

        public CurvedTween(Transform trans) : base(trans)
        {

        }

        /// <summary>
        /// The axis must be unit length, because the rotation matrix below assumes it.
        /// </summary>
        public void Init(Vector3 basePoint, Vector3 axis, float angle, float duration)
        {
            m_vBase = basePoint;
            m_vAxis = axis;
            m_fAngle = angle;
            m_fDuration = duration;
        }

        protected override void Run()
        {
            float dt = Time.deltaTime - Mathf.Max(0f, m_Timer - m_fDuration);
            // The same overshoot-trimmed step as RotateTween, turned into radians for Sin and Cos.
            float curA = m_fAngle * dt / m_fDuration * Mathf.Deg2Rad;

            float sinA = Mathf.Sin(curA);
            float cosA = Mathf.Cos(curA);

            Vector3 offset = m_Transform.position - m_vBase;

            Vector3 result = offset;

            // These three rows are the axis-angle rotation matrix applied to the offset from the
            // base point. The position orbits the line through m_vBase while the orientation stays
            // unchanged.
            result.x = (m_vAxis.x * m_vAxis.x * (1f - cosA) + cosA) * offset.x +
                (m_vAxis.x * m_vAxis.y * (1f - cosA) - m_vAxis.z * sinA) * offset.y +
                (m_vAxis.x * m_vAxis.z * (1f - cosA) + m_vAxis.y * sinA) * offset.z;

            result.y = (m_vAxis.y * m_vAxis.x * (1f - cosA) + m_vAxis.z * sinA) * offset.x +
                (m_vAxis.y * m_vAxis.y * (1f - cosA) + cosA) * offset.y +
                (m_vAxis.y * m_vAxis.z * (1f - cosA) - m_vAxis.x * sinA) * offset.z;

            result.z = (m_vAxis.x * m_vAxis.z * (1f - cosA) - m_vAxis.y * sinA) * offset.x +
                (m_vAxis.y * m_vAxis.z * (1f - cosA) + m_vAxis.x * sinA) * offset.y +
                (m_vAxis.z * m_vAxis.z * (1f - cosA) + cosA) * offset.z;

            m_Transform.position = result + m_vBase;
        }
    }
}

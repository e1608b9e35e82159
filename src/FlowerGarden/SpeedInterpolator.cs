/*
 * Moves m_current toward m_dest at m_speed. Within m_speedChangeDistance of the target, the speed
 * comes from CubicInterp between m_endingSpeed and m_speed. Update advances it by one time step,
 * and IsMoving reports whether it has not yet arrived.
 */
namespace FlowerGarden
{
    public struct SpeedInterpolator
    {
        public float m_current;
        public float m_dest;
        public float m_speed;
        public float m_endingSpeed;
        public float m_speedChangeDistance;

        public void Update(float dt)
        {
            float diff = m_dest - m_current;
            float absDiff = System.Math.Abs(diff);

            const float kEpsylon = 0.0001f;
            if (absDiff < kEpsylon)
            {
                return;
            }

            float sign = Sign.Do(diff);

            float currentSpeed = GetCurrentSpeed(absDiff);
            m_current += sign * currentSpeed * dt;

            float curDiff = m_dest - m_current;
            // A step that crosses the target flips the sign of the difference, so m_current snaps
            // to m_dest; for example, going from 0 toward 10 at speed 5 with dt 3 would land at
            // 15, so it becomes 10.
            bool pastDest = curDiff * diff < 0.0f;
            if (pastDest)
            {
                m_current = m_dest;
            }
        }

        public bool IsMoving()
        {
            const float kEpsylon = 0.0001f;
            return System.Math.Abs(m_current - m_dest) > kEpsylon;
        }

        private float GetCurrentSpeed(float absDist)
        {
            if (absDist > m_speedChangeDistance)
            {
                return m_speed;
            }

            float rt = absDist / m_speedChangeDistance;
            return CubicInterp.Do(m_endingSpeed, m_speed, rt);
        }
    }
}

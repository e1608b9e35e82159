/*
 * Moves a float from a start value to an end value over a duration. The caller advances it each
 * frame with a time delta through Update, which returns the current value and marks the
 * interpolator inactive once the duration has elapsed.
 */
namespace FlowerGarden
{
	public struct CubicInterpolator
	{
		public bool m_active;
		
		public float m_start;
		public float m_end;
		
		public float m_duration;
		public float m_localTime;
		
		public float m_current;
		
		/// <summary>
		/// The int argument is ignored. It only lets the struct have a constructor that sets
		/// m_duration to 1 instead of the default 0.
		/// </summary>
		public CubicInterpolator(int parameterless)
		{
			m_active = false;
			m_start = 0.0f;
			m_end = 0.0f;
			
			m_duration = 1.0f;
			m_localTime = 0.0f;
			
			m_current = 0.0f;
		}
		
		public void Start(float start, float end, float duration)
 		{
			m_start = start;
			m_end = end;
			m_duration = duration;
			m_localTime = 0.0f;
			// Durations at or below 0.0001 are treated as instant: the value jumps straight to end
			// and stays inactive.
			if (duration > 0.0001f) {
				m_active = true;
				m_current = 0.0f;
			}
			else {
				m_active = false;
				m_current = m_end;
			}
		}
		
		public float Update(float dt)
		{
			if (!m_active) {
				return m_end;
			}
			
			m_localTime += dt;
			// Example: with duration 2, calls with dt 0.5 give t = 0.25, 0.5 and 0.75. Once t
			// reaches 1 it is clamped and the interpolator goes inactive, and later calls return
			// m_end.
			float t = m_localTime/m_duration;
			if (t >= 1.0f) {
				t = 1.0f;
				m_active = false;
			}
			
			m_current = CubicInterp.Do(m_start, m_end, t);
			return m_current;
		}
	
		
	}
}

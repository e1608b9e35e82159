using System;


namespace FlowerGarden
{
	/// <summary>
	/// Wind for FlowerGarden.
	/// The wind is defined as a direction and a waves intensity added to a base intensity that changes
	/// randomly in the given range
	/// </summary>
	/// <remarks>
	/// - m_active: Wether the wind effect is active or not
	/// - m_dir: Direction of the wind as a vector
	/// - m_intensity: Intensity of the wind. The resulting intensity of the wind is the base intenisty added
	/// 	to de cosine waves intensities
	/// - m_localTime: The internal time of the wind effect, used to calculate the waves intensity
	/// - m_currentBaseIntensity: The current value of the base intensity
	/// - m_baseIntensity: Range in which the base intensity changes
	/// - m_timeToChangeBaseIntensity: Time left until a new base intensity will be generated
	/// - m_frequencies: Frequencies of the waves
	/// - m_amplitudes: Amplitudes of the waves
	/// </remarks>
	public struct Wind
	{
		public const int WaveCount = 2;

		public bool m_active;
		public Vec2 m_dir;
		public float m_intensity;
		public float m_localTime;
		
		public float m_currentBaseIntensity;
		public Range m_baseIntensity;
		public float m_timeToChangeBaseIntensity;

		public float[] m_frequencies;
		public float[] m_amplitudes;
		
		/// <summary>
		/// The int argument is unused; it only lets a struct declare a constructor that fills in
		/// defaults.
		/// </summary>
		public Wind(int parameterless)
		{
			m_active = true;
			m_dir = new Vec2(1f, -0.7f);
			m_intensity = 0f;
			m_localTime = 0f;
			m_currentBaseIntensity = 0f;
			// A negative minimum lets the base intensity pull the total below the wave
			// contribution.
			m_baseIntensity = new Range(-0.1f, 0.5f);
			m_timeToChangeBaseIntensity = 0f;
			m_frequencies = new float[WaveCount];
			m_frequencies[0] = 2f;
			// The two waves run at 2 and 13 radians per second, giving a slow sway with a fast
			// flutter on top.
			m_frequencies[1] = 13f;
			m_amplitudes = new float[WaveCount];
			m_amplitudes[0] = 0.5f;
			m_amplitudes[1] = 0.5f;
		}
	}


	/// <summary>
	/// Utility methods for the wind
	/// </summary>
	public class WindUtils
	{
		public static void Update(float dt, ref Wind wind, Random random)
		{
			wind.m_timeToChangeBaseIntensity -= dt;
			if(wind.m_timeToChangeBaseIntensity <= 0f)
			{
				// A new base intensity is drawn at random intervals of 0.3 to 1.5 seconds.
				wind.m_currentBaseIntensity = random.GetFloat(wind.m_baseIntensity);
				wind.m_timeToChangeBaseIntensity = random.GetFloat(0.3f, 1.5f);
			}

			wind.m_localTime += dt;
			// When the wind is inactive only the base intensity remains.
			wind.m_intensity = wind.m_currentBaseIntensity;
			
			if(wind.m_active)
			{
                for(int waveIndex = 0; waveIndex < Wind.WaveCount; ++waveIndex)
				{
					float waveValue = (float)Math.Cos(wind.m_localTime * wind.m_frequencies[waveIndex]);
					// Make it always positive.
					float waveIntensity = (waveValue + 1f) * wind.m_amplitudes[waveIndex];
					
					wind.m_intensity += waveIntensity;
				}
			}
		}
	}
}

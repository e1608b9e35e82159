namespace FlowerGarden
{
	/// <summary>
	/// Smoothstep ease between two values: t = 0 gives a, t = 1 gives b, and the rate of change
	/// is zero at both ends (weight -2t^3 + 3t^2, so t = 0.5 gives the midpoint).
	/// </summary>
	public class CubicInterp
	{
		public static float Do(float a, float b, float t)
		{
			float s = -2.0f * t * t * t + 3.0f * t * t;
			return Lerp.Do(a, b, s);
		}
	}
}

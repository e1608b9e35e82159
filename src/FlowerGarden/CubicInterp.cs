namespace FlowerGarden
{
	/// <summary>
	/// Smoothstep interpolation: t = 0 gives a, t = 1 gives b, easing in and out with the cubic
	/// 3t^2 - 2t^3 (the curve PlantGrower.CubicInterp uses); t outside 0..1 follows the cubic.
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

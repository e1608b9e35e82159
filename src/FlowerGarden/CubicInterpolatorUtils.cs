/*
 * Jumps an interpolator to its end value and end time. It takes a ref so the caller's struct
 * itself is changed.
 */
namespace FlowerGarden
{
	public class CubicInterpolatorUtils
	{
		public CubicInterpolatorUtils ()
		{
		}
		
		public static void FastFowardToEnd(ref CubicInterpolator interp)
		{
			interp.m_current = interp.m_end;
			interp.m_localTime = interp.m_duration;
		}
	}
}

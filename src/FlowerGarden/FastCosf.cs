/*
 * Approximates cosine by calling FastSinf on pi/2 minus the angle, since cos x = sin(pi/2 - x).
 */
namespace FlowerGarden
{
	public class FastCosf
	{
		public FastCosf ()
		{
		}
		
		public static float Do(float x)
		{
			x = 1.570796f-x;
			
			// Fastsinf
			return FastSinf.Do(x);
		}
	}
}

/*
 * Approximates sine in radians with a quadratic curve plus a correction term on the reduced angle,
 * flipping the sign on odd half-turns.
 */
using System;

namespace FlowerGarden
{
	public class FastSinf
	{
		public FastSinf ()
		{		
		}
		
		public static float Do(float x)
		{
		    x = x*0.31830996f;   // 1 / pi
			
		    // z is the nearest whole number of half-turns, and x keeps the remainder in [-0.5,
		    // 0.5]. Odd z negates the result, since sin(x + pi) = -sin x.
		    int z = (int)System.Math.Round(x);
		    x = x - z;
			
		    // Quadratic approximation
		    float y = (4f-4f*System.Math.Abs(x))*x;
		    y = 0.225f * (y*System.Math.Abs(y) - y) + y;
		    
		    return ((z&1)!=0)? -y:y;
		}
	}
}

// Emulation dubious HLSL function.  eg
// a = x>=0 ? y : z;

namespace FlowerGarden
{
	/// <summary>
	/// Returns y when x is zero or positive, and z otherwise.
	/// </summary>
	class FSelect
	{
		public static float Do(float x,float y,float z)
		{
            return x >= 0 ? y : z;
		}		
	}
}

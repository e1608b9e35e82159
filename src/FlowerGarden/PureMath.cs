/*
 * Holds pi as a float constant, cut after six decimals.
 */
namespace FlowerGarden
{
	public class PureMath
	{
		public const float PI = 3.141592f;
	}
}

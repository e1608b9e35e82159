/*
 * Horizontal direction as a sign: -1 is left, +1 is right, and Idle equals None (0).
 */
namespace FlowerGarden
{
	public enum Direction
	{
		Left = -1,
		None = 0,
		Right = 1,
		Idle = None
	}
}

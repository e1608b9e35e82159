/*
 * A callback type that takes no arguments and returns nothing.
 */
using LanvaNor;


namespace FlowerGarden
{
	public delegate void Dismissed();
}

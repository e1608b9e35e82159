/*
 * Buttons on the flower action panel; Count gives how many there are.
 */
using LanvaNor;

namespace FlowerGarden
{
	public enum FlowerActionButton
	{
		Background,
		Cut,
		Trash,
		TrashPot,
		RemoveFromBouquet,
		TrashBouquet,
		Count
	}
}

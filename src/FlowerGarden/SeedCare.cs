/*
 * Five ordered care-difficulty levels, from PieceOfCake = 0 to ExpertsOnly = 4.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum SeedCare
	{
		PieceOfCake = 0,
		Easy,
		Moderate,
		Hard,
		ExpertsOnly
	};
}

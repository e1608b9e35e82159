/*
 * Five ordered seed-quantity levels, Single = 0 through Tons = 4.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum SeedAmount
	{
		Single = 0,
		Couple,
		Few,
		Many,
		Tons
	};
}

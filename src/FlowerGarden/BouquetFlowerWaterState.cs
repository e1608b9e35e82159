/*
 * Water condition of a bouquet flower, with Invalid as the zero default.
 */
using Math = LanvaNor.Math;

namespace FlowerGarden
{
	public enum BouquetFlowerWaterState
	{
		Invalid,
		Normal,
		Dry,
		Overwater
	}
}

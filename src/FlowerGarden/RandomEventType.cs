using UnityEngine;

namespace FlowerGarden
{
	/// <summary>
	/// Values are explicit and None is 0, the default of a fresh field. The order is that of
	/// RandomEventUtils.EventChances, which is indexed by these values.
	/// </summary>
	public enum RandomEventType 
	{
		None = 0,
		FullBloom = 1,
		Rain = 2,
		FlowerSpread = 3,
		FertilizerDelivered = 4,
		GreenThumb = 5,
		PerfectWeather = 6,
		FoundFertilizer = 7,
		ExtraColorDust = 8,
		ChristmasDay = 9
	};
}

using UnityEngine;

namespace FlowerGarden
{
	/// <summary>
	/// Values are explicit and None is 0, the default of a fresh field.
	/// </summary>
	public enum RandomEventType 
	{
		None = 0,
		GreenThumb = 1,
		Rain = 2,
		FoundFertilizer = 3,
		FullBloom = 4,
		ExtraColorDust = 5,
		FlowerSpread = 6,
		FertilizerDelivered = 7,
		PerfectWeather = 8,
		ChristmasDay = 9
	};
}

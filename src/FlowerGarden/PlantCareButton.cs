/*
 * Indexes the plant-care buttons from Overview = 0 to Camera = 8; Count is 9, and the two aliases
 * after it reuse existing values.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum PlantCareButton
	{
		Overview = 0,
		WaterMeterScale,
		WaterMeterIndicator,
		WaterMeterShell,
		Water,
		Fertilizer,
		FertilizerShell,
		GreenThumb,
		Camera,
		Count,

		WaterIndicator = WaterMeterIndicator,
		Reposition = Camera
	};
}

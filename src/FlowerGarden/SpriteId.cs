/*
 * Indexes the sprites in declaration order, from Background = 0 to Camera = 19.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum SpriteId
	{
		Background = 0,
		DeleteBouquet,
		DeleteFlower,
		DeletePot,
		Fertilizer,
		FertilizerShell,
		GreenThumb,
		Help,
		IconGlow,
		BackgroundButton,
		OverviewButton,
		OverviewCurrent,
		OverviewEmpty,
		OverviewFull,
		Scissors,
		WaterButton,
		WaterMeterIndicator,
		WaterMeterScale,
		WaterMeterShell,
		Camera,
		
		/// <summary>
		/// Count is 20, one past Camera, so it can size an array indexed by these ids.
		/// </summary>
		Count
	}
}

/*
 * Six watering states: inactive, watering, stopping, waiting for growth, growing, and changing
 * water state.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum WateringState
	{
		Inactive,
		Watering,
		WateringStopping,
		WaitingForGrowth,
		Growing,
		ChangingWaterState
	};
}

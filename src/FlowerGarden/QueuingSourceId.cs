/*
 * Two reusable sound ids, 28 and 29; WaterSplash shares Rotating's value 29.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum ReusableSoundId
	{
		Watering = 28,
		Rotating = 29,
		WaterSplash = Rotating
	};
}

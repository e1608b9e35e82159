/*
 * Touch states: 0 to 4 are plain values, while 256 to 8192 are distinct powers of two with 1024
 * absent.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum PlantCareTouchState
	{
		NoTouch = 0,
		Camera = 1,
		GUI = 2,
		WaitingForMovement = 3,
		EvaluatingMovement = 4,
				
		Flicking = 256,
		Pot = 512,
		World = 2048,
		Tag = 4096,
		Ladybug = 8192
	};
}

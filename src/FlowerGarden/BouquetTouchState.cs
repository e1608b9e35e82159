/*
 * States a touch on the bouquet screen can be in, from idle to dragging.
 */
using LanvaNor;

using Math = LanvaNor.Math;

namespace FlowerGarden
{
	public enum BouquetTouchState
	{
		None,
		GUI,
		WaitingTagAction,
		WaitingForMovement,
		DraggingTag,
		MovingBouquet,
		Camera,
		MovingFlower
	}
}

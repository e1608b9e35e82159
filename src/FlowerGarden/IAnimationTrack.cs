/*
 * An animation track sets a target, interpolates by t, swaps its values and exposes its view.
 */
namespace FlowerGarden
{
	internal interface IAnimationTrack
	{
		void SetTargetValue();
		void InterpolateAndSet(float t);
		void SwapValues();
		
		UIView View { get; }
	}
}

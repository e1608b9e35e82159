/*
 * Control touch-event kinds numbered from 0, and a normal or disabled control state.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace FlowerGarden
{
	public enum UIControlEvents
	{
		/// <summary>
		/// Values are sequential, not bits, so events cannot be combined with bitwise OR.
		/// </summary>
		UIControlEventAllTouchEvents = 0,
		UIControlEventTouchCancel,
		UIControlEventTouchDown,
		UIControlEventTouchDragInside,
		UIControlEventTouchUpInside,
		UIControlEventTouchUpOutside,
	}
	
	public enum UIControlState
	{
		UIControlStateNormal = 0,
		UIControlStateDisabled,
	}
}

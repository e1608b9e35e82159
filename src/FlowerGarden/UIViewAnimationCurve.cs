/*
 * Ease-in (0) and ease-out (1) animation curves.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public enum UIViewAnimationCurve
	{
		UIViewAnimationCurveEaseIn = 0,
		UIViewAnimationCurveEaseOut = 1
	}

}

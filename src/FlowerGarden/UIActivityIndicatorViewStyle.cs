/*
 * Two activity-indicator styles, white = 0 and gray = 1.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public enum UIActivityIndicatorViewStyle
	{
		UIActivityIndicatorViewStyleWhite = 0,
		UIActivityIndicatorViewStyleGray
	}
}

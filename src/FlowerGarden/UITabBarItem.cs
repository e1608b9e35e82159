using Microsoft.Xna.Framework.Graphics;
using LanvaNor;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
	/// <summary>
	/// Per-tab data; buttonRect is written by the tab bar controller on each frame.
	/// </summary>
	public class UITabBarItem
	{
		public UIImage image;
		public Rect buttonRect;
		
		// badgeValue is the text displayed on the badge; no badge is drawn when it is null
		public string badgeValue;
		
		// text is displayed when the item is highlighted or otherwise
		public string text;
		
		public UITabBarItem ()
		{
		}
	}
}

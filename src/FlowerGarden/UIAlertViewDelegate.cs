/*
 * Callback reporting which button index dismissed an alert view.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace FlowerGarden
{
	public interface UIAlertViewDelegate
	{	
		void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex);
	}

}

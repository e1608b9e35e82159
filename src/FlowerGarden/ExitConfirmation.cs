/*
 * Asks the user to confirm quitting with a cancel/quit alert. On the quit button it exits the
 * application after a short delay.
 */
using LanvaNor;

namespace FlowerGarden
{
	public class ExitConfirmation : UIAlertViewDelegate
	{
		public ExitConfirmation ()
		{
		}
		
		public void Show()
		{
			string title = Loc.NSLocalizedString("Are you sure you want to quit Flower Garden?");
			string cancel = Loc.NSLocalizedString("Cancel");
			string quit = Loc.NSLocalizedString("Quit");
            UIAlertView alert = new UIAlertView(title, null, this, cancel, quit);
            alert.Show();
		}
		
		public void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
		{
			// Index 1 is the quit button, the one listed after cancel when the alert was built.
			// Quit then runs after 0.1 seconds.
			if (buttonIndex == 1) {
				UIAnimation.PerformSelector(new UIAnimation.AnimationDidStopSelector(Quit), 0.1f);
			}
		}
		
		void Quit(object context)
		{
			UnityEngine.Application.Quit();
		}
	}
}

/*
 * Stores a text string; drawing comes unchanged from the base view.
 */
namespace FlowerGarden
{
	public class UITextView : UIView
	{
		public string text;
		
		public UITextView(string name) : base(name)
		{
			
		}
	}
}

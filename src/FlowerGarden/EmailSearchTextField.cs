/*
 * A text field type that passes its name to UITextField and adds nothing else.
 */
using LanvaNor;

namespace FlowerGarden
{
	public class EmailSearchTextField : UITextField
	{
		public EmailSearchTextField (string name) :
			base (name)
		{
		}
	}
}

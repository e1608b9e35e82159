/*
 * Holds only a logged-in flag.
 */
namespace FlowerGarden
{
	public class FacebookSession
	{
		public bool loggedIn;

		
		
		public FacebookSession()
		{
		}
		
	}
}

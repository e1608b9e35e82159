/*
 * Has no members; RequestConfirmation passes it through to the confirmation dialog as the picture.
 */
namespace LanvaNor
{
	public class Photo
	{
		public Photo ()
		{
		}
	}
}

/*
 * Declares a class that has no members.
 */
namespace FlowerGarden
{
	public class iCloudUtils
	{
	}
}

/*
 * The owner implements this single callback, GreenThumbDismissed, to be told of that dismissal.
 */
namespace FlowerGarden
{
	public interface IGreenThumbParent
	{
		void GreenThumbDismissed();
	}
}

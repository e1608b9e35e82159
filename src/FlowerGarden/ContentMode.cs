/*
 * A single content mode, which scales to fit and keeps the aspect ratio.
 */
namespace FlowerGarden
{	
	public enum ContentMode
	{
		UIViewContentModeScaleAspectFit,
	}
}

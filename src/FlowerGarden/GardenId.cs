/*
 * Identifies the gardens; NumGardens is 4, and Backyard and Water share the values of Outdoor and
 * Secret.
 */
namespace FlowerGarden
{
	public enum GardenId
	{
		Initial,
		Outdoor,
		Greenhouse,
		Secret,
		NumGardens,

		Backyard = Outdoor,
		Water = Secret
	}
}

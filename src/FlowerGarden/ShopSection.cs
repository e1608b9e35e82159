namespace FlowerGarden
{
	/// <summary>
	/// The shop table's sections, in the order ShopViewController titles them: plant care, seeds,
	/// gardens.
	/// </summary>
	public enum ShopSection
	{
		Consumables = 0,
		Seeds,
		GardenOutside
	}
}

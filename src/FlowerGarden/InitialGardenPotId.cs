namespace FlowerGarden
{
	/// <summary>
	/// The starter pots of the initial garden, 3 to 5, which are enabled on every launch.
	/// </summary>
	public enum InitialGardenPotId
	{
		First = 3,
		Last = 5
	}
}

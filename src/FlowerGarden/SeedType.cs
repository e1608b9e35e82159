namespace FlowerGarden
{
	/// <summary>
	/// Seed ids (Seed.m_id, the index into Seeds.m_seeds) of the common seeds whose unlock rules
	/// change when the common seeds are bought. The seed files of Content/Seeds/00_Default must
	/// give these seeds these ids.
	/// </summary>
	public enum SeedType
	{
		Dahlia = 5,
		Carnation = 6,
		Clover = 8
	}
}

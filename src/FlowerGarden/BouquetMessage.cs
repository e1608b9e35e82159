namespace FlowerGarden
{
	/// <summary>
	/// Tags of the alerts the tag screen shows, so DidDismissWithButtonIndex can tell them apart.
	/// Zero is left to untagged alerts.
	/// </summary>
	public enum BouquetMessage
	{
		UserNameRequired = 1,
		FacebookNotLoggedIn
	}
}

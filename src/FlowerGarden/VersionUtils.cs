namespace FlowerGarden
{
	public class VersionUtils
	{
		/// <summary>
		/// The application's version name, sent to the servers and kept with review state.
		/// </summary>
		public static string Get()
		{
			return LanvaNor.ApplicationHelpers.versionName;
		}
	}
}

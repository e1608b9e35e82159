namespace FlowerGarden
{
	public class TutorialParams
	{
		/// <summary>
		/// Message timings, presumably seconds; they are not used in these files.
		/// </summary>
		public const float WelcomeMessageTime = 1.0f;
		public const float WaterMessageTime = 12.0f;
		public const float CutMessageTime = 3.0f;
		public const float SendMessageTime = 2.0f;
	} // end class TutorialParams
} // end namespace FlowerGarden

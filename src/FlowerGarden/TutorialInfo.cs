/*
 * Describes one tutorial step: its text, and whether a hand pointer is drawn and at which position
 * and rotation.
 */
namespace FlowerGarden
{
	public struct TutorialInfo
	{
		public string text;
		public bool displayHand;
		public Vec2 handPos;
		public float handRot;

		public TutorialInfo( string t, bool hand, Vec2 pos, float rot )
		{
			text = t;
			displayHand = hand;
			handPos = pos;
			handRot = rot;
		}
	} // end struct TutorialInfo
} // end namespace FlowerGarden

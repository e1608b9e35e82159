/*
 * Reports gamepad input as always idle: GetState ignores the player index, and the state it
 * returns has default-constructed sticks and buttons and never reports a button down.
 */
namespace Microsoft.Xna.Framework.Input
{
	public static class GamePad
	{
		internal static GamePadState GetState(PlayerIndex playerIndex)
		{
			return new GamePadState();
		}
	}

	public class GamePadState
	{
		public GamePadState()
		{

		}


		public GamePadThumbSticks ThumbSticks
		{
			get{ return new GamePadThumbSticks(); }
		}
		public GamePadButtons Buttons
		{
			get{ return new GamePadButtons(); }
		}
		internal bool IsButtonDown( Buttons buttons )
		{
			return false;
		}
	}
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using LanvaNor;


namespace LanvaNor
{
	/// <summary>
	/// Game Screen interface
	/// </summary>
	public interface IGameScreen
	{
		/// <summary>
		/// Name of the screen
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Name of the parent screen
		/// </summary>
		string ParentName { get; }
		
		/// <summary>
		/// Select this screen as the next active screen
		/// </summary>
		/// <param name="args">
		/// Object array containing the arguments passed by the calling screen <see cref="System.Object"/>
		/// </param>
		void Select(object[] args);

		/// <summary>
		/// Unselect this screen as the last active screen
		/// </summary>
		void Unselect();

		/// <summary>
		/// Initialize the screen
		/// </summary>
		void Initialize();

		/// <summary>
		/// Load the screen content
		/// </summary>
		/// <param name="contentMgr"></param>
		void LoadContent(ContentManager contentMgr);

		/// <summary>
		/// Method to pause this screen
		/// </summary>
		void Pause();

		/// <summary>
		/// Update the screen
		/// </summary>
		/// <param name="deltaTime">Elapsed update time</param>
		void Update(float deltaTime, KeyboardState kbState, GamePadState padState, TouchCollection touchState);
		
		/// <summary>
		/// Draw the screen
		/// </summary>
		void Draw();
		
		/// <summary>
		/// Gets the next screen to update and draw
		/// </summary>
		/// <param name="nextScreen"></param>
		/// <returns></returns>
		IGameScreen GoToNextScreen();
		
		/// <summary>
		/// Moves to the screen with the given name instead of the default next screen.
		/// </summary>
		IGameScreen GoToNextScreen(string nextScreen);
	}
}

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace LanvaNor
{
	/// <summary>
	/// Class definition for the game screen interface
	/// </summary>
	public interface IConfirmationScreen
	{
		/// <summary>
		/// Resets the screen with new content before it is shown again. When showNo is false, only
		/// Yes is offered.
		/// </summary>
		void Reset(string[] text1, Photo picture, string[] text2, bool showNo);
		
		/// <summary>
		/// Initialize the confirmation screen
		/// </summary>
		void Initialize();
		
		/// <summary>
		/// Load the confirmation screen's needded content
		/// </summary>
		/// <param name="contentMgr"></param>
		void LoadContent(ContentManager contentMgr);
		
		/// <summary>
		/// Update the confirmation screen
		/// </summary>
		/// <param name="deltaTime">Elapsed update time</param>
		void Update(float deltaTime, KeyboardState kbState, GamePadState padState, TouchCollection touchState);
		
		/// <summary>
		/// Draw the confirmation screen
		/// </summary>
		void Draw();
		
		/// <summary>
		/// Get the result of the confirmation screen
		/// </summary>
		/// <returns>Returns the result of the confirmation screen</returns>
		ConfirmationResult Result { get; }
	}
}

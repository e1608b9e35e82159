using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace LanvaNor
{
	/// <summary>
	/// Delegate definition for the confirmation callback
	/// </summary>
	public delegate void ConfirmationCallback(object[] userParams);

	
	/// <summary>
	/// Possible results after the confirmation screen is used
	/// </summary>
	public enum ConfirmationResult
	{
		/// <summary>
		/// Unknown is the zero value and means no answer has been given yet.
		/// </summary>
		Unknown,
		Yes, 
		No
	}
}

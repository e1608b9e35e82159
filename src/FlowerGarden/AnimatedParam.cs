using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Defines the different types of animated data
	/// </summary>
	public enum AnimatedParam
	{
		Alpha,
		Center,
		Enabled,
		Frame,
		Rotation,
		Scale,
		Transform,
		X,
		Y
	}
}

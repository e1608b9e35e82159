using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	/// <summary>
	/// A colour-dust sparkle corner: position, texture coordinate and a colour whose alpha fades the
	/// sparkle. Drawn additively with the sparkle material. Texture coordinates use the console convention
	/// (v = 0 is the top row of the texture); the XNA layer flips them for the engine.
	/// </summary>
	public struct SparkleVertex : IVertexComponents
	{
		public float x, y, z;
		public float u, v;
		public Color color;

		// Microsoft.Xna.Framework.Graphics.IVertexComponents implementation
		public bool HasPosition() { return true; }
		public bool HasNormal() { return false; }
		public bool HasTexCoord(int index) { return index == 0; }
		public bool HasColor() { return true; }

		public Microsoft.Xna.Framework.Vector3 GetPosition()
		{
			return new Microsoft.Xna.Framework.Vector3(x, y, z);
		}

		public Microsoft.Xna.Framework.Vector3 GetNormal()
		{
			return Microsoft.Xna.Framework.Vector3.Zero;
		}

		public Microsoft.Xna.Framework.Vector2 GetTexCoord(int index)
		{
			return index == 0 ? new Microsoft.Xna.Framework.Vector2(u, v) : Microsoft.Xna.Framework.Vector2.Zero;
		}

		public Microsoft.Xna.Framework.Color GetColor()
		{
			return color.ToXnaColor();
		}

		public MaterialID MaterialID
		{
			get { return global::MaterialID.Sparkle; }
		}
	}
}

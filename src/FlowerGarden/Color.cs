using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// The game's colour: four floats, normally 0 to 1, that are not clamped, so a tint such as
	/// 1.2 can brighten when it is multiplied into lighting. The greys follow the UI kit's
	/// values (one third, one half, two thirds).
	/// </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static readonly Color White = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		public static readonly Color Black = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		public static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		public static readonly Color LightGrey = new Color(2.0f / 3.0f, 2.0f / 3.0f, 2.0f / 3.0f, 1.0f);
		public static readonly Color DarkGrey = new Color(1.0f / 3.0f, 1.0f / 3.0f, 1.0f / 3.0f, 1.0f);

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>
		/// An opaque colour (a = 1).
		/// </summary>
		public Color(float r, float g, float b)
			: this(r, g, b, 1.0f)
		{
		}

		/// <summary>
		/// The same colour for the XNA layer, which stores bytes: each channel is clamped to 0..1
		/// and scaled to 0..255.
		/// </summary>
		public Microsoft.Xna.Framework.Color ToXnaColor()
		{
			return new Microsoft.Xna.Framework.Color(r, g, b, a);
		}

		/// <summary>
		/// Lets a game colour go straight to XNA calls (clearing, sprite tints), as ToXnaColor.
		/// </summary>
		public static implicit operator Microsoft.Xna.Framework.Color(Color c)
		{
			return c.ToXnaColor();
		}

		/// <summary>
		/// r, g, b as an unclamped vector, the form effect colours take.
		/// </summary>
		public Microsoft.Xna.Framework.Vector3 ToVector3()
		{
			return new Microsoft.Xna.Framework.Vector3(r, g, b);
		}

		public Microsoft.Xna.Framework.Vector4 ToVector4()
		{
			return new Microsoft.Xna.Framework.Vector4(r, g, b, a);
		}

		/// <summary>
		/// Component-wise product, e.g. a material colour lit by an ambient colour.
		/// </summary>
		public static Color operator *(Color c0, Color c1)
		{
			return new Color(c0.r * c1.r, c0.g * c1.g, c0.b * c1.b, c0.a * c1.a);
		}

		/// <summary>
		/// Writes r, g, b, a as four floats; Read takes them back in the same order.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(r);
			writer.Write(g);
			writer.Write(b);
			writer.Write(a);
		}

		public void Read(BinaryReader reader)
		{
			r = reader.ReadSingle();
			g = reader.ReadSingle();
			b = reader.ReadSingle();
			a = reader.ReadSingle();
		}
	}
}

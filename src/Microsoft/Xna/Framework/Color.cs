using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// RGBA color with one byte per channel. Float arguments are 0..1 and are clamped, then
	/// scaled to 0..255 with rounding (0.5 becomes 128). Implements IGetColor and ISetColor so
	/// arrays of colors can be read from and written to textures.
	/// </summary>
	public struct Color : IGetColor, ISetColor
	{
		byte r;
		byte g;
		byte b;
		byte a;

		public Color(int r, int g, int b, int a)
		{
			this.r = ClampByte(r);
			this.g = ClampByte(g);
			this.b = ClampByte(b);
			this.a = ClampByte(a);
		}

		public Color(float r, float g, float b)
			: this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = FloatToByte(r);
			this.g = FloatToByte(g);
			this.b = FloatToByte(b);
			this.a = FloatToByte(a);
		}

		public byte R { get { return r; } }
		public byte G { get { return g; } }
		public byte B { get { return b; } }
		public byte A { get { return a; } set { a = value; } }

		public static Color White { get { return new Color(255, 255, 255, 255); } }
		public static Color Black { get { return new Color(0, 0, 0, 255); } }
		public static Color Red { get { return new Color(255, 0, 0, 255); } }
		public static Color Pink { get { return new Color(255, 192, 203, 255); } }

		static byte ClampByte(int value)
		{
			return (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
		}

		static byte FloatToByte(float value)
		{
			if (value <= 0f) return 0;
			if (value >= 1f) return 255;
			return (byte)Math.Round(value * 255f);
		}

		public Vector3 ToVector3()
		{
			return new Vector3(r / 255f, g / 255f, b / 255f);
		}

		/// <summary>
		/// Scales every channel, alpha included, which fades a premultiplied color: White * 0.5f
		/// is 128, 128, 128, 128.
		/// </summary>
		public static Color operator *(Color color, float scale)
		{
			return new Color((int)Math.Round(color.r * scale), (int)Math.Round(color.g * scale), (int)Math.Round(color.b * scale), (int)Math.Round(color.a * scale));
		}

		public Color GetColor()
		{
			return this;
		}

		public void SetColor(Color color)
		{
			this = color;
		}
	}
}

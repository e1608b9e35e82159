using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// RGBA color with one byte per channel. Float arguments are 0..1 and are clamped, then
	/// scaled to 0..255 with rounding (0.5 becomes 128). Implements IGetColor and ISetColor so
	/// arrays of colors can be read from and written to textures.
	/// </summary>
	public struct Color : IEquatable<Color>, IGetColor, ISetColor
	{
		byte r;
		byte g;
		byte b;
		byte a;

		public Color(int r, int g, int b)
			: this(r, g, b, 255)
		{
		}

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

		public Color(Vector3 color)
			: this(color.X, color.Y, color.Z, 1f)
		{
		}

		public Color(Vector4 color)
			: this(color.X, color.Y, color.Z, color.W)
		{
		}

		public byte R { get { return r; } set { r = value; } }
		public byte G { get { return g; } set { g = value; } }
		public byte B { get { return b; } set { b = value; } }
		public byte A { get { return a; } set { a = value; } }

		public static Color White { get { return new Color(255, 255, 255, 255); } }
		public static Color Black { get { return new Color(0, 0, 0, 255); } }
		public static Color Red { get { return new Color(255, 0, 0, 255); } }
		public static Color Pink { get { return new Color(255, 192, 203, 255); } }
		public static Color Transparent { get { return new Color(0, 0, 0, 0); } }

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

		public Vector4 ToVector4()
		{
			return new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		public Color GetColor()
		{
			return this;
		}

		public void SetColor(Color color)
		{
			this = color;
		}

		/// <summary>
		/// Scales every channel, alpha included, as XNA does for fading.
		/// </summary>
		public static Color operator *(Color color, float scale)
		{
			return new Color((int)(color.r * scale), (int)(color.g * scale), (int)(color.b * scale), (int)(color.a * scale));
		}

		public static bool operator ==(Color x, Color y)
		{
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}

		public static bool operator !=(Color x, Color y)
		{
			return !(x == y);
		}

		public bool Equals(Color other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Color && this == (Color)obj;
		}

		public override int GetHashCode()
		{
			return (r << 24) | (g << 16) | (b << 8) | a;
		}

		public override string ToString()
		{
			return "{R:" + r + " G:" + g + " B:" + b + " A:" + a + "}";
		}
	}
}

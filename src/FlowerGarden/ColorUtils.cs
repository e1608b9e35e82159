using System;

namespace FlowerGarden
{
	public class ColorUtils
	{
		/// <summary>
		/// Hue, saturation and value to an opaque colour. h is in turns (0 to 1 is once round the
		/// colour wheel: 0 red, 1/3 green, 2/3 blue) and wraps outside that range; s and v are 0 to
		/// 1.
		/// </summary>
		public static Color HSVToRGB(float h, float s, float v)
		{
			h = h - (float)Math.Floor(h);
			float h6 = h * 6.0f;
			int sector = (int)h6;
			if (sector > 5)
			{
				sector = 5;
			}
			float f = h6 - sector;
			float p = v * (1.0f - s);
			float q = v * (1.0f - s * f);
			float t = v * (1.0f - s * (1.0f - f));

			switch (sector)
			{
				case 0: return new Color(v, t, p);
				case 1: return new Color(q, v, p);
				case 2: return new Color(p, v, t);
				case 3: return new Color(p, q, v);
				case 4: return new Color(t, p, v);
				default: return new Color(v, p, q);
			}
		}

		/// <summary>
		/// A colour packed as 0xAARRGGBB, e.g. 0xFF3AD03D is an opaque green (58, 208, 61).
		/// </summary>
		public static Color PackedToColor(uint packed)
		{
			float a = ((packed >> 24) & 0xFF) / 255.0f;
			float r = ((packed >> 16) & 0xFF) / 255.0f;
			float g = ((packed >> 8) & 0xFF) / 255.0f;
			float b = (packed & 0xFF) / 255.0f;
			return new Color(r, g, b, a);
		}

		/// <summary>
		/// An opaque colour from 0..255 channel values.
		/// </summary>
		public static Color BytesToColor(int r, int g, int b)
		{
			return new Color(r / 255.0f, g / 255.0f, b / 255.0f, 1.0f);
		}
	}
}

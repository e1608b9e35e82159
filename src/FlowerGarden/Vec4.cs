using System;
using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// A 3D point or direction with a w component. Positions carry w = 1 and directions w = 0;
	/// the three-component constructor makes a direction (w = 0). Length, Dot3 and Normalize look
	/// at x, y and z only, so w never changes a distance.
	/// </summary>
	public struct Vec4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static readonly Vec4 Zero = new Vec4(0.0f, 0.0f, 0.0f, 0.0f);

		public Vec4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public Vec4(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = 0.0f;
		}

		/// <summary>
		/// A point of the xy plane: z and w are 0.
		/// </summary>
		public Vec4(Vec2 v)
		{
			x = v.x;
			y = v.y;
			z = 0.0f;
			w = 0.0f;
		}

		/// <summary>
		/// Keeps x, y and z of v and sets w, e.g. new Vec4(direction, 1) makes a position.
		/// </summary>
		public Vec4(Vec4 v, float w)
		{
			x = v.x;
			y = v.y;
			z = v.z;
			this.w = w;
		}

		public static float Dot3(Vec4 a, Vec4 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static float LengthSquared(Vec4 v)
		{
			return v.x * v.x + v.y * v.y + v.z * v.z;
		}

		public static float Length(Vec4 v)
		{
			return (float)Math.Sqrt(LengthSquared(v));
		}

		/// <summary>
		/// Divides the vector by the length of its x, y, z part. A zero-length vector is returned
		/// unchanged instead of turning into NaNs.
		/// </summary>
		public static Vec4 Normalize(Vec4 v)
		{
			float len = Length(v);
			if (len <= 0.0f)
			{
				return v;
			}
			return v / len;
		}

		/// <summary>
		/// Writes x, y, z, w as four floats; readers take them back in that order.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(x);
			writer.Write(y);
			writer.Write(z);
			writer.Write(w);
		}

		public static Vec4 operator +(Vec4 a, Vec4 b)
		{
			return new Vec4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		}

		public static Vec4 operator -(Vec4 a, Vec4 b)
		{
			return new Vec4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		}

		public static Vec4 operator -(Vec4 a)
		{
			return new Vec4(-a.x, -a.y, -a.z, -a.w);
		}

		public static Vec4 operator *(Vec4 a, float k)
		{
			return new Vec4(a.x * k, a.y * k, a.z * k, a.w * k);
		}

		public static Vec4 operator *(float k, Vec4 a)
		{
			return new Vec4(a.x * k, a.y * k, a.z * k, a.w * k);
		}

		public static Vec4 operator /(Vec4 a, float k)
		{
			return new Vec4(a.x / k, a.y / k, a.z / k, a.w / k);
		}
	}
}

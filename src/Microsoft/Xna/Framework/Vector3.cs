using System;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Three-component vector of the XNA-like layer: positions, normals, directions and RGB colors.
	/// </summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vector3(float value)
		{
			X = value;
			Y = value;
			Z = value;
		}

		public static Vector3 Zero { get { return new Vector3(0f, 0f, 0f); } }

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>
		/// Scales this vector to length 1; a zero vector stays zero.
		/// </summary>
		public void Normalize()
		{
			float length = Length();
			if (length > 0f)
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
		}

		/// <summary>
		/// Componentwise product, as used to tint one color by another.
		/// </summary>
		public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
	}
}

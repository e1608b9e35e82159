using System;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Four-component vector of the XNA-like layer, used for RGBA colors such as an effect's
	/// environment color.
	/// </summary>
	public struct Vector4 : IEquatable<Vector4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector4(Vector3 value, float w)
		{
			X = value.X;
			Y = value.Y;
			Z = value.Z;
			W = w;
		}

		public Vector4(float value)
		{
			X = value;
			Y = value;
			Z = value;
			W = value;
		}

		public static Vector4 Zero { get { return new Vector4(0f); } }
		public static Vector4 One { get { return new Vector4(1f); } }

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
		public static Vector4 operator *(Vector4 a, Vector4 b) { return new Vector4(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
		public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
		public static Vector4 operator *(float s, Vector4 a) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
		public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
		public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

		public bool Equals(Vector4 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector4 && this == (Vector4)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + " Z:" + Z + " W:" + W + "}";
		}
	}
}

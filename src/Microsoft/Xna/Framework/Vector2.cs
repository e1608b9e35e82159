/*
 * Provides addition, scaling by a float on either side and exact componentwise equality; Equals,
 * the == operator and GetHashCode agree, so two vectors with the same X and Y count as the same
 * key in a dictionary or set.
 */
using System;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Two-component vector of the XNA-like layer; a mutable value type, as the game code
	/// changes X and Y in place.
	/// </summary>
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static Vector2 Zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		/// <summary>
		/// Lets the scalar come first, so 2f * v gives the same vector as v * 2f, for example (3,
		/// 4) becomes (6, 8).
		/// </summary>
		public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
		/// <summary>
		/// Compares the floats exactly, with no tolerance: 0.1f + 0.2f may not equal 0.3f, and a
		/// vector with a NaN component is never equal to itself here.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public bool Equals(Vector2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// A null or boxed value of any other type gives false rather than throwing.
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			// Multiplying Y's hash by 397 before the XOR keeps swapped vectors such as (1, 2) and
			// (2, 1) from always colliding.
			return X.GetHashCode() ^ (Y.GetHashCode() * 397);
		}
	}
}

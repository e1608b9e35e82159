using System;
using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// A 2D vector of floats. It serves as a screen point (UI space, points) and as a position or
	/// direction in the ground plane, where y stands for the world z axis.
	/// </summary>
	public struct Vec2
	{
		public float x;
		public float y;

		public static readonly Vec2 Zero = new Vec2(0.0f, 0.0f);
		public static readonly Vec2 One = new Vec2(1.0f, 1.0f);

		public Vec2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Same as the constructor; kept under the name the UI code uses for points.
		/// </summary>
		public static Vec2 CGPointMake(float x, float y)
		{
			return new Vec2(x, y);
		}

		public static float Dot(Vec2 a, Vec2 b)
		{
			return a.x * b.x + a.y * b.y;
		}

		public static float LengthSquared(Vec2 v)
		{
			return v.x * v.x + v.y * v.y;
		}

		public static float Length(Vec2 v)
		{
			return (float)Math.Sqrt(v.x * v.x + v.y * v.y);
		}

		/// <summary>
		/// Turns v counterclockwise by angle radians. For a ground-plane vector (x, z) this is the
		/// change from world space into the space of an object turned by angle about the y axis
		/// (the inverse of Mat4(Axis.YAxis, angle)).
		/// </summary>
		public static Vec2 Rotate(float angle, Vec2 v)
		{
			float c = (float)Math.Cos(angle);
			float s = (float)Math.Sin(angle);
			return new Vec2(v.x * c - v.y * s, v.x * s + v.y * c);
		}

		/// <summary>
		/// The same point for the XNA layer.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 ToXna()
		{
			return new Microsoft.Xna.Framework.Vector2(x, y);
		}

		/// <summary>
		/// The point snapped to the nearest whole pixel (halves round up), for the XNA layer, so
		/// text drawn there stays sharp.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 RoundPosition()
		{
			return new Microsoft.Xna.Framework.Vector2((float)Math.Floor(x + 0.5f), (float)Math.Floor(y + 0.5f));
		}

		/// <summary>
		/// Writes x then y as two floats; readers take them back in the same order.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(x);
			writer.Write(y);
		}

		public static Vec2 operator +(Vec2 a, Vec2 b)
		{
			return new Vec2(a.x + b.x, a.y + b.y);
		}

		public static Vec2 operator -(Vec2 a, Vec2 b)
		{
			return new Vec2(a.x - b.x, a.y - b.y);
		}

		public static Vec2 operator *(Vec2 a, float k)
		{
			return new Vec2(a.x * k, a.y * k);
		}

		public static Vec2 operator *(float k, Vec2 a)
		{
			return new Vec2(a.x * k, a.y * k);
		}

		public static Vec2 operator /(Vec2 a, float k)
		{
			return new Vec2(a.x / k, a.y / k);
		}

		public static bool operator ==(Vec2 a, Vec2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vec2 a, Vec2 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Vec2 && this == (Vec2)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() * 397);
		}
	}
}

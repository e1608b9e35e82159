namespace FlowerGarden
{
	/// <summary>
	/// Linear interpolation: t = 0 gives a, t = 1 gives b, and t outside 0..1 extrapolates.
	/// </summary>
	public class Lerp
	{
		public static float Do(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		public static Vec2 Do(Vec2 a, Vec2 b, float t)
		{
			return new Vec2(Do(a.x, b.x, t), Do(a.y, b.y, t));
		}

		/// <summary>
		/// Entry by entry, which is what a UI transform animation between two matrices needs (a
		/// scale or move blends evenly; rotations are not re-orthonormalised).
		/// </summary>
		public static Mat4 Do(Mat4 a, Mat4 b, float t)
		{
			Mat4 m;
			m.v0 = Row(a.v0, b.v0, t);
			m.v1 = Row(a.v1, b.v1, t);
			m.v2 = Row(a.v2, b.v2, t);
			m.v3 = Row(a.v3, b.v3, t);
			return m;
		}

		static Vec4 Row(Vec4 a, Vec4 b, float t)
		{
			return new Vec4(Do(a.x, b.x, t), Do(a.y, b.y, t), Do(a.z, b.z, t), Do(a.w, b.w, t));
		}

		public static Rect Do(Rect a, Rect b, float t)
		{
			return new Rect(Do(a.top, b.top, t), Do(a.bottom, b.bottom, t), Do(a.left, b.left, t), Do(a.right, b.right, t));
		}
	}
}

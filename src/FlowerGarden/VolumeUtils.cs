namespace FlowerGarden
{
	public class VolumeUtils
	{
		/// <summary>
		/// Whether the ray (its direction of unit length) meets the sphere ahead of its start; time
		/// is the distance along the ray to the first point inside the sphere (0 when the start is
		/// already inside).
		/// </summary>
		public static bool AreIntersecting(Ray ray, Sphere sphere, out float time)
		{
			Vec4 toStart = ray.m_start - sphere.m_center;
			float b = Vec4.Dot3(toStart, ray.m_dir);
			float c = Vec4.Dot3(toStart, toStart) - sphere.m_radius * sphere.m_radius;
			time = 0.0f;
			if (c <= 0.0f)
			{
				// The ray starts inside the sphere.
				return true;
			}
			if (b > 0.0f)
			{
				// Outside and pointing away.
				return false;
			}
			float discriminant = b * b - c;
			if (discriminant < 0.0f)
			{
				return false;
			}
			time = -b - (float) System.Math.Sqrt(discriminant);
			return true;
		}
	}
}

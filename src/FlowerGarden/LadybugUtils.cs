namespace FlowerGarden
{
	/// <summary>
	/// Places a ladybug on the pot (pot space: the soil at y = 0, the rim at y = 0.05, radius
	/// PotParams.Radius; the camera looks along +z). Outside the pot it sits on the wall below the
	/// rim on the camera's side; on the rim it sits on the far half, seen over the near rim; on
	/// the soil anywhere. It faces a random way, its up axis (+y of its model) along the surface
	/// normal.
	/// </summary>
	public class LadybugUtils
	{
		const float CommonChance = 0.75f;
		const float UncommonChance = 0.2f;
		const float RimHeight = 0.05f;
		const float SoilHeight = 0.0f;
		const float MaxSideAngle = 1.2f;

		public static void SetRandom(ref Ladybug ladybug, ref Random random)
		{
			ladybug.touched = false;

			float typeRoll = random.GetFloat(0.0f, 1.0f);
			if (typeRoll < CommonChance)
			{
				ladybug.type = Ladybug.LadybugType.Common;
			}
			else if (typeRoll < CommonChance + UncommonChance)
			{
				ladybug.type = Ladybug.LadybugType.Uncommon;
			}
			else
			{
				ladybug.type = Ladybug.LadybugType.Rare;
			}

			ladybug.location = (Ladybug.LadybugLocation) random.GetInt(0, (int) Ladybug.LadybugLocation.Count - 1);

			Vec4 pos;
			Vec4 up;
			float angle = random.GetFloat(-MaxSideAngle, MaxSideAngle);
			float sin = (float) System.Math.Sin(angle);
			float cos = (float) System.Math.Cos(angle);
			switch (ladybug.location)
			{
				case Ladybug.LadybugLocation.RimOutside:
					// On the near side of the wall (z < 0), a little below the rim.
					up = new Vec4(sin, 0.0f, -cos, 0.0f);
					pos = up * (PotParams.Radius + 0.003f);
					pos.y = random.GetFloat(RimHeight - 0.05f, RimHeight - 0.02f);
					break;
				case Ladybug.LadybugLocation.RimInside:
					// On top of the rim, on the far half (z > 0).
					up = new Vec4(0.0f, 1.0f, 0.0f, 0.0f);
					pos = new Vec4(sin * (PotParams.Radius - 0.005f), RimHeight, cos * (PotParams.Radius - 0.005f));
					break;
				default:
				{
					up = new Vec4(0.0f, 1.0f, 0.0f, 0.0f);
					Vec2 p = RandomUtils.RandomPointOnDisk(Vec2.Zero, 0.09f, random);
					pos = new Vec4(p.x, SoilHeight, p.y);
					break;
				}
			}

			// Two axes across the surface, then a random heading between them.
			Vec4 t1 = (System.Math.Abs(up.y) > 0.5f) ? new Vec4(1.0f, 0.0f, 0.0f, 0.0f) : new Vec4(0.0f, 1.0f, 0.0f, 0.0f);
			Vec4 t2 = Cross(up, t1);
			float heading = random.GetFloat(0.0f, 6.283184f);
			Vec4 forward = t1 * (float) System.Math.Cos(heading) + t2 * (float) System.Math.Sin(heading);
			Vec4 right = Cross(up, forward);

			Mat4 m = Mat4.Identity;
			m.v0 = new Vec4(right, 0.0f);
			m.v1 = new Vec4(up, 0.0f);
			m.v2 = new Vec4(forward, 0.0f);
			m.v3 = new Vec4(pos, 1.0f);
			ladybug.localToPotTransform = m;
		}

		/// <summary>
		/// Where the ladybug is in world space, given its pot's transform.
		/// </summary>
		public static Vec4 GetLadybugCenterWS(Ladybug ladybug, Mat4 potToWorld)
		{
			Vec4 center = Mat4.Transform(ladybug.localToPotTransform.v3, potToWorld);
			return new Vec4(center, 1.0f);
		}

		static Vec4 Cross(Vec4 a, Vec4 b)
		{
			return new Vec4(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x, 0.0f);
		}
	}
}

namespace FlowerGarden
{
	/// <summary>
	/// One cloud of the noon sky: a square of side m_size centred on m_pos in the sky quad's
	/// plane, drifting to the right at m_speed units per second.
	/// </summary>
	public struct Cloud
	{
		public Vec2 m_pos;
		public float m_size;
		public float m_speed;
	}

	public class CloudUtils
	{
		/// <summary>
		/// Half the width of the sky quad (a quarter of its size of 1); clouds wrap round once
		/// they are wholly past one side.
		/// </summary>
		const float SkyHalfWidth = 0.25f;

		/// <summary>
		/// The band of the sky quad that shows above the ground at the usual camera pitch.
		/// </summary>
		const float MinHeight = -0.35f;
		const float MaxHeight = -0.15f;

		const float MinSize = 0.15f;
		const float MaxSize = 0.25f;
		const float MinSpeed = 0.004f;
		const float MaxSpeed = 0.01f;

		/// <summary>
		/// Adds a cloud at a random place in the sky, with a random size and drift speed.
		/// </summary>
		public static void Add(ref CountedArrayStorage<Cloud> clouds, Random random)
		{
			Cloud cloud = new Cloud();
			Randomize(ref cloud, random);
			cloud.m_pos.x = random.GetFloat(-SkyHalfWidth, SkyHalfWidth);
			clouds.Add(cloud);
		}

		/// <summary>
		/// Drifts every cloud; one that has left the right side comes back in from the left with
		/// a new height, size and speed.
		/// </summary>
		public static void Update(float dt, ref CountedArrayStorage<Cloud> clouds, Random random)
		{
			for (int i = 0; i < clouds.GetCount(); ++i)
			{
				Cloud cloud = clouds[i];
				cloud.m_pos.x += cloud.m_speed * dt;
				if (cloud.m_pos.x - cloud.m_size / 2.0f > SkyHalfWidth)
				{
					Randomize(ref cloud, random);
					cloud.m_pos.x = -SkyHalfWidth - cloud.m_size / 2.0f;
				}
				clouds[i] = cloud;
			}
		}

		static void Randomize(ref Cloud cloud, Random random)
		{
			cloud.m_size = random.GetFloat(MinSize, MaxSize);
			cloud.m_speed = random.GetFloat(MinSpeed, MaxSpeed);
			cloud.m_pos.y = random.GetFloat(MinHeight, MaxHeight);
		}
	}
}

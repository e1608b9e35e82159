using Microsoft.Xna.Framework.Audio;

namespace FlowerGarden
{
	/// <summary>
	/// Water poured over the focused pot: drops appear in a disc above the soil, fall under
	/// gravity and vanish when they reach it. Drops move in world space (the pot stands at the
	/// origin) and are drawn as small quads facing -z, towards the camera. The pouring sound is
	/// a start clip followed by a loop, and an end clip when pouring stops.
	/// </summary>
	public class WaterEffectImpl : WaterEffect
	{
		/// <summary>
		/// As many drops as the screen's drop arrays hold (1400 vertices, 2100 indices).
		/// </summary>
		public const int MaxDrops = 350;

		const float DropsPerSecond = 150.0f;
		const float SourceHeight = 0.32f;
		const float SourceHeightSpread = 0.03f;
		const float SourceRadius = 0.07f;
		const float SoilHeight = 0.0f;
		const float Gravity = -4.0f;
		const float MinStartSpeed = -0.5f;
		const float MaxStartSpeed = -0.3f;
		const float MinDropSize = 0.008f;
		const float MaxDropSize = 0.014f;
		/// <summary>
		/// Drops are drawn this much taller than wide, streaked along their fall.
		/// </summary>
		const float Stretch = 2.0f;
		const float DropAlpha = 0.8f;

		public int m_dropCount;

		Drop[] m_drops = new Drop[MaxDrops];
		bool m_pouring;
		float m_spawnDebt;
		bool m_loopPlaying;
		bool m_soundStarted;

		Random m_random;
		AudioSystem m_audioSystem;
		Resources m_resources;

		public WaterEffectImpl(Random random, AudioSystem audioSystem, Resources resources)
		{
			m_random = random;
			m_audioSystem = audioSystem;
			m_resources = resources;
			m_dropCount = 0;
		}

		public override void Start()
		{
			m_pouring = true;
			m_spawnDebt = 0.0f;
			m_loopPlaying = false;
			m_soundStarted = true;
			AudioSystemUtils.Play(m_resources.m_waterStart, SoundInfo.SoundInfos[(int)SoundId.WaterStart].volume, Vec2.Zero, m_audioSystem);
		}

		public override void Stop(bool immediately)
		{
			m_pouring = false;
			if (m_soundStarted)
			{
				LanvaNor.SoundPlayer.Instance.StopSound(m_resources.m_waterStart);
				LanvaNor.SoundPlayer.Instance.StopSound(m_resources.m_waterLoop);
				if (!immediately)
				{
					AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.WaterEnd], SoundInfo.SoundInfos[(int)SoundId.WaterEnd].volume, Vec2.Zero, m_audioSystem);
				}
				m_soundStarted = false;
				m_loopPlaying = false;
			}
			if (immediately)
			{
				m_dropCount = 0;
			}
		}

		public override void Update(float dt)
		{
			// Once the start clip has finished, the loop carries on for as long as water pours.
			if (m_pouring && !m_loopPlaying && m_resources.m_waterStart.State == SoundState.Stopped)
			{
				m_loopPlaying = true;
				AudioSystemUtils.Play(m_resources.m_waterLoop, SoundInfo.SoundInfos[(int)SoundId.WaterLoop].volume, Vec2.Zero, m_audioSystem);
			}

			// Move the drops and drop those that reached the soil, keeping the rest packed at the
			// front of the array.
			int alive = 0;
			for (int i = 0; i < m_dropCount; ++i)
			{
				Drop drop = m_drops[i];
				drop.m_vel.y += Gravity * dt;
				drop.m_pos += drop.m_vel * dt;
				if (drop.m_pos.y > SoilHeight)
				{
					m_drops[alive++] = drop;
				}
			}
			m_dropCount = alive;

			if (m_pouring)
			{
				m_spawnDebt += DropsPerSecond * dt;
				while (m_spawnDebt >= 1.0f && m_dropCount < MaxDrops)
				{
					m_drops[m_dropCount++] = NewDrop();
					m_spawnDebt -= 1.0f;
				}
				// Drops that found no room are not owed later.
				if (m_spawnDebt > 1.0f)
				{
					m_spawnDebt = 1.0f;
				}
			}
		}

		Drop NewDrop()
		{
			Vec2 ground = RandomUtils.RandomPointOnDisk(Vec2.Zero, SourceRadius, m_random);
			Drop drop = new Drop();
			drop.m_pos = new Vec2(ground.x, SourceHeight + m_random.GetFloat(-SourceHeightSpread, SourceHeightSpread));
			drop.m_z = ground.y;
			drop.m_vel = new Vec2(0.0f, m_random.GetFloat(MinStartSpeed, MaxStartSpeed));
			drop.m_size = m_random.GetFloat(MinDropSize, MaxDropSize);
			return drop;
		}

		/// <summary>
		/// Writes four vertices and six indices (two triangles) per drop, starting at drop slot
		/// start of the arrays; m_dropCount tells how many were written. Drops that do not fit
		/// in the arrays are left out.
		/// </summary>
		public void GetGeometry(DropVertex[] vertices, short[] indices, int start, Resources resources)
		{
			int room = System.Math.Min(vertices.Length / 4, indices.Length / 6) - start;
			int count = System.Math.Min(m_dropCount, room);
			Color color = new Color(1.0f, 1.0f, 1.0f, DropAlpha);

			for (int i = 0; i < count; ++i)
			{
				Drop drop = m_drops[i];
				float hw = drop.m_size / 2.0f;
				float hh = hw * Stretch;
				int v = (start + i) * 4;

				SetVertex(ref vertices[v + 0], drop.m_pos.x - hw, drop.m_pos.y + hh, drop.m_z, 0.0f, 0.0f, color);
				SetVertex(ref vertices[v + 1], drop.m_pos.x + hw, drop.m_pos.y + hh, drop.m_z, 1.0f, 0.0f, color);
				SetVertex(ref vertices[v + 2], drop.m_pos.x - hw, drop.m_pos.y - hh, drop.m_z, 0.0f, 1.0f, color);
				SetVertex(ref vertices[v + 3], drop.m_pos.x + hw, drop.m_pos.y - hh, drop.m_z, 1.0f, 1.0f, color);
				PrimitiveDrawUtils.SetQuadIndices(indices, start + i);
			}
		}

		static void SetVertex(ref DropVertex vertex, float x, float y, float z, float u, float v, Color color)
		{
			vertex.x = x;
			vertex.y = y;
			vertex.z = z;
			vertex.u = u;
			vertex.v = v;
			vertex.color = color;
		}
	}
}

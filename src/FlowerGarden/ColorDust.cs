namespace FlowerGarden
{
	/// <summary>
	/// Color Dust being applied to a pot: every flower's petal colour fades from the colour it had
	/// to one new random colour (the final, fully grown colour of its growth info, the .b of the
	/// colour ranges) over Duration seconds.
	/// </summary>
	public struct ColorDustApplication
	{
		public const float Duration = 2.5f;

		public bool m_active;
		public float m_time;
		public int m_count;
		public Color[] m_startInner;
		public Color[] m_startOuter;
		public Color m_targetInner;
		public Color m_targetOuter;

		/// <summary>
		/// The argument is unused; it only gives the struct a constructor that sets the defaults.
		/// </summary>
		public ColorDustApplication(int parameterless)
		{
			m_active = false;
			m_time = 0.0f;
			m_count = 0;
			m_startInner = new Color[PlantParams.MaxPlantCount];
			m_startOuter = new Color[PlantParams.MaxPlantCount];
			m_targetInner = Color.White;
			m_targetOuter = Color.White;
		}
	}

	public class ColorDustApplicationUtils
	{
		/// <summary>
		/// Picks the new colour, in the same hues a multicolour seed's flowers get when planted,
		/// and starts fading every plant of the group to it. The colour is one for the whole pot,
		/// whatever the seed.
		/// </summary>
		public static void Generate(out ColorDustApplication app, PlantGroup group, Seeds seeds, Random random)
		{
			app = new ColorDustApplication(0);
			PetalGrowthInfo target = new PetalGrowthInfo(0);
			PlantGroupUtils.GenerateMultiColor(ref target, random);
			app.m_targetInner = new Color(target.m_colorInnerR.b, target.m_colorInnerG.b, target.m_colorInnerB.b);
			app.m_targetOuter = new Color(target.m_colorOuterR.b, target.m_colorOuterG.b, target.m_colorOuterB.b);

			app.m_count = System.Math.Min(group.m_count, app.m_startInner.Length);
			for (int i = 0; i < app.m_count; ++i)
			{
				PetalGrowthInfo petal = group.m_growthInfos[i].m_petal;
				app.m_startInner[i] = new Color(petal.m_colorInnerR.b, petal.m_colorInnerG.b, petal.m_colorInnerB.b);
				app.m_startOuter[i] = new Color(petal.m_colorOuterR.b, petal.m_colorOuterG.b, petal.m_colorOuterB.b);
			}
			app.m_time = 0.0f;
			app.m_active = true;
		}

		public static void Update(float dt, PlantGrowthInfo[] growthInfos, ref ColorDustApplication app)
		{
			if (!app.m_active)
			{
				return;
			}
			app.m_time += dt;
			if (app.m_time >= ColorDustApplication.Duration)
			{
				Complete(growthInfos, ref app);
				return;
			}
			SetColors(growthInfos, app, app.m_time / ColorDustApplication.Duration);
		}

		/// <summary>
		/// Gives every flower its new colour at once and ends the application.
		/// </summary>
		public static void Complete(PlantGrowthInfo[] growthInfos, ref ColorDustApplication app)
		{
			if (!app.m_active)
			{
				return;
			}
			SetColors(growthInfos, app, 1.0f);
			app.m_time = ColorDustApplication.Duration;
			app.m_active = false;
		}

		private static void SetColors(PlantGrowthInfo[] growthInfos, ColorDustApplication app, float t)
		{
			for (int i = 0; i < app.m_count; ++i)
			{
				Color inner = Mix(app.m_startInner[i], app.m_targetInner, t);
				Color outer = Mix(app.m_startOuter[i], app.m_targetOuter, t);
				growthInfos[i].m_petal.m_colorInnerR.b = inner.r;
				growthInfos[i].m_petal.m_colorInnerG.b = inner.g;
				growthInfos[i].m_petal.m_colorInnerB.b = inner.b;
				growthInfos[i].m_petal.m_colorOuterR.b = outer.r;
				growthInfos[i].m_petal.m_colorOuterG.b = outer.g;
				growthInfos[i].m_petal.m_colorOuterB.b = outer.b;
			}
		}

		private static Color Mix(Color a, Color b, float t)
		{
			return new Color(Lerp.Do(a.r, b.r, t), Lerp.Do(a.g, b.g, t), Lerp.Do(a.b, b.b, t));
		}
	}

	/// <summary>
	/// The sparkles shown while Color Dust settles on a pot: MaxSparkles twinkling, turning
	/// sparkles of many hues, each living a short while at a random point of a cylinder over the
	/// soil up to the height given at the start, spread over Duration seconds. They are drawn like
	/// the water drops, as quads facing the camera (-z) in the pot's world space.
	/// </summary>
	public struct ColorDustEffect
	{
		public const int MaxSparkles = 256;
		public const float Duration = ColorDustApplication.Duration;
		public const float Radius = 0.09f;
		public const float MinSparkleDuration = 0.4f;
		public const float MaxSparkleDuration = 0.9f;
		public const float MinHalfWidth = 0.006f;
		public const float MaxHalfWidth = 0.014f;

		public bool m_active;
		public float m_time;
		/// <summary>
		/// Sparkles showing at m_time, the ones GetGeometry writes.
		/// </summary>
		public int m_sparkleCount;
		public Sparkle[] m_sparkles;
		public Color[] m_colors;

		public ColorDustEffect(int parameterless)
		{
			m_active = false;
			m_time = 0.0f;
			m_sparkleCount = 0;
			m_sparkles = new Sparkle[MaxSparkles];
			m_colors = new Color[MaxSparkles];
		}
	}

	public class ColorDustEffectUtils
	{
		public static void Start(out ColorDustEffect effect, float height, Random random)
		{
			effect = new ColorDustEffect(0);
			for (int i = 0; i < ColorDustEffect.MaxSparkles; ++i)
			{
				Sparkle sparkle = new Sparkle();
				Vec2 pos = RandomUtils.RandomPointOnDisk(Vec2.Zero, ColorDustEffect.Radius, random);
				sparkle.posX = pos.x;
				sparkle.posY = random.GetFloat(0.0f, height);
				sparkle.posZ = pos.y;
				sparkle.hw = random.GetFloat(ColorDustEffect.MinHalfWidth, ColorDustEffect.MaxHalfWidth);
				sparkle.duration = random.GetFloat(ColorDustEffect.MinSparkleDuration, ColorDustEffect.MaxSparkleDuration);
				sparkle.startTime = random.GetFloat(0.0f, ColorDustEffect.Duration - sparkle.duration);
				sparkle.alpha = 0.0f;
				sparkle.rot = random.GetFloat(0.0f, 6.283184f);
				sparkle.rotVel = random.GetFloat(-6.0f, 6.0f);
				effect.m_sparkles[i] = sparkle;
				effect.m_colors[i] = ColorUtils.HSVToRGB(random.GetFloat(0.0f, 1.0f), 0.5f, 1.0f);
			}
			effect.m_active = true;
		}

		public static void Update(float dt, ref ColorDustEffect effect)
		{
			if (!effect.m_active)
			{
				return;
			}
			effect.m_time += dt;
			if (effect.m_time >= ColorDustEffect.Duration)
			{
				Stop(ref effect);
				return;
			}

			int count = 0;
			for (int i = 0; i < ColorDustEffect.MaxSparkles; ++i)
			{
				Sparkle sparkle = effect.m_sparkles[i];
				float t = (effect.m_time - sparkle.startTime) / sparkle.duration;
				if (t < 0.0f || t > 1.0f)
				{
					sparkle.alpha = 0.0f;
				}
				else
				{
					// Fades in and out over the sparkle's life: sin(pi t).
					sparkle.alpha = (float) System.Math.Sin(t * PureMath.PI);
					sparkle.rot += sparkle.rotVel * dt;
					++count;
				}
				effect.m_sparkles[i] = sparkle;
			}
			effect.m_sparkleCount = count;
		}

		public static void Stop(ref ColorDustEffect effect)
		{
			effect.m_active = false;
			effect.m_sparkleCount = 0;
		}

		/// <summary>
		/// Writes four vertices and six indices (two triangles) for each sparkle showing, from
		/// sparkle slot start of the arrays; as many as m_sparkleCount, less any that do not fit.
		/// Colours are premultiplied by the sparkle's alpha, as the sparkles are drawn additively.
		/// </summary>
		public static void GetGeometry(SparkleVertex[] vertices, short[] indices, int start, ColorDustEffect effect, Resources resources)
		{
			if (!effect.m_active)
			{
				return;
			}
			int room = System.Math.Min(vertices.Length / 4, indices.Length / 6) - start;
			int written = 0;
			for (int i = 0; i < ColorDustEffect.MaxSparkles && written < room; ++i)
			{
				Sparkle sparkle = effect.m_sparkles[i];
				float t = (effect.m_time - sparkle.startTime) / sparkle.duration;
				if (t < 0.0f || t > 1.0f)
				{
					continue;
				}
				Color c = effect.m_colors[i];
				Color color = new Color(c.r * sparkle.alpha, c.g * sparkle.alpha, c.b * sparkle.alpha, sparkle.alpha);

				float cos = (float) System.Math.Cos(sparkle.rot) * sparkle.hw;
				float sin = (float) System.Math.Sin(sparkle.rot) * sparkle.hw;
				int v = (start + written) * 4;
				// Corners (-1, 1), (1, 1), (-1, -1), (1, -1) turned by rot.
				SetVertex(ref vertices[v + 0], sparkle, -cos - sin, -sin + cos, 0.0f, 0.0f, color);
				SetVertex(ref vertices[v + 1], sparkle, cos - sin, sin + cos, 1.0f, 0.0f, color);
				SetVertex(ref vertices[v + 2], sparkle, -cos + sin, -sin - cos, 0.0f, 1.0f, color);
				SetVertex(ref vertices[v + 3], sparkle, cos + sin, sin - cos, 1.0f, 1.0f, color);
				PrimitiveDrawUtils.SetQuadIndices(indices, start + written);
				++written;
			}
		}

		private static void SetVertex(ref SparkleVertex vertex, Sparkle sparkle, float dx, float dy, float u, float v, Color color)
		{
			vertex.x = sparkle.posX + dx;
			vertex.y = sparkle.posY + dy;
			vertex.z = sparkle.posZ;
			vertex.u = u;
			vertex.v = v;
			vertex.color = color;
		}
	}
}

/*
 * Holds the saved state of one pot of plants and the static rules that create, grow, water and
 * score it. PlantGroup keeps fixed-size arrays of per-plant growth targets and current shapes, of
 * which only the first m_count entries are live, plus one WaterInfo record. Write and Read stream
 * every field in one fixed order. PlantGroupUtils.Create fills a fresh group by calling AddPlant
 * once per plant, which randomizes a copy of the seed's growth data and picks a spread-out
 * position, then runs Grow so the shapes match the starting age. Later, UpdateWater derives the
 * water level from the last watering baseline and the elapsed day and night time, and SetAge
 * advances the age and awards points once, when the first plant finishes.
 */
using System;
using System.IO;

namespace FlowerGarden
{
	public struct WaterInfo : IReadFromStream, IWriteToStream
	{
		/// <summary>
		/// Water level as last derived; UpdateWater recomputes it from m_lastWateringLevel each
		/// call rather than decrementing it.
		/// </summary>
		public float m_current;
		public float m_dryLevel;
		public float m_overwaterLevel;
		/// <summary>
		/// Negative (down to -1) by how far the water fell below m_dryLevel, positive (up to 1) by
		/// how far it rose above m_overwaterLevel, zero otherwise; see UpdateWater.
		/// </summary>
		public float m_waterState;
		/// <summary>
		/// Level at m_lastWateringTime, the baseline from which drying is subtracted.
		/// </summary>
		public float m_lastWateringLevel;
		public bool m_beingWatered;
		public float m_extraGloss;
		public float m_extraGroundWater;

		/// <summary>
		/// Absolute times in seconds; UpdateWater divides their differences by 3600 to get hours.
		/// </summary>
		public double m_lastWateringTime;
		public double m_timeLastDry;
		public double m_timeLastOverwater;

		/// <summary>
		/// The int argument is ignored and only selects this constructor, because
		/// default(WaterInfo) would leave both thresholds at zero.
		/// </summary>
		public WaterInfo(int parameterless)
		{
			m_current = 0.0f;
			m_dryLevel = 1.0f;
			m_overwaterLevel = 9.0f;
			m_waterState = 0.0f;
			m_lastWateringLevel = 0.0f;
			m_beingWatered = false;
			m_extraGloss = 0.0f;
			m_extraGroundWater = 0.0f;
			m_lastWateringTime = 0.0;
			m_timeLastDry = 0.0;
			m_timeLastOverwater = 0.0;
		}

		/// <summary>
		/// The field order here is the stream format and must match Read exactly, so adding a field
		/// means changing both methods.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_current);
			writer.Write(m_dryLevel);
			writer.Write(m_overwaterLevel);
			writer.Write(m_waterState);
			writer.Write(m_lastWateringLevel);
			writer.Write(m_beingWatered);
			writer.Write(m_extraGloss);
			writer.Write(m_extraGroundWater);
			writer.Write(m_lastWateringTime);
			writer.Write(m_timeLastDry);
			writer.Write(m_timeLastOverwater);
		}

		public void Read(BinaryReader reader)
		{
			m_current = reader.ReadSingle();
			m_dryLevel = reader.ReadSingle();
			m_overwaterLevel = reader.ReadSingle();
			m_waterState = reader.ReadSingle();
			m_lastWateringLevel = reader.ReadSingle();
			m_beingWatered = reader.ReadBoolean();
			m_extraGloss = reader.ReadSingle();
			m_extraGroundWater = reader.ReadSingle();
			m_lastWateringTime = reader.ReadDouble();
			m_timeLastDry = reader.ReadDouble();
			m_timeLastOverwater = reader.ReadDouble();
		}
	}

	public class PlantGroup : IWriteToStream
	{
		public const uint PlantGroupVersion = 6;

		public bool m_active;

		/// <summary>
		/// Number of live entries at the front of both arrays. AddPlant writes at this index, so it
		/// must stay below PlantParams.MaxPlantCount.
		/// </summary>
		public int m_count;
		/// <summary>
		/// Parallel arrays indexed by plant slot: the growth entry holds the randomized targets,
		/// and the plant entry holds the current grown shape and position.
		/// </summary>
		public PlantGrowthInfo[] m_growthInfos = new PlantGrowthInfo[PlantParams.MaxPlantCount];
		public PlantInfo[] m_plantInfos = new PlantInfo[PlantParams.MaxPlantCount];

		/// <summary>
		/// Same units as the growth and germination times; Grow evaluates every plant at this
		/// single age.
		/// </summary>
		public float m_age;
		public float m_yRotation;

		/// <summary>
		/// The constructor leaves this at default(WaterInfo); Create fills it from the seed.
		/// </summary>
		public WaterInfo m_water;
		public bool m_enabled;
		/// <summary>
		/// SetAge sets this when the earliest plant finishes, not the last one, and it guards the
		/// one-time award.
		/// </summary>
		public bool m_fullyGrown;
		public int m_fertilizerUseCount;
		/// <summary>
		/// Counts every plant ever added or replaced, so it can exceed m_count.
		/// </summary>
		public int m_flowerGrownCount;

		public double m_creationTime;

		public int m_colorDustCount;

		public static uint PlantGroupDataType = MakeFourCc.Do('f', 'g', 'p', 'g');

		/// <summary>
		/// Every slot is initialized, even beyond m_count, because Write and Read stream all
		/// MaxPlantCount slots.
		/// </summary>
		public PlantGroup()
		{
			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_growthInfos[i] = new PlantGrowthInfo(0);
				m_plantInfos[i] = new PlantInfo(0);
			}
		}

		/// <summary>
		/// Writes all MaxPlantCount slots whatever m_count is, so each record has a fixed size;
		/// Read mirrors this order.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_active);

			writer.Write(m_count);
			writer.Write(m_age);
			writer.Write(m_yRotation);

			m_water.Write(writer);

			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_growthInfos[i].Write(writer);
			}

			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_plantInfos[i].Write(writer);
			}

			writer.Write(m_enabled);
			writer.Write(m_fullyGrown);
			writer.Write(m_fertilizerUseCount);
			writer.Write(m_flowerGrownCount);
			writer.Write(m_creationTime);
			writer.Write(m_colorDustCount);
		}

		public void Read(BinaryReader reader)
		{
			m_active = reader.ReadBoolean();

			m_count = reader.ReadInt32();
			m_age = reader.ReadSingle();
			m_yRotation = reader.ReadSingle();

			m_water.Read(reader);

			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_growthInfos[i].Read(reader);
			}

			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_plantInfos[i].Read(reader);
			}

			m_enabled = reader.ReadBoolean();
			m_fullyGrown = reader.ReadBoolean();
			m_fertilizerUseCount = reader.ReadInt32();
			m_flowerGrownCount = reader.ReadInt32();
			m_creationTime = reader.ReadDouble();
			m_colorDustCount = reader.ReadInt32();
		}
	}

	public class PlantGroupUtils
	{
		/// <summary>
		/// Each garden owns a block of 12 consecutive pots (see GetGardenForPot); the 4 gardens
		/// hold the garden's 48 pots.
		/// </summary>
		public const int MaxPlantGroupCountPerGarden = 12;
		public const int MaxPlantGroupCount = MaxPlantGroupCountPerGarden * (int)GardenId.NumGardens;

		/// <summary>
		/// Picks the plant count from the seed using the same random source, then delegates.
		/// </summary>
		public static void Create(ref PlantGroup group, ref Seed seed, float age, Random random, double currentTime)
		{
			int count = SeedUtils.GetPlantCount(seed, random);
			Create(ref group, count, ref seed, age, random, currentTime);
		}

		public static void Create(ref PlantGroup group, int plantCount, ref Seed seed, float age, Random random, double currentTime)
		{
			// Replaces whatever the caller's reference held with a fresh group.
			group = new PlantGroup();

			group.m_active = true;
			group.m_enabled = true;
			for (int i = 0; i < plantCount; i++)
			{
				AddPlant(group, seed, random);
			}

			// WaterInfo is a struct, so this is a copy: it is edited and stored back a few lines
			// down, while the two later lines write through the field directly.
			var water = group.m_water;
			water.m_dryLevel = seed.m_growth.m_dryLevel;
			water.m_overwaterLevel = seed.m_growth.m_overwaterLevel;
			// Starts half a unit above the dry threshold so a new pot is not dry; a dry level of
			// 1.0 gives 1.5.
			water.m_current = (water.m_dryLevel + 0.5f);
			water.m_waterState = 0.0f;
			water.m_lastWateringTime = currentTime;
			water.m_lastWateringLevel = water.m_current;
			group.m_water = water;
			group.m_age = age;
			group.m_yRotation = 0.0f;
			group.m_creationTime = currentTime;
			group.m_water.m_timeLastDry = currentTime;
			group.m_water.m_timeLastOverwater = currentTime;

			// Brings the plant shapes up to the initial age before they are used.
			Grow(ref group);
		}

		public static void AddPlant(PlantGroup group, Seed seed, Random random)
		{
			// Candidate positions lie in a square of half-width 0.096 around the pot centre.
			Vec2 pos = GetPositionForNewPlant(0.096f, group, random);
			AddPlant(group, pos, seed, random);
		}

		public static void AddPlant(PlantGroup group, Vec2 pos, Seed seed, Random random)
		{
			AddPlant(ref group, pos, seed, random, true);
		}

		/// <summary>
		/// There is no bounds check, so m_count must be below PlantParams.MaxPlantCount or the
		/// array index throws. Both arrays are filled at the same index before m_count advances.
		/// </summary>
		public static void AddPlant(ref PlantGroup group, Vec2 pos, Seed seed, Random random, bool randomVariation)
		{
			CreateNewGrowth(ref group.m_growthInfos[group.m_count], ref seed, random, randomVariation);
			CreateNewPlant(ref group.m_plantInfos[group.m_count], seed, random, pos);

			++group.m_count;
			++group.m_flowerGrownCount;
		}

		/// <summary>
		/// Reuses the slot at index in place, so m_count is unchanged.
		/// </summary>
		public static void ReplacePlant(int index, ref PlantGroup group, ref Seed seed, Random random)
		{
			var growth = group.m_growthInfos[index];
			CreateNewGrowth(ref growth, ref seed, random, true);
			// Germination is offset by the group's current age, so the replacement starts growing
			// from now instead of appearing already grown.
			growth.m_germinationTime += group.m_age;

			group.m_growthInfos[index] = growth;


			// The spacing search still sees the old plant at this index, because its position is
			// overwritten only afterwards.
			Vec2 pos = GetPositionForNewPlant(0.096f, group, random);
			CreateNewPlant(ref group.m_plantInfos[index], seed, random, pos);
			++group.m_flowerGrownCount;
		}

		/// <summary>
		/// Starts from the seed's growth values; with randomVariation false the copy is left
		/// unchanged.
		/// </summary>
		public static void CreateNewGrowth(ref PlantGrowthInfo growth, ref Seed seed, Random random, bool randomVariation)
		{
			growth = seed.m_growth;

			if (randomVariation == true)
			{
				// The germination delay is drawn anywhere from zero up to the seed's value.
				growth.m_germinationTime = random.GetFloat(0.0f, growth.m_germinationTime);
				PlusMinusPercent(ref growth.m_growthTime, 0.2f, random);

				PlusMinusPercent(ref growth.m_flowerScale, 0.3f, random);

				// Only the .b end of each range, the value reached at full growth in CubicInterp,
				// is varied; the color ends are clamped to 0..1.
				PlusMinusPercent(ref growth.m_stem.m_radius.b, 0.1f, random);
				PlusMinusPercent(ref growth.m_stem.m_length.b, 0.15f, random);
				PlusMinusPercent(ref growth.m_stem.m_colorR.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_stem.m_colorG.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_stem.m_colorB.b, 0.05f, random, 0.0f, 1.0f);

				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_width.b, 0.1f, random);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_length.b, 0.1f, random);

				// Seeds whose petal target colors are all zero get a freshly generated color
				// instead of a jittered black.
				if (IsMultiColorSeed(growth.m_petal) == false)
				{
					PlusMinusPercent(ref growth.m_petal.m_colorInnerR.b, 0.05f, random, 0.0f, 1.0f);
					PlusMinusPercent(ref growth.m_petal.m_colorInnerG.b, 0.05f, random, 0.0f, 1.0f);
					PlusMinusPercent(ref growth.m_petal.m_colorInnerB.b, 0.05f, random, 0.0f, 1.0f);
					PlusMinusPercent(ref growth.m_petal.m_colorOuterR.b, 0.05f, random, 0.0f, 1.0f);
					PlusMinusPercent(ref growth.m_petal.m_colorOuterG.b, 0.05f, random, 0.0f, 1.0f);
					PlusMinusPercent(ref growth.m_petal.m_colorOuterB.b, 0.05f, random, 0.0f, 1.0f);
				}
				else
				{
					GenerateMultiColor(ref growth.m_petal, random);
				}

				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorInnerR.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorInnerG.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorInnerB.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorOuterR.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorOuterG.b, 0.05f, random, 0.0f, 1.0f);
				PlusMinusPercent(ref growth.m_foliage.m_leaf.m_colorOuterB.b, 0.05f, random, 0.0f, 1.0f);
				
				// A wider watering tolerance lengthens growth: a dry level of 1 and an overwater
				// level of 9 add (9 - 1) * 4.2 = 33.6.
				growth.m_growthTime += ((growth.m_overwaterLevel - growth.m_dryLevel) * 3.0f * 1.4f);
			}
		}

		public static void CreateNewPlant(ref PlantInfo info, Seed seed, Random random, Vec2 pos)
		{
			// Copies the seed's template shape, then overrides the seed id, the position and a
			// random spin between 0 and about 2π.
			info.Copy(seed.m_info);
			info.m_active = true;
			info.m_seedIndex = seed.m_id;
			// The position lies on the ground plane: x and z come from pos, and y is zero.
			info.m_pos = new Vec4(pos.x, 0.0f, pos.y, 1.0f);
			info.m_yRotation = random.GetFloat(0.0f, 6.283184f);

			PlusMinusPercent(ref info.m_stemInfo.m_springFactor, 0.05f, random);
			// Spring dampening is clamped to 0..0.99 after the jitter.
			PlusMinusPercent(ref info.m_stemInfo.m_springDampening, 0.05f, random, 0.0f, 0.99f);
		}

		/// <summary>
		/// Scales n by a random factor of 1 ± percent; 10 with 0.2 lands between 8 and 12.
		/// </summary>
		public static void PlusMinusPercent(ref float n, float percent, Random random)
		{
			float change = random.GetFloat(-percent, percent);
			n = n * (1.0f + change);
		}

		public static void PlusMinusPercent(ref float n, float percent, Random random, float min, float max)
		{
			float change = 1.0f + random.GetFloat(-percent, percent);
			n = Clamp.Do(min, max, n * change);
		}

		/// <summary>
		/// Only scales upward: 0.9 with 0.2 lands between 0.9 and 1.08, then clamps to 1.
		/// </summary>
		public static float PlusPercent(float n, float percent, Random random, float min, float max)
		{
			float change = 1.0f + random.GetFloat(0.0f, percent);
			return Clamp.Do(min, max, n * change);
		}

		/// <summary>
		/// All six petal color targets being exactly zero marks a multi-color seed.
		/// </summary>
		public static bool IsMultiColorSeed(PetalGrowthInfo info)
		{
			return info.m_colorInnerR.b == 0 && info.m_colorInnerG.b == 0 && info.m_colorInnerB.b == 0 &&
					info.m_colorOuterR.b == 0 && info.m_colorOuterG.b == 0 && info.m_colorOuterB.b == 0;
		}

		/// <summary>
		/// h starts below 0.72, and values above 0.1933 are shifted up by 0.4733. So h ends in [0,
		/// 0.1933] or above 0.6666, skipping the band in between. The outer color is the inner
		/// color brightened by up to 20 percent per channel.
		/// </summary>
		public static void GenerateMultiColor(ref PetalGrowthInfo info, Random random)
		{
			float h = random.GetFloat(0.0f, 0.72f);
			h = h > 0.1933f ? 0.4733f + h : h;
			float s = random.GetFloat(0.8f, 1.0f);
			float v = random.GetFloat(0.7f, 0.9f);

			Color hsvToRGB = ColorUtils.HSVToRGB(h, s, v);
			info.m_colorInnerR.b = hsvToRGB.r;
			info.m_colorInnerG.b = hsvToRGB.g;
			info.m_colorInnerB.b = hsvToRGB.b;

			info.m_colorOuterR.b = PlusPercent(info.m_colorInnerR.b, 0.2f, random, 0.0f, 1.0f);
			info.m_colorOuterG.b = PlusPercent(info.m_colorInnerG.b, 0.2f, random, 0.0f, 1.0f);
			info.m_colorOuterB.b = PlusPercent(info.m_colorInnerB.b, 0.2f, random, 0.0f, 1.0f);
		}

		/// <summary>
		/// Latest finish time (growth plus germination) among the live plants; 0 for an empty
		/// group.
		/// </summary>
		public static float GetAgeForFullyGrown(PlantGroup group)
		{
			float age = 0.0f;
			for (int i = 0; i < group.m_count; i++)
			{
				var plant = group.m_growthInfos[i];
				age = Math.Max(age, plant.m_growthTime + plant.m_germinationTime);
			}

			return age;
		}

		/// <summary>
		/// Earliest finish time among the live plants; with no plants it stays at the 10000
		/// starting value.
		/// </summary>
		public static float GetAgeForFirstGrown(PlantGroup group)
		{
			float age = 10000.0f;
			for (int i = 0; i < group.m_count; i++)
			{
				var plant = group.m_growthInfos[i];
				age = Math.Min(age, plant.m_growthTime + plant.m_germinationTime);
			}

			return age;
		}

		/// <summary>
		/// Progress toward the first plant finishing: age 6 with a first finish at 12 gives 0.5.
		/// Once m_fullyGrown is set it reports 1.
		/// </summary>
		public static float GetGrowthPercentage(PlantGroup group)
		{
			if (group.m_fullyGrown)
			{
				return 1.0f;
			}

			float age = GetAgeForFirstGrown(group);
			return Clamp.Do(0.0f, 1.0f, group.m_age / age);
		}

		public static bool IsDry(PlantGroup group)
		{
			return group.m_water.m_current < group.m_water.m_dryLevel;
		}

		/// <summary>
		/// Garden-dependent multiplier on drying, passed on as dryFactor; any other garden id gets
		/// 1.
		/// </summary>
		public static float GetDryFactorForPotIndex(int potIndex)
		{
			var garden = GetGardenForPot(potIndex);
			switch (garden)
			{
				case GardenId.Greenhouse:
					return 2.0f;
				case GardenId.Secret:
					return 0.667f;
				case GardenId.Backyard:
				default:
					return 1.0f;
			}
		}

		public static float GetGrowthFactorForPotIndex(int potIndex)
		{
			var garden = GetGardenForPot(potIndex);
			switch(garden)
			{
				case GardenId.Secret:
					return 1.5f;
				case GardenId.Backyard:
				case GardenId.Greenhouse:
				default:
					return 1.0f;
			}
		}

		/// <summary>
		/// The dry deficit clamped to -1..0, plus any extra ground water. Water at 0.4 with a dry
		/// level of 1 gives -0.6; water at or above the dry level gives 0.
		/// </summary>
		public static float GetGroundWater(PlantGroup group)
		{
			float water = Clamp.Do(-1.0f, 0.0f, group.m_water.m_current - group.m_water.m_dryLevel);

			return water + group.m_water.m_extraGroundWater;
		}

		/// <summary>
		/// Integer division by 12: pots 0-11 map to garden 0, pots 12-23 to garden 1, and so on.
		/// </summary>
		public static GardenId GetGardenForPot(int potIndex)
		{
			int index = potIndex / MaxPlantGroupCountPerGarden;
			return (GardenId)index;
		}

		/// <summary>
		/// Re-evaluates each live plant's shape from the group age; call it after changing m_age.
		/// </summary>
		public static void Grow(ref PlantGroup group)
		{
			for (int i = 0; i < group.m_count; ++i)
			{
				PlantGrower.Grow(group.m_age, ref group.m_plantInfos[i], group.m_growthInfos[i]);
			}
		}

		/// <summary>
		/// Counts only active plants among the first m_count slots, so the result can be lower than
		/// m_count.
		/// </summary>
		public static int GetPlantCount(PlantGroup group)
		{
			int count = 0;
			for (int i = 0; i < group.m_count; ++i)
			{
				if (group.m_plantInfos[i].m_active == true)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Tries 5 random points in the square and keeps the one farthest from its nearest existing
		/// plant. With no plants every candidate scores 1000, so the first one wins; if no
		/// candidate scores above 0, the origin is returned.
		/// </summary>
		public static Vec2 GetPositionForNewPlant(float radius, PlantGroup group, Random random)
		{
			Vec2 result = new Vec2(0.0f, 0.0f);

			float maxDist = 0.0f;

			const int MaxTries = 5;

			for (int i = 0; i < MaxTries; ++i)
			{
				Vec2 pos = new Vec2(random.GetFloat(-radius, radius), random.GetFloat(-radius, radius));
				float minDist = 1000.0f;
				for (int j = 0; j < group.m_count; ++j)
				{
					float dist = Vec4.Length(group.m_plantInfos[j].m_pos - new Vec4(pos.x, 0.0f, pos.y));
					minDist = Math.Min(dist, minDist);
				}

				if (minDist > maxDist)
				{
					maxDist = minDist;
					result = pos;
				}
			}

			return result;
		}

		/// <summary>
		/// The award happens once: after m_fullyGrown is set, later calls only store the age. The
		/// trigger is the earliest plant finishing, and the stats and points use the seed of slot
		/// 0.
		/// </summary>
		public static void SetAge(float age, ref PlantGroup group, ref GameState gameState, Seeds seeds, AchievementProcessor achievementProcessor)
		{
			group.m_age = age;

			if (group.m_fullyGrown == true)
			{
				return;
			}

			float ageForFirstGrown = GetAgeForFirstGrown(group);
			if (group.m_age >= ageForFirstGrown)
			{
				// first plant is fully grown

				int seedId = group.m_plantInfos[0].m_seedIndex;
				++gameState.m_stats.m_potsGrownCount[seedId];

				int greenThumbPoint = GetGreenThumbPointsForGroup(seeds.m_seeds[seedId]);
				GameStateUtils.AwardGreenThumbPoints(ref gameState, greenThumbPoint);

				AchievementProcessorUtils.ReportScoreGreenThumbPoints(achievementProcessor, gameState);
				AchievementProcessorUtils.ReportScorePotsGrown(achievementProcessor, gameState);

				AchievementInfoUtils.CheckForNewCompletedAchievementsAfterPotGrown(achievementProcessor, group, TimeUtils.GetAbsoluteTime());

				group.m_fullyGrown = true;
			}
		}

		/// <summary>
		/// Walks forward through alternating day and night stretches, draining the remaining
		/// surplus at that stretch's rate, until a stretch would empty it; then it adds only the
		/// needed part of that stretch. The surplus is divided by dryFactor, so a factor of 2
		/// halves the time. Returns 0 when the water is already at or below the dry level.
		/// </summary>
		public static float GetSecondsUntilDry(PlantGroup group, double currentTime, float dryFactor)
		{
			var water = group.m_water;

			float waterUntilDry = (water.m_current - water.m_dryLevel) / dryFactor;
			if(waterUntilDry <= 0.0f)
			{
				return 0.0f;
			}

			double testCurrentTime = currentTime;

			float secondsUntilDry = 0.0f;
			bool isDay = DateUtils.IsDay(currentTime);
			while (true)
			{
				float dryRatePerSecond = isDay ? 9.259259e-05f : 4.6296296e-05f;
				float secondsUntilDayNightTransition = isDay ? DateUtils.GetSecondsUntilNightStart(testCurrentTime) : DateUtils.GetSecondsUntilDayStart(testCurrentTime);

				// A non-positive stretch would never advance time, so the loop stops and returns
				// what has accumulated.
				if (secondsUntilDayNightTransition <= 0.0f)
				{
					break;
				}

				float waterUntilDayNightTs = secondsUntilDayNightTransition * dryRatePerSecond;

				bool dryBeforeDayNight = waterUntilDry - waterUntilDayNightTs <= 0.0f;

				if (dryBeforeDayNight == false)
				{
					waterUntilDry -= waterUntilDayNightTs;
					secondsUntilDry += secondsUntilDayNightTransition;
					testCurrentTime += secondsUntilDayNightTransition;
					isDay = !isDay;
				}
				else
				{
					secondsUntilDry += waterUntilDry / dryRatePerSecond;
					break;
				}
			}

			return secondsUntilDry;
		}

		/// <summary>
		/// Creates its own unseeded Random. Any plant whose position length exceeds 0.102 is moved
		/// to a new spot found within that radius.
		/// </summary>
		public static void FixUpFlowerPositions(PlantGroup group)
		{
			Random random = new Random();

			float maxRadius = 0.102f;
			for (int i = 0; i < group.m_count; ++i)
			{
				PlantInfo info = group.m_plantInfos[i];

				float distFromCenter = Vec4.Length(info.m_pos);
				if (distFromCenter > maxRadius)
				{
					Vec2 newPos = GetPositionForNewPlant(maxRadius, group, random);
					group.m_plantInfos[i].m_pos = new Vec4(newPos.x, 0.0f, newPos.y, 1.0f);
				}
			}
		}

		/// <summary>
		/// Inactive groups are skipped. The level is recomputed from the baseline on each call, not
		/// decremented, so repeated calls with the same time give the same level.
		/// </summary>
		public static void UpdateWater(PlantGroup group, double currentTime, float dryFactor)
		{
			if (group.m_active == false)
			{
				return;
			}

			var water = group.m_water;

			// time passed in hours since watered
			double hoursSinceWatering = (currentTime - water.m_lastWateringTime) / 3600.0;

			// when hoursSinceWatering is less than zero something is off
			if ((water.m_lastWateringTime < 0.0001f) || (hoursSinceWatering < 0.0) || (water.m_beingWatered == true))
			{
				water.m_lastWateringTime = currentTime;
				water.m_lastWateringLevel = water.m_current;
				group.m_water = water;

				return;
			}

			// determine how much water should have dried since last watering

			float waterDried = GetAmountOfWaterDried(water, currentTime, dryFactor);

			// Never below zero.
			water.m_current = Math.Max(water.m_lastWateringLevel - waterDried, 0.0f);

			if (water.m_current < water.m_dryLevel)
			{
				// The deficit is capped at -1: water at 0.3 with a dry level of 1 gives -0.7, and
				// water at 0 with a dry level of 1.5 gives -1.
				water.m_waterState = Math.Max(water.m_current - water.m_dryLevel, -1.0f);
				water.m_timeLastDry = currentTime;
			}
			else if (water.m_waterState > 0.0f)
			{
				// Reached only when the state is already positive: it tracks the excess capped at
				// 1, or drops to zero once the water is at or below the overwater level.
				if (water.m_current > water.m_overwaterLevel)
				{
					water.m_waterState = Math.Min(water.m_current - water.m_overwaterLevel, 1.0f);
				}
				else
				{
					water.m_waterState = 0.0f;
				}
			}

			group.m_water = water;
		}

		/// <summary>
		/// dayDelta and nightDelta split the time since the last watering. Each is weighted by its
		/// per-hour rate from PlantParams, and the sum is scaled by dryFactor.
		/// </summary>
		static float GetAmountOfWaterDried(WaterInfo water, double currentTime, float dryFactor)
		{
			float dayDelta;
			float nightDelta;

			DateUtils.GetDayAndNightTimeDifference(out dayDelta, out nightDelta, water.m_lastWateringTime, currentTime);

			return dryFactor * ((PlantParams.DayDryingRatePerHour * dayDelta) + (PlantParams.NightDryingRatePerHour * nightDelta));
		}

		/// <summary>
		/// Pulls any timestamp that lies in the future back to now, except a future creation time,
		/// which is set 604800 seconds before now.
		/// </summary>
		public static void FixUpTimes(ref PlantGroup group)
		{
			var currentTime = TimeUtils.GetAbsoluteTime();

			if (group.m_creationTime > currentTime)
			{
				group.m_creationTime = currentTime - 604800.0;
			}
			if (group.m_water.m_lastWateringTime > currentTime)
			{
				group.m_water.m_lastWateringTime = currentTime;
			}

			if (group.m_water.m_timeLastDry > currentTime)
			{
				group.m_water.m_timeLastDry = currentTime;
			}

			if (group.m_water.m_timeLastOverwater > currentTime)
			{
				group.m_water.m_timeLastOverwater = currentTime;
			}
		}

		/// <summary>
		/// Points scale with the seed's unvaried total time by 0.6 below 12, 0.8 below 48 and 1
		/// otherwise, then truncate: 10 gives 6, 24 gives 19, and 60 gives 60.
		/// </summary>
		public static int GetGreenThumbPointsForGroup(Seed seed)
		{
			float totalPlantAge = seed.m_growth.m_growthTime + seed.m_growth.m_germinationTime;

			// divide into three categories
			const float MaxHours12 = 12.0f;
			if (totalPlantAge < MaxHours12)
			{
				return (int)(totalPlantAge * 0.6f);
			}

			const float MaxHours48 = 48.0f;
			if (totalPlantAge < MaxHours48)
			{
				return (int)(totalPlantAge * 0.8f);
			}

			return (int)(totalPlantAge * 1.0f);
		}
	}
}

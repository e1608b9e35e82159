namespace FlowerGarden
{
	/// <summary>
	/// One achievement: its rule (type and the parameters that type reads, see AchievementType and
	/// AchievementInfoUtils), its Game Center id, which also keys its "_title" and "_desc" strings
	/// in the Achievements string table, and its points.
	/// </summary>
	public struct AchievementInfo
	{
		public string gameCenterId;
		public AchievementType type;
		public int points;
		/// <summary>
		/// Hidden achievements are listed only once completed.
		/// </summary>
		public bool hidden;
		public AchievementPlantState plantState;
		/// <summary>
		/// Seed group index, for UnlockAllSeedsInGroup.
		/// </summary>
		public int group;
		/// <summary>
		/// Seed indices (below 128) and the counts the rules compare with them; a count of 0
		/// leaves its seed out of a pattern.
		/// </summary>
		public int seedIndexA, seedIndexB, seedIndexC, seedIndexD;
		public int countA, countB, countC, countD;
		/// <summary>
		/// Seconds, or local hours for PotGrownBetweenTimes ([timeA, timeB)).
		/// </summary>
		public float timeA, timeB;

		public AchievementInfo(string id, AchievementType type, int points, bool hidden)
		{
			gameCenterId = id;
			this.type = type;
			this.points = points;
			this.hidden = hidden;
			plantState = AchievementPlantState.Any;
			group = 0;
			seedIndexA = seedIndexB = seedIndexC = seedIndexD = 0;
			countA = countB = countC = countD = 0;
			timeA = timeB = 0;
		}
	}

	/// <summary>
	/// The game's achievements, indexed as AchievementsState.m_completed is (so at most
	/// FGParams.MaxAchievementCount of them).
	/// </summary>
	public class AchievementTable
	{
		public int m_count;
		public AchievementInfo[] m_infos;

		private const float Day = 86400.0f;

		/// <summary>
		/// The argument is unused; it only gives the constructor a parameter, as the game's other
		/// tables have.
		/// </summary>
		public AchievementTable(int parameterless)
		{
			m_infos = new AchievementInfo[FGParams.MaxAchievementCount];
			m_count = 0;

			AddCount("sendbouquet1", AchievementType.SendBouquetCount, 10, 1);
			AddCount("sendbouquet10", AchievementType.SendBouquetCount, 20, 10);
			AddCount("sendbouquet50", AchievementType.SendBouquetCount, 50, 50);
			AddCount("growpots5", AchievementType.GrownPotsCount, 10, 5);
			AddCount("growpots25", AchievementType.GrownPotsCount, 25, 25);
			AddCount("growpots100", AchievementType.GrownPotsCount, 50, 100);

			AchievementInfo info = new AchievementInfo("commonseeds", AchievementType.UnlockAllSeedsInGroup, 30, false);
			info.group = 0;
			Add(info);

			AddState("fullgardens", AchievementType.GardenWithState, 40, false, AchievementPlantState.Full);
			AddState("fullgardens4", AchievementType.GardenWithState, 50, false, AchievementPlantState.Full4);
			AddState("drygarden", AchievementType.GardenWithState, 10, true, AchievementPlantState.Dry);
			AddState("soggygarden", AchievementType.GardenWithState, 10, true, AchievementPlantState.Overwater);

			// Every pot of one garden grown with daisies (seed 2).
			info = new AchievementInfo("daisygarden", AchievementType.PlantGardenPattern, 20, false);
			info.seedIndexA = 2;
			info.countA = FlowerGardenUtils.MaxPlantGroups;
			Add(info);

			// The greenhouse half sweet peas (seed 13), half seed 0.
			info = new AchievementInfo("greenhousepattern", AchievementType.PlantGardenPatternGreenhouse, 30, false);
			info.seedIndexA = 13;
			info.countA = FlowerGardenUtils.MaxPlantGroups / 2;
			info.seedIndexB = 0;
			info.countB = FlowerGardenUtils.MaxPlantGroups / 2;
			Add(info);

			// The secret garden filled with daisies.
			info = new AchievementInfo("secretpattern", AchievementType.PlantGardenPatternSecret, 30, true);
			info.seedIndexA = 2;
			info.countA = FlowerGardenUtils.MaxPlantGroups;
			Add(info);

			AddState("emptybouquet", AchievementType.SendBouquetWithState, 5, true, AchievementPlantState.Empty);
			AddState("drybouquet", AchievementType.SendBouquetWithState, 10, true, AchievementPlantState.Dry);
			AddState("soggybouquet", AchievementType.SendBouquetWithState, 10, true, AchievementPlantState.Overwater);

			info = new AchievementInfo("daisysweetpea", AchievementType.SendBouquetWithComposition, 20, false);
			info.seedIndexA = 2;
			info.countA = 3;
			info.seedIndexB = 13;
			info.countB = 3;
			Add(info);

			// A pot of sweet peas (seed 13) finishing between midnight and 5 in the morning.
			info = new AchievementInfo("nightowl", AchievementType.PotGrownBetweenTimes, 15, true);
			info.seedIndexA = 13;
			info.timeA = 0;
			info.timeB = 5;
			Add(info);

			Add(new AchievementInfo("addict", AchievementType.Addict, 10, true));

			// A pot of sunflowers (seed 1), the slowest starter, grown without fertilizer.
			info = new AchievementInfo("patience", AchievementType.Patience, 15, false);
			info.seedIndexA = 1;
			Add(info);

			// A pot of daisies (seed 2) grown within 12 hours of planting, which takes fertilizer.
			info = new AchievementInfo("impatient", AchievementType.Impatient, 15, false);
			info.seedIndexA = 2;
			info.timeA = 12 * 3600.0f;
			Add(info);

			info = new AchievementInfo("merrychristmas", AchievementType.MerryChristmas, 10, true);
			info.seedIndexA = 2;
			Add(info);

			Add(new AchievementInfo("valentine", AchievementType.ValentinesDay, 10, true));

			// A pot of seed 0 neither dry nor overwatered for a week.
			info = new AchievementInfo("keepalive", AchievementType.KeepPotAlive, 30, false);
			info.seedIndexA = 0;
			info.timeA = 7 * Day;
			Add(info);

			// Three flowers grown in one pot of sunflowers (seed 1), which starts with one.
			info = new AchievementInfo("samepot", AchievementType.GrowFlowersSamePot, 15, false);
			info.seedIndexA = 1;
			info.countA = 3;
			Add(info);

			Add(new AchievementInfo("twocolors", AchievementType.TwoColorsInPot, 15, false));
			AddCount("requests5", AchievementType.RequestsInARow, 25, 5);
			Add(new AchievementInfo("requestdust", AchievementType.RequestWithColorDust, 15, false));
			Add(new AchievementInfo("rainbow", AchievementType.RainbowBouquet, 30, false));
		}

		private void Add(AchievementInfo info)
		{
			m_infos[m_count] = info;
			m_count++;
		}

		private void AddCount(string id, AchievementType type, int points, int count)
		{
			AchievementInfo info = new AchievementInfo(id, type, points, false);
			info.countA = count;
			Add(info);
		}

		private void AddState(string id, AchievementType type, int points, bool hidden, AchievementPlantState state)
		{
			AchievementInfo info = new AchievementInfo(id, type, points, hidden);
			info.plantState = state;
			Add(info);
		}
	}
}

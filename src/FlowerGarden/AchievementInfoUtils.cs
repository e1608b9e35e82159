/*
 * Decides which achievements have just been met and hands each newly met one to
 * AchievementProcessorUtils.AchievementCompleted. There are four public entry points, one per game
 * event: a general check against statistics, game state and gardens, a check after a bouquet is
 * sent, one after a request is redeemed, and one after a pot finishes growing. Each walks the
 * processor's table in index order and skips entries already flagged in its completed array. For
 * the rest it asks a private predicate that switches on the achievement type, and types a
 * predicate does not handle return false. The predicates only read their inputs, and completion
 * state changes only through AchievementCompleted.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
	public class AchievementInfoUtils
	{
		public static void CheckForNewCompletedAchievementsGeneric(AchievementProcessor proc, Statistics stats, GameState state, FlowerGarden garden, Seeds seeds, double localTime)
		{
			AchievementTable table = proc.m_table;
			// Already-completed entries are skipped, and AchievementCompleted sets the flag for
			// index i, so each achievement completes at most once even when this check is
			// repeated.
			for (int i = 0; i < table.m_count; i++) {
				if ( proc.m_state.m_completed[i] ) {
					continue;
				}
				AchievementInfo info = table.m_infos[i];
				if ( IsAchievementCompleteGeneric(info, stats, state, garden, seeds, localTime) ) {
					AchievementProcessorUtils.AchievementCompleted(proc, i);
				}
			}
		}
		public static void CheckForNewCompletedAchievementsAfterBouquetSent(AchievementProcessor proc, Bouquet bouquet)
		{
			AchievementTable table = proc.m_table;
			for (int i = 0; i < table.m_count; i++) {
				if ( proc.m_state.m_completed[i] ) {
					continue;
				}
				AchievementInfo info = table.m_infos[i];
				if ( IsAchievementCompleteAfterBouquetSent(info, bouquet) ) {
					AchievementProcessorUtils.AchievementCompleted(proc, i);
				}
			}
		}
		public static void CheckForNewCompletedAchievementsAfterRequestRedeemed(AchievementProcessor proc, Bouquet bouquet)
		{
			AchievementTable table = proc.m_table;
			for (int i = 0; i < table.m_count; i++) {
				if ( proc.m_state.m_completed[i] ) {
					continue;
				}
				AchievementInfo info = table.m_infos[i];
				// Only RequestWithColorDust entries reach the predicate, so no other type can
				// complete on this event.
				if ( info.type != AchievementType.RequestWithColorDust ) {
					continue;
				}
				if ( IsAchievementCompleteAfterRequestRedeemed(info, bouquet) ) {
					AchievementProcessorUtils.AchievementCompleted(proc, i);
				}
			}
		}
		public static void CheckForNewCompletedAchievementsAfterPotGrown(AchievementProcessor proc, PlantGroup group, double localTime)
		{
			AchievementTable table = proc.m_table;
			for (int i = 0; i < table.m_count; i++) {
				if ( proc.m_state.m_completed[i] ) {
					continue;
				}
				AchievementInfo info = table.m_infos[i];
				if ( IsAchievementCompleteAfterPotGrown(info, group, localTime) ) {
					AchievementProcessorUtils.AchievementCompleted(proc, i);
				}
			}
		}
		/// <summary>
		/// Compares two colors by the sum of absolute red, green and blue differences, which must
		/// stay under 0.2. For example, (0.5, 0.5, 0.5) against (0.6, 0.55, 0.5) gives 0.1 + 0.05 +
		/// 0 = 0.15, so they count as similar, while a single channel off by 0.2 already fails.
		/// </summary>
		private static bool AreColorsSimilar(Color colorA, Color colorB)
		{
			float difference = Math.Abs(colorA.r - colorB.r)
				+ Math.Abs(colorA.g - colorB.g)
				+ Math.Abs(colorA.b - colorB.b);
			return difference < 0.2f;
		}
		private static bool IsAchievementCompleteGeneric(AchievementInfo info, Statistics stats, GameState state, FlowerGarden garden, Seeds seeds, double localTime)
		{
			AchievementType type = info.type;
			switch ( type ) {
			// Compares entries 0 and 9 of the launch log against 86400. With 100000 and 20000 the
			// span is 80000, which is under 86400, so the achievement completes.
			case AchievementType.Addict:
				// If the last 10 app launches were in the past day..
				if ( (stats.m_appLaunchLog[0] - stats.m_appLaunchLog[9]) < 86400 ) {
					return true;
				}
				return false;
			case AchievementType.SendBouquetCount:
				return ( stats.m_bouquetsSentCount >= info.countA );
			case AchievementType.GardenWithState:
			{
				// If all pots are X in a garden..
				if ( info.plantState == AchievementPlantState.Dry ) {
					// Dry completes when any one garden has every pot dried, that is, when its
					// dried count equals MaxPlantGroups. Overwater below works the same way.
					for (int i = 0; i < (int) GardenId.NumGardens; i++) {
						int driedCount = FlowerGardenUtils.GetPotCountDriedInGarden(garden, (GardenId) i);
						if ( driedCount == FlowerGardenUtils.MaxPlantGroups ) {
							return true;
						}
					}
					return false;
				} else if ( info.plantState == AchievementPlantState.Overwater ) {
					for (int j = 0; j < (int) GardenId.NumGardens; j++) {
						int overwateredCount = FlowerGardenUtils.GetPotCountOverwateredInGarden(garden, (GardenId) j);
						if ( overwateredCount == FlowerGardenUtils.MaxPlantGroups ) {
							return true;
						}
					}
					return false;
				} else if ( info.plantState == AchievementPlantState.Full ||
					info.plantState == AchievementPlantState.Full4 )
				{
					// Full needs three perfect gardens and Full4 needs four. A garden counts only
					// when it has no dried pot, no overwatered pot, and a grown count equal to
					// MaxPlantGroups.
					int gardensNeeded = ( info.plantState == AchievementPlantState.Full ) ? 3 : 4;
					int gardensFilled = 0;
					for (int i = 0; i < (int) GardenId.NumGardens; i++) {
						int driedCount = FlowerGardenUtils.GetPotCountDriedInGarden(garden, (GardenId) i);
						if ( driedCount > 0 ) {
							continue;
						}
						int overwateredCount = FlowerGardenUtils.GetPotCountOverwateredInGarden(garden, (GardenId) i);
						if ( overwateredCount > 0 ) {
							continue;
						}
						int grownCount = FlowerGardenUtils.GetPotGrownCountInGarden(garden, (GardenId) i);
						if ( grownCount != FlowerGardenUtils.MaxPlantGroups ) {
							continue;
						}
						gardensFilled++;
					}
					return gardensFilled >= gardensNeeded;
				} else {
					return false;
				}
			}
			case AchievementType.PlantGardenPattern:
			{
				// Check if any garden has this exact pattern.
				for (int gardenID = 0; gardenID < (int) GardenId.NumGardens; gardenID++) {
					// Each garden is tallied into a fresh array indexed by seed. A zero count in
					// slots A to D means that slot is not checked, and a nonzero count must match
					// exactly. With countA 3 and countB 2, a garden holding 3 of seed A and 2 of
					// seed B matches whatever else it holds. If all four counts are zero, match
					// stays true and the first garden satisfies it.
					int[] seedCounts = new int[Seeds.MAX_SEED_COUNT];
					FlowerGardenUtils.GetPotGrownArrayInGarden(garden, seedCounts, (GardenId) gardenID);
					bool match = true;
					if ( info.countA != 0 ) {
						match &= seedCounts[info.seedIndexA] == info.countA;
					}
					if ( info.countB != 0 ) {
						match &= seedCounts[info.seedIndexB] == info.countB;
					}
					if ( info.countC != 0 ) {
						match &= seedCounts[info.seedIndexC] == info.countC;
					}
					if ( info.countD != 0 ) {
						match &= seedCounts[info.seedIndexD] == info.countD;
					}
					if ( match ) {
						return true;
					}
				}
				return false;
			}
			case AchievementType.PlantGardenPatternGreenhouse:
			case AchievementType.PlantGardenPatternSecret:
			{
				// Check if the garden has this exact pattern.
				GardenId gardenID = ( info.type == AchievementType.PlantGardenPatternGreenhouse)
					? GardenId.Greenhouse : GardenId.Water;
				// The slot rules are the same as above, but only the one garden chosen by the type
				// is examined.
				int[] seedCounts = new int[Seeds.MAX_SEED_COUNT];
				FlowerGardenUtils.GetPotGrownArrayInGarden(garden, seedCounts, gardenID);
				bool match = true;
				if ( info.countA != 0 ) {
					match &= seedCounts[info.seedIndexA] == info.countA;
				}
				if ( info.countB != 0 ) {
					match &= seedCounts[info.seedIndexB] == info.countB;
				}
				if ( info.countC != 0 ) {
					match &= seedCounts[info.seedIndexC] == info.countC;
				}
				if ( info.countD != 0 ) {
					match &= seedCounts[info.seedIndexD] == info.countD;
				}
				if ( match ) {
					return true;
				}
				return false;
			}
			case AchievementType.GrownPotsCount:
				return ( StatisticsUtils.GetGrownPotCount(stats) >= info.countA );
			case AchievementType.UnlockAllSeedsInGroup:
				if ( GameStateUtils.CheckAllSeedsInGroupUnlocked(info.group, state, seeds) ) {
					return true;
				}
				return false;
			case AchievementType.KeepPotAlive:
			{
				// A negative localTime disables this check. A pot qualifies when its first plant
				// has seed A and both the time since it last dried and the time since it was last
				// overwatered are at least timeA. With localTime 5000, last dry 1000, last
				// overwater 2000 and timeA 3000, the gaps are 4000 and 3000, so it completes.
				if ( localTime >= 0 ) {
					for (int i = 0; i < FlowerGardenUtils.MaxPlantGroups * (int) GardenId.NumGardens; i++) {
						PlantGroup potGroup = garden.m_plantGroups[i];
						if ( potGroup.m_active && potGroup.m_plantInfos[0].m_seedIndex == info.seedIndexA ) {
							float timeSinceLastDry = (float) ( localTime - potGroup.m_water.m_timeLastDry );
							float timeSinceLastOverwatered = (float) ( localTime - potGroup.m_water.m_timeLastOverwater );
							if ( timeSinceLastDry >= info.timeA && timeSinceLastOverwatered >= info.timeA ) {
								return true;
							}
						}
					}
				}
				return false;
			}
			case AchievementType.GrowFlowersSamePot:
			{
				// The plant group array is scanned flat across all gardens, MaxPlantGroups slots
				// per garden. The first plant's seed identifies the pot.
				for (int i = 0; i < FlowerGardenUtils.MaxPlantGroups * (int) GardenId.NumGardens; i++) {
					PlantGroup potGroup = garden.m_plantGroups[i];
					if ( potGroup.m_active && potGroup.m_plantInfos[0].m_seedIndex == info.seedIndexA &&
						potGroup.m_flowerGrownCount >= info.countA ) {
						return true;
					}
				}
				return false;
			}
			case AchievementType.TwoColorsInPot:
			{
				for (int i = 0; i < FlowerGardenUtils.MaxPlantGroups * (int) GardenId.NumGardens; i++) {
					PlantGroup potGroup = garden.m_plantGroups[i];
					if ( !potGroup.m_active ) {
						continue;
					}
					Color colorInner0 = new Color();
					Color colorOuter0 = new Color();
					Color colorInner1 = new Color();
					Color colorOuter1 = new Color();
					// matchPhase counts the distinct colors seen among active plants: 1 means one
					// color, 2 means two, and 3 means a third color appeared. A plant similar to a
					// stored color in both inner and outer is skipped. The first different plant
					// stores color 1, and any later different one moves the phase to 3 and stops
					// the scan. Only a pot ending at exactly 2 qualifies, so single-color and
					// three-color pots do not.
					int matchPhase = 0;
					for (int j = 0; j < potGroup.m_count; j++) {
						if ( !potGroup.m_plantInfos[j].m_active ) {
							continue;
						}
						PetalGrowthInfo petalInfo = potGroup.m_growthInfos[j].m_petal;
						Color colorInner = new Color(petalInfo.m_colorInnerR.b,
										petalInfo.m_colorInnerG.b,
										petalInfo.m_colorInnerB.b);
						Color colorOuter = new Color(petalInfo.m_colorOuterR.b,
										petalInfo.m_colorOuterG.b,
										petalInfo.m_colorOuterB.b);
						if ( matchPhase == 0 ) {
							colorInner0 = colorInner;
							colorOuter0 = colorOuter;
							matchPhase = 1;
						} else if ( AreColorsSimilar(colorInner0, colorInner)
							&& AreColorsSimilar(colorOuter0, colorOuter) ) {
							continue;
						} else if ( matchPhase == 1 ) {
							colorInner1 = colorInner;
							colorOuter1 = colorOuter;
							matchPhase++;
						} else if ( AreColorsSimilar(colorInner1, colorInner)
							&& AreColorsSimilar(colorOuter1, colorOuter) ) {
							continue;
						} else {
							matchPhase++;
							break;
						}
					}
					if ( matchPhase == 2 ) {
						return true;
					}
				}
				return false;
			}
			case AchievementType.RequestsInARow:
				if ( stats.m_requestsInARow >= info.countA ) {
					return true;
				}
				return false;
			default:
				return false;
			}
		}
		private static bool IsAchievementCompleteAfterBouquetSent(AchievementInfo info, Bouquet bouquet)
		{
			AchievementType type = info.type;
			switch( type ) {
			case AchievementType.SendBouquetWithComposition:
			{
				// Flowers are tallied by seed index and the same rules as the garden patterns
				// apply. Zero counts are ignored and nonzero counts must match exactly, so with
				// all four counts zero any bouquet matches.
				int[] seedCounts = new int[Seeds.MAX_SEED_COUNT];
				BouquetUtils.CountFlowers(bouquet, seedCounts);
				bool match = true;
				if ( info.countA != 0 ) {
					match &= seedCounts[info.seedIndexA] == info.countA;
				}
				if ( info.countB != 0 ) {
					match &= seedCounts[info.seedIndexB] == info.countB;
				}
				if ( info.countC != 0 ) {
					match &= seedCounts[info.seedIndexC] == info.countC;
				}
				if ( info.countD != 0 ) {
					match &= seedCounts[info.seedIndexD] == info.countD;
				}
				if ( match ) {
					return true;
				}
				return false;
			}
			case AchievementType.SendBouquetWithState:
				// Empty needs a bouquet with no flowers. Dry and Overwater need at least four
				// flowers, all in that state, so three dried flowers never count.
				if ( info.plantState == AchievementPlantState.Empty ) {
					return ( bouquet.m_flowerCount == 0 );
				} else if ( bouquet.m_flowerCount >= 4 ) {
					if ( info.plantState == AchievementPlantState.Dry ) {
						int driedCount = BouquetUtils.CountDriedFlowers(bouquet);
						if ( driedCount == bouquet.m_flowerCount ) {
							return true;
						}
					} else if ( info.plantState == AchievementPlantState.Overwater ) {
						int overwateredCount = BouquetUtils.CountOverwateredFlowers(bouquet);
						if ( overwateredCount == bouquet.m_flowerCount ) {
							return true;
						}
					}
				}
				return false;
			case AchievementType.RainbowBouquet:
			{
				// Needs exactly six flowers, all of the first flower's seed. Each of flowers 1 to
				// 5 is compared only with flower 0 and fails when both its inner and outer colors
				// are similar to flower 0's, so two later flowers may still resemble each other.
				if ( bouquet.m_flowerCount != 6 ) {
					return false;
				}
				PlantInfo info0 = bouquet.m_flowers[0].m_info;
				int type0 = info0.m_seedIndex;
				Color color0Inner = info0.m_petalInfo.m_colorInner;
				Color color0Outer = info0.m_petalInfo.m_colorOuter;
				for (int i = 1; i < bouquet.m_flowerCount; i++) {
					PlantInfo infoI = bouquet.m_flowers[i].m_info;
					if ( infoI.m_seedIndex != type0 ) {
						return false;
					}
					if ( AreColorsSimilar(color0Inner, infoI.m_petalInfo.m_colorInner)
							&& AreColorsSimilar(color0Outer, infoI.m_petalInfo.m_colorOuter) ) {
						return false;
					}
				}
				return true;
			}
			case AchievementType.ValentinesDay:
			{
				int[] seedCounts = new int[Seeds.MAX_SEED_COUNT];
				BouquetUtils.CountFlowers(bouquet, seedCounts);
				// The counts at three fixed seed indices must add up to the whole bouquet, so
				// every flower must be one of those seeds, and an empty bouquet is rejected. The
				// date comes from DateTime.Now, so the check passes only on February 14 by the
				// device's local clock.
				int pinkCarnationCount = seedCounts[6] + seedCounts[7] + seedCounts[64];
				if ( pinkCarnationCount != bouquet.m_flowerCount || bouquet.m_flowerCount == 0 ) {
					return false;
				}
				DateTime now = DateTime.Now;
				if ( now.Month != 2 || now.Day != 14 ) {
					return false;
				}
				return true;
			}
			default:
				return false;
			}
		}
		private static bool IsAchievementCompleteAfterRequestRedeemed(AchievementInfo info, Bouquet bouquet)
		{
			int i;
			switch ( info.type ) {
			case AchievementType.RequestWithColorDust:
				// Every flower needs a nonzero color dust entry. With no flowers the loop does not
				// run and the result is true.
				for (i = 0; i < bouquet.m_flowerCount; i++) {
					if ( bouquet.m_colorDustInFlowers[i] == 0 ) {
						return false;
					}
				}
				return true;
			}
			return false;
		}
		private static bool IsAchievementCompleteAfterPotGrown(AchievementInfo info, PlantGroup group, double localTime)
		{
			AchievementType type = info.type;
			switch ( type ) {
			case AchievementType.PotGrownBetweenTimes:
			{
				// A negative localTime disables this check. The hour is the local wall-clock hour
				// and the window is half-open, so with timeA 22 and timeB 24, hours 22 and 23
				// pass.
				if ( localTime >= 0 && group.m_plantInfos[0].m_seedIndex == info.seedIndexA ) {
					float hour = (float) DateTime.Now.Hour;
					if ( hour >= info.timeA && hour < info.timeB ) {
						return true;
					}
				}
				return false;
			}
			// Patience passes when the grown pot's first plant has seed A and no fertilizer was
			// used on it.
			case AchievementType.Patience:
			{
				if ( group.m_plantInfos[0].m_seedIndex == info.seedIndexA
					&& group.m_fertilizerUseCount == 0 ) {
					return true;
				}
				return false;
			}
			case AchievementType.MerryChristmas:
			{
				if ( group.m_plantInfos[0].m_seedIndex == info.seedIndexA ) {
					DateTime now = DateTime.Now;
					// Uses the device's local date, so the seed must finish growing on December 25
					// local time.
					if ( now.Month == 12 && now.Day == 25 ) {
						return true;
					}
				}
				return false;
			}
			// Passes when the pot grew faster than timeA: created at 1000, finished at localTime
			// 1500, with timeA 600, gives 500, which is under 600. A negative localTime disables
			// this check.
			case AchievementType.Impatient:
			{
				if ( localTime >= 0 && group.m_plantInfos[0].m_seedIndex == info.seedIndexA
					&& ( localTime - group.m_creationTime < info.timeA ) ) {
					return true;
				}
				return false;
			}
			default:
				return false;
			}
		}
		private static int GetIndexFromId(AchievementTable table, string gameCenterId)
		{
			return -1;
		}
	}
}

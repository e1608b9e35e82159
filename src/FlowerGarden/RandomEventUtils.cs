/*
 * Picks and applies the garden's random events, and holds small geometry helpers used elsewhere.
 * GenerateEvent draws a float and walks the cumulative EventChances table to choose an event type.
 * Each Apply method then changes the garden's plant groups or the GameState, tells the
 * RootViewController which pots changed, and fills a RandomEventResult with a localized title and
 * message, clearing m_displayMessage when nothing could happen. Flower spread relies on
 * GetEmptyNeighborFlags and GetRandomEmptyNeighborIndex to treat each garden as a grid three pots
 * wide. Rect, Size and Ray are value types, and RayUtils turns a screen position into a
 * world-space ray.
 */
using System;
using System.Linq;

namespace FlowerGarden
{
	public class RandomEventUtils
	{
		/// <summary>
		/// Bit flags for the four grid neighbours, OR-ed together into the uint returned by
		/// GetEmptyNeighborFlags; each value is a distinct bit, so any combination can be tested
		/// with a mask.
		/// </summary>
		private enum NeighborFlags
		{
			Top = 1,
			Right = 8,
			Left = 4,
			Bottom = 2,
		}
		
		
		/// <summary>
		/// Probability of each event, indexed by the integer value of RandomEventType, so the
		/// entries must stay in the enum's order. GenerateEvent sums them cumulatively: EarlyBloom
		/// covers up to 0.38, OvernightRain up to 0.59 and FlowerSpread up to 0.71, and the listed
		/// chances add up to 1.0. XmasDay lies past the last index GenerateEvent visits, so
		/// GenerateEvent never reads its entry.
		/// </summary>
		private static readonly float[] EventChances = new float[]
		
		{
			0,			// RandomEventType.None
			0.38f,		// RandomEventType.EarlyBloom
			0.21f,		// RandomEventType.OvernightRain
			0.12f,		// RandomEventType.FlowerSpread
			0.10f,		// RandomEventType.FreeFertilizerFlight		
			0.09f,		// RandomEventType.GreenThumb
			0.088f,		// RandomEventType.PerfectWeather
			0.01f,		// RandomEventType.FoundFertilizer
			0.002f,		// RandomEventType.ExtraColorDust
			0,			// RandomEventType.XmasDay
		};
		
		
		/// <summary>
		/// Jumps one random growing pot straight to its fully grown age. Candidates are active, not
		/// yet fully grown and not dry, and the chosen pot is reported through m_potToSwitchTo so
		/// the caller can show it.
		/// </summary>
		public static void ApplyFullBloom(out RandomEventResult result,
			FlowerGarden garden,
			ref GameState gameState,
			Seeds seeds,
			ref AchievementProcessor achievementProcessor,
			Random random, RootViewController root)
		{

			// Indexes of qualifying pots fill the first numCandidates slots; the array is sized
			// for every pot, so it cannot overflow.
			int[] candidates = new int[PlantGroupUtils.MaxPlantGroupCount];
			int numCandidates = 0;
			
			for (int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; i++)
			{
				PlantGroup group = garden.m_plantGroups[i];
				if (group.m_active && !group.m_fullyGrown && !PlantGroupUtils.IsDry(group))
				{
					candidates[numCandidates++] = i;
				}
			}
			
			result = new RandomEventResult (0);
			
			// With no eligible pot the event is dropped without showing a message.
			if (numCandidates == 0)
			{
				result.m_displayMessage = false;
				return;
			}
			
			// Picks one of the gathered candidates at random; numCandidates is at least 1 here, so
			// the upper bound is never negative.
			int randomIndex = random.GetInt(0, numCandidates - 1);
			int index = candidates[randomIndex];
			
			PlantGroup plantGroup = garden.m_plantGroups[index];
			float ageForFullyGrown = PlantGroupUtils.GetAgeForFullyGrown(plantGroup);
			
			// A pot already at or past its full-grown age is left alone, and the result keeps the
			// values it was constructed with.
			if (ageForFullyGrown <= plantGroup.m_age)
            {
                return;
            }
			
			PlantGroupUtils.SetAge(ageForFullyGrown,
				ref plantGroup,
				ref gameState,
				seeds,
				achievementProcessor);

			root.PotChanged(index);

				
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_earlybloom_title", null);
				
			// The message names the seed of the pot's first plant, formatted into the localized
			// template as {0}.
			Seed seed = seeds.m_seeds[plantGroup.m_plantInfos[0].m_seedIndex];
			string format = Loc.NSLocalizedString("random_earlybloom_msg", null);
			result.m_message = String.Format(format, seed.m_name);
			result.m_potToSwitchTo = index;
		}
		
		
		
		/// <summary>
		/// Waters every active pot outside the greenhouse to just below its overwater level. Pots
		/// that still had water first get the growth that leftover water would have produced, so
		/// the refill does not discard it. A message is always shown, and its text depends on
		/// whether any pot was rained on; the pots-grown score is reported afterwards.
		/// </summary>
		public static void ApplyRain(out RandomEventResult result,
			FlowerGarden garden,
			ref GameState gameState,
			Seeds seeds,
			ref AchievementProcessor achievementProcessor, RootViewController root)
		{
			int numRained = 0;
			
			for (int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; i++)
			{
				PlantGroup group = garden.m_plantGroups[i];
				
				// The greenhouse gets no rain
				if (!group.m_active 
					|| PlantGroupUtils.GetGardenForPot(i) == GardenId.Greenhouse)
					continue;
					
				// The old water state is used both to measure the leftover water and as the base
				// for the new state, so fields not set below carry over unchanged.
				WaterInfo oldWater = group.m_water;
				
				// First, apply any watering they have left over if it's not dry
				if (!PlantGroupUtils.IsDry(group))
				{
					// "needWater" is the amount more overwatered it could get (which will tell us how much water there is)
					float needWater = group.m_water.m_overwaterLevel - oldWater.m_current;
					
					// This gives us the amount of growth from the amount of overwatering they had left
					float growthFromWater = WateringUtils.ComputeGrowthFromWater(needWater, i);
					
					// Finally this sets their growth to ensure that they're getting the benefits of the
					// water they still had so they don't get cheated when the rain falls down :)
					//
					// We're bypassing controlling max age and stuff like that for Full Bloom, so
					// there's no sense in allocating/deallocating bud states if this will 
					// push you over a threshold.
					PlantGroupUtils.SetAge(group.m_age + growthFromWater, 
								 ref group, 
								 ref gameState, 
								 seeds,
								 achievementProcessor);

				}
						
				// Simulate rain by watering them to 100%
				WaterInfo newWater = oldWater;
				
				// They get watered up to just below overwatering
				newWater.m_current = group.m_water.m_overwaterLevel - 1;
				
				// Resetting the state and stamping the watering time and level makes later water
				// tracking start from this rain, as if the player had just watered.
				newWater.m_waterState = 0;
				newWater.m_extraGloss = .2f;			// No substitute for the real thing.
				newWater.m_extraGroundWater = 1;
				newWater.m_lastWateringTime = TimeUtils.GetAbsoluteTime();
				newWater.m_lastWateringLevel = newWater.m_current;
				
				++numRained;
				
				group.m_water = newWater;
				root.PotChanged(i);
			}			
			
			result = new RandomEventResult (0);			
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_overnightrain_title",  null);

			// The message is used as-is with no format arguments; only its key depends on whether
			// at least one pot was rained on.
			string key = ((numRained > 0) ? "random_overnightrain_ok_msg" : "random_overnightrain_none_msg");
			string format = Loc.NSLocalizedString(key, null);
			result.m_message = format;
			
			AchievementProcessorUtils.ReportScorePotsGrown(achievementProcessor, gameState);
		}
		
		
		/// <summary>
		/// Returns a NeighborFlags mask of the grid neighbours of potIndex whose groups are
		/// inactive. Pots sit in rows of three, so top and bottom are three indexes away;
		/// firstOfRow is the first index of the garden containing potIndex, which keeps top, left
		/// and bottom inside that garden. Example: for potIndex 4 in the garden starting at 0, the
		/// neighbours are top 1, left 3, right 5 and bottom 7. Each is flagged only if inactive,
		/// and bottom only if 7 is still inside the garden.
		/// </summary>
		private static uint GetEmptyNeighborFlags(int potIndex, PlantGroup[] groups)
		{
			uint flags = 0;
			
			// Integer division rounds down to the start of the garden, so every pot of one garden
			// gets the same value.
			int firstOfRow = (potIndex / PlantGroupUtils.MaxPlantGroupCountPerGarden) * PlantGroupUtils.MaxPlantGroupCountPerGarden;
			
			int topNeighbor = potIndex - 3;
			if (topNeighbor >= firstOfRow && !groups[topNeighbor].m_active)
				flags |= (uint)NeighborFlags.Top;
			
			int rightNeighbor = potIndex + 1;
			// A remainder of 0 or 1 means the pot is not in the right-hand column, so it has a
			// right neighbour in its row.
			if (potIndex % 3 < 3 - 1 && !groups[rightNeighbor].m_active)
				flags |= (uint)NeighborFlags.Right;
			
			int leftNeighbor = potIndex - 1;
			// A remainder of 0 means the left-hand column, which has no left neighbour.
			if (leftNeighbor >= firstOfRow && (potIndex % 3) != 0 && !groups[leftNeighbor].m_active)
				flags |= (uint)NeighborFlags.Left;
			
			int bottomNeighbor = potIndex + 3;
			if (bottomNeighbor < firstOfRow + PlantGroupUtils.MaxPlantGroupCountPerGarden && !groups[bottomNeighbor].m_active)
				flags |= (uint)NeighborFlags.Bottom;
			
			return flags;
		}
		
		
		/// <summary>
		/// Turns a neighbour mask back into pot indexes and picks one at random. Indexes are
		/// gathered into a four-slot array in the order top, bottom, left, right. At least one flag
		/// must be set, because with none the random upper bound would be -1. Example: flags
		/// Top|Right for pot 4 give the choices 1 and 5.
		/// </summary>
		private static int GetRandomEmptyNeighborIndex(int potIndex, uint emptyNeighborFlags, Random random)
		{
			int numFlags = 0;
			
			int[] neighborIndexes = new int[4];
			
			if ((emptyNeighborFlags & (uint)NeighborFlags.Top) != 0)
				neighborIndexes[numFlags++] = potIndex - 3;
			
			if ((emptyNeighborFlags & (uint)NeighborFlags.Bottom) != 0)
				neighborIndexes[numFlags++] = potIndex + 3;
			
			if ((emptyNeighborFlags & (uint)NeighborFlags.Left) != 0)
				neighborIndexes[numFlags++] = potIndex - 1;
			
			if ((emptyNeighborFlags & (uint)NeighborFlags.Right) != 0)
				neighborIndexes[numFlags++] = potIndex + 1;
			
			int randomIndex = random.GetInt(0, numFlags - 1);
			return neighborIndexes[randomIndex];
		}
		
		
		/// <summary>
		/// Plants the seed of a nearly grown pot into an empty neighbouring pot. Candidates are
		/// active, more than 80% grown, not dry and have at least one inactive neighbour. The new
		/// pot gets the seed's plant count, a random water level drawn between 10 and 40 and the
		/// current time, and becomes m_potToSwitchTo.
		/// </summary>
		public static void ApplyFlowerSpread(out RandomEventResult result,
			FlowerGarden garden,
			Seeds seeds,
			Random random, RootViewController root)
		{
			int[] candidates = new int[PlantGroupUtils.MaxPlantGroupCount];
			int numCandidates = 0;
			
			for (int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; i++)
			{
				PlantGroup group = garden.m_plantGroups[i];
				if (group.m_active && PlantGroupUtils.GetGrowthPercentage(group) > 0.8f 
					&& !PlantGroupUtils.IsDry(group) 
					&& GetEmptyNeighborFlags(i, garden.m_plantGroups) != 0)
				{
					candidates[numCandidates++] = i;
				}
			}
			
			result = new RandomEventResult (0);
			
			if (numCandidates == 0)
			{
				result.m_displayMessage = false;
				return;
			}
			
			int randomIndex = random.GetInt(0, numCandidates - 1);
			int index = candidates[randomIndex];
			
			PlantGroup plantGroup = garden.m_plantGroups[index];
			
			// The mask is recomputed for the chosen pot only, because the candidate loop did not
			// keep the masks.
			uint emptyNeighborFlags = GetEmptyNeighborFlags(index, garden.m_plantGroups);
			int neighborPotIndex = GetRandomEmptyNeighborIndex(index, 
				emptyNeighborFlags, random);
			
			PlantGroup neighborGroup = garden.m_plantGroups[neighborPotIndex];
			// An inactive neighbour may also be disabled; in that case nothing is planted and no
			// message is shown.
			if (!neighborGroup.m_enabled)
			{
				result.m_displayMessage = false;
				return;
			}
			
			Seed seed = seeds.m_seeds[plantGroup.m_plantInfos[0].m_seedIndex];
			int numPlants = SeedUtils.GetPlantCount(seed, random);
			float water = random.GetFloat(10, 40);
			
			// Create writes through a reference to the garden's own array slot, so the new group
			// is stored in the garden itself.
			PlantGroupUtils.Create(ref garden.m_plantGroups[neighborPotIndex], 
				numPlants, 
				ref seed,
				water, 
				random, 
				TimeUtils.GetAbsoluteTime());

			root.PotChanged(neighborPotIndex);

				
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_newflowers_title", null);
			
			string format = Loc.NSLocalizedString("random_newflowers_msg", null);
			result.m_message = String.Format(format, seed.m_name);
			result.m_potToSwitchTo = neighborPotIndex;
		}
		
		
		/// <summary>
		/// Adds a random amount of fertilizer drawn with GetInt(3, 6) and formats that same amount
		/// into the message as {0}.
		/// </summary>
		public static void ApplyFertilizerDelivered(out RandomEventResult result, ref GameState gameState, Random random)
		{
			int numberOfFertilizer = random.GetInt(3, 6);
			
			GameStateUtils.ChangeFertilizerTotal(ref gameState, numberOfFertilizer);
				
			result = new RandomEventResult (0);
			
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_fertilizerdelivered_title", null);
			
			string format = Loc.NSLocalizedString("random_fertilizerdelivered_msg", null);
			result.m_message = String.Format(format, numberOfFertilizer);
		}
		
		
		public static void ApplyFoundFertilizer(out RandomEventResult result, ref GameState gameState, Random random)
		{
			int numberOfFertilizer = random.GetInt(1, 2);
			
			GameStateUtils.ChangeFertilizerTotal(ref gameState, numberOfFertilizer);
				
			result = new RandomEventResult (0);
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_foundfertilizer_title", null);
			
			// The plural key is chosen only when the draw from GetInt(1, 2) exceeds 1, so a single
			// unit reads correctly.
			string key = ((numberOfFertilizer > 1) ? "random_foundfertilizer_plural_msg" : "random_foundfertilizer_singular_msg");
			string format = Loc.NSLocalizedString(key, null);
			result.m_message = String.Format(format, numberOfFertilizer);
		}
		
		
		public static void ApplyExtraColorDust(out RandomEventResult result, ref GameState gameState, Random random)
		{
			// The dust amount is drawn with GetInt(2, 3), and the same value is added to the state
			// and shown in the message.
			int numberOfDust = random.GetInt(2, 3);
			
			GameStateUtils.ChangeColorDustTotal(ref gameState, numberOfDust);
				
			result = new RandomEventResult (0);
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_colordust_title", null);
			
			string format = Loc.NSLocalizedString("random_colordust_msg", null);
			result.m_message = String.Format(format, numberOfDust);
		}
		
		
		public static void ApplyGreenThumb(out RandomEventResult result,
			ref GameState gameState,
			ref AchievementProcessor achievementProcessor,
			Random random)
		{
			// Points come in steps of ten, so a draw of 3 awards 30.
			int numberOfGreenThumbPoints = random.GetInt(1, 8) * 10;
			
			GameStateUtils.AwardGreenThumbPoints(ref gameState, numberOfGreenThumbPoints);
			
			// This is reported after the award, so the reported score includes the new points.
			AchievementProcessorUtils.ReportScoreGreenThumbPoints(achievementProcessor, gameState);
			
				
			result = new RandomEventResult (0);
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_greenthumb_title", null);
			
			string format = Loc.NSLocalizedString("random_greenthumb_msg", null);
			result.m_message = String.Format(format, numberOfGreenThumbPoints);			
		}
		
		
		/// <summary>
		/// Works like ApplyRain, but for every active pot, including greenhouse and dry ones. Each
		/// pot first gets growth for its remaining water and is then filled to just below
		/// overwatering. The pots-grown score is reported once after the loop, and the message
		/// never varies.
		/// </summary>
		public static void ApplyPerfectWeather(out RandomEventResult result,
			FlowerGarden garden,
			ref GameState gameState,
			Seeds seeds,
			ref AchievementProcessor achievementProcessor, RootViewController root)
		{
			for (int i = 0; i < PlantGroupUtils.MaxPlantGroupCount; i++)
			{
				PlantGroup group = garden.m_plantGroups[i];
				if (!group.m_active)
					continue;

				WaterInfo oldWater = group.m_water;
				
				// We know all enabled plants are active.  We want to tick up their bud counts
				// just a little bit considering the amount of growth that would have been applied to 
				// them if they were kept well watered all day.
				// 
				// "needWater" is the amount more overwatered it could get (which will tell us how much water there is)
				float needWater = group.m_water.m_overwaterLevel - oldWater.m_current;
				
				// This gives us the amount of growth from the amount of overwatering they had left
				float growthFromWater = WateringUtils.ComputeGrowthFromWater(needWater, i);
				
				// Finally this sets their growth to ensure that they're getting the benefits of the
				// good weather
				// 
				// We're bypassing controlling max age and stuff like that for Full Bloom, so
				// there's no sense in allocating/deallocating bud states if this will 
				// push you over a threshold.
				PlantGroupUtils.SetAge(group.m_age + growthFromWater, 
							 ref group, 
							 ref gameState, 
							 seeds,
							 achievementProcessor);
						
				// Simulate rain by watering them to 100%
				WaterInfo newWater = oldWater;
				
				// They get watered up to just below overwatering
				newWater.m_current = group.m_water.m_overwaterLevel - 1;
				
				newWater.m_waterState = 0;
				newWater.m_extraGloss = .2f;			// No substitute for the real thing.
				newWater.m_extraGroundWater = 1;
				newWater.m_lastWateringTime = TimeUtils.GetAbsoluteTime();
				newWater.m_lastWateringLevel = newWater.m_current;
				
				group.m_water = newWater;
				root.PotChanged(i);
			}
			
			AchievementProcessorUtils.ReportScorePotsGrown(achievementProcessor, gameState);
			
			result = new RandomEventResult (0);
			result.m_displayMessage = true;
			result.m_title   = Loc.NSLocalizedString("random_perfectweather_title", null);
			result.m_message = Loc.NSLocalizedString("random_perfectweather_msg", null);			
		}
		
		
		/// <summary>
		/// Grants one Flower Shop credit only while m_christmasEventHappened is unset; later calls
		/// return the freshly constructed result and change nothing.
		/// </summary>
		public static void ApplyChristmasDay(out RandomEventResult result, ref GameState gameState)
		{
			result = new RandomEventResult (0);
			
			if (gameState.m_stats.m_christmasEventHappened)
			{
				return;
			}
			
			gameState.m_stats.m_christmasEventHappened = true;
			gameState.m_credits += 1;
			
			result.m_displayMessage = true;
			// The English text itself serves as the localization key.
			result.m_title   = Loc.NSLocalizedString("Santa Came To Town", null);
			result.m_message = Loc.NSLocalizedString(
                "Santa left you a Flower Shop credit under the Christmas tree. Happy gardening and Merry Christmas!",
                         null);
		}
		
		
		/// <summary>
		/// Draws val from GetFloat(0, 1) and returns the first event whose running total reaches
		/// it. Example: val 0.65 passes None (0), EarlyBloom (0.38) and OvernightRain (0.59), then
		/// FlowerSpread lifts the total to 0.71, so FlowerSpread is returned. A val of exactly 0
		/// returns None, because its chance is 0 and the test is &lt;=.
		/// </summary>
		public static RandomEventType GenerateEvent(Random random)
		{
			float val = random.GetFloat(0, 1);

			float total = 0;
			for (int e = (int)RandomEventType.None; e <= (int)RandomEventType.ExtraColorDust; ++e)
			{
				total += EventChances[e];
				if (val <= total)
					return (RandomEventType)e;
			}
			// Reached only if val exceeds the summed chances, for example through float rounding
			// of the total.
			return RandomEventType.None;
		}
		
	}
	
	public class RangeUtils
	{
		public RangeUtils() 
		{
		
		}
		
		/// <summary>
		/// Nests two FSelect.Do calls. The inner call chooses between 1 and 0 based on max - f, and
		/// the outer call passes that on or yields 0 based on f - min; any non-zero result counts
		/// as in range.
		/// </summary>
		public static bool IsInRange(Range range, float f) 
		{
			float inRange = FSelect.Do(f - range.min, FSelect.Do(range.max - f, 1, 0), 0);
			return inRange != 0;
		}
	}
	
	
	
	public struct Ray
	{
		public Vec4 m_start;
		public Vec4 m_dir;
		
		/// <summary>
		/// The int argument is not read; this constructor gives a ray starting at the origin and
		/// pointing along +Z.
		/// </summary>
		public Ray(int parameterless)
		{
			m_start = new Vec4(0.0f, 0.0f, 0.0f);
			m_dir = new Vec4(0.0f, 0.0f, 1.0f);
		}
		
		public Ray(Vec4 start, Vec4 dir)
		{
			m_start = start;
			m_dir = dir;
		}
	}
	
	public class RayUtils
	{
		public RayUtils() 
		{
		
		}
		
		/// <summary>
		/// Unprojects a screen point into a world-space ray. The point is mapped to normalized
		/// device coordinates, with y flipped so the top of the screen becomes +1. It is then
		/// pushed through the inverse view-projection at depths 0 and 1, and after dividing by w
		/// the two points give the start and the normalized direction. Example: viewport right 640
		/// at screenScale 2 gives width 320, so pos.x 160 maps to x 0.
		/// </summary>
		public static void CalculateWorldRayFromScreenPos(out Ray ray,
			Vec2 pos, 
			Mat4 worldToView, 
			Mat4 proj,
			Rect viewport,
			float screenScale)
		{
			Mat4 viewProj;
			Mat4.Mat4Mul(out viewProj, worldToView, proj);
			Mat4 viewProjInv = Mat4.Inverse(viewProj);
			
			// The viewport extents come from right and bottom divided by screenScale, so pos is
			// expected in unscaled points.
			float width = viewport.right / screenScale;
			float height = viewport.bottom / screenScale;
			
			Vec2 screenPt = new Vec2(2.0f * pos.x / width - 1.0f,
									 2.0f * (height - pos.y) / height - 1.0f);
									 
			Vec4 startPoint = Mat4.Transform(new Vec4(screenPt.x, screenPt.y, 0.0f, 1.0f), viewProjInv);
			Vec4 endPoint =   Mat4.Transform(new Vec4(screenPt.x, screenPt.y, 1.0f, 1.0f), viewProjInv);
			// Perspective divide, which brings both points out of homogeneous space before the
			// direction is taken from them.
			startPoint /= startPoint.w;
			endPoint /= endPoint.w;
			
			ray.m_start = startPoint;
			ray.m_dir = Vec4.Normalize(endPoint - startPoint);
		}
		
		/// <summary>
		/// Moves the start point with the full transform but only rotates the direction, so
		/// translation does not change the direction.
		/// </summary>
		public static void Transform(out Ray dst, Ray src, Mat4 trans)
		{
			dst.m_start = Mat4.Transform(src.m_start, trans);
			dst.m_dir = Mat4.Rotate(src.m_dir, trans);	// Assumes uniform scaling
		}
	}
	
	
	/// <summary>
	/// Edge-based rectangle; which of top and bottom is larger depends on the coordinate
	/// convention, and several members handle either order.
	/// </summary>
	public struct Rect
	{
		public float top,bottom,left,right;

		public Rect(float top_, float bottom_, float left_, float right_)
		{
		    top = top_;
		    bottom = bottom_;
		    left = left_;
		    right = right_;
		}
		
		public static Rect Zero = new Rect(0,0,0,0);
		
		/// <summary>
		/// Builds a rect from an origin and a size with y growing upward: CGRectMake(10, 20, 30,
		/// 40) gives top 60, bottom 20, left 10 and right 40.
		/// </summary>
		public static Rect CGRectMake(float x, float y, float width, float height)
		{
			return new Rect(y + height, y, x, x + width);  // Assumes natural Y coordinate -- be careful not to use this with unity rects!
		}
		
		/// <summary>
		/// The getter uses an absolute value, so the width is positive in either orientation;
		/// setting it moves right and keeps left fixed.
		/// </summary>
		public float Width
		{
			get {
				return Math.Abs(right - left);
			}
			set 
			{
				right = left + value;
			}
		}
		
		/// <summary>
		/// The getter uses an absolute value; setting it moves top and keeps bottom fixed.
		/// </summary>
		public float Height
		{
			get 
			{
				return Math.Abs(top - bottom);
			}
			set 
			{
				top = bottom + value;
			}
		}
		
		/// <summary>
		/// Read-only access by position: 0 is top, 1 bottom, 2 left and 3 right, and any other
		/// index throws ArgumentException.
		/// </summary>
		public float this[int index]
		{
			get {
				switch (index)
				{
					case 0:
						return top;
														
					case 1:
						return bottom;
												
					case 2:
						return left;
												
					case 3:
						return right;
												
					default:
						throw new ArgumentException("Invalid index range " + index);					
				}
			}
		}
		
		public static bool Contains(Rect r, Vec2 p)
		{
			return r.Contains(p);
		}

		/// <summary>
		/// Uses strict comparisons, so points on an edge count as outside; the branch chooses the y
		/// test by whichever of top and bottom is larger.
		/// </summary>
		public bool Contains(Vec2 p)
		{
			Rect r = this;
			
			if (r.bottom < r.top) 
				return p.x > r.left && p.x < r.right && p.y > r.bottom && p.y < r.top;
			else
				return p.x > r.left && p.x < r.right && p.y < r.bottom && p.y > r.top;
		}

		/// <summary>
		/// Offsets from left and bottom by half the absolute width and height.
		/// </summary>
		public Vec2 Center()
		{
			float x = left + Width / 2;
			float y = bottom + Height / 2;
			
			return new Vec2(x, y);
		}
	
		/// <summary>
		/// Computes the intersection of r0 and r1 into overlap, assuming top lies above bottom.
		/// Returns false when the intersection is empty or only an edge; for example, r0 right 10
		/// and r1 left 10 give left &gt;= right.
		/// </summary>
		public bool AreOverlapping (Rect r0, Rect r1, Rect overlap)
		{
		    overlap.top    = Math.Min(r0.top, r1.top);
		    overlap.bottom = Math.Max(r0.bottom, r1.bottom);
		    overlap.left   = Math.Max(r0.left, r1.left);
		    overlap.right  = Math.Min(r0.right, r1.right);
		    if (overlap.top <= overlap.bottom || overlap.left >= overlap.right) {
		        return false;
		    }
		
		    return true;
		}
		
		/// <summary>
		/// Scales r about its centre by s, so a 4 by 2 rect with s 2 becomes 8 by 4 around the same
		/// centre.
		/// </summary>
		public Rect Scale(Rect r, float s)
		{
			Vec2 center = r.Center();
			float halfWidth = r.Width / 2;
			float halfHeight = r.Height / 2;
			return new Rect(center.y + halfHeight * s, center.y - halfHeight * s, center.x - halfWidth * s, center.x + halfWidth * s);
		}
		
		/// <summary>
		/// The resulting rect has top above bottom, with each edge half the size away from the
		/// centre.
		/// </summary>
		public static void RectAtCenter(out Rect rect, Vec2 center, float w, float h)
		{
			rect = new Rect(center.y + h/2, center.y - h/2, center.x - w/2, center.x + w/2);
		}


		/// <summary>
		/// Grows each side outward, so the width grows by 2x and the height by 2y.
		/// </summary>
		public void Inflate(float x, float y)
		{
		    left   -= x;
		    right  += x;
		    bottom -= y;
		    top    += y;
		}

		/// <summary>
		/// Size stores ints, so reading truncates fractional width and height; setting keeps left
		/// and bottom fixed.
		/// </summary>
		public Size size
		{
			get {
		        return new Size (Width, Height);
		    }
				
			set
			{
				Width = value.width;
				Height = value.height;
			}
		}
	
		/// <summary>
		/// The origin is the left-bottom corner. Setting it moves the rect while keeping its size;
		/// width and height are saved first because their setters measure from the new left and
		/// bottom.
		/// </summary>
		public Vec2 origin
		{
			get {
		        return new Vec2(left, bottom);
			}
					
			set
			{
				float width = Width;
				float height = Height;
				left = value.x;
				bottom = value.y;
				Width = width;
				Height = height;
			}
		}
		
		/// <summary>
		/// Writes the four corners as x, y, 0 triples in the order top-left, top-right,
		/// bottom-left, bottom-right; the array needs at least 12 elements.
		/// </summary>
		public void GetVertices(float[] vertices)
		{
			vertices[ 0] = left;
			vertices[ 1] = top;
			vertices[ 2] = 0.0f;
			vertices[ 3] = right;
			vertices[ 4] = top;
			vertices[ 5] = 0.0f;
			vertices[ 6] = left;
			vertices[ 7] = bottom;
			vertices[ 8] = 0.0f;
			vertices[ 9] = right;
			vertices[10] = bottom;
			vertices[11] = 0.0f;
		}

		/// <summary>
		/// Scales every edge, which scales the rect about the coordinate origin rather than about
		/// its own centre.
		/// </summary>
		public static Rect operator *(Rect r, float k) 
		{
			return new Rect(k * r.top, k * r.bottom, k * r.left, k * r.right);
		}
	
		public static Rect operator *(float k, Rect r) 
		{
			return new Rect(k * r.top, k * r.bottom, k * r.left, k * r.right);
		}
	
		public static Rect operator /(Rect r, float k) 
		{
			return new Rect(r.top / k, r.bottom / k, r.left / k, r.right / k);
		}
	
		public static Rect operator +(Rect r, Vec2 v) 
		{
			return new Rect(r.top + v.y, r.bottom + v.y, r.left + v.x, r.right + v.x);
		}
	
		public static Rect operator +(Vec2 v, Rect r) 
		{
			return r + v;
		}
	
		public static Rect operator -(Rect r, Vec2 v) 
		{
			return new Rect(r.top - v.y, r.bottom - v.y, r.left - v.x, r.right - v.x);
		}
 	}
	
	/// <summary>
	/// Integer size; the float constructor truncates toward zero, so 10.7 becomes 10.
	/// </summary>
	public struct Size
	{
		public int width, height;
		public Size(float width, float height)
		{
			this.width = (int) width;
			this.height = (int) height;
		}
		
		public static Size CGSizeMake(float x, float y)
		{
			return new Size(x, y);
		}
		
		public Vec2 ToVec2()
		{
			return new Vec2(width, height);
		}

	}
}

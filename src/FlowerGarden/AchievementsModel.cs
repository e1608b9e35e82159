using FlowerGarden;


namespace FlowerGarden
{	
	/// <summary>
	/// AchievementPlantState.
	/// </summary>
	public enum AchievementPlantState
	{
		// Must be kept in sync with PlantGroupState enum.
		Any,
		Dry,
		Overwater,
		Empty,
		// Following ones apply only to a pot with more than one plant.
		Full,
		Full4
	}
	
	/// <summary>
	/// AchievementType.
	/// </summary>
	public enum AchievementType
	{
		Invalid,
		
		// Send bouquet n times.
		SendBouquetCount,
		
		// Unlock all seeds in the group.
		UnlockAllSeedsInGroup,
		
		// Plants a pot in a given point of the garden.
		// param1 = garden id
		// param2 = pot index
		PlantGardenPattern,
		
		// Plants n pots in the greenhouse, following pattern.
		PlantGardenPatternGreenhouse,

		// Plants n pots in the first plot of the greenhouse.
		PlantGardenPatternSecret,

		// Send bouquet with some flower in a state (dry or overwater).
		// Note: Bouquet must be complete (i.e. full).
		// param1 = 	AchievementComposition
		// param2 = 	enum AchievementPlantState
		// param3 = 	dryThreshold
		// param4 = 	overwaterThreshold
		SendBouquetWithState,
		
		// Send a bouquet with a dedicated composition.
		// Note: Bouquet must be complete (i.e. full).
		// param1 = 	enum AchievementComposition
		// param2 = 	value to be checked
		// param3 = 	0 for equality, 1 for greater than, 2 for greater than or equal to
		SendBouquetWithComposition,
		
		// Get a flower in a given state.
		// param1 = dryThreshold
		// param2 = optimalThreshold
		// param3 = overwaterThreshold
		PotGrownBetweenTimes,
		
		// Have all plants in a state (dry or overwater). Garden is assumed to be full.
		// param1 = 	enum AchievementPlantState
		// param2 = 	dryThreshold
		// param3 = 	overwaterThreshold
		GardenWithState,
		
		// Grows n < kMaxPotCount pots.
		// param1 = 	count
		GrownPotsCount,
		
		// Have the water form full for at least n seconds without being watered.
		// param1 = 	value to be checked
		Addict,
		
		// Grow a pot to day 2.
		// param1 = 		min
		Patience,
		
		// Send a bouquet when all flowers are day 2 or lower.
		Impatient,
		
		// Send a Christmas bouquet.
		// param1 = 	ChristmasBouquetType
		MerryChristmas,
		
		// Send a Valentine's Day bouquet.
		// param1 = 	ValentinesDayBouquetType.
		ValentinesDay,
		
		// Keep a pot alive and led to bloom while the app is closed
		// param1 =		days (pot has grown)
		// param2 = 	value to be checked (pot is still alive)
		KeepPotAlive,
		
		// Grow 3 flowers in the same pot, one by one
		GrowFlowersSamePot,
		
		// Regular task faults (faulty bouquet sent) without any task success in between
		// causes to skip the requests/tasks.
		// param1 = 	count to be given to get request
		RequestsInARow,
		
		// Send a bouquet with a color dust request in the same color as one of this pot flowers.
		// param1 = 	count of content of the color in the pot
		RequestWithColorDust,
		
		// Send a rainbow-colored bouquet request in a pot with all colors present
		// param1 = 	count of colors in the pot to be given to get request
		RainbowBouquet,
		
		// Have at least two different colors in a pot. 
		// param1 = 	min
		TwoColorsInPot,
		
		/// <summary>
		/// Must stay last; its value is the number of achievement types.
		/// </summary>
		Count
	}
}

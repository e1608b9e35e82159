/*
 * Tutorial steps in order, from Start = 0 to WaitingForFertilizerGrowthToEnd = 27, then
 * DoneGrowing = 255 and Done = 256.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TutorialState
	{
		Start = 0,
		Welcome,
		PressWaterButton,
		WaitingForWateringToEnd,
		RepeatWatering,
		WateringDone,
		WaitingForGrowthToEnd,
		SelectFlower1,
		CutFlower1,
		SelectFlower2,
		CutFlower2,
		GoToOverviewScreen,
		GoToBouquetScreen,
		EnterMessage,
		WaitingForMessage,
		WaitingToGoBackToBouquet,
		GoToSeedsScreen,
		TapPacket,
		PlantSeed,
		PressWaterButton2,
		WaitingForWateringToEnd2,
		RepeatWatering2,
		WaitingForGrowthToEnd2,
		WateringDone2,
		
		WateringDone3,
		
		PressFertilizer,
		ApplyFertilizer,
		WaitingForFertilizerGrowthToEnd,
		
		/// <summary>
		/// The jump to 255 leaves a gap above step 27, so every tutorial step compares less than
		/// DoneGrowing.
		/// </summary>
		DoneGrowing = 255, 
		Done,

		// Bounds the screens compare the current step against.
		WateringAllowed = PressWaterButton,
		GrowthConstant = GoToOverviewScreen,
		PlantTutorialRemoved = PressWaterButton2,
		FertilizerButtonShowing = PressFertilizer,
		/// <summary>
		/// Normal, End and StartPromptPending all equal 255, so they are interchangeable in
		/// comparisons and a switch cannot tell them apart.
		/// </summary>
		Normal = DoneGrowing,
		End = DoneGrowing,
		StartPromptPending = DoneGrowing
	};
}

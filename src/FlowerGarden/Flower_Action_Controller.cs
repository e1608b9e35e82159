/*
 * Panel states for flower actions, plus the actions as bit flags that can be combined, e.g. Cut |
 * Trash is 0x03; NotActive is the same value as Inactive.
 */
using System;


namespace FlowerGarden
{
	/// <summary>
	/// FlowerActionControllerState.
	/// </summary>
	public enum FlowerActionControllerState
	{
		Inactive,
		OpeningPanel,
		Active,
		ClosingPanel,
		FinalAnimation,
		NotActive = Inactive
	}
	
	/// <summary>
	/// FlowerAction
	/// </summary>
	[FlagsAttribute]
	public enum FlowerAction
	{
		Nothing					= 0x00,
		Cut						= 0x01,
		Trash					= 0x02,
		TrashPot				= 0x04,
		RemoveFromBouquet		= 0x08,
		TrashBouquet			= 0x10
	}
}

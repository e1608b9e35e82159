/*
 * Selects between normal plant-care touch handling and a flower or tag modal mode.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum PlantCareTouchMode
	{
		Normal,
		FlowerModal,
		TagModal
	};
}

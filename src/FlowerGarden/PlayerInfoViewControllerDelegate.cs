/*
 * Single callback raised when the player-info view is dismissed.
 */
using UnityEngine;

namespace FlowerGarden
{
	public interface PlayerInfoViewControllerDelegate
	{
		void PlayerInfoDismissed();		
	}
}

/*
 * Sound identifiers numbered from None = 0 to ColorDust = 28, followed by Count = 29 and a set of
 * aliases.
 */
using UnityEngine;
using Microsoft.Xna.Framework.Audio;

namespace FlowerGarden
{
	public enum SoundId
	{
		None = 0,
		IconClick,
		TabClick,
		WaterStart,
		WaterLoop,
		WaterEnd,
		Scissors,
		BouquetShuffle,
		BackgroundChange,
		Trash,
		MailSuccess,
		SeedsUnlocked,
		PotRotateStart,
		PotRotateLoop,
		PotRotateEnd,
		PotDrag0,
		PotDrag1,
		PotDrag2,
		PageTurning,
		Overwatered,
		WateringSuccess,
		PacketZoomIn,
		PacketZoomOut,
		TagZoomIn,
		TagZoomOut,
		Fertilizer,
		Achievement,
		AlertNotification,
		ColorDust,
		
		/// <summary>
		/// Count (29) is declared before the aliases, so they add no values and any id taken from
		/// an alias stays below Count.
		/// </summary>
		Count,

		// Other names the screens use for the sounds above (no sound of their own).
		Invalid = None,
		/// <summary>
		/// Since aliases share values, a switch cannot have separate cases for, say, Click and
		/// UIConfirm: both are 1, the same as IconClick and Popup.
		/// </summary>
		Click = IconClick,
		UIConfirm = IconClick,
		TapNews = IconClick,
		ButtonReleased1 = IconClick,
		ButtonReleased2 = MailSuccess,
		DashboardOpening = TabClick,
		PotRotationStart = PotRotateStart,
		PotRotationLoop = PotRotateLoop,
		PotRotationStop = PotRotateEnd,
		SlideLeft = PotDrag0,
		Swoosh = PacketZoomIn,
		ShowSeedPacketInfo = PacketZoomIn,
		SeedPacketInfo = PacketZoomOut,
		PlantTagFlipping = TagZoomIn,
		ItemDown = TagZoomOut,
		BugTouched = AlertNotification,
		NewRequest = AlertNotification,
		DustingPlant = ColorDust,
		Receipt = SeedsUnlocked,
		PlayerInfoButton = IconClick,
		BCCToggled = IconClick,
		MenuSlideIn = PacketZoomIn,
		Transition = PageTurning,
		Popup = IconClick,
		FlowerPull = Scissors,
		FlowerCut = BouquetShuffle,
		FlowerTrash = Trash,
	};
}

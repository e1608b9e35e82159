/*
 * Derives screen density figures from the DPI Unity reports, using 160 both as the baseline and as
 * the fallback when Unity reports 0.
 */
using UnityEngine;

namespace LanvaNor {
	public static class DisplayMetricsHelpers {
		public enum ResolutionType {
			ldpi,
			mdpi,
			hdpi,
			xhdpi
		}
		const float DEFAULT_DPI = 160.0f;
		public static ResolutionType GetResolutionType ()
		{
			var dpi = GetDPI ();

			var type = ResolutionType.ldpi;
			// The thresholds are checked in rising order, so the last one met wins: 250 DPI passes
			// 160 and 240 but not 320, giving hdpi.
			if (dpi >= DEFAULT_DPI)
				type = ResolutionType.mdpi;
			if (dpi >= 240)
				type = ResolutionType.hdpi;
			if (dpi >= 320)
				type = ResolutionType.xhdpi;
			
			return type;
		}
		public static float GetDPI() {
			return (Screen.dpi == 0.0f) ? DEFAULT_DPI : Screen.dpi;
		}
		/// <summary>
		/// Relative to the 160 baseline, 240 DPI gives 1.5 and an unreported DPI gives 1.
		/// </summary>
		public static float GetScale() {
			return GetDPI() / DEFAULT_DPI;
		}
		public static float GetResolutionTypeScale()
		{
			ResolutionType type = GetResolutionType();
			switch (type)
			{
				case ResolutionType.ldpi: return 0.75f;
				case ResolutionType.mdpi: return 1f;
				case ResolutionType.hdpi: return 1.5f;
				case ResolutionType.xhdpi: return 2f;
			}
			return 1f;
		}
	}
}

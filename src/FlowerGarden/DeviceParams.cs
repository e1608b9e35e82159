/*
 * Holds global screen, scaling and device-identity values as static fields. The numeric ones start
 * at 1 until DeviceParamsUtils.Calculate sets them, and layout code such as the menu panels reads
 * them directly.
 */
namespace FlowerGarden
{
	public class DeviceParams
	{
		public static int ScreenWidth = 1;
		public static int ScreenHeight = 1;
		public static float ScreenAspectRatio = 1.0f;
		public static float ScreenScale = 1.0f;
		public static float UITabHeight = 1.0f;
		public static float UIPageControlHeight = 1.0f;
		public static float ScreenScaleX = 1.0f;
		public static float ScreenScaleY = 1.0f;
		public static float ScreenScaleMin = 1.0f;
		public static float ScreenScaleMax = 1.0f;
	
		public static ushort AppCRC;
		
		public static bool IsiPad;
		public static bool IsiPad1;
		
		public static string uniqueIdentifier = null;
	}
}

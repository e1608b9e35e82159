/*
 * Fills the shared DeviceParams statics from the renderer's screen size and the device identifier,
 * and derives the bouquet tag size. It must run before any layout code reads those values.
 */
using System;
using LanvaNor;
using UnityEngine;

namespace FlowerGarden
{
	public class DeviceParamsUtils
	{
		public DeviceParamsUtils ()
		{
		}
		
		public static void Calculate()
		{
			DeviceParams.ScreenWidth = LanvaNor.Renderer.Instance.DeviceWidth;
			DeviceParams.ScreenHeight = LanvaNor.Renderer.Instance.FullHeight;
			
			DeviceParams.ScreenAspectRatio = (float)DeviceParams.ScreenWidth/(float)DeviceParams.ScreenHeight;
			
			DeviceParams.ScreenScale = 2f;
			
			DeviceParams.UITabHeight = GuiElementsSrc.TabBarHeight = DeviceParams.ScreenHeight/12.5f;
			DeviceParams.UIPageControlHeight = DeviceParams.ScreenHeight/40f;
			
			// Scale factors are relative to a 320x480 screen. For example, 640x960 gives 2 on both
			// axes, and Min and Max keep the smaller and the larger factor.
			DeviceParams.ScreenScaleX = DeviceParams.ScreenWidth/320.0f;
			DeviceParams.ScreenScaleY = DeviceParams.ScreenHeight/480.0f;
			
			DeviceParams.ScreenScaleMin = Math.Min(DeviceParams.ScreenScaleX, DeviceParams.ScreenScaleY);
			DeviceParams.ScreenScaleMax = Math.Max(DeviceParams.ScreenScaleX, DeviceParams.ScreenScaleY);
			
			string id = SystemInfo.deviceUniqueIdentifier;
			// Pads an odd-length identifier with a space, so the stored length is always even.
			if (id.Length%2 != 0) {
				id = id + " ";
			}
			DeviceParams.uniqueIdentifier = id;
			
			// Bouquet dimensions
			float bouquetScale = 1f / DeviceParams.ScreenScale;
			int bouquetWidth = 512;
			int bouquetHeight = 256;
			
			// Tag width is the 512-unit bouquet at half scale (256), raised to half the screen
			// width if that is larger. Height keeps the 2:1 ratio; for example, a 720-wide screen
			// gives 360 by 180.
			float tagWidth = bouquetScale * bouquetWidth;
			if (tagWidth < (DeviceParams.ScreenWidth * 0.5f)) {
				tagWidth = (DeviceParams.ScreenWidth * 0.5f);
			}
			
			float tagHeight = tagWidth * bouquetHeight / bouquetWidth;
			
			BouquetParams.TagWidth = (int)tagWidth;
			BouquetParams.TagHeight = (int)tagHeight;
		}
		
		
		public static string GetUniqueIdentifier()
		{
			return DeviceParams.uniqueIdentifier;
		}
	}
}

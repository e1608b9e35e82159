/*
 * Wraps a Unity RenderTexture created with ARGB32 colour and a 16-bit depth buffer, and exposes
 * its pixel size as Width, as Height, or as both through GetDimensions.
 */
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;
using UnityEngine;

namespace FlowerGarden
{
	public class RenderTarget
	{
		public RenderTarget(int width, int height)
		{
			UnityTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
		}
		
        public RenderTexture UnityTexture
		{
            get;
            set;
		}
		
		public int Width
		{
			get
			{
				return UnityTexture.width;
			}
		}
				
		public int Height
		{
			get
			{
				return UnityTexture.height;
			}
		}
		
		public void GetDimensions(out int width, out int height)
		{
			width = Width;
			height = Height;
		}
	}
		
}

/*
 * Texture formats RGBA8888, RGB565, A8 and PVR, numbered 0 to 3.
 */
namespace FlowerGarden
{
	public enum TextureFormat
	{
		RGBA8888,
		RGB565,
		A8,
		PVR
	}
}

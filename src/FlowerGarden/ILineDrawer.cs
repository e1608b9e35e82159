using Microsoft.Xna.Framework;


namespace FlowerGarden
{
	/// <summary>
	/// Draws a line between homogeneous points with w equal to 1.
	/// </summary>
	internal interface ILineDrawer
	{
		// IN: Start vertex (X, Y, Z, 1)
		// IN: End vertex (X, Y, Z, 1)
		// IN: Color
		void DrawLine(Vec4 start, Vec4 end, Color color);
	}
}

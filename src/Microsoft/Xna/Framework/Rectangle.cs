namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Integer rectangle given by its top-left corner and size.
	/// </summary>
	public struct Rectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public static Rectangle Empty { get { return new Rectangle(); } }
	}
}

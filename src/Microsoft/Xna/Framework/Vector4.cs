namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Four-component vector of the XNA-like layer, used for RGBA colors such as an effect's
	/// environment color.
	/// </summary>
	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}
}

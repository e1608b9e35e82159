namespace FlowerGarden
{
	/// <summary>
	/// The scene light for plants, pot and tag: an ambient colour and the colour of the single
	/// directional light.
	/// </summary>
	public struct LightingInfo
	{
		public Color m_ambient;
		public Color m_directional;

		/// <summary>
		/// The int argument only allows a constructor on a struct; both colours start white.
		/// </summary>
		public LightingInfo(int parameterless)
		{
			m_ambient = Color.White;
			m_directional = Color.White;
		}
	}
}

namespace FlowerGarden
{
	/// <para> The flower body model contains the actual petal and plant meshes, as well as their geometry
	/// to be sorted. As such this model cannot be shared between pots, since each pot will have different
	/// sorting. </para>
	
	/// <para> The flower body model is decoupled from the external textures, because two below-water
	/// textures won't be drawn at the same time, and one texture is used among all pots. (For the static
	/// model to be shared between pots, it must be considered valid across all pots, no known reference
	/// to pot index.) </para>
    	
	public struct FlowerBodyModel
	{
		public Mesh m_mesh;
		public int m_vertexCount;
		public Geometry<PlantVertex> m_geometry;
		public GeometryPlant m_geometryPlant;
	}
}

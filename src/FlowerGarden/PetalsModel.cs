/*
 * Bundles a petal mesh with its vertex count, gloss texture and the two geometry objects.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct PetalsModel
	{
		public Mesh m_mesh;
		public int m_vertexCount;
		public Texture m_glossMap;
		
		public Geometry<PetalVertex> m_geometry;
		public GeometryPetal m_geometryPetal;
	}
}

/*
 * Bundles a stem mesh with its plant-vertex geometry and plant geometry object.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct StemModel
	{
		public Mesh m_mesh;
		public Geometry<PlantVertex> m_geometry;
		public GeometryPlant m_geometryPlant;	
	}
}

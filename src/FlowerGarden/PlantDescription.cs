/*
 * Holds everything generated for one plant's visible state: the stem joints, the placements of
 * leaves, petals and sepals, the outline points each of those shares, and the body and head tube
 * profiles.
 */
namespace FlowerGarden
{
	/// <summary>
	/// Contains all the relevant information about the current visible state of a plant. Used to generate geometries.
	/// </summary>
	public struct PlantDescription
	{
		public StemDescription m_stem;
		public int m_stemJointIndex;
		
		public CountedArrayStorage<PetalDescription> m_leaves;
		public CountedArrayStorage<Vec2> m_leafShapePoints;
		
		public CountedArrayStorage<PetalDescription> m_petals;
		public CountedArrayStorage<Vec2> m_petalShapePoints;
		
		public CountedArrayStorage<PetalDescription> m_sepals;
		public CountedArrayStorage<Vec2> m_sepalShapePoints;
		
		public FlowerBodyDescription m_body;
		public FlowerBodyDescription m_head;
		
		/// <summary>
		/// The int argument is unused; it exists because the struct needs a constructor that
		/// allocates its arrays to the PlantParams maxima, which a default value would leave
		/// unallocated. Generation then only resizes and refills them.
		/// </summary>
		public PlantDescription(int parameterless)
		{
			m_stem = new StemDescription(0);
			m_stemJointIndex = 0;
			m_leaves = new CountedArrayStorage<PetalDescription>(PlantParams.MaxLeavesPerPlant);
			m_leafShapePoints = new CountedArrayStorage<Vec2>(PlantParams.MaxPointsPerPetalShape);
			m_petals = new CountedArrayStorage<PetalDescription>(PlantParams.MaxPetalCountPerFlower);
			m_petalShapePoints = new CountedArrayStorage<Vec2>(PlantParams.MaxPointsPerPetalShape);
			m_sepals = new CountedArrayStorage<PetalDescription>(PlantParams.MaxSepalCountPerFlower);
			m_sepalShapePoints = new CountedArrayStorage<Vec2>(PlantParams.MaxPointsPerSepalShape);
			m_body = new FlowerBodyDescription(0);
			m_head = new FlowerBodyDescription(0);
		}
	}
}

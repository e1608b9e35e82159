/*
 * Turns a plant's growth targets and an age into its current shape. Grow converts the age into a
 * progress value t from the germination and growth times, and each plant part then interpolates
 * its ParamRange values with CubicInterp. The stem's length progress then drives how many leaf
 * nodes exist and what color they are. The two structs describe a flower body's growth ranges and
 * its grown state, each streamed field by field in a fixed order.
 */
using System;
using System.IO;

namespace FlowerGarden
{
	public struct FlowerBodyGrowthInfo : IWriteToStream, IReadFromStream
	{
		/// <summary>
		/// Progress point at which the body starts to grow; GrowBody re-bases t so it runs from 0
		/// to 1 after this point.
		/// </summary>
		public float m_startT;
		public ParamRange m_length;
		public ParamRange m_radius;
		public ParamRange m_distanceFromStem;

		public ParamRange m_colorR;
		public ParamRange m_colorG;
		public ParamRange m_colorB;

		public void Write(BinaryWriter writer)
		{
			writer.Write(m_startT);
			m_length.Write(writer);
			m_radius.Write(writer);
			m_distanceFromStem.Write(writer);

			m_colorR.Write(writer);
			m_colorG.Write(writer);
			m_colorB.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_startT = source.ReadSingle();
			m_length = ParamRange.Read(source);
			m_radius = ParamRange.Read(source);
			m_distanceFromStem = ParamRange.Read(source);

			m_colorR = ParamRange.Read(source);
			m_colorG = ParamRange.Read(source);
			m_colorB = ParamRange.Read(source);	
		}
	}

	public struct FlowerBodyInfo : IWriteToStream, IReadFromStream
	{
		public float m_length;
		public float m_radius;
		public int m_radialSegments;

		public Color m_color;
		public float m_distanceFromStem;

		public int m_pointCount;
		/// <summary>
		/// Fixed-size buffer of MaxBodyShapePointCount points. m_pointCount says how many are in
		/// use, but Write and Read stream the whole buffer.
		/// </summary>
		public Vec2[] m_paramShapePoints;

		public FlowerBodyInfo(int parameterless)
		{
			m_length = 0.02f;
			m_radius = 0.02f;
			m_radialSegments = 5;
			m_color = new Color(0, 1, 0);
			m_distanceFromStem = 0.0f;

			m_pointCount = 0;
			m_paramShapePoints = new Vec2[PlantParams.MaxBodyShapePointCount];
			for (int i = 0; i < PlantParams.MaxBodyShapePointCount; ++i)
			{
				m_paramShapePoints[i] = new Vec2(0.0f, 0.0f);
			}
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(m_length);
			writer.Write(m_radius);
			writer.Write(m_radialSegments);

			m_color.Write(writer);
			writer.Write(m_distanceFromStem);

			writer.Write(m_pointCount);
			for (int i = 0; i < PlantParams.MaxBodyShapePointCount; ++i)
			{
				m_paramShapePoints[i].Write(writer);
			}
		}

		public void Read(BinaryReader source)
		{
			m_length = source.ReadSingle();
			m_radius = source.ReadSingle();
			m_radialSegments = source.ReadInt32();

			m_color.Read(source);
			m_distanceFromStem = source.ReadSingle();

			m_pointCount = source.ReadInt32();
			for (int i = 0; i < PlantParams.MaxBodyShapePointCount; ++i)
			{
				m_paramShapePoints[i] = new Vec2(source.ReadSingle(), source.ReadSingle());
			}
		}

		#region Public interface
		/// <summary>
		/// Copies every field but keeps this instance's own point array and copies the elements
		/// into it, so the two structs do not share an array after the assignment.
		/// </summary>
		public void Copy(FlowerBodyInfo source)
		{
			var points = m_paramShapePoints;
			this = source;
			m_paramShapePoints = points;

			for (int i = 0; i < PlantParams.MaxBodyShapePointCount; ++i)
			{
				m_paramShapePoints[i] = source.m_paramShapePoints[i];
			}
		}
		#endregion
	}

	public class PlantGrower
	{
		/// <summary>
		/// Re-bases t to start at r.startT, applies the smoothstep 3t²-2t³, then lerps from a
		/// toward b. A startT of 0.5 and a t of 0.75 give 0.5, halfway between a and b. The result
		/// is not clamped above, so callers cap t at 1.
		/// </summary>
		public static float CubicInterp(ParamRange r, float globalT)
		{
			float tt = Math.Max(0.0f, (globalT - r.startT) / (1.0f - r.startT));
			float t = -2.0f * tt * tt * tt + 3.0f * tt * tt;
			return Lerp.Do(r.a, r.b, t);
		}

		public static void GrowStem(float unboundT, ref StemInfo stem, StemGrowthInfo growth)
		{
			float t = Math.Min(unboundT, 1.0f);
			stem.m_radius = CubicInterp(growth.m_radius, t);
			stem.m_length = CubicInterp(growth.m_length, t);
			stem.m_color.r = CubicInterp(growth.m_colorR, t);
			stem.m_color.g = CubicInterp(growth.m_colorG, t);
			stem.m_color.b = CubicInterp(growth.m_colorB, t);

			stem.m_headOffset = new Vec2(0.0f, 0.0f);
		}

		/// <summary>
		/// Sizes, insertion angle and radius use progress re-based at the petal's own startT, while
		/// colors and gloss use plain t. Sizes and radius are multiplied by scale.
		/// </summary>
		public static void GrowPetals(float unboundT, ref PetalInfo petals, ref PetalArrangement arrangement, PetalGrowthInfo growth, float scale)
		{
			float t = Math.Min(unboundT, 1.0f);
			float tt = Math.Max(0.0f, (t - growth.m_startT) / (1.0f - growth.m_startT));
			petals.m_length = CubicInterp(growth.m_length, tt) * scale;
			petals.m_width = CubicInterp(growth.m_width, tt) * scale;
			petals.m_curvature = CubicInterp(growth.m_curvature, tt);

			petals.m_colorInner.r = CubicInterp(growth.m_colorInnerR, t);
			petals.m_colorInner.g = CubicInterp(growth.m_colorInnerG, t);
			petals.m_colorInner.b = CubicInterp(growth.m_colorInnerB, t);
			petals.m_colorOuter.r = CubicInterp(growth.m_colorOuterR, t);
			petals.m_colorOuter.g = CubicInterp(growth.m_colorOuterG, t);
			petals.m_colorOuter.b = CubicInterp(growth.m_colorOuterB, t);

			petals.m_gloss = CubicInterp(growth.m_gloss, t);

			arrangement.m_insertionAngle = CubicInterp(growth.m_insertionAngle, tt);
			arrangement.m_radius = CubicInterp(growth.m_radius, tt) * scale;
		}

		/// <summary>
		/// Same as GrowPetals, except that the colors also use the re-based progress.
		/// </summary>
		public static void GrowBody(float unboundT, ref FlowerBodyInfo body, FlowerBodyGrowthInfo growth, float scale)
		{
			float t = Math.Min(unboundT, 1.0f);
			float tt = Math.Max(0.0f, (t - growth.m_startT) / (1.0f - growth.m_startT));
			body.m_length = CubicInterp(growth.m_length, tt) * scale;
			body.m_radius = CubicInterp(growth.m_radius, tt) * scale;

			body.m_distanceFromStem = CubicInterp(growth.m_distanceFromStem, tt) * scale;

			body.m_color.r = CubicInterp(growth.m_colorR, tt);
			body.m_color.g = CubicInterp(growth.m_colorG, tt);
			body.m_color.b = CubicInterp(growth.m_colorB, tt);
		}

		/// <summary>
		/// The leaf node count grows with stemT, truncated and capped: 4 maximum leaves and a stemT
		/// of 0.5 give 2 nodes. Node spacing uses the final stem length, so nodes keep their places
		/// as the stem grows.
		/// </summary>
		public static void GrowLeaves(float t, float stemT, ref FoliageInfo foliage, FoliageGrowthInfo growth, StemGrowthInfo stem)
		{
			foliage.m_leafNodeCount = Math.Min(growth.m_maxLeafCount, (int)(stemT * (growth.m_maxLeafCount + 1)));

			foliage.m_distanceBetweenNodes = stem.m_length.b / (growth.m_maxLeafCount + 1);

			foliage.m_leafInfo.m_colorInner.r = CubicInterp(growth.m_leaf.m_colorInnerR, stemT);
			foliage.m_leafInfo.m_colorInner.g = CubicInterp(growth.m_leaf.m_colorInnerG, stemT);
			foliage.m_leafInfo.m_colorInner.b = CubicInterp(growth.m_leaf.m_colorInnerB, stemT);
			foliage.m_leafInfo.m_colorOuter.r = CubicInterp(growth.m_leaf.m_colorOuterR, stemT);
			foliage.m_leafInfo.m_colorOuter.g = CubicInterp(growth.m_leaf.m_colorOuterG, stemT);
			foliage.m_leafInfo.m_colorOuter.b = CubicInterp(growth.m_leaf.m_colorOuterB, stemT);
			foliage.m_leafInfo.m_gloss = CubicInterp(growth.m_leaf.m_gloss, stemT);

			for (int i = 0; i < foliage.m_leafNodeCount; ++i)
			{
				float nodeDistanceAlongStem = (i + 1) / (float)(growth.m_maxLeafCount + 1);
				// Each node starts growing once t passes its fraction along the stem. With 4
				// maximum leaves node 0 sits at 0.2, so a t of 0.3 with a leaf growth time of 0.2
				// gives 0.5.
				float tt = Clamp.Do(0.0f, 1.0f, (t - nodeDistanceAlongStem) / growth.m_leafGrowthTime);

				for (int j = 0; j < foliage.m_leavesPerNode; ++j)
				{
					// Read, changed and written back at the same index; m_leafNodeCount times
					// m_leavesPerNode must fit within m_leafInstanceInfos.
					var leaf = foliage.m_leafInstanceInfos[(i * foliage.m_leavesPerNode) + j];
					leaf.m_length = CubicInterp(growth.m_leaf.m_length, tt);
					leaf.m_width = CubicInterp(growth.m_leaf.m_width, tt);
					leaf.m_curvature = CubicInterp(growth.m_leaf.m_curvature, tt);

					foliage.m_leafInstanceInfos[(i * foliage.m_leavesPerNode) + j] = leaf;
					
				}
			}
		}

		public static void Grow(float time, ref PlantInfo plant, PlantGrowthInfo growth)
		{
			// Progress is (time - germination) / growth time, floored at 0 and unbounded above; a
			// zero or negative growth time counts as fully grown (1). Germination 2 and growth 10
			// at time 7 give 0.5.
			float t = growth.m_growthTime > 0.0f ? Math.Max(0.0f, (time - growth.m_germinationTime) / growth.m_growthTime) : 1.0f;

			GrowStem(t, ref plant.m_stemInfo, growth.m_stem);
			GrowPetals(t, ref plant.m_petalInfo, ref plant.m_petalArrangement, growth.m_petal, growth.m_flowerScale);
			GrowPetals(t, ref plant.m_sepalInfo, ref plant.m_sepalArrangement, growth.m_sepal, growth.m_flowerScale);
			GrowBody(t, ref plant.m_bodyInfo, growth.m_body, growth.m_flowerScale);
			GrowBody(t, ref plant.m_headInfo, growth.m_head, growth.m_flowerScale);

			// Fraction of the final stem length reached so far; 0 when the final length is about
			// zero, which avoids dividing by it.
			float stemT = growth.m_stem.m_length.b > 0.0001f ? plant.m_stemInfo.m_length / growth.m_stem.m_length.b : 0.0f;
			GrowLeaves(t, stemT, ref plant.m_foliageInfo, growth.m_foliage, growth.m_stem);
		}
	}
}

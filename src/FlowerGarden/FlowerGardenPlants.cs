/*
 * Describes a plant as plain structs: per-plant values for stem, foliage, petals, sepals, flower
 * body and head, plus matching growth ranges. Each struct writes its fields to a binary stream and
 * reads them back in one fixed order, so Read must mirror Write exactly. Nested structs hand off
 * to their members' Write and Read, so a record's byte layout is its parts laid end to end.
 * PlantModelUtils creates, locks, unlocks and frees a plant model's six GPU meshes, sizing each
 * lock from a PlantDescription. PlantNavigationController runs the per-frame scroll between active
 * pots and the greenhouse camera shift as a small state machine, using limits from PlantParams.
 */
using LanvaNor;
using System;
using System.IO;
using System.Xml.Serialization;

namespace FlowerGarden
{
	/// <summary>
	/// Placement values for a set of petals; PlantInfo holds one for petals and a second one for
	/// sepals.
	/// </summary>
	public struct PetalArrangement : IReadFromStream, IWriteToStream
	{
		public int m_count;
		public float m_radius;
		public float m_distanceFromTip;
		public float m_insertionAngle;
		public float m_insertionAngleAtCenter;
		public float m_phyllotaxisFactor;
		public float m_phyllotaxisAngle;
		
		/// <summary>
		/// The int argument is ignored and callers pass 0. C# structs cannot declare a
		/// parameterless constructor here, so this overload is what gives the non-zero defaults.
		/// </summary>
		public PetalArrangement(int parameterless)
		{
			m_count = 5;
			m_radius = 0.005f;
			m_distanceFromTip = 0.0f;
			m_insertionAngle = 0.0f;
			m_insertionAngleAtCenter = 0.0f;
			m_phyllotaxisFactor = 0.0f;
			m_phyllotaxisAngle = 2.3998272f;
		}
		
		/// <summary>
		/// One int32 and six singles, 28 bytes in all. Read consumes them in the same order, so a
		/// new field must be added at the same place in both methods.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_count);
			writer.Write(m_radius);
			writer.Write(m_distanceFromTip);
			writer.Write(m_insertionAngle);
			writer.Write(m_insertionAngleAtCenter);
			writer.Write(m_phyllotaxisFactor);
			writer.Write(m_phyllotaxisAngle);
		}

		public void Read(BinaryReader source)
		{
			m_count = source.ReadInt32();
			m_radius = source.ReadSingle();
			m_distanceFromTip = source.ReadSingle();
			m_insertionAngle = source.ReadSingle();
			m_insertionAngleAtCenter = source.ReadSingle();
			m_phyllotaxisFactor = source.ReadSingle();
			m_phyllotaxisAngle = source.ReadSingle();
		}
	}

	/// <summary>
	/// Shape values for one petal, embedded in PetalInfo. It has the same Write/Read pair as the
	/// other structs without declaring the stream interfaces.
	/// </summary>
	public struct PetalShape
	{
		public int m_sampleCount;
		public float m_p0x;
		public float m_p1Dist;
		public float m_p1Angle;
		public float m_p2Dist;
		public float m_p2Angle;
		public float m_p3x;
		
		public PetalShape(int parameterless)
		{
			m_sampleCount = 5;
			m_p0x = 0.0f;
			m_p1Dist = 1.0f;
			m_p1Angle = 0.0f;
			m_p2Dist = 1.0f;
			m_p2Angle = 0.0f;
			m_p3x = 0.0f;
		}
		
		/// <summary>
		/// Seven 4-byte values, 28 bytes, in the order Read expects.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_sampleCount);
			writer.Write(m_p0x);
			writer.Write(m_p1Dist);
			writer.Write(m_p1Angle);
			writer.Write(m_p2Dist);
			writer.Write(m_p2Angle);
			writer.Write(m_p3x);
		}

		public void Read(BinaryReader source)
		{
			m_sampleCount = source.ReadInt32();
			m_p0x = source.ReadSingle();
			m_p1Dist = source.ReadSingle();
			m_p1Angle = source.ReadSingle();
			m_p2Dist = source.ReadSingle();
			m_p2Angle = source.ReadSingle();
			m_p3x = source.ReadSingle();
		}
	}

	/// <summary>
	/// Growth ranges for a petal-like part; FoliageGrowthInfo reuses it for leaves and
	/// PlantGrowthInfo for petals and sepals. Each ParamRange is written by its instance Write and
	/// restored by the static ParamRange.Read, which returns a new value rather than filling one in
	/// place.
	/// </summary>
	public struct PetalGrowthInfo : IReadFromStream, IWriteToStream
	{
		public float m_startT;
		public ParamRange m_length;
		public ParamRange m_width;
		public ParamRange m_curvature;
		public ParamRange m_insertionAngle;
		public ParamRange m_radius;
		public ParamRange m_colorInnerR;
		public ParamRange m_colorInnerG;
		public ParamRange m_colorInnerB;
		public ParamRange m_colorOuterR;
		public ParamRange m_colorOuterG;
		public ParamRange m_colorOuterB;
		public ParamRange m_gloss;
		
		/// <summary>
		/// Only length, width and gloss get explicit ranges. The remaining ranges use ParamRange's
		/// parameterless construction.
		/// </summary>
		public PetalGrowthInfo(int parameterless)
		{
			m_startT = 0.0f;
			m_length = new ParamRange(0.001f, 0.01f);
			m_width = new ParamRange(0.001f, 0.01f);
			m_gloss = new ParamRange(0.1f, 0.3f);
			m_curvature = new ParamRange();
			m_insertionAngle = new ParamRange();
			m_radius = new ParamRange();
			m_colorInnerR = new ParamRange();
			m_colorInnerG = new ParamRange();
			m_colorInnerB = new ParamRange();
			m_colorOuterR = new ParamRange();
			m_colorOuterG = new ParamRange();
			m_colorOuterB = new ParamRange();
		}
		
		/// <summary>
		/// The stream order differs from the declaration order: gloss comes last, after the outer
		/// colour channels. Read follows this stream order, not the declarations.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_startT);
			m_length.Write(writer);
			m_width.Write(writer);
			m_curvature.Write(writer);
			m_insertionAngle.Write(writer);
			m_radius.Write(writer);
			m_colorInnerR.Write(writer);
			m_colorInnerG.Write(writer);
			m_colorInnerB.Write(writer);
			m_colorOuterR.Write(writer);
			m_colorOuterG.Write(writer);
			m_colorOuterB.Write(writer);
			m_gloss.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_startT = source.ReadSingle();
			m_length = ParamRange.Read(source);
			m_width = ParamRange.Read(source);
			m_curvature = ParamRange.Read(source);
			m_insertionAngle = ParamRange.Read(source);
			m_radius = ParamRange.Read(source);
			m_colorInnerR = ParamRange.Read(source);
			m_colorInnerG = ParamRange.Read(source);
			m_colorInnerB = ParamRange.Read(source);
			m_colorOuterR = ParamRange.Read(source);
			m_colorOuterG = ParamRange.Read(source);
			m_colorOuterB = ParamRange.Read(source);
			m_gloss = ParamRange.Read(source);
		}
	}

	/// <summary>
	/// Concrete values for one petal type. FoliageInfo also uses it for the leaf appearance, and
	/// PlantInfo for both petals and sepals.
	/// </summary>
	public struct PetalInfo : IReadFromStream, IWriteToStream
	{
		public float m_length;
		public float m_width;
		public Color m_colorInner;
		public Color m_colorOuter;
		public int m_textureMaskIndex;
		public PetalShape m_shape;
		public float m_curvature;
		public float m_curvatureAtCenter;
		public float m_spiral;
		public float m_fold;
		public float m_gloss;
		public float m_springFactor;
		public float m_springDampening;
		
		public PetalInfo(int parameterless)
		{
			m_length = 0.06f;
			m_width = 0.03f;
			m_colorInner = new Color(0.9f, 0.8f, 0.1f);
			m_colorOuter = new Color(0.7f, 0.9f, 0.9f);
			m_textureMaskIndex = 0;
			m_curvature = 0.0f;
			m_curvatureAtCenter = 0.0f;
			m_spiral = 0.0f;
			m_fold = 0.0f;
			m_gloss = 0.3f;
			m_springFactor = 0.3f;
			m_springDampening = 0.98f;
			// Built with PetalShape(0) so the shape gets its non-zero sample count and control
			// distances instead of all zeros.
			m_shape = new PetalShape(0);
		}
		
		/// <summary>
		/// The two colours and the shape sit in the middle of the record. Read fills them in place
		/// through their own Read methods, so the nested layouts must also stay in step.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_length);
			writer.Write(m_width);
			m_colorInner.Write(writer);
			m_colorOuter.Write(writer);
			writer.Write(m_textureMaskIndex);
			m_shape.Write(writer);
			writer.Write(m_curvature);
			writer.Write(m_curvatureAtCenter);
			writer.Write(m_spiral);
			writer.Write(m_fold);
			writer.Write(m_gloss);
			writer.Write(m_springFactor);
			writer.Write(m_springDampening);
		}

		public void Read(BinaryReader source)
		{
			m_length = source.ReadSingle();
			m_width = source.ReadSingle();
			m_colorInner.Read(source);
			m_colorOuter.Read(source);
			m_textureMaskIndex = source.ReadInt32();
			m_shape.Read(source);
			m_curvature = source.ReadSingle();
			m_curvatureAtCenter = source.ReadSingle();
			m_spiral = source.ReadSingle();
			m_fold = source.ReadSingle();
			m_gloss = source.ReadSingle();
			m_springFactor = source.ReadSingle();
			m_springDampening = source.ReadSingle();
		}
	}

	/// <summary>
	/// Leaf growth settings: a leaf count limit, a growth time and a PetalGrowthInfo range set used
	/// for every leaf.
	/// </summary>
	public struct FoliageGrowthInfo : IReadFromStream, IWriteToStream
	{
		public int m_maxLeafCount;
		public float m_leafGrowthTime;
		public PetalGrowthInfo m_leaf;
		
		public FoliageGrowthInfo(int parameterless)
		{
			m_maxLeafCount = 0;
			m_leafGrowthTime = 0.2f;
			m_leaf = new PetalGrowthInfo(0);
		}
		
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_maxLeafCount);
			writer.Write(m_leafGrowthTime);
			m_leaf.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_maxLeafCount = source.ReadInt32();
			m_leafGrowthTime = source.ReadSingle();
			m_leaf.Read(source);
		}
	}

	/// <summary>
	/// Per-leaf-instance values, 12 bytes when serialized; FoliageInfo keeps a fixed array of
	/// these.
	/// </summary>
	public struct LeafInfo : IReadFromStream, IWriteToStream
	{
		public float m_length;
		public float m_width;
		public float m_curvature;
		
		public LeafInfo(int parameterless)
		{
			m_length = 0.05f;
			m_width = 0.02f;
			m_curvature = 0.0f;
		}
		
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_length);
			writer.Write(m_width);
			writer.Write(m_curvature);
		}

		public void Read(BinaryReader source)
		{
			m_length = source.ReadSingle();
			m_width = source.ReadSingle();
			m_curvature = source.ReadSingle();
		}
	}

	/// <summary>
	/// Describes the leaf nodes along the stem, the shared leaf appearance and a fixed-length array
	/// of per-leaf values.
	/// </summary>
	public struct FoliageInfo : IReadFromStream, IWriteToStream
	{
		public int m_leafNodeCount;
		public float m_distanceBetweenNodes;
		public int m_leavesPerNode;
		public float m_divergenceAngle;
		public float m_insertionAngle;
		public float m_leafHeightOffset;
		public PetalInfo m_leafInfo;
		public LeafInfo[] m_leafInstanceInfos;
		
		public FoliageInfo(int parameterless)
		{
			m_leafNodeCount = 0;
			m_distanceBetweenNodes = 0.1f;
			m_leavesPerNode = 1;
			m_divergenceAngle = 2.4085538f;
			m_insertionAngle = 0.0f;
			m_leafHeightOffset = 0.0f;
			// The array always has MaxLeavesPerPlant entries, whatever m_leafNodeCount and
			// m_leavesPerNode say. A default(FoliageInfo) has a null array and fails in Write,
			// Read and Copy, so instances must come from this constructor first.
			m_leafInstanceInfos = new LeafInfo[PlantParams.MaxLeavesPerPlant];
			for (int i = 0; i < PlantParams.MaxLeavesPerPlant; i++)
			{
				m_leafInstanceInfos[i] = new LeafInfo(0);
			}
			m_leafInfo = new PetalInfo(0);
		}
		
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_leafNodeCount);
			writer.Write(m_distanceBetweenNodes);
			writer.Write(m_leavesPerNode);
			writer.Write(m_divergenceAngle);
			writer.Write(m_insertionAngle);
			writer.Write(m_leafHeightOffset);
			m_leafInfo.Write(writer);
			// All 64 entries are written even when fewer leaves exist, 64 × 12 = 768 bytes, so the
			// record has a fixed length.
			for (int i = 0; i < PlantParams.MaxLeavesPerPlant; i++)
			{
				m_leafInstanceInfos[i].Write(writer);
			}
		}

		public void Read(BinaryReader source)
		{
			m_leafNodeCount = source.ReadInt32();
			m_distanceBetweenNodes = source.ReadSingle();
			m_leavesPerNode = source.ReadInt32();
			m_divergenceAngle = source.ReadSingle();
			m_insertionAngle = source.ReadSingle();
			m_leafHeightOffset = source.ReadSingle();
			m_leafInfo.Read(source);
			// Indexing an array of structs yields the stored element itself, so Read fills the
			// existing array in place instead of a temporary copy.
			for (int i = 0; i < PlantParams.MaxLeavesPerPlant; i++)
			{
				m_leafInstanceInfos[i].Read(source);
			}
		}
		
		/// <summary>
		/// Plain struct assignment copies the array reference, so `this = source` alone would leave
		/// both values sharing one array. Copy keeps this instance's array, assigns everything
		/// else, restores the array and copies the elements across. Both arrays need at least
		/// MaxLeavesPerPlant entries.
		/// </summary>
		public void Copy(FoliageInfo source)
		{
			LeafInfo[] arr = m_leafInstanceInfos;
			this = source;
			m_leafInstanceInfos = arr;
			for (int i = 0; i < PlantParams.MaxLeavesPerPlant; i++)
			{
				m_leafInstanceInfos[i] = source.m_leafInstanceInfos[i];
			}
		}
	}
	
	/// <summary>
	/// No constructor is declared, so new StemGrowthInfo() leaves every range at ParamRange's
	/// default value.
	/// </summary>
	public struct StemGrowthInfo : IReadFromStream, IWriteToStream
	{
		public ParamRange m_radius;
		public ParamRange m_length;
		public ParamRange m_colorR;
		public ParamRange m_colorG;
		public ParamRange m_colorB;

		public void Write(BinaryWriter writer)
		{
			m_radius.Write(writer);
			m_length.Write(writer);
			m_colorR.Write(writer);
			m_colorG.Write(writer);
			m_colorB.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_radius = ParamRange.Read(source);
			m_length = ParamRange.Read(source);
			m_colorR = ParamRange.Read(source);
			m_colorG = ParamRange.Read(source);
			m_colorB = ParamRange.Read(source);
		}
	}

	/// <summary>
	/// Concrete stem values for one plant: size, segment counts, colour, head offset and spring
	/// settings.
	/// </summary>
	public struct StemInfo : IReadFromStream, IWriteToStream
	{
		public float m_radius;
		public float m_length;
		public float m_lengthSegments;
		public float m_radialSegments;
		public Color m_color;
		public Vec2 m_headOffset;
		public float m_springFactor;
		public float m_springDampening;
		
		public StemInfo(int parameterless)
		{
			m_radius = 0.02f;
			m_length = 0.2f;
			m_lengthSegments = 1f;
			m_radialSegments = 5f;
			m_color = new Color(0f, 0.9f, 0.1f);
			m_headOffset = new Vec2(0f, 0f);
			m_springFactor = 0.3f;
			m_springDampening = 0.94f;
		}
		
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_radius);
			writer.Write(m_length);
			writer.Write(m_lengthSegments);
			writer.Write(m_radialSegments);
			m_color.Write(writer);
			m_headOffset.Write(writer);
			writer.Write(m_springFactor);
			writer.Write(m_springDampening);
		}

		public void Read(BinaryReader source)
		{
			m_radius = source.ReadSingle();
			m_length = source.ReadSingle();
			m_lengthSegments = source.ReadSingle();
			m_radialSegments = source.ReadSingle();
			m_color.Read(source);
			// The head offset is rebuilt from two singles passed straight to the Vec2 constructor.
			// This only round-trips if Vec2.Write emits exactly two floats in constructor order,
			// while Color is read in place by its own Read.
			m_headOffset = new Vec2(source.ReadSingle(), source.ReadSingle());
			m_springFactor = source.ReadSingle();
			m_springDampening = source.ReadSingle();
		}
	}

	/// <summary>
	/// Top-level growth description: timing and water levels, then growth ranges for stem, foliage,
	/// flower body, head, petals and sepals.
	/// </summary>
	public struct PlantGrowthInfo : IReadFromStream, IWriteToStream
	{
		public float m_germinationTime;
		public float m_growthTime;
		public float m_flowerScale;
		public float m_dryLevel;
		public float m_overwaterLevel;
		public StemGrowthInfo m_stem;
		public FoliageGrowthInfo m_foliage;
		public FlowerBodyGrowthInfo m_body;
		public FlowerBodyGrowthInfo m_head;
		public PetalGrowthInfo m_petal;
		public PetalGrowthInfo m_sepal;

		public PlantGrowthInfo(int parameterless)
		{
			m_germinationTime = 0;
			m_growthTime = 24;
			m_flowerScale = 1.0f;
			m_dryLevel = 1;
			m_overwaterLevel = 9;
			m_stem = new StemGrowthInfo();
			m_foliage = new FoliageGrowthInfo(0);
			m_body = new FlowerBodyGrowthInfo();
			m_head = new FlowerBodyGrowthInfo();
			m_petal = new PetalGrowthInfo(0);
			m_sepal = new PetalGrowthInfo(0);
		}
		
		/// <summary>
		/// Five singles, then each nested record in declaration order; Read repeats this sequence
		/// exactly.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_germinationTime);
			writer.Write(m_growthTime);
			writer.Write(m_flowerScale);
			writer.Write(m_dryLevel);
			writer.Write(m_overwaterLevel);
			m_stem.Write(writer);
			m_foliage.Write(writer);
			m_body.Write(writer);
			m_head.Write(writer);
			m_petal.Write(writer);
			m_sepal.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_germinationTime = source.ReadSingle();
			m_growthTime = source.ReadSingle();
			m_flowerScale = source.ReadSingle();
			m_dryLevel = source.ReadSingle();
			m_overwaterLevel = source.ReadSingle();
			m_stem.Read(source);
			m_foliage.Read(source);
			m_body.Read(source);
			m_head.Read(source);
			m_petal.Read(source);
			m_sepal.Read(source);
		}
	}

	/// <summary>
	/// Full stored state of one plant: active flag, seed index, position, y rotation and the
	/// description of every part.
	/// </summary>
	public struct PlantInfo : IReadFromStream, IWriteToStream
	{
		public bool m_active;
		public int m_seedIndex;
		public Vec4 m_pos;
		public float m_yRotation;
		public StemInfo m_stemInfo;
		public FoliageInfo m_foliageInfo;
		public PetalArrangement m_petalArrangement;
		public PetalInfo m_petalInfo;
		public PetalArrangement m_sepalArrangement;
		public PetalInfo m_sepalInfo;
		public FlowerBodyInfo m_bodyInfo;
		public FlowerBodyInfo m_headInfo;

		public PlantInfo(int parameterless)
		{
			m_active = false;
			m_seedIndex = -1;
			m_pos = new Vec4(0.0f, 0.0f, 0.0f, 1.0f);
			m_yRotation = 0.0f;
			m_stemInfo = new StemInfo(0);
			m_foliageInfo = new FoliageInfo(0);
			m_petalArrangement = new PetalArrangement(0);
			m_petalInfo = new PetalInfo(0);
			m_sepalArrangement = new PetalArrangement(0);
			m_sepalInfo = new PetalInfo(0);
			m_bodyInfo = new FlowerBodyInfo(0);
			m_headInfo = new FlowerBodyInfo(0);
		}
		
		public void Write(BinaryWriter writer)
		{
			// The flag is stored as a 4-byte int, 1 or 0, rather than BinaryWriter's one-byte
			// bool. Read treats any non-zero int as true.
			int act = m_active ? 1 : 0;
			writer.Write(act);
			writer.Write(m_seedIndex);
			m_pos.Write(writer);
			writer.Write(m_yRotation);
			m_stemInfo.Write(writer);
			m_foliageInfo.Write(writer);
			m_petalArrangement.Write(writer);
			m_petalInfo.Write(writer);
			m_sepalArrangement.Write(writer);
			m_sepalInfo.Write(writer);
			m_bodyInfo.Write(writer);
			m_headInfo.Write(writer);
		}

		public void Read(BinaryReader source)
		{
			m_active = source.ReadInt32() != 0;
			m_seedIndex = source.ReadInt32();
			// The position comes from four singles read in constructor argument order. The C# spec
			// evaluates arguments left to right, so they match the stream order, provided
			// Vec4.Write writes the same four floats in that order.
			m_pos = new Vec4(source.ReadSingle(), source.ReadSingle(), source.ReadSingle(), source.ReadSingle());
			m_yRotation = source.ReadSingle();
			m_stemInfo.Read(source);
			m_foliageInfo.Read(source);
			m_petalArrangement.Read(source);
			m_petalInfo.Read(source);
			m_sepalArrangement.Read(source);
			m_sepalInfo.Read(source);
			m_bodyInfo.Read(source);
			m_headInfo.Read(source);
		}

		/// <summary>
		/// The flat struct fields are assigned directly, while foliage, body and head go through
		/// their own Copy methods. For foliage this keeps this instance's leaf array, so the two
		/// PlantInfo values never share it.
		/// </summary>
		public void Copy(PlantInfo source)
		{
			m_active = source.m_active;
			m_seedIndex = source.m_seedIndex;
			m_pos = source.m_pos;
			m_yRotation = source.m_yRotation;
			m_stemInfo = source.m_stemInfo;
			m_petalArrangement = source.m_petalArrangement;
			m_petalInfo = source.m_petalInfo;
			m_sepalArrangement = source.m_sepalArrangement;
			m_sepalInfo = source.m_sepalInfo;
			m_foliageInfo.Copy(source.m_foliageInfo);
			m_bodyInfo.Copy(source.m_bodyInfo);
			m_headInfo.Copy(source.m_headInfo);
		}
	}

	/// <summary>
	/// The GPU-side meshes of one plant: stem, leaves (stored as a PetalsModel) and the flower's
	/// four meshes.
	/// </summary>
	public struct PlantModel
	{
		public StemModel m_stem;
		public PetalsModel m_leaves;
		public FlowerModel m_flower;
		
		public PlantModel(int parameterless)
		{
			m_stem = new StemModel();
			m_leaves = new PetalsModel();
			m_flower = new FlowerModel(0);
		}
	}

	/// <summary>
	/// Static mesh helpers. CreateMeshes allocates the buffers, Lock and Unlock bracket each
	/// rebuild of the vertex and index data, and DeleteResources frees the same six meshes.
	/// </summary>
	public class PlantModelUtils
	{
		public PlantModelUtils() { }
		/// <summary>
		/// Stem-style vertices carry two 3-float attributes at indices 0 and 1. StemDecl serves the
		/// stem, body and head meshes, and PetalDecl serves petals, sepals and leaves.
		/// </summary>
		private static VertexDeclElement[] StemElements = new VertexDeclElement[]
        {
            new VertexDeclElement(VertexElementFormat.Model3f, VertexElementUsage.Position, 0),
            new VertexDeclElement(VertexElementFormat.Model3f, VertexElementUsage.Position, 1),
        };

		public static VertexDecl StemDecl = new VertexDecl(StemElements, StemElements.Length);

		private static VertexDeclElement[] PetalElements = new VertexDeclElement[]
        {
            new VertexDeclElement(VertexElementFormat.Model3f, VertexElementUsage.Position, 0),
            new VertexDeclElement(VertexElementFormat.Model2f, VertexElementUsage.Position, 2),
            new VertexDeclElement(VertexElementFormat.Model2f, VertexElementUsage.Position, 3),
        };

		public static VertexDecl PetalDecl = new VertexDecl(PetalElements, PetalElements.Length);
		
		private static void DeleteFlowerResources(ref FlowerModel model)
		{
			MeshUtils.DeleteResources(ref model.m_petals.m_mesh);
			MeshUtils.DeleteResources(ref model.m_sepals.m_mesh);
			MeshUtils.DeleteResources(ref model.m_body.m_mesh);
			MeshUtils.DeleteResources(ref model.m_head.m_mesh);
		}
		
		/// <summary>
		/// Frees the stem, leaf, petal, sepal, body and head meshes: the six that CreateMeshes
		/// fills.
		/// </summary>
		public static void DeleteResources(ref PlantModel model)
		{
			MeshUtils.DeleteResources(ref model.m_stem.m_mesh);
			MeshUtils.DeleteResources(ref model.m_leaves.m_mesh);
			DeleteFlowerResources(ref model.m_flower);
		}
		
		/// <summary>
		/// Each mesh is copied into a local, given fresh buffers and assigned back into the model.
		/// If Mesh is a value type, skipping the write-back would lose the buffers. Capacities are
		/// fixed: 1536 = 64 × 8 × 3 and 5376 = (8 − 1) × 12 × 64, which is what Lock's formulas
		/// give for MaxPetalCountPerFlower petals of MaxPointsPerPetalShape points.
		/// </summary>
		public static void CreateMeshes(ref PlantModel model)
		{
			Mesh petals = model.m_flower.m_petals.m_mesh;
			{
				petals.vb = new VertexBuffer(1536, PetalDecl, null);
				petals.ib = new IndexBuffer(5376, null);
			}
			model.m_flower.m_petals.m_mesh = petals;
			Mesh sepals = model.m_flower.m_sepals.m_mesh;
			{
				sepals.vb = new VertexBuffer(360, PetalDecl, null);
				sepals.ib = new IndexBuffer(3840, null);
			}
			model.m_flower.m_sepals.m_mesh = sepals;
			Mesh body = model.m_flower.m_body.m_mesh;
			{
				// 64 vertices = 8 × 8 and 336 indices = 7 × 8 × 6 match NbVertices and NbIndices
				// at MaxBodyShapePointCount and MaxBodyRadialSegmentCount.
				body.vb = new VertexBuffer(64, StemDecl, null);
				body.ib = new IndexBuffer(336, null);
			}
			model.m_flower.m_body.m_mesh = body;
			Mesh head = model.m_flower.m_head.m_mesh;
			{
				head.vb = new VertexBuffer(64, StemDecl, null);
				head.ib = new IndexBuffer(336, null);
			}
			model.m_flower.m_head.m_mesh = head;
			Mesh stem = model.m_stem.m_mesh;
			{
				// 96 = 16 × 6 and 540 = 15 × 6 × 6 follow from MaxStemJointCount and
				// MaxStemRadialSegmentCount through the stem formulas.
				stem.vb = new VertexBuffer(96, StemDecl, null);
				stem.ib = new IndexBuffer(540, null);
			}
			model.m_stem.m_mesh = stem;
			Mesh leaves = model.m_leaves.m_mesh;
			{
				leaves.vb = new VertexBuffer(1536, PetalDecl, null);
				leaves.ib = new IndexBuffer(5376, null);
			}
			model.m_leaves.m_mesh = leaves;
		}
		
		/// <summary>
		/// Sums vertex counts over the six meshes. The stem's count comes from its vertex buffer,
		/// the others from each model's m_vertexCount.
		/// </summary>
		private static int GetVertexCount(PlantModel plant)
		{
			int count = plant.m_stem.m_mesh.vb.m_count + plant.m_leaves.m_vertexCount;
			FlowerModel flower = plant.m_flower;
			count += flower.m_petals.m_vertexCount + flower.m_sepals.m_vertexCount + flower.m_head.m_vertexCount + flower.m_body.m_vertexCount;
			return count;
		}

		/// <summary>
		/// Adds the index counts of all six meshes and divides by 3, since each triangle uses three
		/// indices; a stem of 540 indices alone gives 180 triangles.
		/// </summary>
		private static int GetTriangleCount(PlantModel plant)
		{
			int triCount = plant.m_stem.m_mesh.ib.m_count + plant.m_leaves.m_mesh.ib.m_count;
			FlowerModel flower = plant.m_flower;
			triCount += flower.m_petals.m_mesh.ib.m_count + flower.m_sepals.m_mesh.ib.m_count + flower.m_head.m_mesh.ib.m_count + flower.m_body.m_mesh.ib.m_count;
			return triCount / 3;
		}

		private int GetMeshCount(PlantModel plant)
		{
			return 6;
		}


		/// <summary>
		/// Each band between consecutive joints has m_radialSegments quads of two triangles, six
		/// indices each. For example 16 joints and 6 segments give 15 × 6 × 6 = 540. At least one
		/// joint is expected.
		/// </summary>
		private static int NbIndices(StemDescription desc)
		{
			return (desc.m_joints.GetCount() - 1) * desc.m_radialSegments * 6;
		}

		private static int NbIndices(FlowerBodyDescription desc)
		{
			return (desc.m_tube.m_points.GetCount() - 1) * desc.m_tube.m_radialSegments * 6;
		}

		/// <summary>
		/// Each of the n − 1 shape segments contributes 2 × 6 = 12 indices, so 8 points give 84 per
		/// petal. Lock multiplies this by the number of petals, sepals or leaves.
		/// </summary>
		private static int NbIndices(CountedArrayStorage<Vec2> shapePoints)
		{
			return (shapePoints.GetCount() - 1) * 2 * 6;
		}

		/// <summary>
		/// One vertex per joint per radial segment, with no duplicated seam column: 16 × 6 = 96.
		/// </summary>
		private static int NbVertices(StemDescription desc)
		{
			return desc.m_joints.GetCount() * desc.m_radialSegments;
		}

		private static int NbVertices(FlowerBodyDescription desc)
		{
			return desc.m_tube.m_points.GetCount() * desc.m_tube.m_radialSegments;
		}

		/// <summary>
		/// Unsets the renderer's buffers first, then locks all six meshes with sizes taken from
		/// desc. Each petal-type mesh gets count × shape points × 3 vertices, so 5 petals of 8
		/// points need 120 vertices and 5 × 84 = 420 indices. Unlock must follow before the meshes
		/// are used again.
		/// </summary>
		public static void Lock(ref PlantModel model, PlantDescription desc)
		{
			Renderer.Instance.UnsetBuffers();
			MeshUtils.LockPlantVertex(ref model.m_stem.m_geometryPlant, model.m_stem.m_mesh, NbIndices(desc.m_stem), NbVertices(desc.m_stem));
			MeshUtils.LockPetalVertex(ref model.m_leaves.m_geometryPetal, model.m_leaves.m_mesh,
				NbIndices(desc.m_leafShapePoints) * desc.m_leaves.GetCount(),
				desc.m_leaves.GetCount() * desc.m_leafShapePoints.GetCount() * 3);
			MeshUtils.LockPetalVertex(ref model.m_flower.m_petals.m_geometryPetal, model.m_flower.m_petals.m_mesh,
				NbIndices(desc.m_petalShapePoints) * desc.m_petals.GetCount(),
				desc.m_petals.GetCount() * desc.m_petalShapePoints.GetCount() * 3);
			MeshUtils.LockPetalVertex(ref model.m_flower.m_sepals.m_geometryPetal, model.m_flower.m_sepals.m_mesh,
				NbIndices(desc.m_sepalShapePoints) * desc.m_sepals.GetCount(),
				desc.m_sepals.GetCount() * desc.m_sepalShapePoints.GetCount() * 3);
			MeshUtils.LockPlantVertex(ref model.m_flower.m_body.m_geometryPlant, model.m_flower.m_body.m_mesh,
				NbIndices(desc.m_body), NbVertices(desc.m_body));
			MeshUtils.LockPlantVertex(ref model.m_flower.m_head.m_geometryPlant, model.m_flower.m_head.m_mesh,
				NbIndices(desc.m_head), NbVertices(desc.m_head));
		}

		/// <summary>
		/// Mirrors Lock mesh for mesh. The geometry is passed by value and the mesh by ref, so the
		/// unlock can update the stored mesh.
		/// </summary>
		public static void Unlock(ref PlantModel model)
		{
			MeshUtils.UnlockPlantVertex(model.m_stem.m_geometryPlant, ref model.m_stem.m_mesh);
			MeshUtils.UnlockPetalVertex(model.m_leaves.m_geometryPetal, ref model.m_leaves.m_mesh);
			MeshUtils.UnlockPetalVertex(model.m_flower.m_petals.m_geometryPetal, ref model.m_flower.m_petals.m_mesh);
			MeshUtils.UnlockPetalVertex(model.m_flower.m_sepals.m_geometryPetal, ref model.m_flower.m_sepals.m_mesh);
			MeshUtils.UnlockPlantVertex(model.m_flower.m_body.m_geometryPlant, ref model.m_flower.m_body.m_mesh);
			MeshUtils.UnlockPlantVertex(model.m_flower.m_head.m_geometryPlant, ref model.m_flower.m_head.m_mesh);
		}
	}

	/// <summary>
	/// Per-frame state machine for flicking between active pots: Idle, ScrollingNeighbor while a
	/// plant slides out, ScrollingSelf while one slides back to centre. A second interpolator moves
	/// the camera in and out of the greenhouse.
	/// </summary>
	public class PlantNavigationController
	{
		public PlantNavigationController()
		{
			m_currentPot = -1;
			m_state = NavigationState.Idle;
			// Field initializers run before the constructor body, so the array already exists with
			// MaxPlantPotCount (48) entries here.
			for (int i = 0; i < m_activePots.Length; i++)
			{
				m_activePots[i] = false;
			}
			m_scrollInterp.m_dest = 0.0f;
			m_scrollInterp.m_speed = 1000.0f;
			m_scrollInterp.m_endingSpeed = 100.0f;
			m_scrollInterp.m_speedChangeDistance = 120.0f;

			// The camera interpolator starts from the scroll settings with speed × 2.15, so 1000
			// becomes 2150.
			m_greenhouseInterp = m_scrollInterp;
			m_greenhouseInterp.m_speed *= 2.15f;
		}

		/// <summary>
		/// Distances are in scroll units, and GetPlantOffset and GetCameraOffset divide by 2000.
		/// OffScreenDestinationGreenhouse is already in the divided scale: × 2000 gives 1485 units.
		/// </summary>
		public const float OffScreenDestinationLeft = 1400f;
		public const float OffScreenDestinationRight = 1100f;
		public const float OffScreenDestinationGreenhouse = 0.7425f;
		public const float PotChangeTime = 0.9f;
		public const float DefaultSpeed = 3111.111f;
		public const float TransitionPosLeft = 1200f;
		public const float TransitionPosRight = 900f;
		public const float BouncePos = 300f;

		public int m_currentPot;
		public bool[] m_activePots = new bool[PlantParams.MaxPlantPotCount];
		public SpeedInterpolator m_scrollInterp;
		private NavigationState m_state;
		private SpeedInterpolator m_greenhouseInterp;

		public void Update(float dt, Direction flickDir)
		{
			// With no current pot (−1) nothing moves and the state stays as it is.
			if (m_currentPot == -1)
			{
				return;
			}
			GardenId currentGarden = PlantGroupUtils.GetGardenForPot(m_currentPot);
			// A flick always enters ScrollingNeighbor at DefaultSpeed, aiming at −1400 for a
			// negative flick sign and 1100 otherwise. The neighbour is searched in the opposite
			// direction, and if none exists the bounce case below handles it.
			if (flickDir != Direction.Idle)
			{
				int flickSign = (int)flickDir;
				m_scrollInterp.m_dest = ((flickSign < 0) ? -OffScreenDestinationLeft : OffScreenDestinationRight);
				m_state = NavigationState.ScrollingNeighbor;
				m_scrollInterp.m_speed = DefaultSpeed;

				int nextAlivePot = GetNextActiveNeighborInDir(-flickSign);
				if (nextAlivePot != -1)
				{
					float nextPotSign = Sign.Do(nextAlivePot - m_currentPot);
					GardenId nextGarden = PlantGroupUtils.GetGardenForPot(nextAlivePot);
					// Entering the greenhouse starts the camera at ±1485 on the next pot's side
					// and slides it to 0; leaving sends it from 0 to the far side. For a next pot
					// with a higher index, entering starts at 1485 and leaving aims at −1485.
					if (currentGarden != GardenId.Greenhouse && nextGarden == GardenId.Greenhouse)
					{
						m_greenhouseInterp.m_dest = 0.0f;
						m_greenhouseInterp.m_current = nextPotSign * OffScreenDestinationGreenhouse * 2000.0f;
					}
					else if (currentGarden == GardenId.Greenhouse && nextGarden != GardenId.Greenhouse)
					{
						m_greenhouseInterp.m_dest = -nextPotSign * OffScreenDestinationGreenhouse * 2000.0f;
					}
				}
			}
			// Both interpolators advance after flick handling, so a new destination takes effect
			// in the same frame.
			m_scrollInterp.Update(dt);
			m_greenhouseInterp.Update(dt);

			switch (m_state)
			{
				case NavigationState.Idle:
					// Once the camera has stopped, it snaps to the rest value for the current
					// garden: 0 in the greenhouse, 1485 for lower garden ids, −1485 for higher.
					// Setting the destination equal keeps it still.
					if (!m_greenhouseInterp.IsMoving())
					{
						if (currentGarden == GardenId.Greenhouse) { m_greenhouseInterp.m_current = 0.0f; }
						else if (currentGarden < GardenId.Greenhouse) { m_greenhouseInterp.m_current = 1485.0f; }
						else m_greenhouseInterp.m_current = -1485.0f;
						m_greenhouseInterp.m_dest = m_greenhouseInterp.m_current;
					}
					break;
				case NavigationState.ScrollingSelf:
					// When the slide back ends, both position and destination reset to exactly 0
					// and the controller is Idle again.
					if (!m_scrollInterp.IsMoving())
					{
						m_state = NavigationState.Idle;
						m_scrollInterp.m_current = 0.0f;
						m_scrollInterp.m_dest = 0.0f;
					}
					break;
				case NavigationState.ScrollingNeighbor:
					// dir is Sign.Do of the scroll destination. With no active pot that way, the
					// plant bounces: once it is more than 300 units off centre it is sent back to
					// 0 as ScrollingSelf.
					int dir = (int)Sign.Do(m_scrollInterp.m_dest);
					if (GetNextActiveNeighborInDir(-dir) == -1)
					{
						if (Math.Abs(m_scrollInterp.m_current) > BouncePos)
						{
							m_scrollInterp.m_dest = 0.0f;
							m_state = NavigationState.ScrollingSelf;
						}
					}
					else if ((dir < 0 && m_scrollInterp.m_current < -TransitionPosLeft) || (dir > 0 && m_scrollInterp.m_current > TransitionPosRight))
					{
						// Past −1200 when moving left, or +900 when moving right, the current pot
						// switches and the position jumps to the opposite side. For example, a
						// flick with sign −1 aims at −1400; at −1210 the pot becomes the next
						// higher active one and the position becomes 900, then slides back to 0.
						m_currentPot = GetNextActiveNeighborInDir(-dir);
						m_scrollInterp.m_current = ((dir < 0) ? TransitionPosRight : -TransitionPosLeft);
						m_scrollInterp.m_dest = 0.0f;
						m_state = NavigationState.ScrollingSelf;
					}
					break;
			}
		}

		public NavigationState GetState()
		{
			return m_state;
		}

		public float GetPlantOffset()
		{
			// Plant offset in scene units: a position of 900 gives 0.45.
			return m_scrollInterp.m_current / 2000.0f;
		}

		public float GetCameraOffset()
		{
			// Position 0 gives 0.7425, 1485 gives 0, and −1485 gives 1.485.
			return OffScreenDestinationGreenhouse - m_greenhouseInterp.m_current / 2000.0f;
		}

		public int GetNextActiveNeighborInDir(int dir)
		{
			// dir must be exactly −1 or 1; any other value throws.
			if (dir != -1 && dir != 1)
			{
				throw new Exception();
			}
			// Scans outward from the current pot, excluding the pot itself, and returns the first
			// active index, or −1 at the array edge. With m_currentPot at −1 and dir 1 the scan
			// starts at 0.
			for (int i = m_currentPot + dir; i >= 0 && i < m_activePots.Length; i += dir)
			{
				if (m_activePots[i])
				{
					return i;
				}
			}
			return -1;
		}
	}

	public class PlantParams
	{
		public const int MaxPotsPerGarden = 12;
		public const int MaxGardenCount = 4;
		/// <summary>
		/// 48 = MaxPotsPerGarden 12 × MaxGardenCount 4; it sizes
		/// PlantNavigationController.m_activePots.
		/// </summary>
		public const int MaxPlantPotCount = 48;
		public const int MaxPlantCount = 16;	
		
		/// <summary>
		/// These limits equal the factors of the fixed buffer sizes in CreateMeshes, e.g. 64 petals
		/// × 8 points × 3 = 1536 vertices.
		/// </summary>
		public const int MaxPetalCountPerFlower = 64;
		public const int MaxSepalCountPerFlower = 20;
		public const int MaxPointsPerPetalShape = 8;
		public const int MaxPointsPerSepalShape = 6;
		public const int MaxStemJointCount = 16;
		public const int MaxStemRadialSegmentCount = 6;
		public const int MaxNodesPerStem = 16;
		public const int MaxLeavesPerNode = 4;
		/// <summary>
		/// Sets the length of FoliageInfo's leaf array and so the serialized size of every
		/// FoliageInfo. Changing it changes the stored byte layout.
		/// </summary>
		public const int MaxLeavesPerPlant = 64;
		public const int MaxBodyShapePointCount = 8;
		public const int MaxBodyRadialSegmentCount = 8;
		public const int MaxBouquetFlowerCount = 16;

		public const int MaxSeedGroupCount = 10;
		public const int MaxSeedPacketsPerGroup = 20;
		public const int MaxSeedCount = 128;
		
		public const float MaxWaterAmount = 10.0f;
		public const float MaxAge = 200;
		public const float HoursPerWaterUnit = 3;
		public const float DayDryingRatePerHour = 1.0f / 3f;
		public const float NightDryingRatePerHour = 1.0f / 6f;
		public const float MaxExtraLeafGloss = 0.4f;

		public const float MaxExtraGroundWater = 1.0f;
	}
}

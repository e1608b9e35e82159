/*
 * Turns plant settings and simulation state into a PlantDescription. Outlines are sampled from
 * cubic Bézier curves. The stem is bent toward the simulated head position, and leaves are placed
 * at nodes along it. Petals and sepals are arranged either in an even ring or along a phyllotaxis
 * spiral, and body and head tube profiles are filled in. Every output array is resized and
 * overwritten, so the same description can be regenerated each time.
 */
namespace FlowerGarden
{
	/// <summary>
	/// Provides functionality to generate plant descriptions from plant settings.
	/// </summary>
	public class PlantDescriptionGenerator
	{
		public PlantDescriptionGenerator()
		{
		}
		
		/// <summary>
		/// Treats newX as an (x, z) direction and builds a rotation about Y whose x axis points
		/// along it. That rotation is then combined with a rotation of angle about X, so the bend
		/// happens in the plane that contains newX.
		/// </summary>
		static void SetYAxisRotationPointingXToVector(out Mat4 t, Vec2 newX, float angle)
		{
			Mat4 rot0 = new Mat4();
			rot0.v0 = new Vec4(newX.x, 0, newX.y, 0);
			rot0.v1 = new Vec4(0, 1, 0, 0);
			rot0.v2 = new Vec4(-newX.y, 0, newX.x, 0);
			rot0.v3 = new Vec4(0, 0, 0, 1);
	
			Mat4.Mat4Mul(out t, new Mat4(Mat4.Axis.XAxis, angle), rot0);
		}
		
		/// <summary>
		/// Creates lengthSegments + 1 joints. The bend angle grows linearly from 0 at the first
		/// joint to curvature at the last, and every joint except the first is offset one segment
		/// length along y. For example, length 10 with 4 segments gives 5 joints 2.5 apart, at
		/// angles 0, c/4, c/2, 3c/4 and c.
		/// </summary>
		static void CreateJoints(ref StemDescription desc, StemInfo info, float curvature, Vec2 curvatureAxis)
		{
			int jointCount = (int)(info.m_lengthSegments + 1);
			float segmentLength = info.m_length / info.m_lengthSegments;
	
			for(int i = 0; i < jointCount; i++)
			{
				float t = ((float)i) / ((float)(jointCount - 1));
				float angle = t * curvature;
				Mat4 rot;
				SetYAxisRotationPointingXToVector(out rot, curvatureAxis, angle);
				StemJoint joint = new StemJoint(0);
				float len = (i > 0) ? segmentLength : 0;
				joint.m_offsetPS = Mat4.Rotate(new Vec4(0, len, 0, 1), rot);
				joint.m_radius = info.m_radius;
				desc.m_joints.Add(joint);
			}
		}
		
		/// <summary>
		/// The order matters: m_stemJointIndex is read from the freshly built stem, so the stem
		/// must be generated first. That index is the last joint, which puts the flower at the stem
		/// tip.
		/// </summary>
		public static void GeneratePlant(ref PlantDescription desc, PlantInfo info, PlantSimulationState state)
		{
			GeneratePetalShape(ref desc.m_petalShapePoints, info.m_petalInfo.m_shape);
			GeneratePetalShape(ref desc.m_sepalShapePoints, info.m_sepalInfo.m_shape);
			GeneratePetalShape(ref desc.m_leafShapePoints, info.m_foliageInfo.m_leafInfo.m_shape);
	
			GenerateStem(ref desc.m_stem, info.m_stemInfo, state.m_stem, info.m_yRotation);
			GenerateLeaves(ref desc.m_leaves, info.m_foliageInfo, info.m_stemInfo);
			
			desc.m_stemJointIndex = desc.m_stem.m_joints.GetCount() - 1;
			
			GeneratePetals(ref desc.m_petals, info.m_petalArrangement, info.m_petalInfo, info.m_bodyInfo.m_length);
			GeneratePetals(ref desc.m_sepals, info.m_sepalArrangement, info.m_sepalInfo, info.m_bodyInfo.m_length);
			GenerateFlowerBody(ref desc.m_body, info.m_bodyInfo);
			GenerateFlowerBody(ref desc.m_head, info.m_headInfo);
		}
		
		/// <summary>
		/// Clears the joints first because CreateJoints appends with Add. ComputeCurvature also
		/// overwrites curvatureAxis through its ref parameter.
		/// </summary>
		static void GenerateStem(ref StemDescription desc, StemInfo info, StemSimulationState state, float plantYRotation)
		{
			desc.m_joints.Resize(0);
			Vec2 curvatureAxis = new Vec2(1, 0);
			float curvature = StemUtils.ComputeCurvature(ref curvatureAxis, state.m_headPos + info.m_headOffset, plantYRotation);
	
			CreateJoints(ref desc, info, curvature, curvatureAxis);
			desc.m_color = new UnityEngine.Color(info.m_color.r, info.m_color.g, info.m_color.b, info.m_color.a);
			desc.m_radialSegments = (int)info.m_radialSegments;
		}
		
		/// <summary>
		/// Petals attach m_distanceFromTip below the top of the body. A near-zero phyllotaxis
		/// factor or at most one petal gives an even ring; for example, 5 petals are 72 degrees
		/// apart, all at m_radius with one insertion angle.
		/// </summary>
		static void GeneratePetals(ref CountedArrayStorage<PetalDescription> descriptions, PetalArrangement arrangement, PetalInfo info, float bodyLength)
		{
			descriptions.Resize(arrangement.m_count);
	
			float attachHeight = bodyLength - arrangement.m_distanceFromTip;
	
			if(arrangement.m_phyllotaxisFactor < 0.0001f || arrangement.m_count <= 1)
			{
				// In earlier versions, we set phyllotaxis to .1 when petalCount == 1, this gave something that at least
				// rotated around the body, which is about as good as we can get with one petal. Now we special-case it.
				float turnAngle = (2f * 3.141592f) / arrangement.m_count;
				Mat4 fold = new Mat4(Mat4.Axis.XAxis, -arrangement.m_insertionAngle);
	
				for(int i = 0; i < arrangement.m_count; i++)
				{
					Mat4 turn = new Mat4(Mat4.Axis.YAxis, turnAngle * i);
					Vec4 translation = new Vec4(0, attachHeight, arrangement.m_radius, 1);
					fold.v3 = translation;
					PetalDescription desc = descriptions[i];
					Mat4.Mat4Mul(out desc.m_transformPS, fold, turn);
					desc.m_curvature = info.m_curvature;
					descriptions[i] = desc;
				}
			}
			else
			{
				// Petal i sits at radius * sqrt(i + thresholdIndex), so inner indices that would
				// fall inside m_radius are skipped. For example, a factor of 1000 gives radius
				// 0.1; with m_radius 0.3, thresholdIndex is 9 and the first petal lands at 0.3.
				// thresholdAngle and maximumAngle hold the first and last petal's radii.
				float radius = arrangement.m_phyllotaxisFactor / 10000f;
				float thresholdRadius = arrangement.m_radius / radius;
				int thresholdIndex = (int)(thresholdRadius * thresholdRadius);
				float thresholdAngle = radius * UnityEngine.Mathf.Sqrt((float)thresholdIndex);
				float maximumAngle = radius * UnityEngine.Mathf.Sqrt((float)arrangement.m_count + (float)thresholdIndex - 1f);
				float angleRange = maximumAngle - thresholdAngle;
				for(int i = 0; i < arrangement.m_count; i++)
				{
					Mat4 t;
					Mat4Utils.BuildFastRotation(out t, Mat4.Axis.YAxis, arrangement.m_phyllotaxisAngle * i);
					float newRadius = radius * UnityEngine.Mathf.Sqrt((float)i + (float)thresholdIndex);
					Vec4 translation = new Vec4(0, attachHeight, newRadius, 1);
					// t01 maps a petal's radius onto 0 (innermost) to 1 (outermost) and blends the
					// insertion angle and curvature from their centre values to their outer
					// values. When all petals share one radius, 0.5 is used instead.
					float t01 = angleRange > 0.00000001f ? (newRadius - thresholdAngle) / angleRange : 0.5f;
					float ia = Lerp.Do(arrangement.m_insertionAngleAtCenter, arrangement.m_insertionAngle, t01);
					Mat4 fold = new Mat4(Mat4.Axis.XAxis, -ia, translation);
					PetalDescription desc = descriptions[i];
					Mat4.Mat4Mul(out desc.m_transformPS, fold, t);
					desc.m_curvature = Lerp.Do(info.m_curvatureAtCenter, info.m_curvature, t01);
					descriptions[i] = desc;
				}
			}
		}
		
		/// <summary>
		/// Each shape point gives a radius factor (x) and a fraction of the body length (y). Every
		/// tube point stores the step from the previous point, starting at
		/// -distanceFromStem/length. For example, length 2, distanceFromStem 0.5 and a first y of 0
		/// give a first step of 0.25, which is 0.5 units.
		/// </summary>
		static void GenerateFlowerBody(ref FlowerBodyDescription desc, FlowerBodyInfo info)
		{
			desc.m_color = info.m_color;
			desc.m_tube.m_radialSegments = info.m_radialSegments;
			desc.m_tube.m_points.Resize(info.m_pointCount);
			float d = -info.m_distanceFromStem / info.m_length;
	
			for(int i = 0; i < info.m_pointCount; i++)
			{
				Vec2 p = info.m_paramShapePoints[i];
				float segmentLength = p.y - d; // how far we travel into the body dir
				d = p.y;
				desc.m_tube.m_points[i] = new TubePoint(new Vec4(0, info.m_length * segmentLength, 0), info.m_radius * p.x);
			}
		}
		
		/// <summary>
		/// Produces nodes × leavesPerNode leaves, so m_leafInstanceInfos needs at least that many
		/// entries. Node n lies (n+1) × m_distanceBetweenNodes along the stem. With length 10 and 5
		/// segments the joint length is 2, so a node at 4.5 attaches to joint 2 with a 0.5 offset,
		/// and the joint index is capped at the last joint.
		/// </summary>
		static void GenerateLeaves(ref CountedArrayStorage<PetalDescription> desc, FoliageInfo info, StemInfo stem)
		{
			int leafCount = info.m_leafNodeCount * info.m_leavesPerNode;
			desc.Resize(leafCount);
			Mat4 fold = new Mat4(Mat4.Axis.XAxis, -info.m_insertionAngle); // insert with given angle
			float jointLen = stem.m_length / stem.m_lengthSegments;
			float divergenceAngle = (2f * 3.141592f) / info.m_leavesPerNode;
			for(int nodeNo = 0; nodeNo < info.m_leafNodeCount; nodeNo++)
			{
				float nodeDistanceFromStemTip = (nodeNo + 1) * info.m_distanceBetweenNodes;
				int parentJoint = (int)UnityEngine.Mathf.Min((float)(int)(nodeDistanceFromStemTip / jointLen), stem.m_lengthSegments);
				float nodeDistanceFromJoint = nodeDistanceFromStemTip - parentJoint * jointLen;
				// translate from stem
				Vec4 translationBeforeInsertion = new Vec4(0, nodeDistanceFromJoint + info.m_leafHeightOffset, stem.m_radius, 1);
				fold.v3 = translationBeforeInsertion;
	
				for(int leafNo = 0; leafNo < info.m_leavesPerNode; leafNo++)
				{
					int leafIndex = nodeNo * info.m_leavesPerNode + leafNo;
					PetalDescription petal = desc[leafIndex];
					// turn around node
					Mat4 turn = new Mat4(Mat4.Axis.YAxis, info.m_divergenceAngle * nodeNo + divergenceAngle * leafNo);
	
					petal.m_parentStemJoint = parentJoint;
	
					Mat4.Mat4Mul(out petal.m_transformPS, fold, turn);
					petal.m_curvature = info.m_leafInstanceInfos[leafIndex].m_curvature;
					desc[leafIndex] = petal;
				}
			}
		}
		
		/// <summary>
		/// Samples a cubic Bézier curve from (m_p0x, 0) to (m_p3x, 1) at evenly spaced t. The
		/// control points leave each end at the given angle and distance. For example, 3 samples
		/// give t = 0, 0.5 and 1; at least 2 samples are needed for the spacing.
		/// </summary>
		static void GeneratePetalShape(ref CountedArrayStorage<Vec2> shapePoints, PetalShape shape)
		{
			shapePoints.Resize(shape.m_sampleCount);
			Vec2 p0 = new Vec2(shape.m_p0x, 0);
			Vec2 p3 = new Vec2(shape.m_p3x, 1);
			Vec2 p1 = p0 + new Vec2(UnityEngine.Mathf.Cos(shape.m_p1Angle), FastSinf.Do(shape.m_p1Angle)) * shape.m_p1Dist;
			Vec2 p2 = p3 + new Vec2(UnityEngine.Mathf.Cos(shape.m_p2Angle), FastSinf.Do(shape.m_p2Angle)) * shape.m_p2Dist;
	
			for(int i = 0; i < shape.m_sampleCount; i++)
			{
				float t = ((float)i) / ((float)(shape.m_sampleCount - 1));
				float ti = 1 - t;
				shapePoints[i] = ti * ti * ti * p0 + 3 * ti * ti * t * p1 + 3 * ti * t * t * p2 + t * t * t * p3;
			}
		}
	}
}

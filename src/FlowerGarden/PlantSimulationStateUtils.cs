/*
 * Keeps a plant's simulation arrays sized to its PlantInfo and rebuilds the stem pose by chaining
 * joint matrices from the base upward.
 */
namespace FlowerGarden
{
	public class PlantSimulationStateUtils
	{
		public PlantSimulationStateUtils()
		{
		}

		/// <summary>
		/// Make sure state arrays are resized to fit plant size
		/// </summary>
		public static void UpdateStateSizes(ref PlantSimulationState state, PlantInfo info)
		{
			state.m_petals.Resize(info.m_petalArrangement.m_count);
			state.m_sepals.Resize(info.m_sepalArrangement.m_count);
			// Stem pose needs lengthSegments + 1 matrices, and missing ones are appended as
			// identity. For example, 5 segments with 3 stored adds 3, giving 6.
			int numseg = (int) (info.m_stemInfo.m_lengthSegments + 1 - state.m_stem.m_pose.GetCount());
			if (numseg > 0)
			{
				for (int i = 0; i < numseg; ++i)
				{
					state.m_stem.m_pose.Add(Mat4.Identity);
				}
			}
			state.m_stem.m_pose.Resize((int) (info.m_stemInfo.m_lengthSegments + 1));
			// The leaf count is nodes times leaves per node.
			int numleaves = info.m_foliageInfo.m_leafNodeCount*info.m_foliageInfo.m_leavesPerNode;
			state.m_leaves.Resize(numleaves);
		}

		public static void UpdateTransforms(ref PlantSimulationState state, PlantDescription desc)
		{
			UpdateStemPose(ref state.m_stem.m_pose, desc.m_stem.m_joints);
		}

		public static void UpdateStemPose(ref CountedArrayStorage<Mat4> pose, CountedArray<StemJoint> joints)
		{
			// Resizes to the joint count, which can differ from the size set in UpdateStateSizes.
			pose.Resize(joints.GetCount());
			for (int i = 0; i < joints.GetCount(); ++i)
			{
				StemJoint joint = joints[i];

				Mat4 m;
				// The orientation is derived from the offset itself, and the offset becomes the
				// translation with w = 1 so it acts as a point.
				Mat4Utils.BuildOrientationMatrix(out m, joint.m_offsetPS);
				m.v3 = joint.m_offsetPS;
				m.v3.w = 1.0f;

				if (i > 0) // each joint is positioned relative to the previous
				{
					Mat4 res;
					// The local matrix is applied before the previous joint's accumulated pose, so
					// every joint carries all transforms below it.
					Mat4.Mat4Mul(out res, m, pose[i - 1]);
					pose[i] = res;
				}
				else
				{
					pose[i] = m;
				}
			}
		}
	}
}

using System;


namespace FlowerGarden
{
	public struct StemSimulationState : IInitStruct
	{
		public Vec2 m_headPos; // position of head relative to (0, 0)
		public Vec2 m_headVel;

		// Transforms, from world space to object space (what the vertices are in).
		public CountedArrayStorage<Mat4> m_pose;

		public StemSimulationState(int parameterless)
		{
			m_headPos = new Vec2(0.0f, 0.0f);
			m_headVel = new Vec2(0.0f, 0.0f);
			m_pose = new CountedArrayStorage<Mat4>(PlantParams.MaxStemJointCount);
		}

		public void Init()
		{
			this = new StemSimulationState(0);
		}
	}

	public struct PetalSimulationState : IInitStruct
	{
		public float m_localTime;
		public float m_curvature;
		public float m_curvatureSpeed;

		public PetalSimulationState(int parameterless)
		{
			m_localTime = 0.0f;
			m_curvature = 0.0f;
			m_curvatureSpeed = 0.0f;
		}

		public void Init()
		{
			this = new PetalSimulationState(0);
		}
	}

	public struct PlantSimulationState
	{
		public StemSimulationState m_stem;
		// simulation state for each different plant element
		public CountedArrayStorage<PetalSimulationState> m_leaves;
		public CountedArrayStorage<PetalSimulationState> m_petals;
		public CountedArrayStorage<PetalSimulationState> m_sepals;

		public float m_localWindFreq;
		public float m_localWindAmplitude;
		public float m_timeToChangeLocalWind;

		public PlantSimulationState(int parameterless)
		{
			m_stem = new StemSimulationState(0);
			m_leaves = new CountedArrayStorage<PetalSimulationState>(PlantParams.MaxLeavesPerPlant);
			m_petals = new CountedArrayStorage<PetalSimulationState>(PlantParams.MaxPetalCountPerFlower);
			m_sepals = new CountedArrayStorage<PetalSimulationState>(PlantParams.MaxSepalCountPerFlower);
			m_localWindFreq = 0.0f;
			m_localWindAmplitude = 0.0f;
			m_timeToChangeLocalWind = 0.0f;
		}
	}

	public class PlantSimulation
	{
	  private const float MaxCurvature = 0.3f;
	  private const float MinCurvature = -0.3f;

	  public PlantSimulation()
	  {
	  }

	  private static Random s_random = new Random();

		// Simulate the stem. Calculate a new position of the head of the stem.
		public static void SimulateStem(float dt, ref StemSimulationState state, StemInfo info, Vec2 forceWS)
		{
			// F = -k*X
			Vec2 springForce = -info.m_springFactor * state.m_headPos;

			// F = m*A
			// Assume mass = 1
			Vec2 A = state.m_headVel + forceWS * dt;
			// The damping factor multiplies the whole new velocity each step. Values below 1 make
			// the sway die away, and 1 or more keeps it from settling.
			state.m_headVel = info.m_springDampening * (A + springForce);
			state.m_headPos += state.m_headVel * dt;
		}

		public static void ComputeFlowerCollisionVolume(ref FlowerVolume volume, PlantInfo info, PlantSimulationState state)
		{
			Mat4 plantToWorld;
			PlantUtils.GetPlantToWorldTransform(out plantToWorld, info);
			// The flower sits on the last stem pose, at index m_lengthSegments. The pose array
			// holds m_lengthSegments + 1 entries.
			Mat4.Mat4Mul(out volume.m_transform, state.m_stem.m_pose[(int)(info.m_stemInfo.m_lengthSegments)],
				plantToWorld);
			// The touch radius in the xz plane reaches from the centre to the petal tips: the
			// arrangement radius plus the petal length.
			volume.m_xzRadius = info.m_petalInfo.m_length + info.m_petalArrangement.m_radius;
		}

		public static float GetClosestDistance(Ray ray, FlowerVolume volume, out Vec4 closestPoint)
		{
			// plane through the volume pos with normal in same direction as ray
			Vec4 v3 = volume.m_transform.v3; // position of sphere
			Vec4 rayPos = v3 - ray.m_start;
			Vec4 rayDir = Vec4.Normalize(ray.m_dir);
			float rd = Vec4.Dot3(rayDir, rayPos); // dir from plane to ray pos

			// closest point from raypos to plane
			closestPoint = ray.m_start + rayDir*rd;

			// distance from sphere center to plane
			float distToPlane = Vec4.Length(v3 - closestPoint);

			// sphere radius
			return distToPlane - volume.m_xzRadius;
		}

		public static float CalculateFingerForce(Vec2 fingerPos, float fingerRadius, Mat4 trans, float petalLength,
			float currentCurvature)
		{
			float r = petalLength / 2.0f;
			Vec4 posPS = Mat4.Transform(new Vec4(0.0f, 0.0f, r), trans);
			float d = Vec2.Length(fingerPos - new Vec2(posPS.x, posPS.z)); // dist between finger and center of petal

			// The force grows as the finger overlaps the petal centre and is zero once they are
			// apart. It pushes in the same direction the petal already curves, so a curvature of 0
			// takes the sign that Sign.Do gives for 0.
			float finalForce = (fingerRadius + r) < d ? 0.0f : (fingerRadius + r) - d;
			return finalForce*Sign.Do(currentCurvature);
		}

		public static float CalculateStemForce(PetalDescription desc, float stemSpeed, Vec2 stemVelDir)
		{
			Vec2 xy = new Vec2(desc.m_transformPS.v2.x, desc.m_transformPS.v2.z);
			return 0.003f*stemSpeed*Vec2.Dot(xy, stemVelDir);
		}

		public static float CalculateWindForce(float localTime, float windFrequency, float windIntensity)
		{
			// The random factor from 0.8 to 1.0 keeps neighbouring elements from swaying in step.
			return (float) Math.Cos(localTime*windFrequency)*windIntensity*s_random.GetFloat(0.8f, 1.0f);
		}

		public static void SimulatePetals(float dt, ref CountedArrayStorage<PetalSimulationState> states,
			StemSimulationState stemState,
			PetalInfo info,
			CountedArray<PetalDescription> descriptions,
			float windFrequency,
			float windIntensity,
			Vec2 fingerPos,
			float fingerRadius)
		{
			float stemVelMagnitude = Vec2.Length(stemState.m_headVel);
			Vec2 stemVelDir = stemVelMagnitude > 0.0001f
				? stemState.m_headVel/stemVelMagnitude
				: new Vec2(0.0f, 0.0f);

			for (int i = 0; i < descriptions.GetCount(); ++i)
			{
				// The states array must hold at least as many entries as there are descriptions;
				// UpdateStateSizes sizes it. The copy is written back at the end of the loop.
				PetalSimulationState state = states[i];
				state.m_localTime += dt*s_random.GetFloat(0.8f, 1.0f);

				PetalDescription desc = descriptions[i];
				// calculate resulting force from finger 
				float fingerForce = CalculateFingerForce(fingerPos, fingerRadius, desc.m_transformPS, // position of petal in plant space
					info.m_length, state.m_curvature + info.m_curvature);

				float stemForce = CalculateStemForce(desc, stemVelMagnitude, stemVelDir);
				float windForce = CalculateWindForce(state.m_localTime, windFrequency, windIntensity);
				// hacked dampening factor
				float dampening = -info.m_springFactor*state.m_curvature;

				float finalForce = stemForce + windForce + dampening + fingerForce;
				// calc final new curvature
				state.m_curvatureSpeed = info.m_springDampening*(state.m_curvatureSpeed + finalForce);
				float potentialNewCurvature = state.m_curvature + state.m_curvatureSpeed*dt;
				// Curvature is kept within plus or minus 0.3 whatever the sum of forces.
				state.m_curvature = Clamp.Do(MinCurvature, MaxCurvature, potentialNewCurvature);
				states[i] = state;
			}
		}

		public static bool ComputeForceFromFinger(out Vec2 force, out Vec4 touchPoint, FlowerVolume vol, Ray ray,
			float fingerRadius)
		{
			float d = GetClosestDistance(ray, vol, out touchPoint); // the closest point to the ray that the volume is

			// if the closest point to the ray that the volume is, is less than the radius of the volume
			// then it's touching.
			float distInside = (fingerRadius - d);
			if (distInside <= 0.0f)
			{
				force = new Vec2(0.0f, 0.0f);
				return false;
			}

			// calc the force of the touch
			Vec2 padPos = new Vec2(vol.m_transform.v3.x, vol.m_transform.v3.z);
			Vec2 fingerPos = new Vec2(touchPoint.x, touchPoint.z);
			Vec2 dir = padPos - fingerPos;
			float mag = Vec2.Length(dir);
			// When the touch point is right above the centre, a fixed +x direction is used so
			// there is no division by zero.
			Vec2 pushDir = mag > 0.0001f ? dir/mag : new Vec2(1.0f, 0.0f);
			// The force grows with the square of the overlap. For example, an overlap of 0.5 gives
			// 1.5 × 1.5 × 10 = 22.5.
			force = pushDir*(1.0f + distInside)*(1.0f + distInside)*10.0f;
			return true;
		}

		public static void SimulatePlant(float dt, ref PlantSimulationState state, PlantDescription desc,
			PlantInfo info,
			float windFrequency,
			float windIntensity,
			Vec2 fingerPos,
			float fingerRadius)
		{
			// NOTE : Order here (in terms of data flow between functions) is important! The petals use the 
			// stem state, so the stem is simulated first.
			SimulateStem(dt, ref state.m_stem, info.m_stemInfo, new Vec2(0.0f, 0.0f));
			SimulatePetals(dt, ref state.m_petals, state.m_stem, info.m_petalInfo, desc.m_petals,
				windFrequency, windIntensity, fingerPos, fingerRadius);
			// Sepals get zero wind, so they move only from stem motion and the finger.
			SimulatePetals(dt, ref state.m_sepals, state.m_stem, info.m_sepalInfo, desc.m_sepals,
				0.0f, 0.0f, fingerPos, fingerRadius);
			SimulatePetals(dt, ref state.m_leaves, state.m_stem, info.m_foliageInfo.m_leafInfo, desc.m_leaves,
				windFrequency, windIntensity, fingerPos, fingerRadius);
		}
	}
}

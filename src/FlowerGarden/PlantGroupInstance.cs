/*
 * Holds the per-pot runtime view of a PlantGroup: simulation states, descriptions and renderable
 * models, indexed in step with the group's plant slots. The models come in two sets; m_models
 * points at one of them, and SwapModels flips it by reference comparison. CreateResources and
 * DestroyResources must bracket any use of both sets, and Reset clears the selection and per-plant
 * state without touching the meshes. The utilities look only at live, active plants, building each
 * one's flower collision volume from the group's plant info and the instance's state.
 */
using System;

namespace FlowerGarden
{
	public class PlantGroupInstance
	{
		// the tranformation that will bring everything into pot space from the space of the pot geometry
		public Mat4 m_transform;

		public PlantDescription[] m_descriptions;
		public PlantSimulationState[] m_states;

		/// <summary>
		/// Two model sets, so one can be rebuilt while m_models refers to the other.
		/// </summary>
		public PlantModel[] m_models0;
		public PlantModel[] m_models1;
		public PlantModel[] m_models;
		public float m_potRotationalSpeed = 0.0f;
		/// <summary>
		/// -1 means no plant is selected.
		/// </summary>
		public int m_selectedPlant = -1;

		public PlantTag m_tag;

		public PlantGroupInstance(int parameterless)
		{
			m_descriptions = new PlantDescription[PlantParams.MaxPlantCount];
			m_states = new PlantSimulationState[PlantParams.MaxPlantCount];
			m_models0 = new PlantModel[PlantParams.MaxPlantCount];
			m_models1 = new PlantModel[PlantParams.MaxPlantCount];
			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_descriptions[i] = new PlantDescription(0);
				m_states[i] = new PlantSimulationState(0);
				m_models0[i] = new PlantModel(0);
				m_models1[i] = new PlantModel(0);
			}

			m_transform = new Mat4(Mat4.Type.Identity);
			m_potRotationalSpeed = 0.0f;
			m_selectedPlant = -1;
			m_models = m_models0;

			m_tag = new PlantTag(0);
		}

		public void CreateResources()
		{
			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				PlantModelUtils.CreateMeshes(ref m_models0[i]);
				PlantModelUtils.CreateMeshes(ref m_models1[i]);
			}

		}

		public void DestroyResources()
		{
			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				PlantModelUtils.DeleteResources(ref m_models0[i]);
				PlantModelUtils.DeleteResources(ref m_models1[i]);
			}
		}

		public void Reset()
		{
			m_selectedPlant = -1;
			m_potRotationalSpeed = 0.0f;
			// Returns to the first model set; descriptions and states are replaced, but the model
			// meshes are kept.
			m_models = m_models0;

			for (int i = 0; i < PlantParams.MaxPlantCount; ++i)
			{
				m_descriptions[i] = new PlantDescription(0);
				m_states[i] = new PlantSimulationState(0);
			}
		}
	}

	public class PlantGroupInstanceUtils
	{
		/// <summary>
		/// Among active plants whose flower volume passes within maxDist of the ray, returns the
		/// one whose closest point is nearest the ray start, or -1 if there is none. The 0.01
		/// radius floor keeps tiny flowers hittable, and the 1000 starting value ignores hits whose
		/// squared distance is 1000 or more.
		/// </summary>
		public static int GetIndexOfClosestIntersectingPlant(Ray rayPotSpace, float maxDist, PlantGroupInstance instance, PlantGroup group)
		{
			float closestDistanceSquared = 1000.0f;
			int closestIndex = -1;
			for (int i = 0; i < group.m_count; ++i)
			{
				PlantInfo info = group.m_plantInfos[i];
				if (info.m_active == false)
				{
					continue;
				}

				PlantSimulationState state = instance.m_states[i];
				FlowerVolume simVolume = new FlowerVolume(0);
				PlantSimulation.ComputeFlowerCollisionVolume(ref simVolume, info, state);
				simVolume.m_xzRadius = Math.Max(simVolume.m_xzRadius, 0.01f);

				Vec4 intersectionPoint;
				float dist = PlantSimulation.GetClosestDistance(rayPotSpace, simVolume, out intersectionPoint);
				if (dist <= maxDist)
				{
					float distToIntersect = Vec4.LengthSquared(intersectionPoint - rayPotSpace.m_start);
					if (distToIntersect < closestDistanceSquared)
					{
						closestDistanceSquared = distToIntersect;
						closestIndex = i;
					}
				}
			}

			return closestIndex;
		}

		/// <summary>
		/// Highest flower-volume origin y among the active plants, never below 0.
		/// </summary>
		public static float GetHighestFlowerHeight(PlantGroupInstance instance, PlantGroup group)
		{
			float highestPoint = 0.0f;

			for (int i = 0; i < group.m_count; ++i)
			{
				PlantInfo info = group.m_plantInfos[i];
				if (info.m_active == false)
				{
					continue;
				}

				PlantSimulationState state = instance.m_states[i];
				FlowerVolume descVolume = new FlowerVolume(0);
				PlantSimulation.ComputeFlowerCollisionVolume(ref descVolume, info, state);

				highestPoint = Math.Max(highestPoint, descVolume.m_transform.v3.y);
			}

			return highestPoint;
		}

		public static void SwapModels(ref PlantGroupInstance instance)
		{
			if (instance.m_models == instance.m_models0)
			{
				instance.m_models = instance.m_models1;
			}
			else
			{
				instance.m_models = instance.m_models0;
			}
		}
	}
}

/*
 * Builds the meshes for one plant from its PlantDescription and simulation state. The public entry
 * method sets textures and gloss maps, takes the flower's transform from the stem pose, locks the
 * model, builds the stem, flower and leaves, and then unlocks it. Geometry helpers are reached
 * only through delegates passed down from static fields. There are two parallel overload sets: one
 * writes Geometry<PetalVertex> through the plain delegate types, and the other writes
 * GeometryPetal through the Unity ones. The entry method uses only the Unity set.
 */
namespace FlowerGarden
{
	/// <summary>
	/// Provides functionality to create graphical bitmaps from high-level descriptions of external appearances.
	/// </summary>
	public class PlantGeometryCreator
	{
		public PlantGeometryCreator()
		{
		}
		
		/// <summary>
		/// Each helper is converted to a delegate once here and stored in a static field, so
		/// building a plant does not create new delegate objects on every call.
		/// </summary>
		static PetalGeometryCreator.CreatePetalsFunctor createPetalsFunctor = PetalGeometryCreator.CreatePetals;
		static PetalGeometryCreator.CreatePetalsFunctorUnity createPetalsFunctorUnity = PetalGeometryCreator.CreatePetals;
		
		static PetalGeometryCreator.CreateFunctor createPetalFunctor = PetalGeometryCreator.Create;
		static PetalGeometryCreator.CreateFunctorUnity createPetalFunctorUnity = PetalGeometryCreator.Create;
		
		static FlowerBodyGeometryCreator.CreateFunctor createBodyFunctor = FlowerBodyGeometryCreator.Create;
		static FlowerBodyGeometryCreator.CreateFunctorUnity createBodyFunctorUnity = FlowerBodyGeometryCreator.Create;
		
		static ProceduralGeometry.CreateTubeFunctor createTubeFunctor = ProceduralGeometry.CreateTube;
		static ProceduralGeometry.CreateTubeFunctorUnity createTubeFunctorUnity = ProceduralGeometry.CreateTube;
		
		/// <summary>
		/// eyePS is passed unchanged to the petal and leaf builders. The flower model is edited in
		/// a local copy and assigned back before locking, so its new textures and transform are in
		/// place when geometry is built.
		/// </summary>
		public static void CreateAndFixup(ref PlantModel model, PlantSimulationState state, PlantDescription desc, PlantInfo info, Resources resources, Vec4 eyePS)
		{
			// Set the texture
			FlowerModel flowerModel = model.m_flower;
			// Petals use the same mask as both texture and gloss map. Leaves take a separate
			// shared gloss map.
			flowerModel.m_petals.m_mesh.texture = resources.m_textureMasks[info.m_petalInfo.m_textureMaskIndex];
			flowerModel.m_petals.m_glossMap = resources.m_textureMasks[info.m_petalInfo.m_textureMaskIndex];
			flowerModel.m_sepals.m_mesh.texture = resources.m_textureMasks[info.m_sepalInfo.m_textureMaskIndex];
			model.m_leaves.m_mesh.texture = resources.m_textureMasks[info.m_foliageInfo.m_leafInfo.m_textureMaskIndex];
			model.m_leaves.m_glossMap = resources.m_leafGlossMap;
			int stemJoint = desc.m_stemJointIndex;
			// The pose is taken at the description's stem joint, which GeneratePlant sets to the
			// last joint, so the petals, sepals and body follow the simulated stem tip.
			flowerModel.m_transform = state.m_stem.m_pose[stemJoint];
			model.m_flower = flowerModel;
			
			// Every geometry write happens between Lock and Unlock.
			PlantModelUtils.Lock(ref model, desc);
			
			Create(ref model, state, desc, info, eyePS, createPetalsFunctorUnity, createPetalFunctorUnity, createBodyFunctorUnity, createTubeFunctorUnity);
			
			PlantModelUtils.Unlock(ref model);
		}
		
		/// <summary>
		/// Mirrors the Unity overload but uses the plain delegate types. Stem, flower and leaves
		/// are built in that order. Leaves take their transforms from the simulated stem pose, not
		/// from the stem mesh.
		/// </summary>
		static void Create(ref PlantModel plantModel, PlantSimulationState state, PlantDescription description, PlantInfo info, Vec4 eyePS, PetalGeometryCreator.CreatePetalsFunctor createPetals, PetalGeometryCreator.CreateFunctor createPetal, FlowerBodyGeometryCreator.CreateFunctor createBody, ProceduralGeometry.CreateTubeFunctor createTube)
		{
			// create the individual components
			StemGeometryCreator.Create(ref plantModel.m_stem, description.m_stem, createTube);
			CreateFlower(ref plantModel.m_flower, eyePS, state, description, info, createPetals, createPetal, createBody, createTube);
			CreateLeaves(ref plantModel.m_leaves, state.m_leaves, description.m_leaves, description.m_leafShapePoints, info.m_foliageInfo, state.m_stem, eyePS, createPetal);
		}
		
		static void Create(ref PlantModel plantModel, PlantSimulationState state, PlantDescription description, PlantInfo info, Vec4 eyePS, PetalGeometryCreator.CreatePetalsFunctorUnity createPetals, PetalGeometryCreator.CreateFunctorUnity createPetal, FlowerBodyGeometryCreator.CreateFunctorUnity createBody, ProceduralGeometry.CreateTubeFunctorUnity createTube)
		{
			// create the individual components
			StemGeometryCreator.Create(ref plantModel.m_stem, description.m_stem, createTube);
			CreateFlower(ref plantModel.m_flower, eyePS, state, description, info, createPetals, createPetal, createBody, createTube);
			CreateLeaves(ref plantModel.m_leaves, state.m_leaves, description.m_leaves, description.m_leafShapePoints, info.m_foliageInfo, state.m_stem, eyePS, createPetal);
		}
		
		/// <summary>
		/// Petals and sepals both go through createPetals with the flower transform set by the
		/// entry method. Body and head both go through createBody, which is given createTube.
		/// </summary>
		static void CreateFlower(ref FlowerModel model, Vec4 eyePS, PlantSimulationState state, PlantDescription description, PlantInfo info, PetalGeometryCreator.CreatePetalsFunctor createPetals, PetalGeometryCreator.CreateFunctor createPetal, FlowerBodyGeometryCreator.CreateFunctor createBody, ProceduralGeometry.CreateTubeFunctor createTube)
		{
			createPetals(ref model.m_petals, model.m_transform, eyePS, state.m_petals, description.m_petals, description.m_petalShapePoints, info.m_petalInfo, createPetal);
			createPetals(ref model.m_sepals, model.m_transform, eyePS, state.m_sepals, description.m_sepals, description.m_sepalShapePoints, info.m_sepalInfo, createPetal);
			createBody(ref model.m_body, description.m_body, createTube);
			createBody(ref model.m_head, description.m_head, createTube);
		}
		
		/// <summary>
		/// The same as the overload above, but with the Unity delegate types.
		/// </summary>
		static void CreateFlower(ref FlowerModel model, Vec4 eyePS, PlantSimulationState state, PlantDescription description, PlantInfo info, PetalGeometryCreator.CreatePetalsFunctorUnity createPetals, PetalGeometryCreator.CreateFunctorUnity createPetal, FlowerBodyGeometryCreator.CreateFunctorUnity createBody, ProceduralGeometry.CreateTubeFunctorUnity createTube)
		{
			createPetals(ref model.m_petals, model.m_transform, eyePS, state.m_petals, description.m_petals, description.m_petalShapePoints, info.m_petalInfo, createPetal);
			createPetals(ref model.m_sepals, model.m_transform, eyePS, state.m_sepals, description.m_sepals, description.m_sepalShapePoints, info.m_sepalInfo, createPetal);
			createBody(ref model.m_body, description.m_body, createTube);
			createBody(ref model.m_head, description.m_head, createTube);
		}
		
		/// <summary>
		/// The fold, inverse fold and spiral rotations are built once from the leaf settings and
		/// shared by every leaf. Before each call, the leaf's own length, width and curvature are
		/// written into petalInfo.
		/// </summary>
		static void CreateLeaves(ref PetalsModel model, CountedArray<PetalSimulationState> states, CountedArray<PetalDescription> descriptions, CountedArray<Vec2> shapePoints, FoliageInfo foliageInfo, StemSimulationState stemState, Vec4 eyePS, PetalGeometryCreator.CreateFunctor createPetal)
		{
			PetalInfo petalInfo = foliageInfo.m_leafInfo;
			Mat4 fold;
			Mat4Utils.BuildFastRotation(out fold, Mat4.Axis.ZAxis, -petalInfo.m_fold);
			Mat4 invFold;
			Mat4Utils.BuildFastRotation(out invFold, Mat4.Axis.ZAxis, petalInfo.m_fold);
			Mat4 spiral;
			Mat4Utils.BuildFastRotation(out spiral, Mat4.Axis.YAxis, petalInfo.m_spiral);
	
			Geometry<PetalVertex> geometry = model.m_geometry;
			
			for(int i = 0; i < descriptions.GetCount(); i++)
			{
				PetalDescription desc = descriptions[i];
				LeafInfo info = foliageInfo.m_leafInstanceInfos[i];
				petalInfo.m_length = info.m_length;
				petalInfo.m_width = info.m_width;
				petalInfo.m_curvature = info.m_curvature;
				// Combining the leaf's placement with the pose of its parent stem joint makes
				// leaves follow the stem as it bends.
				Mat4 stemTransform = stemState.m_pose[desc.m_parentStemJoint];
				Mat4 transformPS;
				Mat4.Mat4Mul(out transformPS, desc.m_transformPS, stemTransform);

				createPetal(ref geometry, transformPS, fold, invFold, spiral, eyePS, states[i], desc, shapePoints, petalInfo);
			}
			
			// The geometry is appended to through ref, so the recorded vertex count covers every
			// leaf. It is then written back into the model.
			model.m_vertexCount = geometry.m_vertices.GetCount();
			model.m_geometry = geometry;
		}
		/// <summary>
		/// Matches the overload above, but writes to the model's GeometryPetal through the Unity
		/// delegate.
		/// </summary>
		static void CreateLeaves(ref PetalsModel model, CountedArray<PetalSimulationState> states, CountedArray<PetalDescription> descriptions, CountedArray<Vec2> shapePoints, FoliageInfo foliageInfo, StemSimulationState stemState, Vec4 eyePS, PetalGeometryCreator.CreateFunctorUnity createPetal)
		{
			PetalInfo petalInfo = foliageInfo.m_leafInfo;
			Mat4 fold;
			Mat4Utils.BuildFastRotation(out fold, Mat4.Axis.ZAxis, -petalInfo.m_fold);
			Mat4 invFold;
			Mat4Utils.BuildFastRotation(out invFold, Mat4.Axis.ZAxis, petalInfo.m_fold);
			Mat4 spiral;
			Mat4Utils.BuildFastRotation(out spiral, Mat4.Axis.YAxis, petalInfo.m_spiral);
	
			GeometryPetal geometry = model.m_geometryPetal;
			
			for(int i = 0; i < descriptions.GetCount(); i++)
			{
				PetalDescription desc = descriptions[i];
				LeafInfo info = foliageInfo.m_leafInstanceInfos[i];
				petalInfo.m_length = info.m_length;
				petalInfo.m_width = info.m_width;
				petalInfo.m_curvature = info.m_curvature;
				Mat4 stemTransform = stemState.m_pose[desc.m_parentStemJoint];
				Mat4 transformPS;
				Mat4.Mat4Mul(out transformPS, desc.m_transformPS, stemTransform);

				createPetal(ref geometry, transformPS, fold, invFold, spiral, eyePS, states[i], desc, shapePoints, petalInfo);
			}
			
			model.m_vertexCount = geometry.m_vertices.GetCount();
			model.m_geometryPetal = geometry;
		}
	}
}

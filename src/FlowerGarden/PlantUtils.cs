namespace FlowerGarden
{
	/// <summary>
	/// A plant's place in its pot: turned by its y rotation about its foot, which stands at its
	/// position in pot space.
	/// </summary>
	public class PlantUtils
	{
		/// <summary>
		/// Plant space to the space the plant's position is given in (its pot, which plant care
		/// draws at the world origin).
		/// </summary>
		public static void GetPlantToWorldTransform(out Mat4 plantToWorld, PlantInfo info)
		{
			plantToWorld = new Mat4(Mat4.Axis.YAxis, info.m_yRotation, info.m_pos);
		}

		public static void TransformPotToPlantSpace(out Vec4 posPlantSpace, Vec4 posPotSpace, PlantInfo info)
		{
			Mat4 plantToPot;
			GetPlantToWorldTransform(out plantToPot, info);
			Mat4 potToPlant;
			Mat4Utils.InverseRotationAndTranslation(out potToPlant, plantToPot);
			posPlantSpace = Mat4.Transform(posPotSpace, potToPlant);
			posPlantSpace.w = 1.0f;
		}
	}
}

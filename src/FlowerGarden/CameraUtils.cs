namespace FlowerGarden
{
	/// <summary>
	/// An orbit camera around a look-at point. The camera's orientation is a pitch of xRot about
	/// x followed by a turn of yRot about y; it looks along its own +z (the projection's depth
	/// axis), so with both angles 0 it sits at lookAt - (0, 0, dist) looking along world +z, and
	/// a positive xRot raises it to look down (pi/2 looks straight down).
	/// </summary>
	public class CameraUtils
	{
		/// <summary>
		/// The camera position in world space, as a point (w = 1).
		/// </summary>
		public static Vec4 GetCameraPosWS(Vec4 lookAt, float dist, float yRot, float xRot)
		{
			Mat4 orientation = GetOrientation(yRot, xRot);
			Vec4 pos = lookAt - orientation.v2 * dist;
			pos.w = 1.0f;
			return pos;
		}

		public static void CreateWorldToCameraTransform(out Mat4 worldToCamera, Vec4 lookAt, float dist, float yRot, float xRot)
		{
			Mat4 cameraToWorld = GetOrientation(yRot, xRot);
			cameraToWorld.v3 = GetCameraPosWS(lookAt, dist, yRot, xRot);
			Mat4Utils.InverseRotationAndTranslation(out worldToCamera, cameraToWorld);
		}

		public static Mat4 CreateWorldToCameraTransform(Vec4 lookAt, float dist, float yRot, float xRot)
		{
			Mat4 worldToCamera;
			CreateWorldToCameraTransform(out worldToCamera, lookAt, dist, yRot, xRot);
			return worldToCamera;
		}

		/// <summary>
		/// Camera-to-world rotation: rows are the camera's right (v0), up (v1) and viewing
		/// direction (v2) in world space.
		/// </summary>
		static Mat4 GetOrientation(float yRot, float xRot)
		{
			Mat4 orientation;
			Mat4.Mat4Mul(out orientation, new Mat4(Mat4.Axis.XAxis, xRot), new Mat4(Mat4.Axis.YAxis, yRot));
			return orientation;
		}
	}
}

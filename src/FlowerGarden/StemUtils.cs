namespace FlowerGarden
{
    public class StemUtils
    {
        public StemUtils()
        {
        }

        /// <summary>
        /// Returns a signed bend amount and writes the bend axis. With a head offset at the origin
        /// it returns 0 and leaves curvatureAxis untouched.
        /// </summary>
        public static float ComputeCurvature(ref Vec2 curvatureAxis, Vec2 headPos2D, float plantYRotation)
        {
            // get the yaw
            float curvatureMagnitude = Vec2.Length(headPos2D);
            const float kEpsilon = 0.0001f;
            if (curvatureMagnitude < kEpsilon)
            {
                return 0.0f;
            }

            Vec4 headPos3D = new Vec4(headPos2D.x, 0, headPos2D.y);
            Vec4 curvatureDir = headPos3D / curvatureMagnitude;
            // Rotating by the negative plant yaw brings the world-space direction into the stem's
            // own frame.
            Vec4 curvatureDirOS = Mat4.Rotate(curvatureDir, new Mat4(Mat4.Axis.YAxis, -plantYRotation));

            //transform the head position vector into the stem object's space
            curvatureAxis = new Vec2(-curvatureDirOS.z, curvatureDirOS.x);

            //scale the yaw to get it into the model space tangents on the bezier spine
            const float kHeadRadiusScale = 10.0f;
            // For example, a head offset of length 2 gives -0.2.
            return -curvatureMagnitude / kHeadRadiusScale;
        }
    }
}

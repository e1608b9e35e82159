/*
 * Builds 4x4 projection matrices stored as four column vectors, v0 to v3. Both builders negate the
 * x scale, which mirrors the image horizontally. Both map view depth from nearZ..farZ to 0..1.
 */
namespace FlowerGarden
{
using System;

class ProjectionUtils
{
    public static void CreatePerspectiveMatrix(out Mat4 mat, float fovY, float aspect, float nearZ, float farZ)
    {
        // For example, fovY = π/2 gives tan 1 and yScale 1; aspect 2 then gives xScale −0.5.
        float tanHalfFovY   = (float)System.Math.Tan(fovY / 2);

        float yScale        = (1.0f / tanHalfFovY);
        float xScale        = (-yScale) / aspect;
         
        //Ensure everything is stored in column-major format
		mat.v0              = new Vec4(xScale,  0,          0,                                  0);
		mat.v1              = new Vec4(0,       yScale,     0,                                  0);
		// The 1 in v2's w copies view z into clip w for the perspective divide; z = nearZ maps to
		// depth 0 and z = farZ maps to depth 1.
		mat.v2              = new Vec4(0,       0,          -farZ / (nearZ - farZ),             1);
		mat.v3              = new Vec4(0,       0,          (farZ * nearZ) / (nearZ - farZ),    0);
    }

    public static void CreateOrthographicMatrix(out Mat4 mat, float height, float aspect, float nearZ, float farZ)
	{
		float width         = height * aspect;
		
		float invWidth      = 1.0f / width;
        float invHeight      = 1.0f / height;
        
        float invZ          = 1.0f / (farZ - nearZ);

		mat.v0 = new Vec4(-2.0f * invWidth, 0,                   0,          0);
		mat.v1 = new Vec4(0,                2.0f * invHeight,    0,          0);
		mat.v2 = new Vec4(0,  				0,					 invZ,       0);
		// Depth is (z − nearZ)/(farZ − nearZ), so nearZ gives 0 and farZ gives 1.
		mat.v3 = new Vec4(0, 				0,            		 -invZ * nearZ, 1);
    }
}

} //namespace FlowerGarden

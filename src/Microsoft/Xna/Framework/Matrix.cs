using System;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// 4x4 matrix in the XNA convention: row vectors multiplied on the left (v * M), so the
	/// translation sits in M41, M42, M43. ToUnity transposes it into the engine's column-vector
	/// Matrix4x4.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Matrix(float m11, float m12, float m13, float m14,
			float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34,
			float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Matrix Identity
		{
			get
			{
				return new Matrix(1f, 0f, 0f, 0f,
					0f, 1f, 0f, 0f,
					0f, 0f, 1f, 0f,
					0f, 0f, 0f, 1f);
			}
		}

		/// <summary>
		/// Orthographic projection mapping x from left..right and y from bottom..top to -1..1, and z
		/// from -zNearPlane..-zFarPlane to 0..1, as XNA does. For left 0, right 800 a point at x 400
		/// lands on 0.
		/// </summary>
		public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
		{
			Matrix result = Identity;
			result.M11 = 2f / (right - left);
			result.M22 = 2f / (top - bottom);
			result.M33 = 1f / (zNearPlane - zFarPlane);
			result.M41 = (left + right) / (left - right);
			result.M42 = (top + bottom) / (bottom - top);
			result.M43 = zNearPlane / (zNearPlane - zFarPlane);
			return result;
		}

		/// <summary>
		/// The engine multiplies column vectors (M * v), so the engine matrix is this one
		/// transposed: the translation M41..M43 becomes m03, m13, m23.
		/// </summary>
		public UnityEngine.Matrix4x4 ToUnity()
		{
			UnityEngine.Matrix4x4 m = new UnityEngine.Matrix4x4();
			m.m00 = M11; m.m01 = M21; m.m02 = M31; m.m03 = M41;
			m.m10 = M12; m.m11 = M22; m.m12 = M32; m.m13 = M42;
			m.m20 = M13; m.m21 = M23; m.m22 = M33; m.m23 = M43;
			m.m30 = M14; m.m31 = M24; m.m32 = M34; m.m33 = M44;
			return m;
		}
	}
}

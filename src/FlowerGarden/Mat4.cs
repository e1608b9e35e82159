using System;
using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// A 4x4 float matrix stored as four rows, used with row vectors (v' = v * M) as in the
	/// XNA layer: v0, v1 and v2 are the images of the x, y and z axes and v3 holds the
	/// translation with w = 1. Mat4Mul(out r, a, b) gives r = a * b, which applies a first and then
	/// b, so a local transform is multiplied by its parent's on the right.
	/// </summary>
	public struct Mat4
	{
		public Vec4 v0;
		public Vec4 v1;
		public Vec4 v2;
		public Vec4 v3;

		public enum Axis
		{
			XAxis,
			YAxis,
			ZAxis,
		}

		public enum Type
		{
			Identity,
		}

		public static readonly Mat4 Identity = new Mat4(Type.Identity);

		public Mat4(Type type)
		{
			v0 = new Vec4(1, 0, 0, 0);
			v1 = new Vec4(0, 1, 0, 0);
			v2 = new Vec4(0, 0, 1, 0);
			v3 = new Vec4(0, 0, 0, 1);
		}

		/// <summary>
		/// A pure translation. Only x, y and z of the argument are used; w of the translation row
		/// is always 1.
		/// </summary>
		public Mat4(Vec4 translation)
			: this(Type.Identity)
		{
			v3 = new Vec4(translation, 1.0f);
		}

		/// <summary>
		/// A translation in the xy plane, as used for screen-space transforms.
		/// </summary>
		public Mat4(Vec2 translation)
			: this(Type.Identity)
		{
			v3 = new Vec4(translation.x, translation.y, 0.0f, 1.0f);
		}

		/// <summary>
		/// A counterclockwise rotation of angle radians about the given axis (right-hand rule:
		/// about x turns y towards z, about y turns z towards x, about z turns x towards y).
		/// </summary>
		public Mat4(Axis axis, float angle)
		{
			float c = (float)Math.Cos(angle);
			float s = (float)Math.Sin(angle);
			this = FromRotation(axis, c, s);
		}

		/// <summary>
		/// The rotation followed by a translation; w of the translation row is always 1.
		/// </summary>
		public Mat4(Axis axis, float angle, Vec4 translation)
			: this(axis, angle)
		{
			v3 = new Vec4(translation, 1.0f);
		}

		/// <summary>
		/// Builds the rotation from its cosine and sine, so callers with their own sine tables can
		/// share the layout.
		/// </summary>
		internal static Mat4 FromRotation(Axis axis, float c, float s)
		{
			Mat4 m = new Mat4(Type.Identity);
			switch (axis)
			{
				case Axis.XAxis:
					m.v1 = new Vec4(0, c, s, 0);
					m.v2 = new Vec4(0, -s, c, 0);
					break;
				case Axis.YAxis:
					m.v0 = new Vec4(c, 0, -s, 0);
					m.v2 = new Vec4(s, 0, c, 0);
					break;
				case Axis.ZAxis:
					m.v0 = new Vec4(c, s, 0, 0);
					m.v1 = new Vec4(-s, c, 0, 0);
					break;
			}
			return m;
		}

		/// <summary>
		/// Column i as a vector: (v0[i], v1[i], v2[i], v3[i]). For a world-to-camera matrix, column
		/// 0 holds the camera's right axis in world space (its w is the translation term).
		/// </summary>
		public Vec4 GetCol(int i)
		{
			switch (i)
			{
				case 0: return new Vec4(v0.x, v1.x, v2.x, v3.x);
				case 1: return new Vec4(v0.y, v1.y, v2.y, v3.y);
				case 2: return new Vec4(v0.z, v1.z, v2.z, v3.z);
				case 3: return new Vec4(v0.w, v1.w, v2.w, v3.w);
				default: throw new ArgumentOutOfRangeException("i", "Column index must be 0 to 3: " + i);
			}
		}

		/// <summary>
		/// Sets the diagonal scale factors and leaves every other entry as it is; on an identity
		/// matrix this gives a pure scale.
		/// </summary>
		public void SetScale(float sx, float sy, float sz)
		{
			v0.x = sx;
			v1.y = sy;
			v2.z = sz;
		}

		/// <summary>
		/// result = a * b: transforming by the result is transforming by a, then by b.
		/// </summary>
		public static void Mat4Mul(out Mat4 result, Mat4 a, Mat4 b)
		{
			result.v0 = MulRow(a.v0, b);
			result.v1 = MulRow(a.v1, b);
			result.v2 = MulRow(a.v2, b);
			result.v3 = MulRow(a.v3, b);
		}

		static Vec4 MulRow(Vec4 r, Mat4 m)
		{
			return new Vec4(
				r.x * m.v0.x + r.y * m.v1.x + r.z * m.v2.x + r.w * m.v3.x,
				r.x * m.v0.y + r.y * m.v1.y + r.z * m.v2.y + r.w * m.v3.y,
				r.x * m.v0.z + r.y * m.v1.z + r.z * m.v2.z + r.w * m.v3.z,
				r.x * m.v0.w + r.y * m.v1.w + r.z * m.v2.w + r.w * m.v3.w);
		}

		/// <summary>
		/// Transforms a point: x*v0 + y*v1 + z*v2 + v3. The point's own w is not read (it is taken
		/// as 1), so a position made with the three-component constructor still gets the
		/// translation. The result's w is the projective term; after a projection or its inverse,
		/// divide by it.
		/// </summary>
		public static Vec4 Transform(Vec4 p, Mat4 m)
		{
			return new Vec4(
				p.x * m.v0.x + p.y * m.v1.x + p.z * m.v2.x + m.v3.x,
				p.x * m.v0.y + p.y * m.v1.y + p.z * m.v2.y + m.v3.y,
				p.x * m.v0.z + p.y * m.v1.z + p.z * m.v2.z + m.v3.z,
				p.x * m.v0.w + p.y * m.v1.w + p.z * m.v2.w + m.v3.w);
		}

		/// <summary>
		/// Transforms a direction by the upper 3x3 part only (no translation); w is passed
		/// through unchanged.
		/// </summary>
		public static Vec4 Rotate(Vec4 d, Mat4 m)
		{
			return new Vec4(
				d.x * m.v0.x + d.y * m.v1.x + d.z * m.v2.x,
				d.x * m.v0.y + d.y * m.v1.y + d.z * m.v2.y,
				d.x * m.v0.z + d.y * m.v1.z + d.z * m.v2.z,
				d.w);
		}

		public static Mat4 Transpose(Mat4 m)
		{
			Mat4 t;
			t.v0 = m.GetCol(0);
			t.v1 = m.GetCol(1);
			t.v2 = m.GetCol(2);
			t.v3 = m.GetCol(3);
			return t;
		}

		/// <summary>
		/// General inverse by cofactors, for any invertible matrix including projections. A
		/// singular matrix (determinant 0) has no inverse; the identity is returned for it.
		/// </summary>
		public static Mat4 Inverse(Mat4 m)
		{
			float a00 = m.v0.x, a01 = m.v0.y, a02 = m.v0.z, a03 = m.v0.w;
			float a10 = m.v1.x, a11 = m.v1.y, a12 = m.v1.z, a13 = m.v1.w;
			float a20 = m.v2.x, a21 = m.v2.y, a22 = m.v2.z, a23 = m.v2.w;
			float a30 = m.v3.x, a31 = m.v3.y, a32 = m.v3.z, a33 = m.v3.w;

			float b00 = a00 * a11 - a01 * a10;
			float b01 = a00 * a12 - a02 * a10;
			float b02 = a00 * a13 - a03 * a10;
			float b03 = a01 * a12 - a02 * a11;
			float b04 = a01 * a13 - a03 * a11;
			float b05 = a02 * a13 - a03 * a12;
			float b06 = a20 * a31 - a21 * a30;
			float b07 = a20 * a32 - a22 * a30;
			float b08 = a20 * a33 - a23 * a30;
			float b09 = a21 * a32 - a22 * a31;
			float b10 = a21 * a33 - a23 * a31;
			float b11 = a22 * a33 - a23 * a32;

			float det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
			if (det == 0.0f)
			{
				return Identity;
			}
			float inv = 1.0f / det;

			Mat4 r;
			r.v0 = new Vec4(
				(a11 * b11 - a12 * b10 + a13 * b09) * inv,
				(a02 * b10 - a01 * b11 - a03 * b09) * inv,
				(a31 * b05 - a32 * b04 + a33 * b03) * inv,
				(a22 * b04 - a21 * b05 - a23 * b03) * inv);
			r.v1 = new Vec4(
				(a12 * b08 - a10 * b11 - a13 * b07) * inv,
				(a00 * b11 - a02 * b08 + a03 * b07) * inv,
				(a32 * b02 - a30 * b05 - a33 * b01) * inv,
				(a20 * b05 - a22 * b02 + a23 * b01) * inv);
			r.v2 = new Vec4(
				(a10 * b10 - a11 * b08 + a13 * b06) * inv,
				(a01 * b08 - a00 * b10 - a03 * b06) * inv,
				(a30 * b04 - a31 * b02 + a33 * b00) * inv,
				(a21 * b02 - a20 * b04 - a23 * b00) * inv);
			r.v3 = new Vec4(
				(a11 * b07 - a10 * b09 - a12 * b06) * inv,
				(a00 * b09 - a01 * b07 + a02 * b06) * inv,
				(a31 * b01 - a30 * b03 - a32 * b00) * inv,
				(a20 * b03 - a21 * b01 + a22 * b00) * inv);
			return r;
		}

		/// <summary>
		/// The same matrix for the XNA layer, which also multiplies row vectors: row vi becomes
		/// Mi1..Mi4.
		/// </summary>
		public Microsoft.Xna.Framework.Matrix ToXnaMatrix()
		{
			return new Microsoft.Xna.Framework.Matrix(
				v0.x, v0.y, v0.z, v0.w,
				v1.x, v1.y, v1.z, v1.w,
				v2.x, v2.y, v2.z, v2.w,
				v3.x, v3.y, v3.z, v3.w);
		}

		/// <summary>
		/// Writes the 16 floats row by row (v0.x, v0.y, ... v3.w); Read takes them in the same
		/// order.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			WriteRow(writer, v0);
			WriteRow(writer, v1);
			WriteRow(writer, v2);
			WriteRow(writer, v3);
		}

		public void Read(BinaryReader reader)
		{
			v0 = ReadRow(reader);
			v1 = ReadRow(reader);
			v2 = ReadRow(reader);
			v3 = ReadRow(reader);
		}

		static void WriteRow(BinaryWriter writer, Vec4 r)
		{
			writer.Write(r.x);
			writer.Write(r.y);
			writer.Write(r.z);
			writer.Write(r.w);
		}

		static Vec4 ReadRow(BinaryReader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			float w = reader.ReadSingle();
			return new Vec4(x, y, z, w);
		}
	}

	public class Mat4Utils
	{
		/// <summary>
		/// The rotation Mat4(axis, angle) built with the game's fast sine and cosine.
		/// </summary>
		public static void BuildFastRotation(out Mat4 m, Mat4.Axis axis, float angle)
		{
			m = Mat4.FromRotation(axis, FastCosf.Do(angle), FastSinf.Do(angle));
		}

		/// <summary>
		/// The smallest rotation that turns the y axis onto the direction of dir (x, y, z; w is
		/// ignored), so a tube segment or stem joint along dir gets y as its length axis without
		/// any twist about it. A zero-length dir gives the identity. The translation row is left
		/// at the origin for the caller to fill.
		/// </summary>
		public static void BuildOrientationMatrix(out Mat4 m, Vec4 dir)
		{
			m = Mat4.Identity;
			float len = Vec4.Length(dir);
			if (len < 0.000001f)
			{
				return;
			}
			float dx = dir.x / len;
			float dy = dir.y / len;
			float dz = dir.z / len;

			if (dy < -0.999999f)
			{
				// Straight down: half a turn about x.
				m.v1 = new Vec4(0, -1, 0, 0);
				m.v2 = new Vec4(0, 0, -1, 0);
				return;
			}

			float k = 1.0f / (1.0f + dy);
			m.v0 = new Vec4(1.0f - dx * dx * k, -dx, -dx * dz * k, 0);
			m.v1 = new Vec4(dx, dy, dz, 0);
			m.v2 = new Vec4(-dx * dz * k, -dz, 1.0f - dz * dz * k, 0);
		}

		/// <summary>
		/// Inverse of a matrix made only of a rotation and a translation: the transposed rotation,
		/// and the translation moved back through it.
		/// </summary>
		public static void InverseRotationAndTranslation(out Mat4 result, Mat4 m)
		{
			Vec4 t = m.v3;
			result.v0 = new Vec4(m.v0.x, m.v1.x, m.v2.x, 0);
			result.v1 = new Vec4(m.v0.y, m.v1.y, m.v2.y, 0);
			result.v2 = new Vec4(m.v0.z, m.v1.z, m.v2.z, 0);
			result.v3 = new Vec4(-Vec4.Dot3(t, m.v0), -Vec4.Dot3(t, m.v1), -Vec4.Dot3(t, m.v2), 1);
		}
	}
}

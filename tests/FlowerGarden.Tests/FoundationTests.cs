/*
 * Checks the game's maths and container basics: Mat4 rotation, transformation, multiplication
 * order and inverses, the orbit camera and the picking ray from a screen point, and the capacity
 * rules of the counted arrays. Near compares x, y and z of two vectors to a given number of
 * decimal digits. Perspective reaches the game's internal projection builder through
 * LayerTests.Call, and the result comes back through the args array.
 */
using System;
using Xunit;

namespace FlowerGarden.Tests
{
	public class FoundationTests
	{
		/// <summary>
		/// w is ignored here; callers that need w check it on their own.
		/// </summary>
		static void Near(Vec4 expected, Vec4 actual, int digits = 4)
		{
			Assert.Equal(expected.x, actual.x, digits);
			Assert.Equal(expected.y, actual.y, digits);
			Assert.Equal(expected.z, actual.z, digits);
		}

		static Mat4 Perspective(float fovY, float aspect, float near, float far)
		{
			// ProjectionUtils is internal to the game.
			object[] args = { null, fovY, aspect, near, far };
			// The first parameter is the out matrix, so its slot starts null and reflection writes
			// the result back into args[0].
			LayerTests.Call(typeof(Mat4).Assembly.GetType("FlowerGarden.ProjectionUtils"), null, "CreatePerspectiveMatrix", args);
			return (Mat4)args[0];
		}

		[Fact]
		public void MatricesInvertAndTransformPointsAndDirections()
		{
			// A quarter turn about y, plus the translation (1, 2, 3).
			Mat4 rigid = new Mat4(Mat4.Axis.YAxis, (float)Math.PI / 2, new Vec4(1, 2, 3));
			Near(new Vec4(1, 0, 0), Mat4.Rotate(new Vec4(0, 0, 1, 0), rigid));      // about y, z turns to x
			Near(new Vec4(2, 2, 3), Mat4.Transform(new Vec4(0, 0, 1, 1), rigid));   // a point is moved too
			// Rotate leaves out the translation and keeps w at 0 for a direction.
			Assert.Equal(0f, Mat4.Rotate(new Vec4(0, 0, 1, 0), rigid).w);

			// a * b applies a first, then b.
			Mat4 spin = new Mat4(Mat4.Axis.XAxis, 0.4f), ab;
			Mat4.Mat4Mul(out ab, rigid, spin);
			Vec4 p = new Vec4(0.3f, -1.2f, 2.5f, 1f);
			// p taken through rigid and then spin must equal p taken through ab.
			Near(Mat4.Transform(Mat4.Transform(p, rigid), spin), Mat4.Transform(p, ab));

			// The general inverse undoes any invertible matrix, projections included.
			Mat4 full, back;
			// A projection is not rigid, so only the general Inverse can undo full; full times its
			// inverse must give the identity in every column, w included.
			Mat4.Mat4Mul(out full, ab, Perspective(0.9f, 0.6f, 0.1f, 40f));
			Mat4.Mat4Mul(out back, full, Mat4.Inverse(full));
			for (int i = 0; i < 4; ++i)
			{
				Near(Mat4.Identity.GetCol(i), back.GetCol(i));
				Assert.Equal(Mat4.Identity.GetCol(i).w, back.GetCol(i).w, 4);
			}
			Assert.Equal(Mat4.Identity, Mat4.Inverse(new Mat4()));                 // singular: identity

			Mat4 rigidInverse;
			// The rigid-only inverse fits here because ab is only rotation and translation; it
			// must carry the transformed point back to p.
			Mat4Utils.InverseRotationAndTranslation(out rigidInverse, ab);
			Near(p, Mat4.Transform(Mat4.Transform(p, ab), rigidInverse));
		}

		[Fact]
		public void CameraLooksAtItsTargetAndATapPicksThePointUnderIt()
		{
			Vec4 lookAt = new Vec4(0.1f, 0.2f, 0.3f, 1f);
			// Both calls get the same distance 2 and the same two further parameters, so eye and
			// the view transform describe one camera.
			Mat4 worldToView = CameraUtils.CreateWorldToCameraTransform(lookAt, 2f, 0.7f, 0.4f);
			Vec4 eye = CameraUtils.GetCameraPosWS(lookAt, 2f, 0.7f, 0.4f);
			Assert.Equal(2f, Vec4.Length(lookAt - eye), 4);
			Near(new Vec4(0, 0, 0), Mat4.Transform(eye, worldToView));
			Near(new Vec4(0, 0, 2), Mat4.Transform(lookAt, worldToView));          // ahead, along +z
			Assert.True(eye.y > lookAt.y);                                         // pitched down onto it

			Mat4 proj = Perspective(0.8f, 0.6f, 0.01f, 50f);
			var viewport = new Rect(0, 800, 0, 480);
			const float scale = 2f;                                               // taps are in points
			Ray ray;
			// (120, 200) is the centre of the 240 by 400 point screen (480/2 by 800/2), so the ray
			// must start near the eye and point straight at lookAt.
			RayUtils.CalculateWorldRayFromScreenPos(out ray, new Vec2(120, 200), worldToView, proj, viewport, scale);
			Assert.InRange(Vec4.Length(ray.m_start - eye), 0f, 0.05f);
			Assert.Equal(1f, Vec4.Dot3(ray.m_dir, Vec4.Normalize(lookAt - eye)), 4);

			// A world point seen on screen is hit by the ray through that spot.
			Vec4 point = new Vec4(0.35f, 0.05f, 0.6f, 1f);
			Vec4 clip = Mat4.Transform(Mat4.Transform(point, worldToView), proj);
			Assert.True(clip.w > 0f);
			float w = 480 / scale, h = 800 / scale;
			// Clip to points: x/w and y/w run from -1 to 1, and y is flipped because taps count
			// down from the top; e.g. (0, 0) gives (120, 200).
			var tap = new Vec2((clip.x / clip.w + 1f) * 0.5f * w, h - (clip.y / clip.w + 1f) * 0.5f * h);
			Assert.InRange(tap.x, 0f, w);
			Assert.InRange(tap.y, 0f, h);
			RayUtils.CalculateWorldRayFromScreenPos(out ray, tap, worldToView, proj, viewport, scale);
			Vec4 toPoint = point - ray.m_start;
			// off is the part of toPoint across the ray; a length under 1e-3 means the ray passes
			// through the point, and a positive dot puts the point ahead of the start.
			Vec4 off = toPoint - ray.m_dir * Vec4.Dot3(toPoint, ray.m_dir);
			Assert.InRange(Vec4.Length(off), 0f, 1e-3f);
			Assert.True(Vec4.Dot3(toPoint, ray.m_dir) > 0f);
		}

		[Fact]
		public void CountedArraysHoldUpToTheirCapacityAndResetNewEntries()
		{
			// A capacity of 3 is set at construction; a fourth Add and a Resize beyond it both
			// throw InvalidOperationException.
			var buttons = new CountedArrayStorage<Button>(3);
			for (int id = 0; id < 3; ++id)
			{
				buttons.Add(new Button(true, id, Vec2.Zero, Rect.Zero));
			}
			Assert.Equal(3, buttons.GetCount());
			Assert.Equal(2, buttons[2].m_id);
			Assert.Throws<InvalidOperationException>(() => buttons.Add(new Button(0)));
			Assert.Throws<InvalidOperationException>(() => buttons.Resize(4));

			// After shrinking to one entry, index 1 is out of range, and negative indexes are
			// refused as well.
			buttons.Resize(1);
			Assert.Throws<IndexOutOfRangeException>(() => buttons[1]);
			Assert.Throws<IndexOutOfRangeException>(() => buttons[-1]);
			// Growing again hands back a reset entry, id -1 and inactive, not the old button with
			// id 1.
			buttons.Resize(2);
			Assert.Equal(-1, buttons[1].m_id);                                     // new, not left over
			Assert.False(buttons[1].m_active);
			Assert.Equal(0, buttons[0].m_id);                                      // kept

			// Over a given array: no more than the array holds, and writes land in it.
			int[] data = new int[2];
			// The 5 passed here is larger than the array, but the array's length of 2 is what
			// limits Add.
			var external = new CountedArrayExternal<int>(data, 5);
			external.Add(7);
			external.Add(8);
			Assert.Throws<InvalidOperationException>(() => external.Add(9));
			Assert.Equal(new[] { 7, 8 }, data);
			// With no backing array, Add throws InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => new CountedArrayExternal<int>(null, 4).Add(1));
		}
	}
}

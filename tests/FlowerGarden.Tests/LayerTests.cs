/*
 * Checks the layer that runs XNA-style game code on Unity: day/night time math, relative-time
 * text, interpolators, matrix conversion, font measuring and line breaking, touch and key input,
 * content loading, and how graphics-device draws become queued engine draw calls. Tests that need
 * a running game call GameRun.StartFresh first. Draw assertions read the queue's private "calls"
 * and "lastFrameCalls" lists through GameRun.Field; a Flush moves pending calls into the
 * last-frame list. The input test resets input in a finally block, so later tests start with no
 * touches or keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LanvaNor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using UnityEngine;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using XnaDevice = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using XnaMatrix = Microsoft.Xna.Framework.Matrix;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using V3 = UnityEngine.Vector3;
using St = Microsoft.Xna.Framework.Input.Touch.TouchLocationState;

namespace FlowerGarden.Tests
{
	public class LayerTests
	{
		// Calls a member that is internal to the game's assembly.
		internal static object Call(Type type, object target, string name, params object[] args)
		{
			// Static lookup when there is no target, instance lookup otherwise; NonPublic is
			// needed for internal members. The name must be unique under these flags, because
			// GetMethod throws on overloads.
			var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			return type.GetMethod(name, flags).Invoke(target, args);
		}

		/// <summary>
		/// Seconds since midnight of day 0; for example, At(3, 8) = ((72 + 8) * 60) * 60 = 288000.
		/// </summary>
		static double At(int day, int hour, int minute = 0)
		{
			return ((day * 24 + hour) * 60 + minute) * 60.0;
		}

		/// <summary>
		/// The outputs are compared as hours and rounded to two decimals, so float sums compare
		/// exactly.
		/// </summary>
		static (float, float) Split(double from, double to)
		{
			float day, night;
			DateUtils.GetDayAndNightTimeDifference(out day, out night, from, to);
			return ((float)Math.Round(day, 2), (float)Math.Round(night, 2));
		}

		[Fact]
		public void DayRunsFromEightToTenAndTimeSplitsIntoDayAndNight()
		{
			// Boundaries: 8:00 and 21:59 are day, while 7:59 and 22:00 are night.
			Assert.Equal(new[] { false, true, true, false }, new[] { At(3, 7, 59), At(3, 8), At(3, 21, 59), At(3, 22) }.Select(DateUtils.IsDay));

			// 10:00 to 22:00 is 12 h; 23:00 to the next 8:00 is 9 h; 3:00 to 8:00 is 5 h.
			Assert.Equal(12 * 3600f, DateUtils.GetSecondsUntilNightStart(At(3, 10)));
			Assert.Equal(9 * 3600f, DateUtils.GetSecondsUntilDayStart(At(3, 23)));
			Assert.Equal(5 * 3600f, DateUtils.GetSecondsUntilDayStart(At(4, 3)));

			Assert.Equal((2f, 0f), Split(At(5, 10), At(5, 12)));
			Assert.Equal((4f, 10f), Split(At(5, 20), At(6, 10)));   // 2 h day, 10 h night, 2 h day
			Assert.Equal((0f, 2f), Split(At(5, 23), At(6, 1)));     // over midnight
			// Each whole day is 14 h day and 10 h night, so three days give 42 and 30.
			Assert.Equal((42f, 30f), Split(At(5, 9), At(8, 9)));    // three whole days

			// The scene's own day (ambient light) is 6:00 to 19:00.
			Assert.True(TimeUtils.IsDay(6f) && TimeUtils.IsDay(18f) && !TimeUtils.IsDay(5f) && !TimeUtils.IsDay(19f));
		}

		/// <summary>
		/// Each case sits just past a unit boundary to pin which wording it selects.
		/// </summary>
		[Theory]
		[InlineData(1.0, "Just now")]
		[InlineData(30.0, "Seconds ago")]
		[InlineData(70.0, "1 minute ago")]
		[InlineData(610.0, "10 minutes ago")]
		[InlineData(3 * 3600.0 + 60, "3 hours ago")]
		[InlineData(26 * 3600.0, "1 day ago")]
		[InlineData(5 * 86400.0, "5 days ago")]
		[InlineData(20 * 86400.0, "3 weeks ago")]
		[InlineData(80 * 86400.0, "Long time ago")]
		public void PlantedTimeReadsAsRelativeText(double secondsAgo, string expected)
		{
			// The text comes back through the ref parameter, starting from null.
			string txt = null;
			TimeUtils.GetRelativeTimeString(ref txt, secondsAgo);
			Assert.Equal(expected, txt);
		}

		[Fact]
		public void InterpolatorsEaseToTheirTargetAndStop()
		{
			var cubic = new CubicInterpolator(0);
			cubic.Start(10f, 20f, 2f);
			float first = cubic.Update(0.2f);
			Assert.InRange(first, 10f, 10.5f);          // eases in slowly
			// Update steps are cumulative: 0.2 + 0.8 = 1.0 s of a 2 s run, so the value is midway.
			Assert.Equal(15f, cubic.Update(0.8f), 4);    // half way in time is half way in value
			// Stepping past the duration clamps to the target and clears m_active; later updates
			// keep returning the target.
			Assert.Equal(20f, cubic.Update(5f));         // clamps at the end
			Assert.False(cubic.m_active);
			Assert.Equal(20f, cubic.Update(1f));
			cubic.Start(3f, 7f, 0f);                     // no duration: at the end at once
			Assert.Equal(7f, cubic.m_current);
			Assert.Equal(7f, cubic.Update(0.1f));

			// Moves at m_speed while farther than m_speedChangeDistance from m_dest, then slows
			// toward m_endingSpeed.
			var speed = new SpeedInterpolator { m_current = 0f, m_dest = 10f, m_speed = 4f, m_endingSpeed = 1f, m_speedChangeDistance = 5f };
			speed.Update(1f);
			Assert.Equal(4f, speed.m_current, 4);        // full speed while far
			speed.Update(1f);                            // 8 reached: now within the slow-down distance
			speed.Update(0.1f);
			// In 0.1 s it must move between 0.1 (1/s) and 0.4 (4/s) units.
			Assert.InRange(speed.m_current - 8f, 0.1f, 0.39f);  // slower than 4/s, not below 1/s
			speed.Update(100f);                          // a big step lands on the target, not past it
			Assert.Equal(10f, speed.m_current);
			Assert.False(speed.IsMoving());
			speed.m_dest = 5f;                           // and it moves back down
			speed.Update(0.5f);
			Assert.True(speed.m_current < 10f && speed.IsMoving());
		}

		[Fact]
		public void MatricesMultiplyInOrderAndReachTheEngineTransposed()
		{
			// Screen-space ortho: corners to -1..1, near to depth 0 and far to 1.
			Matrix4x4 ortho = XnaMatrix.CreateOrthographicOffCenter(0, 480, 0, 800, -1, 1).ToUnity();
			// z = 1 maps to depth 0 and z = -1 to depth 1, while x and y corners map to -1 and 1.
			Assert.Equal(new V3(-1, -1, 0), ortho.MultiplyPoint(new V3(0, 0, 1)));
			Assert.Equal(new V3(1, 1, 1), ortho.MultiplyPoint(new V3(480, 800, -1)));

			// The game's own matrices reach the engine as the same transform.
			Mat4 m;
			Mat4.Mat4Mul(out m, new Mat4(Mat4.Axis.XAxis, 0.3f), new Mat4(Mat4.Axis.YAxis, -1.1f, new Vec4(1, 2, 3)));
			// The point is transformed once by the game's Mat4 and once through ToXnaMatrix then
			// ToUnity. The results must agree to four decimals, which catches a missing transpose
			// in either conversion.
			Vec4 p = Mat4.Transform(new Vec4(0.5f, -2f, 4f, 1f), m);
			V3 q = m.ToXnaMatrix().ToUnity().MultiplyPoint(new V3(0.5f, -2f, 4f));
			Assert.Equal(p.x, q.x, 4);
			Assert.Equal(p.y, q.y, 4);
			Assert.Equal(p.z, q.z, 4);
		}

		[Fact]
		public void ShippedFontMeasuresTextAndBreaksLines()
		{
			GameRun.StartFresh();
			SpriteFont font = Renderer.Instance.LoadFont("droid20");
			Assert.NotNull(font.Texture);

			XnaVector2 a = font.MeasureString("a"), w = font.MeasureString("W"), aw = font.MeasureString("aW");
			Assert.True(a.X > 0 && a.Y > 0);
			Assert.True(w.X > a.X);
			// Widths add exactly, so no kerning is applied between these two glyphs.
			Assert.Equal(a.X + w.X, aw.X);
			Assert.Equal(font.MeasureString(" ").X, font.MeasureString("\u4e00").X); // unknown glyph: a space
			Assert.True(font.MeasureString("\u20ac").X > 0);                          // the euro sign is in the font

			// Text is queued with the engine's text material.
			var queue = (DrawQueue)GameRun.Field(GameRun.Main, "drawQueue");
			// Clears calls left from startup, so the next flush holds only the text draw.
			queue.Flush();
			Renderer.Instance.DrawText(new SpriteBatch(Renderer.Instance.Device), font, "Hi", XnaVector2.Zero, Microsoft.Xna.Framework.Color.White, true, null);
			queue.Flush();
			Assert.Equal(MaterialID.Text, Assert.Single((List<DrawMeshCall>)GameRun.Field(queue, "lastFrameCalls")).Data.materialId);

			string text = "Water your flowers every day and they will bloom in many colors";
			List<string> lines = Renderer.Instance.BreakMultiLine(font, text, 200f);
			Assert.True(lines.Count > 1);
			// Lines split only at spaces, so rejoining with spaces must give back the whole text
			// with no word lost.
			Assert.Equal(text, string.Join(" ", lines));
			Assert.All(lines, line => Assert.True(font.MeasureString(line).X < 200f));
			// A newline forces a break even when the width would allow both words.
			Assert.Equal(new[] { "one", "two" }, Renderer.Instance.BreakMultiLine(font, "one\ntwo", 1000f));

			// A word longer than the line is cut where it stops fitting.
			List<string> cut = Renderer.Instance.BreakMultiLineWrap(font, new string('m', 40), 100f, -1);
			Assert.True(cut.Count > 1);
			// The cut word is rebuilt by plain concatenation, so no characters are added or
			// dropped at cuts.
			Assert.Equal(new string('m', 40), string.Concat(cut));
			Assert.All(cut, line => Assert.True(font.MeasureString(line).X < 100f));
		}

		[Fact]
		public void TouchesAndKeysAreReadFromTheEngine()
		{
			GameRun.StartFresh();
			try
			{
				int height = Renderer.Instance.FullHeight;
				// Positions use the engine's bottom-up y; after the flip to a top-left origin,
				// touch 4 reads (40, 80).
				Func<int, TouchPhase, Touch> touch = (id, phase) => new Touch { fingerId = id, phase = phase, position = new UnityEngine.Vector2(10 * id, height - 20 * id) };
				UnityEngine.Input.StandInSetTouches(touch(0, TouchPhase.Began), touch(1, TouchPhase.Moved), touch(2, TouchPhase.Stationary),
					touch(3, TouchPhase.Ended), touch(4, TouchPhase.Canceled));
				var touches = (TouchCollection)Call(typeof(TouchPanel), null, "GetState");
				Assert.Equal(5, touches.Count);
				// Stationary is reported as Moved, and Canceled as Released.
				Assert.Equal(new[] { St.Pressed, St.Moved, St.Moved, St.Released, St.Released }, touches.Select(t => t.State).ToArray());
				var ids = new List<int>();
				foreach (TouchLocation t in touches)
				{
					ids.Add(t.Id);
				}
				Assert.Equal(new[] { 0, 1, 2, 3, 4 }, ids);
				Assert.Equal(new XnaVector2(40, 80), touches[4].Position);   // top-left origin

				IEnumerator<TouchLocation> e = touches.GetEnumerator();
				// Current throws both before the first MoveNext and after the enumeration ends.
				Assert.Throws<InvalidOperationException>(() => e.Current);
				while (e.MoveNext()) { }
				Assert.Throws<InvalidOperationException>(() => e.Current);

				// With no arguments, the call clears all touches.
				UnityEngine.Input.StandInSetTouches();
				Assert.Empty((TouchCollection)Call(typeof(TouchPanel), null, "GetState"));

				// Digits are the top-row keys, not the keypad's; Escape is the back key.
				UnityEngine.Input.StandInSetKeys(KeyCode.Alpha3, KeyCode.Keypad5, KeyCode.Escape);
				object kb = Call(typeof(Keyboard), null, "GetState");
				Func<Keys, bool> down = k => (bool)Call(kb.GetType(), kb, "IsKeyDown", k);
				Assert.True(down(Keys.D3));
				Assert.False(down(Keys.D5));
				Assert.False(down(Keys.D4));
				Assert.True(down(Keys.Escape));
				Assert.False(down(Keys.Enter));
			}
			finally
			{
				// Resets input so no touches or keys leak into other tests.
				UnityEngine.Input.StandInReset();
			}
		}

		[Fact]
		public void ContentIsFoundOrMissingAsShipped()
		{
			var content = new ContentManager(null, "Content");
			Texture2D dirt = content.Load<Texture2D>("Dirt");
			Assert.NotNull(dirt);
			// A second load of the same name returns the cached instance.
			Assert.Same(dirt, content.Load<Texture2D>("Dirt"));
			// Missing content loads as null, while TitleContainer.OpenStream throws instead.
			Assert.Null(content.Load<Texture2D>("NoSuchTexture"));
			Assert.Null(content.Load<SpriteFont>("NoSuchFont"));

			using (Stream s = TitleContainer.OpenStream("Content/PlanterGeom.model"))
			{
				// The stream must cover the whole file on disk.
				Assert.Equal(new FileInfo(Path.Combine(ContentTests.ContentDir, "PlanterGeom.model")).Length, s.Length);
			}
			Assert.Throws<FileNotFoundException>(() => TitleContainer.OpenStream("Content/NoSuch.model"));
		}

		[Fact]
		public void DrawsTakeTheirCountsAndBlendStatesPickMaterialsByInstance()
		{
			var meshes = new CountedArrayStorage<Mesh>(2);
			MeshUtils.LoadGeometry("Content/PlanterGeom.model", meshes);
			Mesh planter = meshes[0];
			int[] indices = planter.ib.m_xnaIB.Indices;
			// The highest index among entries 3 to 8, plus one, is the vertex count a draw of two
			// triangles from index 3 needs.
			int used = indices.Skip(3).Take(6).Max() + 1;

			// The camera is created only when absent, so repeated runs in one process do not add
			// another.
			if (GameObject.Find("RT Camera") == null)
			{
				new GameObject("RT Camera").AddComponent<Camera>();
			}
			var queue = new DrawQueue();
			var device = new XnaDevice(queue);
			// Depth writes are on before any draw, and the alpha-blend quad is expected as
			// AlphaBlendZOn.
			device.DepthStencilState = new DepthStencilState { DepthBufferWriteEnable = true };
			device.Fx = new BasicEffect(device) { Texture = new ContentManager(null, "Content").Load<Texture2D>("Dirt") };
			device.SetVertexBuffer(planter.vb.m_xnaVB);
			device.Indices = planter.ib.m_xnaIB;
			// Draws the whole mesh: every vertex and m_count / 3 triangles.
			device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, planter.vb.m_count, 0, planter.ib.m_count / 3);
			// Starts at index 3 with two triangles, so six indices.
			device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, used, 3, 2);
			foreach (BlendState blend in new[] { BlendState.Opaque, BlendState.AlphaBlend, BlendState.Additive, BlendState.Modulate })
			{
				device.BlendState = blend;
				device.DrawQuad(new V3[4], new UnityEngine.Vector2[4]);
			}
			// Two mesh draws plus four quads give six pending calls before the flush.
			Assert.Equal(6, ((List<DrawMeshCall>)GameRun.Field(queue, "calls")).Count);
			queue.Flush();

			IList<DrawMeshCall> calls = (List<DrawMeshCall>)GameRun.Field(queue, "lastFrameCalls");
			Assert.Equal(planter.vb.m_count, calls[0].Data.mesh.vertexCount);
			// The first call uses exactly the buffer's first m_count indices.
			Assert.Equal(indices.Take(planter.ib.m_count), calls[0].Data.mesh.triangles);
			Assert.Equal(used, calls[1].Data.mesh.vertexCount);
			Assert.Equal(indices.Skip(3).Take(6), calls[1].Data.mesh.triangles);
			// Opaque, AlphaBlend, Additive and Modulate map in order to Default, AlphaBlendZOn,
			// Additive and Shadows.
			Assert.Equal(new[] { MaterialID.Default, MaterialID.AlphaBlendZOn, MaterialID.Additive, MaterialID.Shadows },
				calls.Skip(2).Select(c => c.Data.materialId));
		}
	}
}

using LanvaNor;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	/// <summary>
	/// The plant tag stuck in the soil of the pot shown in plant care: where it stands, where it is
	/// on screen, and the card drawn on it (resources.m_tagInfoTexture, a render target of
	/// PlantTagParams.FinalDestWidth by FinalDestHeight points, also drawn enlarged when the tag is
	/// picked up).
	/// </summary>
	public class PlantTagUtils
	{
		/// <summary>
		/// Height of the tag in pot space; the tag stands on its bottom edge, PlantTagParams.Width
		/// wide.
		/// </summary>
		const float TagHeight = 0.07f;

		/// <summary>
		/// Where the picked-up tag is shown: the middle of the screen (y up).
		/// </summary>
		public static Vec2 GetTagFinalDestPos()
		{
			return new Vec2(DeviceParams.ScreenWidth / 2.0f, DeviceParams.ScreenHeight / 2.0f);
		}

		/// <summary>
		/// The tag turned by its y rotation and moved to its place in the pot.
		/// </summary>
		public static void GetTagToPot(out Mat4 tagToPot, PlantTag tag)
		{
			tagToPot = new Mat4(Mat4.Axis.YAxis, tag.m_yRot, tag.m_posPotSpace);
		}

		public static void GetTagCenterWS(out Vec4 center, PlantTag tag, Mat4 potToWorld)
		{
			Mat4 tagToPot;
			GetTagToPot(out tagToPot, tag);
			Mat4 tagToWorld;
			Mat4.Mat4Mul(out tagToWorld, tagToPot, potToWorld);
			center = Mat4.Transform(new Vec4(0.0f, TagHeight / 2.0f, 0.0f, 1.0f), tagToWorld);
			center.w = 1.0f;
		}

		/// <summary>
		/// The tag's centre on screen, in viewport units with y up (as GetTagFinalDestPos).
		/// </summary>
		public static void GetTagCenterSS(out Vec2 center, PlantTag tag, Mat4 potToWorld, Mat4 worldToView, Mat4 proj, Rect viewport)
		{
			Vec4 centerWS;
			GetTagCenterWS(out centerWS, tag, potToWorld);
			Mat4 viewProj;
			Mat4.Mat4Mul(out viewProj, worldToView, proj);
			Vec4 clip = Mat4.Transform(centerWS, viewProj);
			float w = (System.Math.Abs(clip.w) < 0.000001f) ? 1.0f : clip.w;
			float ndcX = clip.x / w;
			float ndcY = clip.y / w;
			center = new Vec2(viewport.left + (ndcX + 1.0f) * 0.5f * viewport.Width,
			                  (ndcY + 1.0f) * 0.5f * viewport.Height);
		}

		/// <summary>
		/// Draws the tag card for the pot into resources.m_tagInfoTexture. The card is yellow, or
		/// green for seeds that keep blooming. Its front shows the seed's name, picture and how far
		/// the pot has grown; its back (flipped) the care facts: the seed group, when the pot was
		/// planted, when it will be dry, how hard it is to keep and how much it yields.
		/// </summary>
		public static void SetPlantTagTextures(Resources resources, float secondsUntilDry, SeedGroup group, Seed seed, bool flipped,
			float growthPercentage, double creationTime, GraphicsDevice graphicsDevice)
		{
			if (resources.m_tagInfoTexture == null)
			{
				return;
			}
			RenderTarget2D target = resources.m_tagInfoTexture.XnaTexture as RenderTarget2D;
			if (target == null)
			{
				return;
			}

			uint packed = seed.m_constantBlooms ? PlantTag.TagColorConstantBlooms : PlantTag.TagColorNormal;
			Color tagColor = ColorUtils.PackedToColor(packed | 0xFF000000u);

			Rect screenViewport = graphicsDevice.GetViewport();
			Renderer.Instance.SetRenderTexture(target);
			Rect tagViewport = new Rect(0, target.Height, 0, target.Width);
			graphicsDevice.SetViewport(tagViewport);
			graphicsDevice.Clear(tagColor.ToXnaColor());

			// Card points to render-target units.
			float unit = target.Width / graphicsDevice.GetScale() / PlantTagParams.FinalDestWidth;

			PacketState known = new PacketState();
			known.m_unlocked = true;

			if (!flipped)
			{
				DrawImage(graphicsDevice, SeedImage(group, seed), unit,
					PlantTagParams.FinalDestSeedOffset.x, PlantTagParams.FinalDestSeedOffset.y,
					PlantTagParams.FinalDestSeedWidth, PlantTagParams.FinalDestSeedHeight);

				// Growth, as a bar beside the picture filling from the bottom.
				float barX = PlantTagParams.FinalDestSeedOffset.x + PlantTagParams.FinalDestSeedWidth + 8.0f;
				float barWidth = PlantTagParams.FinalDestWidth - barX - 8.0f;
				float barTop = PlantTagParams.FinalDestSeedOffset.y;
				float barHeight = PlantTagParams.FinalDestSeedHeight;
				float grown = Clamp.Do(0.0f, 1.0f, growthPercentage);
				DrawImage(graphicsDevice, resources.m_progressOff, unit, barX, barTop, barWidth, barHeight);
				DrawImage(graphicsDevice, resources.m_progressOn, unit, barX, barTop + barHeight * (1.0f - grown), barWidth, barHeight * grown);

				Renderer.Instance.SaveRenderStates();
				SpriteBatch batch = Renderer.Instance.SharedSpriteBatch();
				batch.Begin(tagViewport);
				DrawText(batch, "droid20bold", seed.m_name, unit, 8.0f, 12.0f, 0.8f);
				string grownText = string.Format(Loc.NSLocalizedString("{0}% grown", "Growth of a pot on its tag"), (int) (grown * 100.0f));
				DrawText(batch, "droid14", grownText, unit, 8.0f, barTop + barHeight + 12.0f, 0.8f);
				batch.End();
				Renderer.Instance.RestoreRenderStates();
			}
			else
			{
				string care, amount;
				SeedUtils.GetCareString(out care, known, seed);
				SeedUtils.GetAmountString(out amount, known, seed);

				string planted = string.Empty;
				TimeUtils.GetRelativeTimeString(ref planted, TimeUtils.GetAbsoluteTime() - creationTime);

				string dry;
				if (secondsUntilDry <= 0.0f)
				{
					dry = Loc.NSLocalizedString("Needs water now", "On a plant tag, the pot is dry");
				}
				else
				{
					int hours = (int) (secondsUntilDry / 3600.0f);
					int minutes = (int) ((secondsUntilDry - hours * 3600.0f) / 60.0f);
					dry = string.Format(Loc.NSLocalizedString("Dry in {0}h {1:00}m", "On a plant tag, time left until the pot is dry"), hours, minutes);
				}

				Renderer.Instance.SaveRenderStates();
				SpriteBatch batch = Renderer.Instance.SharedSpriteBatch();
				batch.Begin(tagViewport);
				float y = 12.0f;
				y = DrawText(batch, "droid20bold", seed.m_name, unit, 8.0f, y, 0.8f);
				y = DrawText(batch, "droid14", group.m_name, unit, 8.0f, y, 0.7f) + 10.0f;
				y = DrawText(batch, "droid14", Loc.NSLocalizedString("Planted", "On a plant tag, when the pot was planted"), unit, 8.0f, y, 0.7f);
				y = DrawText(batch, "droid14", planted, unit, 8.0f, y, 0.8f) + 8.0f;
				y = DrawText(batch, "droid14", dry, unit, 8.0f, y, 0.8f) + 8.0f;
				y = DrawText(batch, "droid14", Loc.NSLocalizedString("Care", "On a plant tag, how hard the plant is to keep"), unit, 8.0f, y, 0.7f);
				y = DrawText(batch, "droid14", care, unit, 8.0f, y, 0.8f) + 8.0f;
				y = DrawText(batch, "droid14", Loc.NSLocalizedString("Yield", "On a plant tag, how many flowers a seed gives"), unit, 8.0f, y, 0.7f);
				DrawText(batch, "droid14", amount, unit, 8.0f, y, 0.8f);
				batch.End();
				Renderer.Instance.RestoreRenderStates();
			}

			Renderer.Instance.SetRenderTexture(null);
			graphicsDevice.SetViewport(screenViewport);
		}

		static UIImage SeedImage(SeedGroup group, Seed seed)
		{
			if (group.m_dir == null)
			{
				return null;
			}
			// The same picture the seed packets show.
			string path = string.Format("{0}/Seed{1:00}", group.m_dir, seed.m_indexInGroup);
			if (path.StartsWith("Content/"))
			{
				path = path.Substring("Content/".Length);
			}
			return UIImageUtils.CreateUIImageFromFile(path);
		}

		static void DrawImage(GraphicsDevice graphicsDevice, UIImage image, float unit, float x, float y, float width, float height)
		{
			if (image == null || image.texture == null || width <= 0.0f || height <= 0.0f)
			{
				return;
			}
			// Laid out as the UI image views lay out their frames.
			Rect dest = Rect.CGRectMake(unit * x, unit * y, unit * width, unit * height);
			Rect src = new Rect(0, image.texture.Height, 0, image.texture.Width);
			ScreenSpaceRenderer.RenderUIImage(dest, src, image.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, Color.White);
		}

		/// <summary>
		/// Draws the text in dark green, shrunk to fit the card's width, and returns the y below it.
		/// </summary>
		static float DrawText(SpriteBatch batch, string fontName, string text, float unit, float x, float y, float scale)
		{
			if (string.IsNullOrEmpty(text))
			{
				return y;
			}
			SpriteFont font = Renderer.Instance.LoadFont(fontName);
			Microsoft.Xna.Framework.Vector2 size = font.MeasureString(text);
			float maxWidth = PlantTagParams.FinalDestWidth - 2.0f * x;
			if (size.X * scale > maxWidth)
			{
				scale = maxWidth / size.X;
			}
			batch.DrawString(font, text, new Microsoft.Xna.Framework.Vector2(unit * x, unit * y),
				new Microsoft.Xna.Framework.Color(0.0f, 0.3f, 0.15f, 1.0f), 0.0f,
				Microsoft.Xna.Framework.Vector2.Zero, unit * scale, SpriteEffects.None, 0.0f);
			return y + size.Y * scale;
		}
	}
}

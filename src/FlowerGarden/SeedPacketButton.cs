/*
 * Draws one seed packet as a rotatable button. It draws a template background, then either the
 * seed's picture and name or a locked picture, all turned by the view's transform around the
 * packet's on-screen centre. Draw records whether the seed art was shown, and
 * UpdateImageIfNecessary compares that with the unlock state to request a redraw. HitTest undoes
 * the same transform so taps land on the rotated packet.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace FlowerGarden
{
	public class SeedPacketButton : UIButton
	{
		/// <summary>
		/// Packet size in UI units; the picture and name rectangles below are offsets inside this
		/// area.
		/// </summary>
		public const float PacketWidth = 220f;
		public const float PacketHeight = 304f;

		private Seed m_seed;
		private PacketState m_state;

		private UIImage m_lockedImage;
		private UIImage m_templateImage;
		private UIImage m_seedImage;

		bool m_displayingSeed;

		private SeedGroup m_group;

		/// <summary>
		/// Shared by every packet and created by the first constructor that runs.
		/// </summary>
		private static SpriteBatch batch = null;

		private readonly Rect PacketRect = Rect.CGRectMake(0, 0, PacketWidth, PacketHeight);
		private readonly Rect PacketPictureRect = Rect.CGRectMake(18, 109, 175, 170);
		private readonly Rect PacketNameRect = Rect.CGRectMake(21, 52, 168, 42);

		public SeedPacketButton(Vec2 center, Seed seed, SeedGroup seedGroup, PacketState state, UIImage background, UIImage locked) : base(Rect.Zero, "SeedPacketButton")
		{
			// Centres the frame on center, with bottom as the smaller y; e.g. center (300, 400)
			// gives left 190, bottom 248, right 410, top 552.
			frame.left   = center.x - PacketRect.Width / 2;
			frame.bottom = center.y - PacketRect.Height / 2;
			frame.right  = frame.left + PacketRect.Width;
			frame.top    = frame.bottom + PacketRect.Height;

			m_seed = seed;
			m_group = seedGroup;
			m_state = state;

			m_lockedImage = locked;
			m_templateImage = background;
			m_displayingSeed = false;			
			clearsContextBeforeDrawing = false;

			// Builds the art path from the group folder and a two-digit slot; e.g. folder
			// Content/Seeds/01_Bonus and slot 3 give Content/Seeds/01_Bonus/Seed03, which the next
			// step trims to Seeds/01_Bonus/Seed03.
			string path = String.Format("{0}/Seed{1:00}", m_group.m_dir, m_seed.m_indexInGroup);
			if (path.StartsWith("Content/")) path = path.Substring("Content/".Length);

			m_seedImage = UIImageUtils.CreateUIImageFromFile(path);

			if (batch == null)
			{
				batch = LanvaNor.Renderer.Instance.CreateSpriteBatch();
			}

			if (font == null)
			{
				font = LanvaNor.Renderer.Instance.LoadFont("droid20bold");
			}
		}

		public void UpdateImageIfNecessary()
		{
			// True only when the last Draw no longer matches m_unlocked, so a redraw is asked for
			// once per change of state.
			if ((!m_displayingSeed && m_state.m_unlocked) || (m_displayingSeed && !m_state.m_unlocked))
				SetNeedsDisplay();		
		}
	
		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			base.Draw(graphicsDevice, offset);

			Vec2 packetCenter = new Vec2();

			// Draw the packet software style
			UIImage img = m_templateImage;
			if (img != null && img.texture != null)
			{
				// packetCenter is the packet centre on screen, and the transform rotates around it. If the
				// template image is missing, packetCenter stays at zero.
				Rect rc2 = frame + offset;
				packetCenter = rc2.Center();

				// Source rectangle spanning the whole texture.
				Rect srcRect = new Rect(0, img.texture.Height, 0, img.texture.Width);
				ScreenSpaceRenderer.RenderUIImageTrf(rc2, srcRect, img.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1f, 1f, 1f, alpha), transform, packetCenter);
			}
						
			if (m_state.m_unlocked)
			{
				img = m_seedImage;
				if (img != null && img.texture != null)
				{
					// Picture area at offset (18, 109) inside the packet, 175 by 170, grown
					// slightly by Inflate; the locked picture below uses the same area without it.
					Rect newRect = frame + offset + PacketPictureRect.origin;
					newRect.Width = PacketPictureRect.Width;
					newRect.Height = PacketPictureRect.Height;
					newRect.Inflate(1, 1);
					Rect srcRect = new Rect(0, img.texture.Height, 0, img.texture.Width);
					ScreenSpaceRenderer.RenderUIImageTrf(newRect, srcRect, img.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1f, 1f, 1f, alpha), transform, packetCenter);
				}

				m_displayingSeed = true;

				// Render the title
				string seedName = m_seed.m_name;
				
				float txtScale = scale;
				Vector2 textSize = font.MeasureString(seedName);
				// Shrinks a name wider than the 168-unit name area so it fits; e.g. at scale 1 a
				// name 210 wide gets txtScale 0.8.
				if (textSize.X > PacketNameRect.Width)
				{
					txtScale = PacketNameRect.Width * scale / textSize.X;
				}

				// Leftover width, halved below to centre the name; a 120-wide name at scale 1
				// leaves 48, so the anchor moves right by 24.
				float unusedSpace = PacketNameRect.Width * scale - textSize.X * txtScale;
				
				Rect textRect = frame + offset + PacketNameRect.origin;
				// The anchor is taken relative to packetCenter, rotated by transform, then moved
				// back, so the name turns with the packet images.
				Rect rotRect = textRect - packetCenter;
				rotRect.left += (int)(unusedSpace / scale / 2.0f);

				Vec4 rotatedTextAnchor = Mat4.Transform(new Vec4(rotRect.left, rotRect.bottom, 0, 1.0f), transform);
				Vector2 spot = new Vector2((int)(rotatedTextAnchor.x + packetCenter.x), (int)(rotatedTextAnchor.y + packetCenter.y));
				
				Vector2 origin = Vector2.Zero;

				// Render states are saved and restored around the SpriteBatch so its state changes
				// do not carry into the ScreenSpaceRenderer drawing.
				LanvaNor.Renderer.Instance.SaveRenderStates();
				batch.Begin();
				batch.DrawString(font, seedName, spot, Microsoft.Xna.Framework.Color.Black, -rotation, origin, txtScale, SpriteEffects.None, 0);
				batch.End();
				LanvaNor.Renderer.Instance.RestoreRenderStates();
			}
			else
			{
				img = m_lockedImage;
				if (img != null && img.texture != null)
				{
					Rect newRect = frame + offset + PacketPictureRect.origin;
					newRect.Width = PacketPictureRect.Width;
					newRect.Height = PacketPictureRect.Height;
					Rect srcRect = new Rect(0, img.texture.Height, 0, img.texture.Width);
					ScreenSpaceRenderer.RenderUIImageTrf(newRect, srcRect, img.texture, graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1f, 1f, 1f, alpha), transform, packetCenter);
				}
				m_displayingSeed = false;
			}
		}

		public override UIView HitTest(Vec2 point)
		{
			if (!IsUserInterationEnabled())
				return null;

			Rect bounds = GetBounds();
			Vec2 c = bounds.Center();

			// Maps the point back into unrotated space around the bounds centre with the inverse
			// transform, so the plain bounds test matches the rotated packet.
			Vec2 check = point - c;
			Mat4 invert = Mat4.Inverse(transform);
			Vec4 fixedUp = Mat4.Transform(new Vec4(check), invert);
			Vec2 fixedPnt = new Vec2(fixedUp.x, fixedUp.y);
			fixedPnt = fixedPnt + c;

			if (!bounds.Contains(fixedPnt))
				return null;

			return this;
		}
	}
}

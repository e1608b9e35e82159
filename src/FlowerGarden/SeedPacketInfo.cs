/*
 * Shows a seed's details as text over a background image: three title and value rows (care, growth
 * time, amount), then wrapped notes or an unlock hint, plus two buttons in one corner. The labels
 * only hold text; Draw writes that text itself with a shared SpriteBatch and font.
 * PreProcessMultiLine wraps the notes and unlock text into lines and must run after those texts
 * are set and before Draw, which reads the lists it fills.
 */
using System;
using System.Collections.Generic;
 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public class SeedPacketInfo : UIImageView
	{
		private List<string> notesLines;
		private List<string> unlockLines;
		
		/// <summary>
		/// textScale sizes the rows and the unlock hint, notesScale the notes; both also divide the
		/// wrap widths.
		/// </summary>
		public float textScale = 0.5f;
		public float notesScale = 0.5f;

		public UILabel m_careTitle = new UILabel("careTitle");
		public UILabel m_careLabel = new UILabel("careLabel");

		public UILabel m_growthTitle = new UILabel("growthTitle");
		public UILabel m_timeLabel = new UILabel("timeLabel");

		public UILabel m_amountTitle = new UILabel("amountTitle");
		public UILabel m_amountLabel = new UILabel("amountLabel");

		public UILabel m_notesLabel = new UILabel("notesLabel");
		public UILabel m_unlockLabel = new UILabel("unlockLabel");

		public UIButton m_shopButton = new UIButton(Rect.Zero, "shopButton");
		public UIButton m_plantSeedButton = new UIButton(Rect.Zero, "plantSeedButton");

		/// <summary>
		/// Shared by every instance and created by the first constructor.
		/// </summary>
		private static SpriteFont font = null;
		private static SpriteBatch batch = null;

		public SeedPacketInfo(Rect frame, string name) : base(frame, name)
		{
			if (batch == null)
			{
				batch = LanvaNor.Renderer.Instance.CreateSpriteBatch();
			}
			
			if (font == null)
			{
				font = LanvaNor.Renderer.Instance.LoadFont("droid20bold");
			}
						
			AddSubview(m_shopButton);
			AddSubview(m_plantSeedButton);

			// Button side and inset come from the view height; e.g. a 400 by 200 frame gives side
			// 70 and inset 30, so edges at 170 and 100 on one axis and 300 and 370 on the other,
			// in the view's local coordinates.
			float buyWidth = frame.Height * 0.35f;
			float buyInset = frame.Height * 0.15f;
			m_shopButton.frame = new Rect(frame.Height - buyInset, frame.Height - buyInset - buyWidth, frame.Width - buyInset - buyWidth, frame.Width - buyInset);
			m_shopButton.downColor = Color.Grey;

			// The plant button takes exactly the shop button's frame.
			m_plantSeedButton.frame = m_shopButton.frame;
			m_plantSeedButton.downColor = Color.Grey;
		}

		public void PreProcessMultiLine()
		{
			// song and dance since font lengths can vary and the text field is not sized precisely
			notesLines = LanvaNor.Renderer.Instance.BreakMultiLine(font, m_notesLabel.text, frame.Width * 1.1f * 0.5f / notesScale);
			unlockLines = LanvaNor.Renderer.Instance.BreakMultiLine(font, m_unlockLabel.text, frame.Width * 1.5f * 0.5f / textScale);
		}

		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			base.Draw(graphicsDevice, offset);

			LanvaNor.Renderer.Instance.SaveRenderStates();

			batch.Begin();

			// All text is placed from the frame origin, padded by 10% of its width and 15% of its
			// height.
			Vector2 kMessageStart = frame.origin.ToXna();
			float xPad = frame.Width * 0.1f;
			float yPad = frame.Height * 0.15f;

			kMessageStart += new Vector2(xPad, yPad);
			float scale = textScale;

			Vector2 bloomStart = kMessageStart;
			batch.DrawString(font, m_careTitle.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			// Values sit 35% of the frame width right of their titles, and the three rows are 10%
			// of the height apart.
			bloomStart.X += frame.Width * 0.35f;
			batch.DrawString(font, m_careLabel.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale,  SpriteEffects.None, 0);

			bloomStart = kMessageStart + new Vector2(0, frame.Height * 0.1f);
			batch.DrawString(font, m_growthTitle.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale,  SpriteEffects.None, 0);
			bloomStart.X += frame.Width * 0.35f;
			batch.DrawString(font, m_timeLabel.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale,  SpriteEffects.None, 0);

			bloomStart = kMessageStart + new Vector2(0, frame.Height * 0.2f);
			batch.DrawString(font, m_amountTitle.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale,  SpriteEffects.None, 0);
			bloomStart.X += frame.Width * 0.35f;
			batch.DrawString(font, m_amountLabel.text, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale,  SpriteEffects.None, 0);

			if (m_notesLabel.hidden == false && string.IsNullOrEmpty(m_notesLabel.text) == false)
			{
				scale = notesScale;
				bloomStart = kMessageStart + new Vector2(0, frame.Height * 0.35f);
				// Lists of one or two lines are pushed down one line height so they sit lower in
				// the same area.
				if (notesLines.Count < 3)
				{
					bloomStart.Y += font.MeasureString("M").Y * scale * 0.8f;
				}
				
				for (int i = 0; i < notesLines.Count; ++i)
				{
					string line = notesLines[i];

					batch.DrawString(font, line, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
					// Lines are spaced at 80% of their measured height.
					bloomStart.Y += font.MeasureString(line).Y * scale * 0.8f;
				}
			}

			if (m_unlockLabel.hidden == false && string.IsNullOrEmpty(m_unlockLabel.text) == false)
			{
				scale = textScale;
				// The unlock hint starts at the same 35% height as the notes.
				bloomStart = kMessageStart + new Vector2(0, frame.Height * 0.35f);
				if (unlockLines.Count < 3)
				{
					bloomStart.Y += font.MeasureString("M").Y * scale * 0.8f;
				}
				
				for (int i = 0; i < unlockLines.Count; ++i)
				{
					string line = unlockLines[i];

					batch.DrawString(font, line, bloomStart, Microsoft.Xna.Framework.Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
					bloomStart.Y += font.MeasureString(line).Y * scale * 0.8f;
				}
			}
			
			// End flushes the queued strings before the render states saved above are restored.
			batch.End();
			LanvaNor.Renderer.Instance.RestoreRenderStates();
		}
	}
}

/*
 * Draws a ShopCell's text and status marks inside its content view: the product name to the right
 * of the icon, the price right-aligned while the item is unpurchased, a checkmark once it is
 * purchased, and a badge for new products. Every Draw reads these values from the owning cell, so
 * changes show on the next frame. One sprite batch and one font are shared by all instances.
 */
using LanvaNor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	//
	// This ContentView lives in the table cell, casts a shadow, and allows you to render content.
	//
	public class ShopCellContentView : UIView
	{
		private ShopCell _cell;
		private bool _highlighted;
		
		private static SpriteBatch batch;
		private static SpriteFont font;
		
		//
		// CTOR
		//
		public ShopCellContentView(Rect frame, string name, ShopCell cell) : base(frame, name)
		{
			_cell = cell;
			opaque = true;
			backgroundColor = _cell.backgroundColor;
			// Batch and font are static and are loaded only by the first construction.
			if (batch == null)
			{
				batch = Renderer.Instance.SharedSpriteBatch();
			}
			if (font == null)
			{
				font = Renderer.Instance.LoadFont("droid20bold");
			}
		}
		
		private static Microsoft.Xna.Framework.Color ShadowColor = new Microsoft.Xna.Framework.Color(0.8235294f, 0.8235294f, 0.8235294f, 1f);
		
		public void SetHighlighted(bool highlighted)
		{
			_highlighted = highlighted;
		}
		
		public bool IsHighlighted
		{
			get{ return _highlighted; }
		}

		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			base.Draw(graphicsDevice, offset);

			float fontScale = DeviceParams.ScreenScaleMin / 1.5f;
			
			// we choose to set constant sized text (as opposed to 'feels' consistent size
			fontScale = 0.64000005f;
			
			Microsoft.Xna.Framework.Color textColor = Microsoft.Xna.Framework.Color.White;
			Renderer.Instance.SaveRenderStates();
			batch.Begin();
			// The flag is copied from the cell on every draw, so a value passed to SetHighlighted
			// lasts only until the next Draw.
			_highlighted = _cell.highlighted;
			Vector2 pos;
			// When the cell is not highlighted, a light-gray copy is drawn one pixel lower (y 20
			// against 19) as a shadow. Highlighted text is drawn once, in white.
			if (!_highlighted)
			{
				textColor = ShadowColor;
				pos = (Vec2.CGPointMake(120, 20) + offset).RoundPosition();
				batch.DrawString(font, _cell.name,pos, textColor, 0, Vector2.Zero, fontScale, SpriteEffects.None ,0);
			}
			textColor = _highlighted ? Microsoft.Xna.Framework.Color.White : Microsoft.Xna.Framework.Color.Black;
			var pos2 = (Vec2.CGPointMake(120, 19) + offset).RoundPosition();
			batch.DrawString(font, _cell.name, pos2, textColor, 0, Vector2.Zero, fontScale, SpriteEffects.None ,0);
			
			if (!_cell.purchased)
			{
				float priceScale = 0.6f;
				Microsoft.Xna.Framework.Vector2 size = font.MeasureString(_cell.price) * priceScale;
				int rectHeight = (int) frame.Height;
				// Centers the price vertically: a frame height of 120 and a scaled text height of
				// 20 give vpos 50. The x value right-aligns the price 8 pixels from the view's
				// right edge.
				float vpos = (int) ((rectHeight - size.Y) / 2) ;
				if (!_highlighted) 
				{
					textColor = ShadowColor;
					pos = (Vec2.CGPointMake(frame.Width - size.X - 8, vpos+1) + offset).RoundPosition();
					batch.DrawString(font, _cell.price, pos, textColor, 0, Vector2.Zero, priceScale, SpriteEffects.None ,0);
				}
				textColor = _highlighted ? Microsoft.Xna.Framework.Color.White : new Microsoft.Xna.Framework.Color(0.23f, 0.23f, 0.23f);
				pos = (Vec2.CGPointMake(frame.Width - size.X - 8 , vpos) + offset).RoundPosition();
				batch.DrawString(font, _cell.price, pos, textColor, 0, Vector2.Zero, priceScale, SpriteEffects.None ,0);
			}
			batch.End();
			// The render states saved before Begin are restored before the screen-space icon draws
			// below.
			Renderer.Instance.RestoreRenderStates();

			if (_cell.purchased)
			{
				int width = _cell.purchasedIcon.texture.Width;
				int height = _cell.purchasedIcon.texture.Height;
				
				Rect xnaRect = new Rect(0, height, 0, width);
				int rectHeight = (int) frame.Height;
				int rectWidth = (int) frame.Width;
				// The checkmark is a square 20% of the view height, 24 pixels for a height of 120.
				// It is centered vertically 8 pixels from the right, where the price would be.
				float size = rectHeight * 0.2f;
				Rect screenRect = offset + Rect.CGRectMake(rectWidth - size - 8,  (rectHeight - size) / 2, size, size);
				ScreenSpaceRenderer.RenderUIImage(screenRect, xnaRect, _cell.purchasedIcon.texture, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, Color.White );
			}
			
			if (_cell.newProduct)
			{
				int width = _cell.badgeNewIcon.texture.Width;
				int height = _cell.badgeNewIcon.texture.Height;
				// sample the entire image
				Rect xnaRect = new Rect(0, height, 0, width);
				// The badge is drawn at 80% of its image size, with its bottom at y 110 (the
				// bottom of the cell's icon) and its left edge at x 120.
				Rect screenRect = offset + new Rect(120 * 1 - 10, 120 * 1 - 10 - height * 0.8f, 120 * 1 , 120 + width * 0.8f);
				ScreenSpaceRenderer.RenderUIImage(screenRect, xnaRect, _cell.badgeNewIcon.texture, graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, Color.White );
			}
		}

	}
}

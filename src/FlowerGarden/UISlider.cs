/*
 * Draws a horizontal slider: a square image at each end, a thin strip between them, a filled part
 * of the strip set by value, and a handle at the value point. Draw stores the strip rectangle in
 * stripRect, and HandleRect and DragHandle both read it, so they follow the layout of the most
 * recent Draw. DragHandle turns a touch's x position into a new value along that strip.
 */
using LanvaNor;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
	public class UISlider : UIView
	{
		Rect stripRect;

		public UIImage imageMin;
		public UIImage imageMax;
		public UIImage strip;
		public UIImage handle;

		/// <summary>
		/// Fraction of the strip drawn as filled and the handle's position; Draw and HandleRect use
		/// it as it is.
		/// </summary>
		public float value = 0.5f;

		public UISlider (string name) : base(name)
		{
		}
		
		public override void Draw (GraphicsDevice graphicsDevice, Vec2 offset)
		{
			Rect newFrame = frame + offset;
			float height = newFrame.Height;

			// Draw images for ends
			Rect destRect = newFrame;
			// Each end image is a square as wide as the frame is tall, flush with the left or
			// right edge.
			destRect.right = destRect.left + height;
			Rect textureRect = new Rect(0, imageMin.texture.Height, 0, imageMin.texture.Width);
			ScreenSpaceRenderer.RenderUIImage(destRect, textureRect, imageMin.texture, graphicsDevice, 
				GraphicsState.BlendingType.Alpha, new Color(1, 1, 1, alpha));
			destRect = newFrame;
			destRect.left = destRect.right - height;
			textureRect = new Rect(0, imageMax.texture.Height, 0, imageMax.texture.Width);
			ScreenSpaceRenderer.RenderUIImage(destRect, textureRect, imageMax.texture, 
				graphicsDevice, GraphicsState.BlendingType.Alpha, Color.White);
			
			// Draw bar
			stripRect = newFrame;
			// The strip is inset 1.5 heights at each end and 0.4 heights from top and bottom,
			// leaving 0.2 of the height; a 200 by 20 frame gives a strip 140 wide and 4 high,
			// starting 30 in.
			stripRect.left += height * 1.5f;
			stripRect.right -= height * 1.5f;
			stripRect.bottom += height * 0.4f;
			stripRect.top -= height * 0.4f;
			
			textureRect = new Rect(0, strip.texture.Height, 0, strip.texture.Width);
			ScreenSpaceRenderer.RenderUIImage(stripRect, textureRect, strip.texture, 
				graphicsDevice, GraphicsState.BlendingType.Alpha, Color.LightGrey);
			
			// Draw "enabled" part of bar
			destRect = stripRect;
			destRect.right = destRect.left + stripRect.Width * value;
			ScreenSpaceRenderer.RenderUIImage(destRect, textureRect, strip.texture, 
				graphicsDevice, GraphicsState.BlendingType.Alpha, new Color(1, 1, 1));
			
			// Draw handle
			destRect = HandleRect();
			// Unlike the other images, the texture ranges are given in reverse order on both axes.
			textureRect = new Rect(handle.texture.Height, 0, handle.texture.Width, 0);
			ScreenSpaceRenderer.RenderUIImage(destRect, textureRect, handle.texture,
				graphicsDevice, GraphicsState.BlendingType.Alpha, Color.White);

			base.Draw(graphicsDevice, offset);
		}
		
		public Rect HandleRect()
		{
			float factor = 1.5f;

			Rect ret = new Rect();
			ret.left = stripRect.left + stripRect.Width * value;
			// The handle is a square 1.5 frame heights wide, centred on the strip vertically and
			// on the value point horizontally; a 20-high frame gives a 30 by 30 handle.
			ret.bottom = stripRect.Center().y - frame.Height / 2.0f * factor;
			ret.top = stripRect.Center().y + frame.Height / 2.0f * factor;
			ret.left -= frame.Height / 2.0f * factor;
			ret.right = ret.left + frame.Height * factor;

			return ret;
		}
		
		public void DragHandle(SingleTouchEvent touchEvent)
		{
			// Get new value for slider by using touches x coord and stripRect
			float x = touchEvent.m_pos.x;
			float minX = stripRect.left;
			float maxX = stripRect.right;
			// Example: a strip from 30 to 170 and a touch at x 100 give (100 - 30) / 140 = 0.5.
			value = (x - minX) / (maxX - minX);
			value = Clamp.Do(0f, 1f, value);
		}
	}
}

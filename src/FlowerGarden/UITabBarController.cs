using LanvaNor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
namespace FlowerGarden
{
	/// <summary>
	/// Draws the bottom tab bar and maps touches to tabs using the button rects written during
	/// DoFrame.
	/// </summary>
	public class UITabBarController : UIViewController
	{
		GraphicsDevice m_graphicsDevice;
		public List<UIViewController> viewControllers;
		public int selectedIndex = 0;
		
		Texture backgroundTex;
		Texture whiteTex;
		Texture badgeTex;
		SpriteFont font;

		float[] vertices = new float[12];
		float[] uvs = new float[]
		{
			0, 0,
			1, 0,
			0, 1,
			1, 1
		};

		public UITabBarController(GraphicsDevice graphicsDevice)
		{
			m_graphicsDevice = graphicsDevice;

			backgroundTex = TextureUtils.LoadCompressedTexture("TabBarBackground");
			whiteTex = TextureUtils.LoadCompressedTexture("white");
			badgeTex = TextureUtils.LoadCompressedTexture("badge");

			font = Renderer.Instance.LoadFont("wascoSansBold10");

			view.frame = Rect.CGRectMake(0, DeviceParams.ScreenHeight - DeviceParams.UITabHeight, DeviceParams.ScreenWidth, DeviceParams.UITabHeight);
		}
		
		/// <summary>
		/// Button rects come from the last DoFrame, so touches before the first frame never match;
		/// when nothing matches selectedIndex stays as it was.
		/// </summary>
		public UIViewController TouchEndedHandled(SingleTouchEvent touchEvent)
		{
			// return the view controller we should get, or null if no tabs were touched
			// also set the selectedIndex
			
			UIViewController ret = null;
			
			int index = 0;
			foreach(UIViewController viewController in viewControllers)
			{
				Rect r = viewController.tabBarItem.buttonRect;
				if (r.Contains(touchEvent.m_pos))
				{
					// found
					ret = viewController;
					selectedIndex = index;
					break;
				}
				index += 1;
			}
			return ret;
		}
		
		public void DoFrame(float dt)
		{
			// draw the background of the tab bar
			GraphicsState state = new GraphicsState(0);
			state.m_depthTestOn = false;
			m_graphicsDevice.SetState(state);
			
			// set the orthographic projection
			Rect viewportRect = m_graphicsDevice.GetViewport();
			float invScale = 1.0f / m_graphicsDevice.GetScale();
			Renderer.Instance.Projection = ScreenSpaceRenderer.glOrthof(viewportRect.left * invScale,
				viewportRect.right * invScale, viewportRect.top * invScale, viewportRect.bottom * invScale, 0.0f, 1.0f);
			    // set the matrices
			Renderer.Instance.ModelView = Matrix.Identity;
			
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			float screenHeightf = screenHeight;
			float tabHeightf = DeviceParams.UITabHeight;
			
			// here I assume that y-paramater is the lowest y-coordinate, and y+height is greatest y coord
			float tabBottom = screenHeightf - tabHeightf;
			float tabTop = screenHeightf;
			
			Rect tabRect = Rect.CGRectMake(0, tabBottom, screenWidth, tabHeightf);
			Rect textureRect = new Rect(0, backgroundTex.Height, 0, backgroundTex.Width);
			ScreenSpaceRenderer.RenderUIImage(tabRect, textureRect, backgroundTex, m_graphicsDevice, 
				GraphicsState.BlendingType.None, Color.White);
			
			// Imagine a screen partitioned into columns of even width.
			// The entire width is used by a column, spacing included. Spacing is reduced thus first to receive
			// space if required (e.g. tiny screens).
			int nbTabs = viewControllers.Count;
			float totalWidth = screenWidth;
			// Columns are twice the bar height, and shrink to fit the screen when the tabs would
			// overflow it.
			float screenColumnWidth = tabHeightf * 2;
			
			if(nbTabs * screenColumnWidth > totalWidth)
			{
				// screen too small, decrease size of columns
				screenColumnWidth = totalWidth / nbTabs;
			}
			
			float totalScreenColumnWidth = nbTabs * screenColumnWidth;
			
			float totalSpacing = totalWidth - totalScreenColumnWidth;
			
			float spacingBetween = 0;
			// where spacingBetween is each tab's button's spacing between it and the next (0 after last tab)
			if(nbTabs > 1)
			{
				// Gaps between tabs are capped at one bar height; spare width is split evenly at
				// both edges. E.g. width 320, bar 49, three tabs: columns 98, total gap 26, 13
				// between each tab, nothing left for the edges.
				spacingBetween = totalSpacing / (nbTabs-1);
			}
			
			// reduce spacingBetween if tabs are huge. Remaining spacing is just an even spacing at edges of screen.
			spacingBetween = Math.Min(spacingBetween, tabHeightf);
			
			float remainingSpacing = totalSpacing - spacingBetween * (nbTabs - 1);
			
			// Height of "M" reserves a text row under the icon; iconTop stops just above it.
			Vector2 textSize = font.MeasureString("M");
			
			float buttonLeft = remainingSpacing / 2;
			float buttonBottom = tabBottom + 2;
			float buttonTop = tabTop - 2;
			float iconBottom = buttonBottom + (buttonTop - buttonBottom) * 0.05f;
			float iconTop = tabTop - textSize.Y;
			float iconSize = iconTop - iconBottom;
			// Icon is square, so whatever width the column has beyond its height becomes the side
			// margins.
			float iconMargin = screenColumnWidth - iconSize;
			
			SpriteBatch sb = Renderer.Instance.SharedSpriteBatch();
			Renderer.Instance.SaveRenderStates();
			for(int i=0; i<nbTabs; i++)
			{
				// whole area of tab button (not spacing)
				Rect buttonRect = new Rect(buttonBottom, buttonTop, buttonLeft, buttonLeft + screenColumnWidth);
				// Stored for TouchEndedHandled; this is the only place buttonRect is set.
				viewControllers[i].tabBarItem.buttonRect = buttonRect;
				
				if(i == selectedIndex)
				{
					// render selection
					textureRect = new Rect(0, whiteTex.Height, 0, whiteTex.Width);
					ScreenSpaceRenderer.RenderUIImage(buttonRect, textureRect, whiteTex, m_graphicsDevice, 
						GraphicsState.BlendingType.Additive, new Color(1, 1, 1, 0.25f));
				}
				
				// icon is centered in the column, above the text
				float iconLeft = buttonLeft + iconMargin / 2;
				Rect iconRect = new Rect(iconBottom, iconTop, iconLeft, iconLeft + iconSize);
				Texture iconTex = viewControllers[i].tabBarItem.image.texture;
				textureRect = new Rect(iconTex.Height, 0, 0, iconTex.Width);
				Color c = i == selectedIndex ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(0.5f, 0.5f, 0.5f, 1.0f);
				ScreenSpaceRenderer.RenderUIImage(iconRect, textureRect, iconTex, m_graphicsDevice, 
					GraphicsState.BlendingType.Alpha, c);
				
				// TabBarItem has an attribute for the text to be displayed, and another attribute for the text to 
				// be displayed on the little orange red badge
				
				string badgeStr = viewControllers[i].tabBarItem.badgeValue;
				
				// A null badgeValue draws no badge, while an empty string still draws an empty
				// badge.
				if(badgeStr != null)
				{
					// draw badge box around badgeStr
					float badgeInset = iconSize * 0.6f;
					Rect badgeInnerRect = Rect.CGRectMake(iconLeft + iconSize * 0.8f, buttonBottom, badgeInset, badgeInset);
					
					textureRect = new Rect(badgeTex.Height, 0, 0, badgeTex.Width);
					ScreenSpaceRenderer.RenderUIImage(badgeInnerRect, textureRect, badgeTex, 
						m_graphicsDevice, GraphicsState.BlendingType.Alpha, Color.White);
					
					float reduceBadgeScale = 0.8f;
					badgeInnerRect = badgeInnerRect.Scale(badgeInnerRect, reduceBadgeScale);
					badgeInset = badgeInset * reduceBadgeScale;
					
					textSize = font.MeasureString(badgeStr);
					
					// resize badge text to fit the badge box
					float badgeScale = Math.Min(badgeInset / textSize.X, badgeInset / textSize.Y);
					
					float badgeX = badgeInnerRect.left + (badgeInnerRect.Width - textSize.X * badgeScale) * 0.5f;
					float badgeY = badgeInnerRect.bottom + (badgeInnerRect.Height - textSize.Y * badgeScale) * 0.5f;
					Vector2 badgePos = new Vector2(badgeX, badgeY);
					
					sb.Begin();
					sb.DrawString(font, badgeStr, badgePos, Microsoft.Xna.Framework.Color.White,
							0f, Vector2.Zero, badgeScale, SpriteEffects.None, 0f);
					sb.End();
				}
				
				// ok, done with badge. Now draw text for tab bar item
				string text = viewControllers[i].tabBarItem.text;
				textSize = font.MeasureString(text);
				float textX = buttonLeft + (screenColumnWidth - textSize.X) * 0.5f;
				float textY = screenHeight - textSize.Y;
				
				Vector2 textPos = new Vector2(textX, textY);
				
				Microsoft.Xna.Framework.Color myColor = i == selectedIndex ? Microsoft.Xna.Framework.Color.White : new Microsoft.Xna.Framework.Color(0.5f, 0.5f, 0.5f);
				
				sb.Begin();
				sb.DrawString(font, text, textPos, myColor);
				sb.End();
				// Restored once per tab, but saved only once before the loop.
				Renderer.Instance.RestoreRenderStates();
				
				// now advance to the next column, past the spacing
				buttonLeft += screenColumnWidth + spacingBetween;
			}
		}
	}
}

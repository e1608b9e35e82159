using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Single-line text is cut to fit the frame; multi-line text is wrapped to the width and
	/// maxLines.
	/// </summary>
	public class UITextField : UILabel
	{
		public UIImage background;
		
		// base.text is edited text
		// placeholder is shown while text is empty
		
		string _placeholder;
		string textToDraw;
		
		protected override string TextToDraw
		{
			get
			{
				return textToDraw;
			}
		}
		
		private int _maxLines = -1;
		
		public UITextField(string name) : base(name)
		{
		}
		
		public string placeholder
		{
			get
			{
				return _placeholder;
			}
			set
			{
				_placeholder = value;
				// Text shown is worked out again whenever the placeholder or the text changes.
				textToDraw = ProcessText();
			}
		}
		
		// use maxLines instead of numberOfLines
		public int maxLines
		{
			get
			{
				return _maxLines;
			}
			set
			{
				_maxLines = value;
				BreakMultiLine();
			}
		}
		
		public override string text
		{
			get
			{
				return base.text;
			}
			set
			{
				base.text = value;
				textToDraw = ProcessText();
			}
		}
		
		public void BecomeFirstResponder()
		{
			
		}
		
		public void ResignFirstResponder()
		{
			
		}
		
		string ProcessText()
		{
			string str = string.IsNullOrEmpty(text) ? placeholder : text;
			
			// Characters are removed from the end until the width is within frame width minus 20;
			// a zero width skips trimming.
			if(!multiLine && frame.Width > 0 && str != null)
			{
				// oh so here multiLine is false, we need to chop
				
				Vector2 _size = font.MeasureString(str) * scale;
				
				while(_size.X > frame.Width - 20 && str.Length > 0)
				{
					str = str.Remove(str.Length-1);
					_size = font.MeasureString(str) * scale;
				}
			}
			
			return str;
		}
		
		protected override void BreakMultiLine()
		{
			// lines are only broken when multiLine is set, words wrap at the frame boundary
			
			textLines = null; // need to do this or we won't break text with changing width or maxlines since we
			// break text with every setText
			
			if(!multiLine)
			{
				return;
			}
			
			textLines = Renderer.Instance.BreakMultiLineWrap(font, text, frame.Width / scale, _maxLines);
		}
		
		public override void Draw(GraphicsDevice graphicsDevice, Vec2 offset)
		{
			if(hidden)
			{
				return;
			}
			Rect newFrame = frame + offset;
			
			Vec2 center = newFrame.Center();
			
			// render background
			if(background != null && background.texture != null)
			{
				Rect backRect = new Rect(0, background.texture.Height, 0, background.texture.Width);
				Color backColor = backgroundColor;
				backColor.a = this.alpha;
				ScreenSpaceRenderer.RenderUIImage(newFrame, backRect, background.texture, 
					graphicsDevice, GraphicsState.BlendingType.PreMulAlpha, backColor);
			}

			// Grey is used while the placeholder is showing, black for typed text.
			textColor = String.IsNullOrEmpty(text) ? new Color(0.75f, 0.75f, 0.75f) : Color.Black;

			if(!multiLine)
			{
				float textHeight = TextHeight();
				
				// Single-line text is moved 10 right and centred vertically, plus 4.
				base.Draw(graphicsDevice, offset + new Vec2(10, (frame.Height - textHeight) / 2f + 4));
			}
			else
			{
				base.Draw(graphicsDevice, offset);
			}
		}
	}
}

/*
 * Builds a credits panel that slides down from above the screen. The constructor lays out a
 * background image holding two logo buttons, a title and version row, and a scroll area of
 * stacked, centered text labels. SlideIn and SlideOut animate the view's Y between minus its own
 * height and zero, and both play the menu slide sound. When sliding in finishes the parent menu is
 * told; when sliding out finishes the view removes itself. Touch events go to the two logo
 * buttons, which open external sites, and a release outside the background asks the parent to
 * dismiss the panel.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
	public class CreditsViewController : UIViewController, ITouchHandler
	{
		Resources m_resources;
		AudioSystem m_audio;
		/// <summary>
		/// Menu that owns this panel: it is told when slide-in ends and is asked to dismiss the
		/// panel on back or on an outside tap.
		/// </summary>
		MenuViewController m_parent;
		
		UIImageView m_backgroundView;
		UIScrollView m_scrollView;
		UIImageView m_cornersImage;
		UIImageView m_creditsView;
		
		UILabel m_gameName;
		UILabel m_version;
		
		UIButton m_logo;
		UIButton m_logo2;

		public CreditsViewController(Resources resources, AudioSystem audio, MenuViewController parent)
		{
			m_resources = resources;
			m_audio = audio;
			m_parent = parent;
			
			// Layout is built inside the constructor, so every view field is set once construction
			// returns, and the touch handlers rely on that.
			ViewDidLoad();
		}
		
		void ViewDidLoad()
		{
			InitUIKit();
			
			// The content size is read after InitUIKit has made its final height adjustment to
			// m_creditsView's frame, so scrolling can reach the stacked labels.
			m_scrollView.contentSize = m_creditsView.frame.size;
			m_scrollView.showsVerticalScrollIndicator = true;
			
			// Replaces the fixed version text set in InitUIKit with the string from VersionUtils.
			m_version.text = "version " + VersionUtils.Get();
		}
		
		void InitUIKit()
		{
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			// Layout units are 5% of screen height as a vertical margin and a panel half the
			// screen tall. For example, an 800-pixel-tall screen gives marginDelta 40 and
			// viewHeight 400.
			int marginDelta = (int)(screenHeight * 0.05);
			int viewHeight = screenHeight/2;
						
			m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
			m_backgroundView.frame = Rect.CGRectMake(0,0, screenWidth, viewHeight);
			m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
			view.AddSubview(m_backgroundView);
			// The controller's view takes the background's frame, so the slide offsets in SlideIn
			// and SlideOut use the panel height.
			view.frame = m_backgroundView.frame;
			
			m_logo = new UIButton(Rect.Zero, "logo");
			m_logo.downColor = Color.Grey;
			m_logo.image = UIImageUtils.CreateUIImageFromFile("LanreTroLogo");
			Texture logoTexture = m_logo.image.texture;
			float imageAspect = 6.7f/6;
			// Logo width is capped at a sixth of the screen, and height follows the fixed 6.7:6
			// aspect. For example, screenWidth 480 with a wider texture gives width 80 and height
			// (int)(80/1.1167) = 71.
			int width = Math.Min(logoTexture.Width, screenWidth/6);
			int height = (int)(width/imageAspect);
			// Both logos share one top edge at 1.5 margins. This one is centered a third of the
			// way across the free width and the second two thirds across.
			m_logo.frame = Rect.CGRectMake((screenWidth-width)/3, marginDelta*1.5f, width, height);
			
			m_backgroundView.AddSubview(m_logo);
			
			m_logo2 = new UIButton(Rect.Zero, "logo2");
			m_logo2.downColor = Color.Grey;
			m_logo2.image = UIImageUtils.CreateUIImageFromFile("LanvaNor");
			logoTexture = m_logo2.image.texture;
			// The second logo is square, so its height equals its width, and that height is what
			// the title row below uses.
			imageAspect = 6f/6;
			width = Math.Min(logoTexture.Width, screenWidth/6);
			height = (int)(width/imageAspect);
			m_logo2.frame = Rect.CGRectMake((screenWidth-width)*2/3, marginDelta*1.5f, width, height);
			
			m_backgroundView.AddSubview(m_logo2);

			
			m_gameName = new UILabel("game");
			m_gameName.text = "Flower Garden";
			m_gameName.alignRight = false;
			m_gameName.font = Renderer.Instance.LoadFont("droid14");
			m_gameName.scale = 6f/7;
			// Title and version share one row under the logos. The title fills the left half from
			// a 10% inset, and the version is right-aligned in the right half.
			m_gameName.frame = Rect.CGRectMake((screenWidth/2)*1/10, marginDelta*1.5f+height, (screenWidth/2)*9/10, viewHeight/4);
			m_backgroundView.AddSubview(m_gameName);
			
			m_version = new UILabel("version");
			m_version.text = "version 1.0.0";
			m_version.alignRight = true;
			m_version.font = Renderer.Instance.LoadFont("droid14");
			m_version.scale = 6f/7;
			m_version.frame = Rect.CGRectMake(screenWidth/2, marginDelta*1.5f+height, (screenWidth/2)*9/10, viewHeight/4);
			m_backgroundView.AddSubview(m_version);
			
			m_cornersImage = new UIImageView(Rect.Zero, "cornersImage");
			m_cornersImage.image = UIImageUtils.CreateUIImageFromFile("TransparentRoundedField");
			// Defines the rounded content area. It is inset by screenWidth/30 on the sides and
			// starts below the title row. Its height runs to one more inset above the bottom of
			// the half-screen panel.
			m_cornersImage.frame = Rect.CGRectMake(screenWidth/30, 
												   marginDelta*1.5f+height+screenWidth/30+m_gameName.TextHeight(),
												   screenWidth-2*screenWidth/30, 
												   viewHeight-marginDelta*1.5f-height-screenWidth/30-screenWidth/30);
			
			
			// The tinted backdrop and the scroll area both copy this frame, so they overlap
			// exactly. Black at 0.15 alpha gives a faint darkening.
			m_creditsView = new UIImageView(m_cornersImage.frame, "creditsView");
			m_creditsView.background = UIImageUtils.CreateUIImageFromFile("white");
			m_creditsView.backgroundColor = Color.Black;
			m_creditsView.alpha = 0.15f;
			m_backgroundView.AddSubview(m_creditsView);

			m_scrollView = new UIScrollView("scrollView");
			m_scrollView.frame = m_cornersImage.frame;
			m_scrollView.virtualSize = Vec2.Zero;
			m_backgroundView.AddSubview(m_scrollView);
			
			
			
			// y accumulates the stacked label heights. Each label is placed at y plus an 8-unit
			// gap, and y then advances by the label's TextHeight plus the gap, so the next label
			// starts below it.
			float y = 0.0f;
			int margin = (int)8.0f;
			
			UILabel label = new UILabel(null);
			label.alignCenter = true;
			label.drawShadow = false;
			label.font = Renderer.Instance.LoadFont("droid14");
			label.scale = 7.0f/7;
			label.text = "A game by Corin Vale";
			// Every label gets the full credits area as its frame, and only the top edge differs.
			// The measured TextHeight, not the frame, sets the spacing.
			label.frame = Rect.CGRectMake(0, y+margin, m_creditsView.width, m_creditsView.height);
			m_scrollView.AddSubview(label);
			y += label.TextHeight()+margin;
			
			label = new UILabel(null);
			label.alignCenter = true;
			label.drawShadow = false;
			label.font = Renderer.Instance.LoadFont("droid14");
			label.scale = 5.5f/7;
			label.multiLine = true;
			
			// Several credit rows share one label at a smaller scale. The TextHeight read
			// afterwards advances y past the whole block.
			label.SetTextLines(new string[]{"Concept, design & programming by Corin Vale",
				"Graphic design by Tomas Brandt", 
				"Music composed by Lena Marsh", 
				"Additional graphic design by Oren K. Pike", 
				"Additional programming by Paul Ferris", 
				"and Iker Solano",
				"Android port by Anton Drey"});
			
			label.frame = Rect.CGRectMake(0, y+margin, m_creditsView.width, m_creditsView.height);
			m_scrollView.AddSubview(label);
			y += label.TextHeight()+margin;
			
			label = new UILabel(null);
			label.alignCenter = true;
			label.drawShadow = false;
			label.font = Renderer.Instance.LoadFont("droid14");
			label.scale = 5.0f/7;
			label.multiLine = true;
			label.frame = Rect.CGRectMake(0, y+margin, m_creditsView.frame.Width, m_creditsView.height);
			label.text = "Special thanks to Lena Marsh, Rolf Hagen, Ned Quill, Dale Winter, Sam Okoro, Mia Lund, Jorge Luis Pardo, and Tibor Szell";
			m_scrollView.AddSubview(label);
			y += label.TextHeight()+margin;
			
			label = new UILabel(null);
			label.alignCenter = true;
			label.drawShadow = false;
			label.font = Renderer.Instance.LoadFont("droid14");
			label.scale = 5.0f/7;
			label.multiLine = true;
			label.SetTextLines(new string[]{"Some icons by Evan Royce / iconset.example",
				"Achievement sound by Piotr Nowel"});
			label.frame = Rect.CGRectMake(0, y+margin, m_creditsView.width, m_creditsView.height);
			m_scrollView.AddSubview(label);
			y += label.TextHeight()+margin;
			
			label = new UILabel(null);
			label.alignCenter = true;
			label.drawShadow = false;
			label.font = Renderer.Instance.LoadFont("droid14");
			label.scale = 5.5f/7;
			label.text = "(C) 2009-2017 Petal Works LLC";
			label.frame = Rect.CGRectMake(0, y+margin, m_creditsView.width, m_creditsView.height);
			m_scrollView.AddSubview(label);
			y += label.TextHeight()+margin;
			
			
			// Grows the background so it ends below the last label: scroll-area bottom, plus the
			// total text height, one more gap and the side inset. Example: scroll bottom 380, y
			// 200, margin 8 and screenWidth 480 give 380 + 208 + 16 = 604.
			m_backgroundView.frame = Rect.CGRectMake(0,0, screenWidth, m_scrollView.frame.bottom+(int)(y+margin)+(int)(screenWidth*1.0f/30));
			
			// The extra height beyond the original half-screen panel, less the title row height.
			// The credits backdrop is stretched by this amount.
			float changeInHeight = m_scrollView.frame.bottom+(int)(y+margin)+(int)(screenWidth*1.0f/30) - viewHeight - m_gameName.TextHeight();
			
			m_creditsView.frame.Height += changeInHeight;
				
			
		}
		
		void ViewDidUnload()
		{
			// Drops the view references built in InitUIKit. The touch handlers call these buttons,
			// so no touch should arrive after this.
			m_backgroundView = null;
			m_scrollView = null;
			m_cornersImage = null;
			m_creditsView = null;
			m_gameName = null;
			m_version = null;
			m_logo = null;
			m_logo2 = null;
		}
		
		public void SlideIn()
		{
			// Starts one full panel height above the resting position, then animates Y to zero.
			view.y = -view.frame.size.height;
			
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(FGParams.SlideInOutDuration);
			// Completion is reported to the parent menu rather than handled by this controller.
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(m_parent.ViewControllerSlideInAnimationEnded));

			animation.AddParameter(view, AnimatedParam.Y, 0);
			animation.CommitAnimations();
			
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.MenuSlideIn], SoundInfo.SoundInfos[(int)SoundId.MenuSlideIn].volume, Vec2.Zero, m_audio);
		}
		
		public void SlideOut()
		{
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(FGParams.SlideInOutDuration);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));

			// Moves the view up by its own height, back to where SlideIn began.
			// SlideOutAnimationEnded runs when it finishes.
			animation.AddParameter(view, AnimatedParam.Y, -view.frame.size.height);
			animation.CommitAnimations();
			
			// Plays the same slide sound that SlideIn uses.
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.MenuSlideIn], SoundInfo.SoundInfos[(int)SoundId.MenuSlideIn].volume, Vec2.Zero, m_audio);
		}
		
		void SlideOutAnimationEnded(System.Object context)
		{
			// Detaches the view first, then signals that it has disappeared.
			view.RemoveFromSuperview();
			ViewDidDisappear(false);
		}
		
		
		void GoToWebSite()
		{
			// Records a browse analytics event before opening the external browser. The second
			// logo's method below follows the same pattern.
			AnalyticsUtils.RecordEvent("browse", new string[]{"site", "Petal Works"});
			string url = "http://petalworks.example";
			LanvaNor.BrowserHelpers.OpenBrowser(url);
		}
		
		void GoToLanvaNor()
		{
			AnalyticsUtils.RecordEvent("browse", new string[]{"site", "LanvaNor"});
			string url = "http://www.lanvanor.example";
			LanvaNor.BrowserHelpers.OpenBrowser(url);
		}


		
		/// <summary>
		/// Each touch phase is forwarded to both logo buttons, so they track their pressed state
		/// from the same positions.
		/// </summary>
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			m_logo.TouchTargetBegan(touchEvent.m_pos);
			m_logo2.TouchTargetBegan(touchEvent.m_pos);
		}
		
		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			m_logo.TouchTargetMoved(touchEvent.m_pos);
			m_logo2.TouchTargetMoved(touchEvent.m_pos);
		}
		
		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			// At most one branch fires. Because of the else-if chain, m_logo2 is not told the
			// touch ended when the first logo reports a hit. A release off both logos but still
			// inside the background view does nothing.
			if (m_logo.TouchTargetEnded(touchEvent.m_pos)) {
				GoToWebSite();
			}
			else if (m_logo2.TouchTargetEnded(touchEvent.m_pos)) {
				GoToLanvaNor();
			}
			else if (m_backgroundView.HitTest(touchEvent.m_pos) == null) {
				m_parent.Dismiss();
			}
		}
		
		/// <summary>
		/// Cancelled touches, two-finger gestures and shake are ignored by this panel.
		/// </summary>
		public void TouchCancelled(SingleTouchEvent touchEvent)
		{
		}
		
		public void TwoTouchBegan(TwoTouchEvent touchEvent)
		{
		}
		
		public void TwoTouchMoved(TwoTouchEvent touchEvent)
		{
		}
		
		public void TwoTouchEnded(TwoTouchEvent touchEvent)
		{
		}
		
		public void Shake(float timestamp)
		{
		}
		
		public void BackButton()
        {
            // The back button closes the panel through the parent, if one was given.
            if (m_parent != null)
            {
                m_parent.Dismiss();
            }
        }
		
	}

}

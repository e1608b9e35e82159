/*
 * Builds a half-screen feedback panel with three image buttons and their captions, then hides all
 * but the warning-sign button and its FAQ caption. Layout is done once in the constructor. SlideIn
 * and SlideOut move the view's Y between minus its own height and zero. The parent menu is told
 * when slide-in finishes, and the view removes itself after sliding out. Touch phases go to all
 * three buttons; a release on a button runs its action, and a release outside the background asks
 * the parent to dismiss the panel.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
	public class FeedbackViewController : UIViewController, ITouchHandler
	{
		Resources m_resources;
		AudioSystem m_audio;
		MenuViewController m_parent;

		UIImageView m_backgroundView;
		
		UIButton m_facebook;
		
		UIButton m_warningSign;
		
		UILabel m_commentsLabel;
		UILabel m_faqLabel;
		UILabel m_reviewLabel1;
		UILabel m_reviewLabel2;
		
		UIButton m_rateMe;

		public FeedbackViewController(Resources resources, AudioSystem audio, MenuViewController parent)
		{
			m_resources = resources;
			m_audio = audio;
			m_parent = parent;
			
			ViewDidLoad();
		}
		
		void ViewDidLoad()
		{
			InitUIKit();

            // Captions are filled in only after InitUIKit has created the labels. The second
            // argument is context text for translators.
            m_commentsLabel.text = Loc.NSLocalizedString("Comments, suggestions, and discussions on Facebook.", "Label string in the Feedback View underneath the Facebook button indicating the user can use Facebook to comment on and discuss the app.");
			m_faqLabel.text = Loc.NSLocalizedString("Problems? Check out the FAQ", "Label string in the Feedback View underneath the exclamation mark button indicating the user can visit the support site to troubleshoot problems.");
			
			// The Facebook button and its caption are hidden right after being built. The rate-me
			// group is hidden at the end of InitUIKit.
			m_commentsLabel.hidden = true;
			m_facebook.hidden = true;
		}
		
		void InitUIKit()
		{
			int screenWidth = DeviceParams.ScreenWidth;
			int screenHeight = DeviceParams.ScreenHeight;
			int viewWidth = screenWidth;
			int viewHeight = screenHeight / 2;
			// Labels are inset a tenth of the screen width on each side.
			int sideMargin = screenWidth/10;
			// Text scale: ScreenScaleMin/1.5 goes through Clamp.Do with 1 and 2, then is reduced
			// by 0.8 and by 12/14. A clamp result of 1.5 yields about 1.03.
			float scale = (Clamp.Do(1.0f, 2.0f, (DeviceParams.ScreenScaleMin/1.5f))) * 0.80f * 12.0f / 14.0f;
						
			m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
			m_backgroundView.frame = Rect.CGRectMake(0,0, screenWidth, viewHeight);
			m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
			view.AddSubview(m_backgroundView);
			view.frame = m_backgroundView.frame;
						
			m_facebook = new UIButton(Rect.Zero, "facebook");
			m_facebook.image = UIImageUtils.CreateUIImageFromFile("Facebook");
			Texture facebookTexture = m_facebook.image.texture;
			float imageAspect = 2.0f/0.7f;
			// The Facebook button is capped at a third of the screen width, and height follows the
			// fixed 2:0.7 aspect. For example, width 160 gives height (int)(160/2.857) = 56.
			int width = Math.Min(facebookTexture.Width, screenWidth/3);
			int height = (int)(width/imageAspect);
			// Buttons are centered horizontally at fractions of the panel height: Facebook at 1/5,
			// warning at 1/2 and rate-me at 6/10. Each caption starts right under its button.
			m_facebook.frame = Rect.CGRectMake((screenWidth-width)/2, viewHeight*1/5, width, height);
			m_backgroundView.AddSubview(m_facebook);

			
			m_commentsLabel = new UILabel("commentsLabel");
			m_commentsLabel.alignCenter = true;
			m_commentsLabel.multiLine = true;
			m_commentsLabel.font = Renderer.Instance.LoadFont("droid14");
			m_commentsLabel.frame = Rect.CGRectMake(sideMargin, viewHeight*1/5+height, screenWidth-sideMargin*2, viewHeight*1/4);
			m_commentsLabel.scale = scale;
			m_backgroundView.AddSubview(m_commentsLabel);
			
			
			m_warningSign = new UIButton(Rect.Zero, "warningSign");
			m_warningSign.image = UIImageUtils.CreateUIImageFromFile("WarningSign");
			Texture warningTexture = m_warningSign.image.texture;
			// The warning and rate-me buttons keep their texture's own aspect ratio, with width
			// capped at a sixth of the screen.
			imageAspect = (float)warningTexture.Width/(float)warningTexture.Height;
			width = Math.Min(warningTexture.Width, screenWidth/6);
			height = (int)(width/imageAspect);
			m_warningSign.frame = Rect.CGRectMake((screenWidth-width)/2, viewHeight*5/10, width, height);
			m_backgroundView.AddSubview(m_warningSign);
			
			
			m_faqLabel = new UILabel("faqLabel");
			m_faqLabel.alignCenter = true;
			m_faqLabel.multiLine = true;
			m_faqLabel.font = Renderer.Instance.LoadFont("droid14");
			m_faqLabel.frame = Rect.CGRectMake(sideMargin, viewHeight*5/10+height, screenWidth-sideMargin*2, viewHeight*1/4);
			m_faqLabel.scale = scale;
			m_backgroundView.AddSubview(m_faqLabel);
			
			m_facebook.downColor = Color.Grey;
			m_warningSign.downColor = Color.Grey;
			
			
			// screenHeight*5/10 gives the same integer as screenHeight/2, so the background keeps
			// the half-screen size set at the start.
			viewHeight = screenHeight*5/10;
			m_backgroundView.frame = Rect.CGRectMake(0,0, screenWidth, viewHeight);
			
			
			m_rateMe = new UIButton(Rect.Zero, "rateMe");
			m_rateMe.image = UIImageUtils.CreateUIImageFromFile("RateMe");
			Texture rateMeTexture = m_rateMe.image.texture;
			imageAspect = (float)rateMeTexture.Width/(float)rateMeTexture.Height;
			width = Math.Min(rateMeTexture.Width, screenWidth/6);
			height = (int)(width/imageAspect);
			m_rateMe.frame = Rect.CGRectMake((screenWidth-width)/2, viewHeight*6/10, width, height);
			m_rateMe.downColor = Color.Grey;			
			m_backgroundView.AddSubview(m_rateMe);
			
			m_reviewLabel1 = new UILabel("reviewLabel1");
			m_reviewLabel1.alignCenter = true;
			m_reviewLabel1.multiLine = false;
			m_reviewLabel1.font = Renderer.Instance.LoadFont("droid14");
			m_reviewLabel1.frame = Rect.CGRectMake(sideMargin, viewHeight*6/10+height, screenWidth-sideMargin*2, viewHeight*1/4);
			m_reviewLabel1.scale = scale;
			m_backgroundView.AddSubview(m_reviewLabel1);
			m_reviewLabel1.text = Loc.NSLocalizedString("Enjoying Flower Garden?", "String for title of an alert window asking the user to rate Flower Garden.");
						
			// The height of the one-line title decides where the body text starts: 1.5 line
			// heights below the title's top edge.
			float lineHeight = m_reviewLabel1.TextHeight();
			
			m_reviewLabel2 = new UILabel("reviewLabel2");
			m_reviewLabel2.alignCenter = true;
			m_reviewLabel2.multiLine = true;
			m_reviewLabel2.font = Renderer.Instance.LoadFont("droid14");
			m_reviewLabel2.frame = Rect.CGRectMake(sideMargin, viewHeight*6/10+height+lineHeight*1.5f, screenWidth-sideMargin*2, viewHeight*1/4);
			m_reviewLabel2.scale = scale;
			m_backgroundView.AddSubview(m_reviewLabel2);
			
			m_reviewLabel2.text = Loc.NSLocalizedString("If so, please rate this version with 5 stars so we can keep the free updates coming.", "String asking the user to rate Flower Garden.");
			
			
			viewHeight = screenHeight*5/10;
			m_backgroundView.frame = Rect.CGRectMake(0,0, screenWidth, viewHeight);
			
			// The rate-me button and both review lines are built but left hidden.
			m_reviewLabel1.hidden = true;
			m_reviewLabel2.hidden = true;
			m_rateMe.hidden = true;
		}
		
		void ViewDidUnload()
		{
			// Drops the view references. The touch handlers call the three buttons, so no touch
			// should arrive after this.
			m_backgroundView = null;
			m_facebook = null;
			m_warningSign = null;
			m_rateMe = null;
			m_commentsLabel = null;
			m_faqLabel = null;
			m_reviewLabel1 = null;
			m_reviewLabel2 = null;
		}
		
		void GoToSupportWebSite()
		{
			// Records a browse analytics event, then opens the support page in the external
			// browser.
			AnalyticsUtils.RecordEvent("browse", new string[]{"site", "FG support"});
			string url = "http://www.petalworks.example/flower-garden-android-support";
			LanvaNor.BrowserHelpers.OpenBrowser(url);
		}

		void GoToFacebook()
		{
			AnalyticsUtils.RecordEvent("browse", new string[]{"site", "FG Facebook"});
			string url = "http://facebook.com/iphoneflowergarden";
			LanvaNor.BrowserHelpers.OpenBrowser(url);
		}
		
		void ReviewApp()
		{
		}
		
		public void SlideIn()
		{
			// Starts one panel height above the resting position and animates Y to zero. The
			// parent menu receives the completion.
			view.y = -view.frame.size.height;
			
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(FGParams.SlideInOutDuration);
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
			animation.AddParameter(view, AnimatedParam.Y, -view.frame.size.height);
			animation.CommitAnimations();
			
			// Plays the same slide sound that SlideIn uses.
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.MenuSlideIn], SoundInfo.SoundInfos[(int)SoundId.MenuSlideIn].volume, Vec2.Zero, m_audio);
		}
		
		public void SlideOutAnimationEnded(System.Object context)
		{
			// Detaches the view first, then signals that it has disappeared.
			view.RemoveFromSuperview();
			ViewDidDisappear(false);
		}


		
		/// <summary>
		/// Each phase is passed to all three buttons, hidden ones included.
		/// </summary>
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			m_facebook.TouchTargetBegan(touchEvent.m_pos);
			m_warningSign.TouchTargetBegan(touchEvent.m_pos);
			m_rateMe.TouchTargetBegan(touchEvent.m_pos);
		}
		
		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			m_facebook.TouchTargetMoved(touchEvent.m_pos);
			m_warningSign.TouchTargetMoved(touchEvent.m_pos);
			m_rateMe.TouchTargetMoved(touchEvent.m_pos);
		}
		
		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			// At most one branch fires. Because of the else-if chain, later buttons are not told
			// the touch ended once an earlier one reports a hit. A release inside the panel but
			// off the buttons does nothing.
			if (m_facebook.TouchTargetEnded(touchEvent.m_pos)) {
				GoToFacebook();
			}
			else if (m_warningSign.TouchTargetEnded(touchEvent.m_pos)) {
				GoToSupportWebSite();
			}
			else if (m_rateMe.TouchTargetEnded(touchEvent.m_pos)) {
				ReviewApp();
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

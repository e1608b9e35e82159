/*
 * Builds the banner and its labels once, in the constructor, then runs it through a chain of
 * animations. SlideIntoView fills the labels, parks the banner one banner-height above the view
 * and animates it down. Each animation's stop callback starts the next step: a delayed slide back
 * up, then removal from the superview and a notice to the processor. All sizes are base units
 * times DeviceParams.ScreenScaleMin. Dealloc drops the subview references through ViewDidUnload.
 */
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Banner that slides down from the top of the screen when an achievement is completed, stays
	/// a few seconds and slides back up. It takes no touches. When it has gone it tells the
	/// processor, which then shows the next queued achievement.
	/// </summary>
	public class AchievementAlertViewController : UIViewController
	{
		/// <summary>
		/// Seconds for each slide and for the stay between them; one full cycle lasts 0.3 + 3.0 +
		/// 0.3 = 3.6 seconds.
		/// </summary>
		private const float SlideDuration = 0.3f;
		private const float DisplayDuration = 3.0f;

		private AchievementProcessor m_processor;
		private AudioSystem m_audioSystem;
		private Resources m_resources;

		private UIImageView m_bannerView;
		private UIImageView m_iconView;
		private UILabel m_headerLabel;
		private UILabel m_titleLabel;
		private UILabel m_pointsLabel;

		public AchievementAlertViewController(AchievementProcessor processor, AudioSystem audio, Resources resources)
		{
			m_processor = processor;
			m_audioSystem = audio;
			m_resources = resources;
			ViewDidLoad();
		}

		private void ViewDidLoad()
		{
			int screenWidth = DeviceParams.ScreenWidth;
			float uiScale = DeviceParams.ScreenScaleMin;
			// The banner is 90% of the screen width and centred: on a 320-wide screen it is 288
			// wide at x = 16.
			float width = screenWidth * 0.9f;
			float height = 50 * uiScale;

			m_bannerView = new UIImageView(Rect.Zero, "achievementBanner");
			m_bannerView.frame = Rect.CGRectMake((screenWidth - width) / 2, 0, width, height);
			m_bannerView.background = UIImageUtils.CreateUIImageFromFile("white");
			m_bannerView.backgroundColor = new Color(0.0f, 0.40392157f, 0.21960784f, 1.0f);
			view.AddSubview(m_bannerView);
			view.frame = Rect.CGRectMake(0, 0, screenWidth, height);
			view.userInteractionEnabled = false;

			// The icon is inset 5 scaled units on every side of the banner, so at scale 1 it is a
			// 40 square at (5, 5).
			float iconSize = height - 10 * uiScale;
			m_iconView = new UIImageView(Rect.CGRectMake(5 * uiScale, 5 * uiScale, iconSize, iconSize), "achievementIcon");
			m_iconView.image = UIImageUtils.CreateUIImageFromFile("AchievementIcon");
			m_bannerView.AddSubview(m_iconView);

			// Text starts 5 scaled units past the icon's right edge, and the last pointsWidth is
			// left to the points: at scale 1 and width 288 that gives textX 50 and textWidth 198.
			float textX = iconSize + 10 * uiScale;
			float pointsWidth = 40 * uiScale;
			float textWidth = width - textX - pointsWidth;

			m_headerLabel = new UILabel("achievementHeader");
			m_headerLabel.font = Renderer.Instance.LoadFont("droid14");
			m_headerLabel.scale = 0.78571427f * uiScale / 1.5f;
			m_headerLabel.textColor = Color.White;
			m_headerLabel.shadowColor = Color.Black;
			m_headerLabel.frame = Rect.CGRectMake(textX, 4 * uiScale, textWidth, height * 0.4f);
			m_bannerView.AddSubview(m_headerLabel);

			m_titleLabel = new UILabel("achievementTitle");
			m_titleLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_titleLabel.scale = 0.7f * uiScale / 1.5f;
			m_titleLabel.textColor = Color.White;
			m_titleLabel.shadowColor = Color.Black;
			// The header takes the top 40% of the banner from 4 scaled units down; the title takes
			// the lower half, from 45% of the height.
			m_titleLabel.frame = Rect.CGRectMake(textX, height * 0.45f, textWidth, height * 0.5f);
			m_bannerView.AddSubview(m_titleLabel);

			m_pointsLabel = new UILabel("achievementPoints");
			m_pointsLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_pointsLabel.scale = 0.7f * uiScale / 1.5f;
			m_pointsLabel.textColor = Color.White;
			m_pointsLabel.shadowColor = Color.Black;
			m_pointsLabel.alignRight = true;
			m_pointsLabel.centerVertical = true;
			// The points sit in the banner's last pointsWidth, right-aligned with a 5-unit inset
			// and centred over the full height.
			m_pointsLabel.frame = Rect.CGRectMake(width - pointsWidth, 0, pointsWidth - 5 * uiScale, height);
			m_bannerView.AddSubview(m_pointsLabel);
		}

		private void ViewDidUnload()
		{
			m_bannerView = null;
			m_iconView = null;
			m_headerLabel = null;
			m_titleLabel = null;
			m_pointsLabel = null;
		}

		public override void Dealloc()
		{
			// References are cleared before the base teardown; any later SlideIntoView would then
			// meet null labels.
			ViewDidUnload();
			base.Dealloc();
		}

		/// <summary>
		/// Fills the banner from the achievement and starts it sliding in; the view must already be
		/// in the view tree.
		/// </summary>
		public void SlideIntoView(AchievementInfo info)
		{
			m_headerLabel.text = Loc.NSLocalizedString("Achievement Unlocked", "Title of the alert shown when an achievement is completed.");
			// The key is the achievement id plus "_title", e.g. "sendbouquet1_title", looked up in
			// the Achievements table.
			string title = string.Format("{0}_title", info.gameCenterId);
			m_titleLabel.text = Loc.NSLocalizedStringFromTable(title, "Achievements", null);
			m_pointsLabel.text = info.points.ToString();

			// The banner is as tall as the view, so at -height it is wholly above it; this start
			// position is set anew on every call.
			m_bannerView.y = -m_bannerView.height;
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(SlideDuration);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideInAnimationEnded));
			animation.AddParameter(m_bannerView, AnimatedParam.Y, 0.0f);
			animation.CommitAnimations();

			// The sound starts with the slide in, using the volume given for SoundId.Achievement
			// in SoundInfo.
			AudioSystemUtils.Play(
				m_resources.m_sounds[(int) SoundId.Achievement],
				SoundInfo.SoundInfos[(int) SoundId.Achievement].volume,
				Vec2.Zero,
				m_audioSystem );
		}

		private void SlideInAnimationEnded(object context)
		{
			UIAnimation animation = new UIAnimation();
			// The delay holds the banner still for DisplayDuration before it slides back to
			// -height.
			animation.SetAnimationDelay(DisplayDuration);
			animation.SetAnimationDuration(SlideDuration);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));
			animation.AddParameter(m_bannerView, AnimatedParam.Y, -m_bannerView.height);
			animation.CommitAnimations();
		}

		private void SlideOutAnimationEnded(object context)
		{
			// The view is detached first; it must be put back in the view tree before
			// SlideIntoView runs again.
			view.RemoveFromSuperview();
			AchievementProcessorUtils.AchievementAlertDismissed(m_processor);
		}
	}
}

/*
 * Builds the popup's views once in the constructor, then fills them from GameState both there and
 * on every Display call. Display adds the view to a parent and grows the panel into place. Dismiss
 * shrinks it away, removes it and calls the parent's GreenThumbDismissed. The parent view's input
 * is switched off when either animation starts and back on in its completion callback, so taps
 * cannot land on the parent while the popup is moving. Touches reach the shop button first, then
 * the panel, then the full-screen background, and only the first that is hit acts.
 */
using LanvaNor;

namespace FlowerGarden
{
	/// <summary>
	/// Popup opened from the green thumb button: the player's green thumb points, how far they are
	/// from the next Flower Shop credit (see CreditTableUtils), the credits held, and a button to
	/// the Flower Shop where credits are spent. It takes the touches while shown; a tap outside the
	/// panel or the back key closes it and tells the parent.
	/// </summary>
	public class GreenThumbViewController : UIViewController, ITouchHandler
	{
		/// <summary>
		/// Receives GreenThumbDismissed once the closing animation ends.
		/// </summary>
		private IGreenThumbParent m_parent;
		private RootViewController m_root;
		private AudioSystem m_audioSystem;
		private Resources m_resources;
		/// <summary>
		/// True when shown over plant care, which has to be left for the tab view to reach the
		/// shop; false when shown over a tab (the bouquet).
		/// </summary>
		private bool m_overPlantCare;

		private UIButton m_backgroundButton;
		private UIImageView m_panelView;
		private UIImageView m_thumbView;
		private UILabel m_titleLabel;
		private UILabel m_pointsLabel;
		private UIImageView m_progressOffView;
		private UIImageView m_progressOnView;
		private UILabel m_nextCreditLabel;
		private UILabel m_creditsLabel;
		private UIButton m_shopButton;

		/// <summary>
		/// Full width of the progress bar; UpdateLabels scales the filled bar from it.
		/// </summary>
		private float m_progressWidth;
		/// <summary>
		/// Centre of the panel at full size, kept so Display can put the panel back here after
		/// giving it the shrunken transform.
		/// </summary>
		private Vec2 m_panelCenter;

		public GreenThumbViewController(IGreenThumbParent parent, RootViewController root, GameState gameState, AudioSystem audio, Resources resources, bool overPlantCare)
		{
			m_parent = parent;
			m_root = root;
			m_audioSystem = audio;
			m_resources = resources;
			m_overPlantCare = overPlantCare;
			// ViewDidLoad has to run first, because UpdateLabels writes into labels that
			// ViewDidLoad creates.
			ViewDidLoad();
			UpdateLabels(gameState);
		}

		private void ViewDidLoad()
		{
			int width = DeviceParams.ScreenWidth;
			int height = DeviceParams.ScreenHeight;
			float uiScale = DeviceParams.ScreenScaleMin;

			view.frame = Rect.CGRectMake(0, 0, width, height);

			// Full-screen dimmer under the panel. Touches are handled in TouchEnded rather than by
			// the button, and any tap that reaches it closes the popup.
			m_backgroundButton = new UIButton(Rect.CGRectMake(0, 0, width, height), "backgroundButton");
			m_backgroundButton.background = UIImageUtils.CreateUIImageFromFile("white");
			m_backgroundButton.backgroundColor = Color.Black;
			m_backgroundButton.alpha = 0.6f;
			view.AddSubview(m_backgroundButton);

			// 80% of the screen width, centred; the rows below are stacked from the top and the
			// panel is as high as they need.
			float panelWidth = width * 0.8f;
			float margin = panelWidth * 0.05f;
			float thumbSize = panelWidth * 0.175f;
			float barY = margin * 1.5f + thumbSize;
			float barHeight = panelWidth * 0.04f;
			float nextCreditY = barY + barHeight + margin * 0.25f;
			float nextCreditHeight = panelWidth * 0.06f;
			float bottomY = nextCreditY + nextCreditHeight + margin * 0.5f;
			float buttonHeight = panelWidth * 0.09f;
			float buttonWidth = buttonHeight * 3.0f;
			// Worked example for a screen 480 wide: panelWidth 384, margin 19.2, thumbSize 67.2,
			// barY 96, barHeight 15.36, nextCreditY 116.16, bottomY 148.8, buttonHeight 34.56,
			// button 103.68 wide, panelHeight 202.56.
			float panelHeight = bottomY + buttonHeight + margin;

			m_panelView = new UIImageView(Rect.CGRectMake((width - panelWidth) / 2.0f, (height - panelHeight) / 2.0f, panelWidth, panelHeight), "greenThumbPanel");
			m_panelView.background = UIImageUtils.CreateUIImageFromFile("white");
			m_panelView.layer = new CALayer();
			m_panelView.layer.cornerRadius = 10;
			m_panelView.layer.masksToBounds = true;
			m_panelView.layer.borderColor = new Color(0.0f, 0.40392157f, 0.21960784f, 1.0f);
			m_panelView.layer.borderWidth = 5.0f;
			view.AddSubview(m_panelView);
			m_panelCenter = m_panelView.center;

			m_thumbView = new UIImageView(Rect.CGRectMake(margin, margin, thumbSize, thumbSize), "greenThumb");
			m_thumbView.image = UIImageUtils.CreateUIImageFromFile("GreenThumb");
			m_thumbView.blending = GraphicsState.BlendingType.PreMulAlpha;
			m_panelView.AddSubview(m_thumbView);

			float textX = margin * 2 + thumbSize;
			float textWidth = panelWidth - textX - margin;
			float labelScale = uiScale / 1.5f;

			m_titleLabel = NewLabel("greenThumbTitle", "droid20bold", 0.8f * labelScale);
			m_titleLabel.frame = Rect.CGRectMake(textX, margin, textWidth, thumbSize * 0.5f);
			m_titleLabel.text = Loc.NSLocalizedString("Green Thumb", "Name of the green thumb points");

			m_pointsLabel = NewLabel("greenThumbPoints", "droid20bold", 0.7f * labelScale);
			m_pointsLabel.frame = Rect.CGRectMake(textX, margin + thumbSize * 0.5f, textWidth, thumbSize * 0.5f);

			// Progress towards the next credit.
			m_progressWidth = panelWidth - margin * 2;
			m_progressOffView = new UIImageView(Rect.CGRectMake(margin, barY, m_progressWidth, barHeight), "progressOff");
			// The filled bar starts with zero width; UpdateLabels widens it to match the progress.
			m_progressOnView = new UIImageView(Rect.CGRectMake(margin, barY, 0, barHeight), "progressOn");
			// Both images must be present to be used. If either is null, both bars are drawn as
			// flat colours instead: light grey behind and green for the filled part.
			if ( m_resources.m_progressOff != null && m_resources.m_progressOn != null ) {
				m_progressOffView.image = m_resources.m_progressOff;
				m_progressOnView.image = m_resources.m_progressOn;
			} else {
				m_progressOffView.background = UIImageUtils.CreateUIImageFromFile("white");
				m_progressOffView.backgroundColor = Color.LightGrey;
				m_progressOnView.background = UIImageUtils.CreateUIImageFromFile("white");
				m_progressOnView.backgroundColor = ColorUtils.PackedToColor(0xFF3AD03D);
			}
			m_panelView.AddSubview(m_progressOffView);
			// The filled bar shares the empty bar's origin and is added after it.
			m_panelView.AddSubview(m_progressOnView);

			m_nextCreditLabel = NewLabel("nextCredit", "droid14", 0.78571427f * labelScale);
			m_nextCreditLabel.frame = Rect.CGRectMake(margin, nextCreditY, m_progressWidth, nextCreditHeight);
			m_nextCreditLabel.alignCenter = true;

			m_creditsLabel = NewLabel("credits", "droid20bold", 0.7f * labelScale);
			// Ends one margin short of the shop button, which is placed one margin in from the
			// panel's right edge.
			m_creditsLabel.frame = Rect.CGRectMake(margin, bottomY, panelWidth - buttonWidth - margin * 3, buttonHeight);
			m_creditsLabel.centerVertical = true;

			m_shopButton = new UIButton(Rect.CGRectMake(panelWidth - margin - buttonWidth, bottomY, buttonWidth, buttonHeight), "shopButton");
			m_shopButton.image = UIImageUtils.CreateUIImageFromFile("Button");
			m_shopButton.font = Renderer.Instance.LoadFont("droid20bold");
			m_shopButton.textScale = 0.7f * labelScale;
			m_shopButton.SetTitle(Loc.NSLocalizedString("Flower Shop", "Name of the Flower Shop"), UIControlState.UIControlStateNormal);
			m_shopButton.downColor = Color.Grey;
			m_panelView.AddSubview(m_shopButton);
		}

		/// <summary>
		/// Adds the label to m_panelView, so it must only be called after the panel exists.
		/// </summary>
		private UILabel NewLabel(string name, string font, float scale)
		{
			UILabel label = new UILabel(name);
			label.font = Renderer.Instance.LoadFont(font);
			label.scale = scale;
			label.drawShadow = false;
			label.textColor = Color.Black;
			m_panelView.AddSubview(label);
			return label;
		}

		/// <summary>
		/// Drops the view references; Dealloc calls it before the base class runs its own cleanup.
		/// </summary>
		private void ViewDidUnload()
		{
			m_backgroundButton = null;
			m_panelView = null;
			m_thumbView = null;
			m_titleLabel = null;
			m_pointsLabel = null;
			m_progressOffView = null;
			m_progressOnView = null;
			m_nextCreditLabel = null;
			m_creditsLabel = null;
			m_shopButton = null;
		}

		public override void Dealloc()
		{
			ViewDidUnload();
			base.Dealloc();
		}

		private void UpdateLabels(GameState gameState)
		{
			int points = gameState.m_greenThumbPoints;
			m_pointsLabel.text = string.Format(Loc.NSLocalizedString("{0} points", "Count of green thumb points"), points);

			float percentage = CreditTableUtils.GetCurrentPercentage(points);
			// For 175 points the percentage is 0.5, so the bar is half its full width. uvMax
			// narrows the texture to the same fraction so it is cut off rather than squeezed.
			m_progressOnView.width = m_progressWidth * percentage;
			m_progressOnView.uvMax = new Vec2(percentage, 1.0f);

			// Example: 175 points gives 250 - 175 = 75 more points.
			int pointsToGo = CreditTableUtils.GetPointsForNextCredit(points) - points;
			m_nextCreditLabel.text = string.Format(Loc.NSLocalizedString("{0} more points for a Flower Shop credit", "Green thumb points missing for the next credit"), pointsToGo);

			// The singular form is used for exactly one credit; zero and every other count use the
			// plural.
			string creditsFormat = ( gameState.m_credits == 1 )
				? Loc.NSLocalizedString("{0} credit", "One Flower Shop credit")
				: Loc.NSLocalizedString("{0} credits", "Count of Flower Shop credits");
			m_creditsLabel.text = string.Format(creditsFormat, gameState.m_credits);
		}

		/// <summary>
		/// Shows the popup over the parent view with the current totals. The parent takes no
		/// input until the popup is in place.
		/// </summary>
		public void Display(UIView parent, GameState gameState)
		{
			// The totals are refreshed on each showing, because the popup object can be shown more
			// than once and points or credits may have changed in the meantime.
			UpdateLabels(gameState);

			parent.userInteractionEnabled = false;
			view.frame = parent.frame;
			parent.AddSubview(view);

			m_backgroundButton.alpha = 0.0f;
			Mat4 transform = Mat4.Identity;
			// Starts the panel at a tenth of its size, to grow to full size while the dimmer fades
			// in from 0 to 0.6.
			transform.v0.x = transform.v1.y = 0.1f;
			m_panelView.transform = transform;
			m_panelView.center = m_panelCenter;

			UIAnimation anim = new UIAnimation();
			anim.SetAnimationDuration(0.3f);
			anim.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(FinishedDisplaying));
			anim.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.6f);
			anim.AddParameter(m_panelView, AnimatedParam.Transform, Mat4.Identity);
			anim.CommitAnimations();

			PlayClick();
		}

		private void FinishedDisplaying(object context)
		{
			// Input goes back to the parent only if the popup is still attached to it.
			if ( view.superview != null ) {
				view.superview.userInteractionEnabled = true;
			}
		}

		private void Dismiss()
		{
			// Nothing to close if the popup was never shown or has already been removed.
			if ( view.superview == null ) {
				return;
			}
			view.superview.userInteractionEnabled = false;

			Mat4 transform = Mat4.Identity;
			// Shrinks to a hundredth rather than zero while the dimmer fades out.
			transform.v0.x = transform.v1.y = 0.01f;
			UIAnimation anim = new UIAnimation();
			anim.SetAnimationDuration(0.2f);
			anim.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(DismissAnimationEnded));
			anim.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.0f);
			anim.AddParameter(m_panelView, AnimatedParam.Transform, transform);
			anim.CommitAnimations();
		}

		private void DismissAnimationEnded(object context)
		{
			if ( view.superview != null ) {
				view.superview.userInteractionEnabled = true;
				view.RemoveFromSuperview();
			}
			// The parent is told the popup is gone even if it had already been detached.
			m_parent.GreenThumbDismissed();
		}

		private void GoToFlowerShop()
		{
			PlayClick();
			if ( m_root == null ) {
				return;
			}
			// Switches the tab view to the shop, passing ProductId.Invalid as the product.
			m_root.SetActiveTab(TabName.Shop, (int) ProductId.Invalid);
			// When shown over a tab the shop tab is already reachable; over plant care, the tab
			// view must also be brought on screen.
			if ( m_overPlantCare ) {
				m_root.DisplayTabViewAnimated(true, TabName.Shop);
			}
		}

		private void PlayClick()
		{
			AudioSystemUtils.Play(m_resources.m_sounds[(int) SoundId.IconClick], SoundInfo.SoundInfos[(int) SoundId.IconClick].volume, Vec2.Zero, m_audioSystem);
		}

		#region ITouchHandler
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			// Only the shop button tracks a press as it happens, so that it can show its down
			// colour.
			m_shopButton.TouchTargetBegan(touchEvent.m_pos);
		}

		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			m_shopButton.TouchTargetMoved(touchEvent.m_pos);
		}

		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			// A release on the shop button both starts the closing animation and opens the shop,
			// in that order.
			if ( m_shopButton.TouchTargetEnded(touchEvent.m_pos) ) {
				Dismiss();
				GoToFlowerShop();
			} else if ( m_panelView.HitTest(touchEvent.m_pos) != null ) {
				// Taps on the panel itself keep it open.
			} else if ( m_backgroundButton.HitTest(touchEvent.m_pos) != null ) {
				Dismiss();
			}
		}

		/// <summary>
		/// Cancelled touches, two-finger gestures and shakes are all ignored while the popup is up.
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
			// The back key closes the popup in the same way as a tap outside the panel.
			Dismiss();
		}
		#endregion
	}
}

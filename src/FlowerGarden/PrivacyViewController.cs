/*
 * Builds a half-screen panel that slides down from the top, holding a warning-sign button above a
 * caption. Releasing a touch on the sign records an analytics event and opens the privacy policy
 * page in the browser. A tap outside the panel, or the back button, asks the parent menu
 * controller to dismiss. The constructor builds the views, and SlideIn and SlideOut animate the
 * panel over 0.3 seconds with the same sound.
 */
namespace FlowerGarden
{
    using System;

    public class PrivacyViewController : UIViewController, ITouchHandler
    {
        private Resources m_resources;
        private AudioSystem m_audio;
        private MenuViewController m_parent; // Non-null to present our contents as a child of another view controller
        private UIImageView m_backgroundView;
        private UIButton m_warningSign;
        private UILabel m_privacyLabel;

        public PrivacyViewController(Resources resources, AudioSystem audio, MenuViewController parent)
        {
            m_resources = resources;
            m_audio = audio;
            m_parent = parent;
            // All views exist once the constructor returns, because it calls ViewDidLoad.
            this.ViewDidLoad();
        }

        private void ViewDidLoad()
        {
            this.InitUIKit();
            m_privacyLabel.text = Loc.NSLocalizedString("Read our Privacy Policy",
                                                        "Label string in the Privacy View underneath the exclamation mark button indicating the user can read the online privacy policy.");
        }

        /// <summary>
        /// For a 640x960 screen: the panel is 640x480, and the caption is 512 wide at x 64.
        /// </summary>
        private void InitUIKit()
        {
            int screenWidth = DeviceParams.ScreenWidth;
            int screenHeight = DeviceParams.ScreenHeight;

            int backgroundViewHeight = screenHeight / 2;

            int doubleHorizontalMargin = screenWidth / 10;

            // Folds the 12/14 size reduction into the shared text scale, since only the caption
            // uses it.
            float scale = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f) * 0.8f * 12.0f / 14.0f;

            m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
            m_backgroundView.frame = Rect.CGRectMake(0, 0, screenWidth, backgroundViewHeight);
            m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
            view.AddSubview(m_backgroundView);
            view.frame = m_backgroundView.frame;

            m_warningSign = new UIButton(Rect.Zero, "warningSign");
            m_warningSign.image = UIImageUtils.CreateUIImageFromFile("WarningSign");
            Texture tex = m_warningSign.image.texture;
            // The sign keeps its texture's proportions: a 128x96 texture gives an aspect of about
            // 1.33.
            float aspectRatio = (float) tex.Width/tex.Height;
            // The width is capped at a sixth of the screen: min(128, 106) = 106, so h = 79, and
            // the sign sits at x (640 - 106) / 2 = 267, y 240.
            int w = Math.Min(tex.Width, screenWidth/6);
            int h = (int)(w/aspectRatio);
            m_warningSign.frame = Rect.CGRectMake((screenWidth-w)/2, backgroundViewHeight*5/10, w, h);
            m_backgroundView.AddSubview(m_warningSign);

            m_privacyLabel = new UILabel("privacyLabel");
            m_privacyLabel.alignCenter = true;
            m_privacyLabel.multiLine = true;
            m_privacyLabel.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            // The caption starts directly under the sign (240 + 79 = 319) and is a quarter of the
            // panel tall (120).
            m_privacyLabel.frame = Rect.CGRectMake(doubleHorizontalMargin, (backgroundViewHeight * 5 / 10) + h, screenWidth - doubleHorizontalMargin * 2, backgroundViewHeight/4);
            m_privacyLabel.scale = scale;
            m_backgroundView.AddSubview(m_privacyLabel);

            // Grey tint while the sign is pressed.
            m_warningSign.downColor = Color.Grey;

            // For non-negative heights this equals screenHeight / 2 (960 gives 480), so the frame
            // keeps the same height.
            backgroundViewHeight = screenHeight * 5 / 10;
            m_backgroundView.frame = Rect.CGRectMake(0, 0, screenWidth, backgroundViewHeight);
        }

        private void ViewDidUnload()
        {
            m_backgroundView = null;
            m_warningSign = null;
            m_privacyLabel = null;
        }

        private void GoToPrivacy()
        {
            // Logs a browse event with site and privacy policy values before the browser opens.
            AnalyticsUtils.RecordEvent("browse", new string[] { "site", "privacy policy" });

            string url = "http://www.privacy-pages.example/flowergarden/privacy_policy.htm";
            LanvaNor.BrowserHelpers.OpenBrowser(url);
        }

        public void SlideIn()
        {
            view.y = -view.frame.size.height;

            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(0.3f);
            // Takes the end-of-slide callback from m_parent without a null check, so SlideIn needs
            // a parent.
            animation.SetAnimationDidStopSelector(m_parent.ViewControllerSlideInAnimationEnded);
            animation.AddParameter(view, AnimatedParam.Y, 0);
            animation.CommitAnimations();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PlayerInfoButton], SoundInfo.SoundInfos[(int)SoundId.PlayerInfoButton].volume,
                                  Vec2.Zero, m_audio);
        }

        /// <summary>
        /// Moves the view to y = -height, one full height above its resting place, then detaches it
        /// when the move ends.
        /// </summary>
        public void SlideOut()
        {
            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(0.3f);
            animation.SetAnimationDidStopSelector(this.SlideOutAnimationEnded);
            animation.AddParameter(view, AnimatedParam.Y, -view.frame.size.height);
            animation.CommitAnimations();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PlayerInfoButton], SoundInfo.SoundInfos[(int)SoundId.PlayerInfoButton].volume,
                                  Vec2.Zero, m_audio);
        }

        /// <summary>
        /// No delegate to notify here; the view is detached, and ViewDidDisappear is raised by
        /// hand.
        /// </summary>
        public void SlideOutAnimationEnded(object context)
        {
            view.RemoveFromSuperview();

            this.ViewDidDisappear(false); // Out of convenience
        }

        /// <summary>
        /// The button tracks its own press state through the TouchTarget calls.
        /// </summary>
        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            m_warningSign.TouchTargetBegan(touchEvent.m_pos);
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            m_warningSign.TouchTargetMoved(touchEvent.m_pos);
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            // When the button reports a release on itself, the policy opens and the touch goes no
            // further.
            if (m_warningSign.TouchTargetEnded(touchEvent.m_pos))
            {
                this.GoToPrivacy();
                return;
            }

            // Any release outside the panel dismisses through the parent, without a null check,
            // unlike BackButton.
            if (m_backgroundView.HitTest(touchEvent.m_pos) == null)
            {
                m_parent.Dismiss();
            }
        }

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
            if (m_parent != null)
            {
                m_parent.Dismiss();
            }
        }
    }
}

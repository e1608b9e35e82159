/*
 * Builds a slide-down menu panel with six icon buttons, each of which opens one child panel, and
 * puts a full-screen background button behind it. The constructor lays out the views through
 * ViewDidLoad and InitUIKit. SlideIn and SlideOut animate the panel and its dimmed background, and
 * SlideOut ends by removing the view. Each Display method closes whichever child is open, blocks
 * input on the root view, then adds, slides in and stores its own child. While a child field is
 * set, touches and the back button go to that child; otherwise they drive the menu buttons or
 * close the menu through the parent.
 */
using System;

using LanvaNor;
using FlowerGarden;

namespace FlowerGarden
{
    /// <summary>
    /// Implements ITouchHandler so it can take touches itself and also hand them on to its
    /// children, which TouchHandler returns as ITouchHandler too.
    /// </summary>
    public class MenuViewController : UIViewController, ITouchHandler
    {
        /// <summary>
        /// Shared app state: its audio system, settings and facebook session are handed on to the
        /// children that need them.
        /// </summary>
        AppData m_appData;

        Resources m_resources;
        /// <summary>
        /// Dismiss closes the menu through this parent's Close.
        /// </summary>
        OverviewViewController m_parent;
        /// <summary>
        /// The root view's input is switched off while a child slides in, and some children also
        /// receive this controller.
        /// </summary>
        RootViewController m_root;

        /// <summary>
        /// Full-screen button behind the panel; it fades to alpha 0.4 on slide-in, and a tap on it
        /// outside the panel closes the menu.
        /// </summary>
        UIButton m_backgroundButton;
        /// <summary>
        /// Top-half panel that holds all six buttons and labels, so their frames are relative to
        /// it; it slides down from above the screen.
        /// </summary>
        UIImageView m_backgroundView;

        UILabel m_playerLabel;
        UILabel m_settingsLabel;
        UILabel m_feedbackLabel;
        UILabel m_creditsLabel;
        UILabel m_achievementsLabel;
        UILabel m_privacyLabel;
        UIButton m_feedbackButton;
        UIButton m_creditsButton;
        UIButton m_settingsButton;
        UIButton m_playerButton;
        UIButton m_achievementsButton;
        UIButton m_privacyButton;

        /// <summary>
        /// At most one of these child fields is set at a time, because each Display method
        /// dismisses the current child before it assigns its own. Whichever field is set is where
        /// input is routed.
        /// </summary>
        FeedbackViewController m_feedbackViewController;
        CreditsViewController m_creditsViewController;
        SettingsViewController m_settingsViewController;
        PlayerInfoViewController m_playerInfoViewController;
        AchievementsViewController m_achievementsViewController;
        PrivacyViewController m_privacyViewController;

        /// <summary>
        /// Calls ViewDidLoad itself, so the whole view tree exists once the constructor returns and
        /// SlideIn can be called on the new object.
        /// </summary>
        public MenuViewController(AppData appData, Resources resources, OverviewViewController parent, RootViewController rootController)
        {
            m_appData = appData;
            m_resources = resources;

            m_parent = parent;
            m_root = rootController;

            ViewDidLoad();
        }

        /// <summary>
        /// The labels are created in InitUIKit, so it must run before their text is set here; the
        /// other order would dereference null labels.
        /// </summary>
        void ViewDidLoad()
        {
            InitUIKit();

            m_playerLabel.text = Loc.NSLocalizedString("Player", "String for the Player menu in the Menu view.");
            m_achievementsLabel.text = Loc.NSLocalizedString("Achievements", "Achievements");
            m_settingsLabel.text = Loc.NSLocalizedString("Settings", "Settings");
            m_feedbackLabel.text = Loc.NSLocalizedString("Feedback", "String for the Feedback menu in the Menu view.");
            m_creditsLabel.text = Loc.NSLocalizedString("Credits", "String for the Credits menu in the Menu view.");
            m_privacyLabel.text = Loc.NSLocalizedString("Privacy Policy", "String for the Privacy Policy menu in the Menu view.");
        }

        /// <summary>
        /// Lays the six buttons out in a 3 by 2 grid on the top half of the screen, each a square
        /// one fifth of the screen wide with equal gaps around it. For a 320 by 480 screen:
        /// signSize is 64, iconXPadding is (320 - 192) / 4 = 32, height is 240 and iconYPadding is
        /// (240 - 128) / 3 ≈ 37.3.
        /// </summary>
        void InitUIKit()
        {
            int screenWidth = DeviceParams.ScreenWidth;
            int screenHeight = DeviceParams.ScreenHeight;
            // The panel covers only the top half; the rest of the screen shows the background
            // button.
            int height = screenHeight / 2;

            float signSize = (float) screenWidth * 0.2f;
            // Four horizontal gaps: one left of each of the three columns plus one at the right
            // edge.
            float iconXPadding = (screenWidth - 3 * signSize) / (3 + 1);
            // Three vertical gaps for the two rows: above, between and below.
            float iconYPadding = (height - 2 * signSize) / (2 + 1);

            // The label scale is ScreenScaleMin divided by 1.5, passed to Clamp.Do with bounds 1.0
            // and 2.0.
            float scale = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f);

            m_backgroundButton = new UIButton(Rect.Zero, "backgroundButton");
            Rect backgroundRect = Rect.CGRectMake(0, 0, screenWidth, screenHeight);
            m_backgroundButton.frame = backgroundRect;
            m_backgroundButton.background = UIImageUtils.CreateUIImageFromFile("white");
            m_backgroundButton.backgroundColor = Color.Black;
            // Added before the panel, so it sits beneath the panel in the subview order.
            view.AddSubview(m_backgroundButton);

            m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
            m_backgroundView.frame = Rect.CGRectMake(0, 0, screenWidth, height);
            m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
            view.AddSubview(m_backgroundView);

            // Each column and row origin is the sum of the gaps and squares before it. In the
            // 320-wide example: left 32, middle 2*32+64 = 128, right 3*32+2*64 = 224, top ≈ 37.3,
            // bottom ≈ 2*37.3+64 ≈ 138.7.
            float leftColumn = iconXPadding;
            float middleColumn = iconXPadding * 2 + signSize;
            float rightColumn = iconXPadding * 3 + signSize * 2;
            float topRow = iconYPadding;
            float bottomRow = iconYPadding * 2 + signSize;

            // Each button goes into the panel, not the root view, so it moves with the panel when
            // SlideIn and SlideOut animate it.
            m_feedbackButton = new UIButton(Rect.Zero, "feedbackButton");
            m_feedbackButton.frame = Rect.CGRectMake(leftColumn, bottomRow, signSize, signSize);
            m_feedbackButton.image = UIImageUtils.CreateUIImageFromFile("MenuFeedbackButton");
            m_backgroundView.AddSubview(m_feedbackButton);
            m_feedbackLabel = new UILabel("feedbackLabel");
            m_feedbackLabel.alignCenter = true;
            m_feedbackLabel.font = Renderer.Instance.LoadFont("droid14");
            // Each label takes a button-sized square directly below its button.
            m_feedbackLabel.frame = Rect.CGRectMake(leftColumn, bottomRow + signSize, signSize, signSize);
            m_feedbackLabel.scale = scale;
            m_backgroundView.AddSubview(m_feedbackLabel);

            m_achievementsButton = new UIButton(Rect.Zero, "achievementsButton");
            m_achievementsButton.frame = Rect.CGRectMake(middleColumn, topRow, signSize, signSize);
            m_achievementsButton.image = UIImageUtils.CreateUIImageFromFile("MenuAchievementsButton");
            m_backgroundView.AddSubview(m_achievementsButton);
            m_achievementsLabel = new UILabel("achievementsLabel");
            m_achievementsLabel.alignCenter = true;
            m_achievementsLabel.font = Renderer.Instance.LoadFont("droid14");
            m_achievementsLabel.frame = Rect.CGRectMake(middleColumn, topRow + signSize, signSize, signSize);
            m_achievementsLabel.scale = scale;
            m_backgroundView.AddSubview(m_achievementsLabel);

            m_creditsButton = new UIButton(Rect.Zero, "creditsButton");
            m_creditsButton.frame = Rect.CGRectMake(middleColumn, bottomRow, signSize, signSize);
            m_creditsButton.image = UIImageUtils.CreateUIImageFromFile("MenuCreditsButton");
            m_backgroundView.AddSubview(m_creditsButton);
            m_creditsLabel = new UILabel("creditsLabel");
            m_creditsLabel.alignCenter = true;
            m_creditsLabel.font = Renderer.Instance.LoadFont("droid14");
            m_creditsLabel.frame = Rect.CGRectMake(middleColumn, bottomRow + signSize, signSize, signSize);
            m_creditsLabel.scale = scale;
            m_backgroundView.AddSubview(m_creditsLabel);

            m_settingsButton = new UIButton(Rect.Zero, "settingsButton");
            m_settingsButton.frame = Rect.CGRectMake(rightColumn, topRow, signSize, signSize);
            m_settingsButton.image = UIImageUtils.CreateUIImageFromFile("MenuSettingsButton");
            m_backgroundView.AddSubview(m_settingsButton);
            m_settingsLabel = new UILabel("settingsLabel");
            m_settingsLabel.alignCenter = true;
            m_settingsLabel.font = Renderer.Instance.LoadFont("droid14");
            m_settingsLabel.frame = Rect.CGRectMake(rightColumn, topRow + signSize, signSize, signSize);
            m_settingsLabel.scale = scale;
            m_backgroundView.AddSubview(m_settingsLabel);

            m_playerButton = new UIButton(Rect.Zero, "playerButton");
            m_playerButton.frame = Rect.CGRectMake(leftColumn, topRow, signSize, signSize);
            m_playerButton.image = UIImageUtils.CreateUIImageFromFile("MenuPlayerInfoButton");
            m_backgroundView.AddSubview(m_playerButton);
            m_playerLabel = new UILabel("playerLabel");
            m_playerLabel.alignCenter = true;
            m_playerLabel.font = Renderer.Instance.LoadFont("droid14");
            m_playerLabel.frame = Rect.CGRectMake(leftColumn, topRow + signSize, signSize, signSize);
            m_playerLabel.scale = scale;
            m_backgroundView.AddSubview(m_playerLabel);

            m_privacyButton = new UIButton(Rect.Zero, "privacyButton");
            m_privacyButton.frame = Rect.CGRectMake(rightColumn, bottomRow, signSize, signSize);
            m_privacyButton.image = UIImageUtils.CreateUIImageFromFile("MenuMoreGamesButton");
            m_backgroundView.AddSubview(m_privacyButton);
            m_privacyLabel = new UILabel("privacyLabel");
            m_privacyLabel.alignCenter = true;
            m_privacyLabel.font = Renderer.Instance.LoadFont("droid14");
            m_privacyLabel.frame = Rect.CGRectMake(rightColumn, bottomRow + signSize, signSize, signSize);
            m_privacyLabel.scale = scale;
            m_backgroundView.AddSubview(m_privacyLabel);

            // Grey tint while a button is held down.
            m_playerButton.downColor = Color.Grey;
            m_achievementsButton.downColor = Color.Grey;
            m_settingsButton.downColor = Color.Grey;
            m_feedbackButton.downColor = Color.Grey;
            m_creditsButton.downColor = Color.Grey;
            m_privacyButton.downColor = Color.Grey;
        }


        /// <summary>
        /// Drops the references to the child controllers, the panel, the background and the labels.
        /// Dealloc calls it before the base class teardown.
        /// </summary>
        public void ViewDidUnload()
        {
            m_achievementsViewController = null;
            m_feedbackViewController = null;
            m_creditsViewController = null;
            m_playerInfoViewController = null;
            m_settingsViewController = null;
            m_privacyViewController = null;
            m_backgroundView = null;
            m_backgroundButton = null;
            m_playerLabel = null;
            m_achievementsLabel = null;
            m_settingsLabel = null;
            m_feedbackLabel = null;
            m_creditsLabel = null;
            m_privacyLabel = null;
        }
        public override void Dealloc()
        {
            ViewDidUnload();
            base.Dealloc();
        }

        /// <summary>
        /// Puts the menu view at the top and parks the panel its own height above the screen with
        /// the background fully transparent. It then animates over 0.3 s to y 0 and a background
        /// alpha of 0.4, and plays the transition sound as the animation starts.
        /// </summary>
        public void SlideIn()
        {
            view.y = 0;

            m_backgroundView.y = -m_backgroundView.height;
            m_backgroundButton.alpha = 0;

            UIAnimation commitAnimation = new UIAnimation();
            commitAnimation.SetAnimationDuration(0.3f);
            commitAnimation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0.4f);
            commitAnimation.AddParameter(m_backgroundView, AnimatedParam.Y, 0f);
            commitAnimation.CommitAnimations();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Transition], SoundInfo.SoundInfos[(int)SoundId.Transition].volume, Vec2.Zero, m_appData.m_audioSystem);
        }

        /// <summary>
        /// Turns input on the root view back on; each Display method turns it off before a child
        /// slides in.
        /// </summary>
        public void ViewControllerSlideInAnimationEnded(object context)
        {
            m_root.view.userInteractionEnabled = true;
        }

        /// <summary>
        /// Closes any open child first, then animates the panel back above the screen and the
        /// background to alpha 0 over 0.3 s. SlideOutAnimationEnded removes the view when the
        /// animation stops.
        /// </summary>
        public void SlideOut()
        {
            float animationSeconds = 0f;
            bool dismissResult = DismissCurrentViewController();
            // The transition sound plays when no child was open, and always on iPad; elsewhere the
            // dismissed child's own SlideOut runs at the same time.
            if (!dismissResult || DeviceParams.IsiPad)
            {
                animationSeconds = 0.3f;
                AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Transition], SoundInfo.SoundInfos[(int)SoundId.Transition].volume, Vec2.Zero, m_appData.m_audioSystem);
            }

            UIAnimation commitAnimation = new UIAnimation();
            commitAnimation.SetAnimationDuration(.3f);
            // Without this callback the view would stay attached after sliding out.
            commitAnimation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));
            commitAnimation.AddParameter(m_backgroundButton, AnimatedParam.Alpha, 0f);
            commitAnimation.AddParameter(m_backgroundView, AnimatedParam.Y, -m_backgroundView.height);
            commitAnimation.CommitAnimations();
        }

        /// <summary>
        /// The animation calls this when it stops, so the view leaves its superview only after it
        /// has slid fully out.
        /// </summary>
        void SlideOutAnimationEnded(object context)
        {
            view.RemoveFromSuperview();
            ViewDidDisappear(false);
        }

        /// <summary>
        /// Closing the menu from a background tap or the back button goes through the parent's
        /// Close, not SlideOut directly.
        /// </summary>
        public void Dismiss()
        {
            m_parent.Close();
        }

        /// <summary>
        /// Slides out the first open child in a fixed order and clears its field, then returns
        /// true; returns false when no child is open. Because only one child is open at a time,
        /// this order always finds it.
        /// </summary>
        private bool DismissCurrentViewController()
        {
            if (m_achievementsViewController != null)
            {
                m_achievementsViewController.SlideOut();
                m_achievementsViewController = null;
            }
            else if (m_feedbackViewController != null)
            {
                m_feedbackViewController.SlideOut();
                m_feedbackViewController = null;
            }
            else if (m_creditsViewController != null)
            {
                m_creditsViewController.SlideOut();
                m_creditsViewController = null;
            }
            else if (m_playerInfoViewController != null)
            {
                m_playerInfoViewController.SlideOut();
                m_playerInfoViewController = null;
            }
            else if (m_settingsViewController != null)
            {
                m_settingsViewController.SlideOut();
                m_settingsViewController = null;
            }
            else if (m_privacyViewController != null)
            {
                m_privacyViewController.SlideOut();
                m_privacyViewController = null;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Opens the feedback panel; a second tap while it is open does nothing. The other Display
        /// methods follow the same steps and differ only in the child they build and the analytics
        /// event they record.
        /// </summary>
        private void DisplayHelp()
        {
            if (m_feedbackViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            // Closes whichever other child is open, so that only one child field is ever set.
            DismissCurrentViewController();
            // Root input stays off during the child's slide-in;
            // ViewControllerSlideInAnimationEnded is the method here that turns it back on.
            m_root.view.userInteractionEnabled = false;

            m_feedbackViewController = new FeedbackViewController(m_resources, m_appData.m_audioSystem, this);
            // The child view goes inside the menu view, so it is removed along with the menu in
            // SlideOutAnimationEnded.
            view.AddSubview(m_feedbackViewController.view);
            // On iPad the child view starts at an x equal to the panel's width, elsewhere at 0;
            // its SlideIn takes over from there.
            m_feedbackViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_feedbackViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view feedback");
        }

        private void DisplayPrivacyPolicy()
        {
            if (m_privacyViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            DismissCurrentViewController();
            m_root.view.userInteractionEnabled = false;

            m_privacyViewController = new PrivacyViewController(m_resources, m_appData.m_audioSystem, this);
            view.AddSubview(m_privacyViewController.view);
            m_privacyViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_privacyViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view privacy policy");
        }

        private void DisplayCredits()
        {
            if (m_creditsViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            DismissCurrentViewController();
            m_root.view.userInteractionEnabled = false;

            m_creditsViewController = new CreditsViewController(m_resources, m_appData.m_audioSystem, this);
            view.AddSubview(m_creditsViewController.view);
            m_creditsViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_creditsViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view credits");
        }

        private void DisplaySettings()
        {
            if (m_settingsViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            DismissCurrentViewController();
            m_root.view.userInteractionEnabled = false;

            // Settings gets the stored settings, the audio system and the root controller as well
            // as this menu.
            m_settingsViewController = new SettingsViewController(m_appData.m_settings, m_appData.m_audioSystem, m_resources, this, m_root);
            view.AddSubview(m_settingsViewController.view);
            m_settingsViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_settingsViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view settings");
        }

        private void DisplayPlayerInfo()
        {
            if (m_playerInfoViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            DismissCurrentViewController();
            m_root.view.userInteractionEnabled = false;

            // Player info also receives the facebook session held in AppData.
            m_playerInfoViewController = new PlayerInfoViewController(m_appData.m_settings, m_appData.m_facebookSession, 
                                                                      m_resources, m_appData.m_audioSystem, this, m_root);
            view.AddSubview(m_playerInfoViewController.view);
            m_playerInfoViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_playerInfoViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view player info");

        }

        private void DisplayAchievements()
        {
            if (m_achievementsViewController != null)
                return;

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.Popup], SoundInfo.SoundInfos[(int)SoundId.Popup].volume, Vec2.Zero, m_appData.m_audioSystem);
            DismissCurrentViewController();
            m_root.view.userInteractionEnabled = false;

            // Achievements receives the whole AppData rather than selected parts.
            m_achievementsViewController = new AchievementsViewController(m_resources, m_appData, this, m_root);
            view.AddSubview(m_achievementsViewController.view);
            m_achievementsViewController.view.x = DeviceParams.IsiPad ? m_backgroundView.width : 0;

            m_achievementsViewController.SlideIn();
            AnalyticsUtils.RecordEvent("view achievements");
        }

        /// <summary>
        /// Returns the open child as the touch target, or null when none is open. The check order
        /// differs from DismissCurrentViewController, which makes no difference while at most one
        /// field is set.
        /// </summary>
        private ITouchHandler TouchHandler()
        {
            ITouchHandler handler = null;

            if (m_feedbackViewController != null)
                handler = m_feedbackViewController;
            else if (m_creditsViewController != null)
                handler = m_creditsViewController;
            else if (m_settingsViewController != null)
                handler = m_settingsViewController;
            else if (m_playerInfoViewController != null)
                handler = m_playerInfoViewController;
            else if (m_achievementsViewController != null)
                handler = m_achievementsViewController;
            else if (m_privacyViewController != null)
                handler = m_privacyViewController;

            return handler;
        }

        /// <summary>
        /// With a child open, every touch goes to it and the menu buttons see nothing.
        /// </summary>
        public void TouchBegan(SingleTouchEvent touchEvent)
        { 
            ITouchHandler handler = TouchHandler();
 
            if (handler != null)
            {   
                handler.TouchBegan(touchEvent);
                return;
            }

            // Every button is told where the touch began, and each button decides for itself
            // whether it was hit.
            m_playerButton.TouchTargetBegan(touchEvent.m_pos);
            m_achievementsButton.TouchTargetBegan(touchEvent.m_pos);
            m_settingsButton.TouchTargetBegan(touchEvent.m_pos);
            m_feedbackButton.TouchTargetBegan(touchEvent.m_pos);
            m_creditsButton.TouchTargetBegan(touchEvent.m_pos);
            m_privacyButton.TouchTargetBegan(touchEvent.m_pos);
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            ITouchHandler handler = TouchHandler();
            if (handler != null)
            {
                handler.TouchMoved(touchEvent);
                return;
            }

            // Moves go to all six buttons as well, so each can follow a finger that slides on or
            // off it.
            m_playerButton.TouchTargetMoved(touchEvent.m_pos);
            m_achievementsButton.TouchTargetMoved(touchEvent.m_pos);
            m_settingsButton.TouchTargetMoved(touchEvent.m_pos);
            m_feedbackButton.TouchTargetMoved(touchEvent.m_pos);
            m_creditsButton.TouchTargetMoved(touchEvent.m_pos);
            m_privacyButton.TouchTargetMoved(touchEvent.m_pos);
        }
        public void TouchEnded(SingleTouchEvent touchEvent)
        { 
            ITouchHandler handler = TouchHandler();
            if (handler != null)
            {
                handler.TouchEnded(touchEvent);
                return;
            }

            // Only the first button that reports a completed press acts; the else-if chain skips
            // the buttons after it.
            if (m_feedbackButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplayHelp();
            }
            else if (m_achievementsButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplayAchievements();
            }
            else if (m_creditsButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplayCredits();
            }
            else if (m_settingsButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplaySettings();
            }
            else if (m_playerButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplayPlayerInfo();
            }
            else if (m_privacyButton.TouchTargetEnded(touchEvent.m_pos))
            {
                DisplayPrivacyPolicy();
            }
            else if (m_backgroundButton.HitTest(touchEvent.m_pos) != null &&
                     m_backgroundView.HitTest(touchEvent.m_pos) == null)
            {
                Dismiss();
            }

        }
        /// <summary>
        /// Cancelled, two-finger and shake input is ignored here and not passed on to the children.
        /// </summary>
        public void TouchCancelled(SingleTouchEvent touchEvent) { }

        public void TwoTouchBegan(TwoTouchEvent touchEvent) {}
        public void TwoTouchMoved(TwoTouchEvent touchEvent) {}
        public void TwoTouchEnded(TwoTouchEvent touchEvent) { }

        public void Shake(float timestamp) { }
        #region AndroidBackButton
        /// <summary>
        /// The Android back button goes to the open child's BackButton, or closes the menu when no
        /// child is open.
        /// </summary>
        public void BackButton() 
        {
            ITouchHandler handler = TouchHandler();
            if (handler != null)
            {
                handler.BackButton();
                return;
            }

            Dismiss();
        }
        #endregion
    }

}

/*
 * Builds and runs a player-info panel that slides down from the top of the screen with a name
 * field, plus email, copy-to-me checkbox and privacy-statement controls that ViewDidLoad hides.
 * The constructor builds every view at once, then SlideIn and SlideOut animate the panel and play
 * a sound. Touches go through TouchBegan to pick a target and TouchEnded to act on it: a field
 * opens the platform keyboard, whose callbacks write back into the field. The shared m_settings
 * object supplies the starting values, and SlideOut writes them back and saves. Once the slide-out
 * animation ends, the delegate is told.
 */
namespace FlowerGarden
{
    using System;

    public class PlayerInfoViewController : UIViewController, ITouchHandler
    {
        /// <summary>
        /// Supplies the starting name, email and BCC flag; BCCToggled flips the flag in memory, and
        /// SaveSettings writes name and email back and then saves the object.
        /// </summary>
        private Settings m_settings;
        private AudioSystem m_audio;
        private Resources m_resources;
        /// <summary>
        /// Every use below checks it for null first, so the controller also works without a parent;
        /// it then gets no slide-in notification, and taps outside the panel do nothing.
        /// </summary>
        private MenuViewController m_parent; // Non-null to present its contents as a child of another view controller
        private RootViewController m_rootController;
        private FacebookSession m_facebookSession;
        private UIImageView m_infoView;
        private UITextField m_name;
        private UITextField m_email;
        private UIButton m_BCC;
        private UILabel m_BCCLabel;
        private UILabel m_privacyStatement;
        private UIImageView m_privacyCorners; // White area for page text
        /// <summary>
        /// Told when the slide-out animation finishes; BackButton also starts SlideOut only when
        /// one is set.
        /// </summary>
        private PlayerInfoViewControllerDelegate m_delegate;
        /// <summary>
        /// Set by SlideOut and cleared only by SlideIn; while it is true, OnEnteredEmail shows no
        /// invalid-email alert.
        /// </summary>
        private bool m_slidingOut;
        /// <summary>
        /// Built in InitUIKit but attached to the view only by DisplayPrivacyStatement; TouchEnded
        /// reads its superview to tell whether it is showing.
        /// </summary>
        private UIImageView m_privacyView;
        /// <summary>
        /// Field text captured just before the keyboard opens, restored when the keyboard callback
        /// returns null.
        /// </summary>
        private string m_savedName;
        private string m_savedEmail;

        public PlayerInfoViewController(Settings settings, FacebookSession facebook, Resources resources,
                                        AudioSystem audio, MenuViewController parent, RootViewController rootController)
        {
            m_settings = settings;
            m_facebookSession = facebook;
            m_audio = audio;
            m_resources = resources;
            m_parent = parent;
            m_rootController = rootController;
            // Builds the UI inside the constructor, so all views exist as soon as the object does;
            // the fields above must be assigned first because ViewDidLoad reads m_settings.
            this.ViewDidLoad();
        }

        private void ViewDidLoad()
        {
            this.InitUIKit();
            // Replaces the placeholders that InitUIKit set.
            m_name.placeholder = Loc.NSLocalizedString("Name", "A placeholder string in the player info view indicating where the user can enter their name.");
            m_name.text = m_settings.m_userName;

            m_email.placeholder = Loc.NSLocalizedString("Email", "Email");
            // Must be set before UpdateBCCCheckbox, which enables the checkbox only when this text
            // is non-empty.
            m_email.text = m_settings.m_email;

            this.UpdateBCCCheckbox();

            m_BCCLabel.text = Loc.NSLocalizedString("Send me a copy of each bouquet:",
                                                    "Label for a check box in the player info view for the user to indicate whether the app should send a copy of each bouquet to the user.");

            // Hide the Privacy Statement option until implementation is complete
            m_privacyStatement.text = Loc.NSLocalizedString("Privacy Statement",
                                                            "String for a button in the player info view.  When pressed the user can view the app's privacy statement.");
            m_privacyStatement.hidden = true;

            // Hide the email info until implementation is complete
            m_email.hidden = true;
            m_BCC.hidden = true;
            m_BCCLabel.hidden = true;
        }

        /// <summary>
        /// Sizes everything in proportion to the screen. For a 640x960 screen: the panel is
        /// 640x480, doubleHorizontalMargin is 64, the fields are 512 wide at x 64, and the rows sit
        /// at y 96, 192, 288 and 384.
        /// </summary>
        private void InitUIKit()
        {
            int screenWidth = DeviceParams.ScreenWidth;
            int screenHeight = DeviceParams.ScreenHeight;
            // Used only for the top inset of the privacy text area; 960 gives 48.
            int verticalSpacing = (int)(screenHeight * 0.05);

            int infoViewHeight = screenHeight / 2;

            int doubleHorizontalMargin = screenWidth / 10;

            // Square checkbox side: with a 480 panel and a 64 margin, it is min(48, 64) = 48.
            int checkboxSide = Math.Min(infoViewHeight / 10, doubleHorizontalMargin);

            // Don't let text fields get too big
            float scale = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f) * 0.8f;

            m_infoView = new UIImageView(Rect.Zero, "backgroundView");
            m_infoView.frame = Rect.CGRectMake(0, 0, screenWidth, infoViewHeight);
            m_infoView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
            view.AddSubview(m_infoView);
            // The controller's view takes the panel's frame, so the slide animations move it by
            // exactly the panel height.
            view.frame = m_infoView.frame;

            m_name = new UITextField("name");
            m_name.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            m_name.scale = 1.0f * scale;
            m_name.drawShadow = false;
            m_name.background = UIImageUtils.CreateUIImageFromFile("SliderStrip");
            m_name.placeholder = Loc.NSLocalizedString("Name", null);
            // Line height is measured once from the name field and reused for the email field,
            // since both use the same font and scale.
            float height = m_name.TextHeight();
            // Multiplying before the integer division keeps the fraction: 480 * 1 / 5 = 96,
            // whereas 1 / 5 alone would be 0.
            m_name.frame = Rect.CGRectMake(doubleHorizontalMargin, infoViewHeight * 1 / 5, screenWidth - doubleHorizontalMargin * 2, height * 1.5f);
            m_infoView.AddSubview(m_name);

            m_email = new UITextField("email");
            m_email.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            m_email.scale = 1.0f * scale;
            m_email.drawShadow = false;
            m_email.background = UIImageUtils.CreateUIImageFromFile("SliderStrip");
            m_email.placeholder = Loc.NSLocalizedString("Email", null);
            m_email.frame = Rect.CGRectMake(doubleHorizontalMargin, infoViewHeight * 2 / 5, screenWidth - doubleHorizontalMargin * 2, height * 1.5f);
            m_infoView.AddSubview(m_email);

            m_BCCLabel = new UILabel("bccLabel");
            m_BCCLabel.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            // 12/14 of a 14-size font shrinks label text to roughly a 12 size, on top of the
            // shared scale.
            m_BCCLabel.scale = 12.0f / 14.0f * scale;
            m_BCCLabel.drawShadow = false;
            // One-letter text gives TextHeight a single-line height to measure before the real
            // label text is assigned in ViewDidLoad.
            m_BCCLabel.text = "M";
            m_BCCLabel.frame = Rect.CGRectMake(doubleHorizontalMargin, infoViewHeight * 3 / 5, screenWidth - doubleHorizontalMargin * 2, infoViewHeight);
            m_infoView.AddSubview(m_BCCLabel);

            m_BCC = new UIButton(Rect.Zero, "bccCheckbox");
            height = m_BCCLabel.TextHeight();
            // Centres the checkbox on the label's text line: with a 48 side and a 20 text height,
            // y = 288 - 14 = 274, so the box spans 274 to 322 around 298.
            float bccCheckboxY = infoViewHeight * 3 / 5 - (checkboxSide - height) * 0.5f;
            // Right-aligned to the margin: 640 - 64 - 48 = 528.
            m_BCC.frame = Rect.CGRectMake(screenWidth - doubleHorizontalMargin - checkboxSide, bccCheckboxY, checkboxSide, checkboxSide);
            m_infoView.AddSubview(m_BCC);

            m_privacyStatement = new UILabel("privacy");
            m_privacyStatement.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
            m_privacyStatement.scale = 12.0f / 14.0f * scale;
            m_privacyStatement.alignCenter = true;
            m_privacyStatement.drawShadow = false;
            m_privacyStatement.textColor = Color.Grey;
            m_privacyStatement.text = "M";
            height = m_privacyStatement.TextHeight();
            m_privacyStatement.frame = Rect.CGRectMake(doubleHorizontalMargin, infoViewHeight * 4 / 5, screenWidth - doubleHorizontalMargin * 2, height);
            m_infoView.AddSubview(m_privacyStatement);

            // The privacy sheet is taller than the info panel: 3/4 of 960 is 720.
            int privacyViewHeight = screenHeight * 3 / 4;

            m_privacyView = new UIImageView(Rect.Zero, "privacyView");
            m_privacyView.frame = Rect.CGRectMake(0, 0, screenWidth, privacyViewHeight);
            // Not added to any view here; DisplayPrivacyStatement attaches it.
            m_privacyView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");

            m_privacyCorners = new UIImageView(Rect.Zero, "creditsView");
            m_privacyCorners.background = UIImageUtils.CreateUIImageFromFile("white");
            // The inset is screenWidth / 30 (21 for 640) on the left, right and bottom, with an
            // extra 1.5 * verticalSpacing on top: x 21, y 93, 598 wide, 720 - 72 - 21 - 21 = 606
            // tall.
            m_privacyCorners.frame =
                Rect.CGRectMake(screenWidth / 30, verticalSpacing * 1.5f + screenWidth / 30, screenWidth - 2 * screenWidth / 30,
                                privacyViewHeight - verticalSpacing * 1.5f - screenWidth / 30 - screenWidth / 30);
            m_privacyCorners.backgroundColor = Color.Black;
            m_privacyCorners.alpha = 0.15f;
            m_privacyView.AddSubview(m_privacyCorners);

            // The three notice paragraphs stack down the text area: each starts at y, then y
            // advances by that label's measured text height plus 20.
            float padding = 20.0f;
            float y = padding;
            {
                UILabel l;
                l = new UILabel(null);
                l.drawShadow = false;
                l.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
                l.scale = 12.0f / 14.0f;
                l.text = Loc.NSLocalizedString("PRIVACY_NOTICE_1", null);
                // Each label gets the full text-area height as its frame, and only its top edge
                // moves, so multi-line text has room to grow downward.
                l.frame = Rect.CGRectMake(10, y, m_privacyCorners.width - 20, m_privacyCorners.height);
                l.multiLine = true;
                m_privacyCorners.AddSubview(l);
                y += l.TextHeight() + padding;

                l = new UILabel(null);
                l.drawShadow = false;
                l.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
                l.scale = 12.0f / 14.0f;
                l.text = Loc.NSLocalizedString("PRIVACY_NOTICE_2", null);
                l.frame = Rect.CGRectMake(10, y, m_privacyCorners.width - 20, m_privacyCorners.height);
                l.multiLine = true;
                m_privacyCorners.AddSubview(l);
                y += l.TextHeight() + padding;

                l = new UILabel(null);
                l.drawShadow = false;
                l.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
                l.scale = 12.0f / 14.0f;
                l.text = Loc.NSLocalizedString("PRIVACY_NOTICE_3", null);
                l.frame = Rect.CGRectMake(10, y, m_privacyCorners.width - 20, m_privacyCorners.height);
                l.multiLine = true;
                m_privacyCorners.AddSubview(l);
                y += l.TextHeight() + padding;
            }
        }

        /// <summary>
        /// An empty email disables the checkbox and greys its label; otherwise the checkbox image
        /// follows m_settings.m_bcc. This runs again after every email edit and toggle.
        /// </summary>
        private void UpdateBCCCheckbox()
        {
            if (!String.IsNullOrEmpty(m_email.text))
            {
                m_BCCLabel.textColor = Color.Black;
                string imageName = m_settings.m_bcc ? "CheckboxOn" : "CheckboxOff";
                UIImage upImage = UIImageUtils.CreateUIImageFromFile(imageName);
                m_BCC.SetImage(upImage, UIControlState.UIControlStateNormal);
                m_BCC.enabled = true;
            }
            else
            {
                m_BCCLabel.textColor = Color.Grey;
                UIImage imageDisabled = UIImageUtils.CreateUIImageFromFile("CheckboxDisabled");
                // Only the disabled-state image is set on this branch; the enabled branch sets the
                // normal-state image again each time.
                m_BCC.SetImage(imageDisabled, UIControlState.UIControlStateDisabled);
                m_BCC.enabled = false;
            }
        }

        /// <summary>
        /// Drops the references to the info panel and its controls; it is called only from Dealloc,
        /// before base.Dealloc.
        /// </summary>
        private void ViewDidUnload()
        {
            m_infoView = null;

            m_name = null;
            m_email = null;
            m_BCC = null;
            m_BCCLabel = null;
            m_privacyStatement = null;
            m_privacyCorners = null;
        }

        public override void Dealloc()
        {
            this.ViewDidUnload();
            base.Dealloc();
        }

        public void SetDelegate(PlayerInfoViewControllerDelegate callback)
        {
            m_delegate = callback;
        }

        /// <summary>
        /// Resets m_slidingOut, puts the view one full height above the top, and animates y to 0
        /// over 0.3 seconds.
        /// </summary>
        public void SlideIn()
        {
            m_slidingOut = false;
            view.y = -view.frame.size.height;

            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(0.3f);

            if (m_parent != null)
            {
                // The parent is told when the slide-in finishes only if there is a parent.
                animation.SetAnimationDidStopSelector(m_parent.ViewControllerSlideInAnimationEnded);
            }

            animation.AddParameter(view, AnimatedParam.Y, 0);
            animation.CommitAnimations();

            // Gives the name field focus as soon as the panel appears.
            m_name.BecomeFirstResponder();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PlayerInfoButton], SoundInfo.SoundInfos[(int)SoundId.PlayerInfoButton].volume,
                                  Vec2.Zero, m_audio);
        }

        /// <summary>
        /// Stores both field texts, even while the email field is hidden, then saves the whole
        /// settings object.
        /// </summary>
        private void SaveSettings()
        {
            m_settings.SetName(m_name.text, m_email.text);
            SettingsUtils.Save(m_settings);
        }

        /// <summary>
        /// Saves first, so the settings hold whatever the fields contain at this moment; later
        /// keyboard callbacks change only the fields until the next save.
        /// </summary>
        public void SlideOut()
        {
            // Slide out animated
            m_slidingOut = true;

            this.SaveSettings();

            m_email.ResignFirstResponder();
            m_name.ResignFirstResponder();

            UIAnimation animation = new UIAnimation();
            animation.SetAnimationDuration(0.3f);
            // SlideOutAnimationEnded runs when the 0.3-second move to y = -height completes.
            animation.SetAnimationDidStopSelector(this.SlideOutAnimationEnded);
            animation.AddParameter(view, AnimatedParam.Y, -view.frame.size.height);
            animation.CommitAnimations();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.PlayerInfoButton], SoundInfo.SoundInfos[(int)SoundId.PlayerInfoButton].volume,
                                  Vec2.Zero, m_audio);
        }

        /// <summary>
        /// Notifies the delegate before detaching the view, then raises ViewDidDisappear by hand,
        /// since nothing else does it here.
        /// </summary>
        public void SlideOutAnimationEnded(object context)
        {
            if (m_delegate != null)
            {
                m_delegate.PlayerInfoDismissed();
            }

            view.RemoveFromSuperview();
            this.ViewDidDisappear(false); // Out of convenience
        }

        /// <summary>
        /// Keyboard completion callback: a non-null result becomes the name, and null puts back the
        /// text saved when the keyboard opened.
        /// </summary>
        private void OnEnteredName(IAsyncResult result)
        {
            string userString = LanvaNor.InputHelpers.HideKeyboard(result);

            if (userString != null)
            {
                m_name.text = userString;
            }
            else
            {
                m_name.text = m_savedName;
            }
        }

        /// <summary>
        /// Live-update callback while typing; a null string leaves the field unchanged.
        /// </summary>
        private void OnChangedName(string userString)
        {
            if (userString != null)
            {
                m_name.text = userString;
            }
        }

        private void OnEnteredEmail(IAsyncResult result)
        {
            string userString = LanvaNor.InputHelpers.HideKeyboard(result);

            if (userString != null)
            {
                m_email.text = userString;
            }
            else
            {
                m_email.text = m_savedEmail;
            }

            // Refreshes the checkbox, because it depends on whether the email is now empty.
            this.UpdateBCCCheckbox();

            // Display invalid email message after updates are finished
            if (!string.IsNullOrEmpty(m_email.text) && !m_slidingOut && !ServerUtils.IsEmailValid(m_email.text))
            {
                // Reached only for a non-empty, invalid address while not sliding out; an empty
                // address is accepted and just leaves the checkbox disabled.
                this.ShowInvalidEmailMessage();
            }
        }

        private void OnChangedEmail(string userString)
        {
            if (userString != null)
            {
                m_email.text = userString;
            }
        }

        private void ShowInvalidEmailMessage()
        {
            string message = Loc.NSLocalizedString("Oops, that looks like an invalid email address.", "Invalid email address alert box message.");
            string title = Loc.NSLocalizedString("Invalid email", "Invalid email alert box title.");
            string cancel = Loc.NSLocalizedString("OK", "OK");

            // An alert with just the OK button and no delegate, so closing it triggers nothing
            // else here.
            UIAlertView alertView = new UIAlertView(title, message, null, cancel, null);
            alertView.Show();
        }

        /// <summary>
        /// Flips the flag in memory only; it is written out by the next SaveSettings call.
        /// </summary>
        private void BCCToggled()
        {
            m_settings.m_bcc = !m_settings.m_bcc;
            this.UpdateBCCCheckbox();

            AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.BCCToggled], SoundInfo.SoundInfos[(int)SoundId.BCCToggled].volume, Vec2.Zero,
                                  m_audio);
        }

        /// <summary>
        /// On iPad the sheet is inserted relative to the info panel at y 0 and slides down to the
        /// panel's height, ending below it. On other devices the sheet starts one screen width to
        /// the right, and both views slide left by one screen width, so the sheet replaces the
        /// panel.
        /// </summary>
        private void DisplayPrivacyStatement()
        {
            if (DeviceParams.IsiPad)
            {
                view.InsertSubview(m_privacyView, m_infoView);

                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.3f);
                animation.AddParameter(m_privacyView, AnimatedParam.Y, m_infoView.height);
                animation.CommitAnimations();
            }
            else
            {
                view.AddSubview(m_privacyView);
                float screenWidth = DeviceParams.ScreenWidth;
                m_privacyView.x = screenWidth;

                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.3f);
                animation.AddParameter(m_infoView, AnimatedParam.X, -screenWidth);
                animation.AddParameter(m_privacyView, AnimatedParam.X, 0);
                animation.CommitAnimations();
            }
        }

        /// <summary>
        /// Reverses DisplayPrivacyStatement's motion without detaching m_privacyView, so its
        /// superview stays set afterwards.
        /// </summary>
        private void DismissPrivacyStatement()
        {
            if (DeviceParams.IsiPad)
            {
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.3f);
                animation.AddParameter(m_privacyView, AnimatedParam.Y, 0);
                animation.CommitAnimations();
            }
            else
            {
                UIAnimation animation = new UIAnimation();
                animation.SetAnimationDuration(0.3f);
                animation.AddParameter(m_infoView, AnimatedParam.X, 0);
                animation.AddParameter(m_privacyView, AnimatedParam.X, DeviceParams.ScreenWidth);
                animation.CommitAnimations();
            }
        }

        /// <summary>
        /// Picks the control that TouchEnded will act on. The privacy label takes priority and is
        /// highlighted white while pressed; if a point hits both fields, the email field wins
        /// because it is checked last.
        /// </summary>
        public void TouchBegan(SingleTouchEvent touchEvent)
        {
            if (m_privacyStatement.HitTest(touchEvent.m_pos) != null)
            {
                UIView.touchTarget = m_privacyStatement;
                m_privacyStatement.textColor = Color.White;
                return;
            }

            if (m_name.HitTest(touchEvent.m_pos) != null)
            {
                UIView.touchTarget = m_name;
            }

            if (m_email.HitTest(touchEvent.m_pos) != null)
            {
                UIView.touchTarget = m_email;
            }
        }

        /// <summary>
        /// Only the privacy label reacts to drags: white while the finger stays over it, grey once
        /// it leaves.
        /// </summary>
        public void TouchMoved(SingleTouchEvent touchEvent)
        {
            if (UIView.touchTarget == m_privacyStatement)
            {
                UIView view = m_privacyStatement.HitTest(touchEvent.m_pos);
                bool enable = (view != null);
                m_privacyStatement.textColor = enable ? Color.White : Color.Grey;
            }
        }

        /// <summary>
        /// Handled in priority order: privacy label, name field, email field, checkbox, privacy
        /// sheet, and finally a tap outside the info panel, which asks the parent to dismiss. A
        /// field or label acts only if the touch both began and ended on it.
        /// </summary>
        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            if (UIView.touchTarget == m_privacyStatement)
            {
                UIView.touchTarget = null;
                m_privacyStatement.textColor = Color.Grey;
                if (m_privacyStatement.HitTest(touchEvent.m_pos) != null)
                {
                    this.DisplayPrivacyStatement();
                    return;
                }
            }

            if (UIView.touchTarget == m_name)
            {
                UIView.touchTarget = null;
                if (m_name.HitTest(touchEvent.m_pos) != null)
                {
                    // Saves the current text so that a cancelled keyboard (null result) restores
                    // it in OnEnteredName.
                    m_savedName = m_name.text;
                    LanvaNor.InputHelpers.ShowKeyboard(LanvaNor.InputHelpers.KeyboardType.Default, "Name", "Enter your name", m_name.text, this.OnEnteredName,
                                     null, this.OnChangedName);
                    return;
                }
            }

            if (UIView.touchTarget == m_email)
            {
                UIView.touchTarget = null;
                if (m_email.HitTest(touchEvent.m_pos) != null)
                {
                    m_savedEmail = m_email.text;
                    LanvaNor.InputHelpers.ShowKeyboard(LanvaNor.InputHelpers.KeyboardType.Email, "Email", "Enter your email address", m_email.text, this.OnEnteredEmail, null,
                                     this.OnChangedEmail);
                    return;
                }
            }

            // The checkbox needs no touch-began target; a release over it is enough to toggle.
            if (m_BCC.HitTest(touchEvent.m_pos) != null)
            {
                this.BCCToggled();
                return;
            }

            // Only when the sheet is attached does a tap on it close it.
            if (m_privacyView.superview != null && m_privacyView.HitTest(touchEvent.m_pos) != null)
            {
                this.DismissPrivacyStatement();
                return;
            }

            if (m_infoView.HitTest(touchEvent.m_pos) == null)
            {
                if (m_parent != null)
                {
                    m_parent.Dismiss();
                }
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

        /// <summary>
        /// With both a parent and a delegate, both happen: the parent dismisses, and SlideOut saves
        /// and animates away.
        /// </summary>
        public void BackButton()
        {
            if (m_parent != null)
            {
                m_parent.Dismiss();
            }

            if (m_delegate != null)
            {
                this.SlideOut();
            }
        }
    }
}

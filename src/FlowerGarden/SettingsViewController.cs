/*
 * Builds a settings panel over the top half of the screen and keeps its controls in step with a
 * shared Settings object. The constructor stores its collaborators, then creates the views and
 * loads the current values into them. There are a volume slider, bird and note buttons for the
 * background music mode, and checkboxes for local notifications and vacation mode. Touches arrive
 * through ITouchHandler rather than through the controls: TouchBegan grabs the slider handle,
 * TouchMoved drags it and applies the volume live, and TouchEnded hit-tests the buttons. SlideIn
 * and SlideOut animate the panel vertically, and SlideOut writes the volume back and saves the
 * settings.
 */
using System;
using UnityEngine;
using LanvaNor;

namespace FlowerGarden {
	public class SettingsViewController : UIViewController, ITouchHandler {
		/// <summary>
		/// The fields must be assigned before ViewDidLoad runs, because it reads m_settings and
		/// builds every view. As a result, the panel is fully built and shows the stored values as
		/// soon as the constructor returns.
		/// </summary>
		public SettingsViewController(Settings settings, AudioSystem audio, Resources resources, MenuViewController parent, RootViewController rootController) {
			m_settings = settings;
			m_audio = audio;
			m_resources = resources;
			m_parent = parent;
			m_root = rootController;

			ViewDidLoad();
		}
		
		void ViewDidLoad() {
			// InitUIKit must come first, because every control written below is null until it
			// runs. That includes m_backgroundMode, which is created last in InitUIKit and gets
			// its index here from the saved mode; a stored mode value of 1 selects the note
			// button.
			InitUIKit();			
			m_volume.value = m_settings.m_volume;
			m_backgroundMode.selectedSegmentIndex = (int)m_settings.m_backgroundMusicMode;
			UpdateBackgroundModeButtons();
			m_vacationModeLabel1.text = Loc.NSLocalizedString("Vacation mode:", "Label string in the Settings View where the user can click a check box and indicate if they want to enter or exit vaction mode.");
			m_vacationModeLabel2.text = Loc.NSLocalizedString("Pots won't dry out while in vacation mode.", "Label string adjacent to the vacation mode check box, indicating that pots will not dry out while in that mode.");
			// The notifications label held a single character while InitUIKit measured it to place
			// the checkbox. The real localized text replaces it here, after the layout is done.
			m_notificationsLabel1.text = Loc.NSLocalizedString("Notify me when pots need water:", "Label string in the Settings View where the user can click a check box and indicate if they want the app to notify them when pots need water.");
			UpdateVacationModeCheckbox();
			UpdateLocalNotificationsCheckbox();
		}

		void UpdateBackgroundModeButtons() {
			// Whichever of segment 0 (bird) or 1 (note) is selected turns white on both its button
			// and its icon; the other turns grey at 0.75. Any other index leaves both grey.
			int i = m_backgroundMode.selectedSegmentIndex;
			Color active = Color.White;
			Color inactive = new Color(0.75f, 0.75f, 0.75f);

			m_birdButton.backgroundColor = (i == 0) ? active : inactive;
			m_noteButton.backgroundColor = (i == 1) ? active : inactive;

			active = new Color(1f, 1f, 1f, 1f);
			inactive = new Color(0.75f, 0.75f, 0.75f, 1f);

			m_bird.backgroundColor = (i == 0) ? active : inactive;
			m_note.backgroundColor = (i == 1) ? active : inactive;
		}

		void UpdateVacationModeCheckbox()
		{
			// The checkbox state is shown only by swapping the button's normal-state image. This
			// runs once at load and again after each toggle, so the image always follows
			// m_settings.m_vacationMode.
			string name = (m_settings.m_vacationMode) ? "CheckboxOn" : "CheckboxOff";
			UIImage image = UIImageUtils.CreateUIImageFromFile(name);
			m_vacationMode.SetImage(image, UIControlState.UIControlStateNormal);
		}

		void UpdateLocalNotificationsCheckbox()
		{
			// This works like the vacation checkbox, but it also resets the label colour to black
			// and re-enables the button every time it runs.
			m_notificationsLabel1.textColor = Color.Black;
			string name = (m_settings.m_localNotifications) ? "CheckboxOn" : "CheckboxOff";
			UIImage image = UIImageUtils.CreateUIImageFromFile(name);
			m_localNotifications.SetImage(image, UIControlState.UIControlStateNormal);
			m_localNotifications.enabled = true;
		}

		void InitUIKit() {
			// Every size here is a fraction of the screen, with the panel using the top half (h2).
			// Taking a 480x800 screen: h2 = 400, the side margin kIconLeftX = 48, and the rows sit
			// at h2/5 = 80 (music buttons), 160 (volume), 240 (notifications) and 320 (vacation).
			// All values are ints, so each division truncates.
			int w = DeviceParams.ScreenWidth;
			int h = DeviceParams.ScreenHeight;
			int h2 = h / 2;
			int kIconLeftX = w / 10;
			// The checkbox side is the smaller of a tenth of the panel height and the side margin.
			// For 480x800 that is min(40, 48) = 40.
			int kButtonSide = Math.Min(h2 / 10, kIconLeftX);

			// ScreenScaleMin / 1.5 is passed through Clamp.Do with bounds 1 and 2 and then
			// multiplied by 0.8. The first label and the notifications label use 6/7 of the
			// result, and the smaller grey line uses 5/7.
			float labelScaleX = Clamp.Do(1.0f, 2.0f, DeviceParams.ScreenScaleMin / 1.5f) * 0.8f;

			m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
			m_backgroundView.frame = Rect.CGRectMake(0, 0, w, h2);
			m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
			view.AddSubview(m_backgroundView);
			// The view's frame is given the panel's frame, so SlideIn and SlideOut can move it by
			// exactly the panel height.
			view.frame = m_backgroundView.frame;
			
			m_notificationsLabel1 = new UILabel("notifLabel1");
			m_notificationsLabel1.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
			m_notificationsLabel1.scale = 6.0f / 7.0f * labelScaleX;
			m_notificationsLabel1.drawShadow = false;
			// A one-character text makes TextHeight below return the height of a single line. That
			// height is used to centre the checkbox on the first line of the label.
			m_notificationsLabel1.text = "M";
			m_notificationsLabel1.multiLine = true;
			// The width subtracts both margins and the checkbox side, so the wrapped text stops
			// before the checkbox. For 480 wide that is 480 - 96 - 40 = 344.
			m_notificationsLabel1.frame = Rect.CGRectMake(kIconLeftX, h2 * 3 / 5, w - kIconLeftX * 2 - kButtonSide, h2);
			m_backgroundView.AddSubview(m_notificationsLabel1);

			m_localNotifications = new UIButton(Rect.Zero, "notifCheckbox");
			float notifLabelHeight = m_notificationsLabel1.TextHeight();
			// This centres the checkbox on the label's first line. If TextHeight is 20, then y =
			// 240 - (40 - 20) * 0.5 = 230.
			float notifButtonY = h2 * 3 / 5 - ((kButtonSide - notifLabelHeight) * 0.5f);	// yOffset
			m_localNotifications.frame = Rect.CGRectMake(w - kIconLeftX - kButtonSide, notifButtonY, kButtonSide, kButtonSide);
			m_backgroundView.AddSubview(m_localNotifications);
			
			m_vacationModeLabel1 = new UILabel("vacationLabel1");
			m_vacationModeLabel1.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
			m_vacationModeLabel1.scale = 6.0f / 7.0f * labelScaleX;
			m_vacationModeLabel1.drawShadow = false;
			m_vacationModeLabel1.text = Loc.NSLocalizedString("Vacation mode:", null);
			m_vacationModeLabel1.frame = Rect.CGRectMake(kIconLeftX, h2 * 4 / 5, w - kIconLeftX * 2, h2);
			m_backgroundView.AddSubview(m_vacationModeLabel1);	
						
			m_vacationModeLabel2 = new UILabel("vacationLabel2");
			m_vacationModeLabel2.font = LanvaNor.Renderer.Instance.LoadFont("droid14");
			m_vacationModeLabel2.scale = 5.0f / 7.0f * labelScaleX;
			m_vacationModeLabel2.drawShadow = false;
			m_vacationModeLabel2.textColor = new Color(0.25f, 0.25f, 0.25f); 			
			m_vacationModeLabel2.multiLine = true;
			float label1Height = m_vacationModeLabel1.TextHeight();
			// The grey explanation line starts directly under the one-line height of the first
			// vacation label.
			float vacationLabel2Y = (h2 * 4 / 5) + label1Height;	// yOffset
			m_vacationModeLabel2.frame = Rect.CGRectMake(kIconLeftX, vacationLabel2Y, w - kIconLeftX * 2, h2);
			m_backgroundView.AddSubview(m_vacationModeLabel2);
			
			m_vacationMode = new UIButton(Rect.Zero, "vacationCheckbox");
			// This uses the same centring as the notifications checkbox, measured against the
			// first vacation label's height.
			float vacationButtonY = h2 * 4 / 5 - ((kButtonSide - label1Height) * 0.5f);	// yOffset
			m_vacationMode.frame = Rect.CGRectMake(w - kIconLeftX - kButtonSide, vacationButtonY, kButtonSide, kButtonSide);
			m_backgroundView.AddSubview(m_vacationMode);
			
			// background mode
			// bird button
			m_birdButton = new UIButton(Rect.Zero, "birdButton");
			m_birdButton.background = UIImageUtils.CreateUIImageFromFile("AlertButton");
			// The two buttons are each w/2 - 1.5 margins wide. For 480 wide: width 168, bird at x
			// = 48, note at x = 264, so the gap between them is 48 and the note's right edge is at
			// 432 = w - 48.
			m_birdButton.frame = Rect.CGRectMake(kIconLeftX, h2 / 5, w / 2 - kIconLeftX * 3 / 2, h2 / 10);
			m_backgroundView.AddSubview(m_birdButton);

			// bird icon
			int kIconDim = h2 / 14;
			m_bird = new UIImageView(Rect.Zero, "birdImage");
			m_bird.background = UIImageUtils.CreateUIImageFromFile("IconBird");
			// The icon's frame is relative to its button, because it is a subview. With kIconDim =
			// 400 / 14 = 28, x = 168 / 2 - 14 = 70 and y = (40 - 28) / 2 = 6, which centres the
			// icon in the button.
			m_bird.frame = Rect.CGRectMake((m_birdButton.frame.Width / 2f) - (kIconDim / 2), (h2 / 10 - kIconDim) / 2, kIconDim, kIconDim);
			m_birdButton.AddSubview(m_bird);

			// notes button
			m_noteButton = new UIButton(Rect.Zero, "noteButton");
			m_noteButton.background = UIImageUtils.CreateUIImageFromFile("AlertButton");
			m_noteButton.frame = Rect.CGRectMake(w / 2 + kIconLeftX / 2, h2 / 5, w / 2 - kIconLeftX * 3 / 2, h2 / 10);
			m_backgroundView.AddSubview(m_noteButton);

			// note icon
			m_note = new UIImageView(Rect.Zero, "noteImage");
			m_note.background = UIImageUtils.CreateUIImageFromFile("IconNote");
			m_note.frame = Rect.CGRectMake((m_noteButton.frame.Width / 2f) - (kIconDim / 2), (h2 / 10 - kIconDim) / 2, kIconDim, kIconDim);
			m_noteButton.AddSubview(m_note);

			// volume
			m_volume = new UISlider("volumeSlider");
			m_volume.frame = Rect.CGRectMake(kIconLeftX, h2 * 2 / 5, w - kIconLeftX * 2, h2 / 10);
			m_volume.imageMin = UIImageUtils.CreateUIImageFromFile("VolumeLow");
			m_volume.imageMax = UIImageUtils.CreateUIImageFromFile("VolumeHigh");
			m_volume.strip = UIImageUtils.CreateUIImageFromFile("SliderStrip");
			m_volume.handle = UIImageUtils.CreateUIImageFromFile("PotEmpty");
			m_backgroundView.AddSubview(m_volume);

			// The segmented control is never added to a view. It only holds the selected index,
			// which UpdateBackgroundModeButtons reads and BackgroundMusicModeChanged writes.
			m_backgroundMode = new UISegmentedControl();
		}
		
		void ViewDidUnload() {
			// This drops the references to the panel and its controls. Dealloc calls it before
			// base.Dealloc.
			m_backgroundView = null;
			m_birdButton = null;
			m_noteButton = null;
			m_vacationMode = null;
			m_vacationModeLabel1 = null;
			m_vacationModeLabel2 = null;
			m_localNotifications = null;
			m_notificationsLabel1 = null;
			m_volume = null;
			m_backgroundMode = null;
		}

		public override void Dealloc() {
			ViewDidUnload();
			base.Dealloc();
		}

		public void SlideIn()
		{
			// The panel starts one panel-height above the screen and is animated down to y = 0
			// over 0.3 seconds. When the animation stops, the parent's
			// ViewControllerSlideInAnimationEnded is called.
			view.y = -view.frame.size.height;
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.3f);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(m_parent.ViewControllerSlideInAnimationEnded));
			animation.AddParameter(view, AnimatedParam.Y, 0f);
			animation.CommitAnimations();
			AudioSystemUtils.Play(m_resources.m_sounds[8], SoundInfo.SoundInfos[8].volume, Vec2.Zero, m_audio);
		}

		public void SlideOut()
		{
			// VolumeChanged only changes live audio, so the slider value reaches the settings
			// here, and the settings are saved before the panel leaves. Toggle and music-mode
			// changes made while the panel was open are already in m_settings and go out in the
			// same save.
			m_settings.m_volume = m_volume.value;
			SettingsUtils.Save(m_settings);
			
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.3f);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));
			// The panel animates back up by its own height. SlideOutAnimationEnded then detaches
			// it and reports that it has disappeared.
			animation.AddParameter(view, AnimatedParam.Y, -view.frame.size.height);
			animation.CommitAnimations();
			AudioSystemUtils.Play(m_resources.m_sounds[8], SoundInfo.SoundInfos[8].volume, Vec2.Zero, m_audio);
		}

		public void SlideOutAnimationEnded(object context)
		{
			view.RemoveFromSuperview();
			ViewDidDisappear(false);
		}

		void VacationModeToggled() {			
			m_settings.m_vacationMode = !m_settings.m_vacationMode;
			UpdateVacationModeCheckbox();
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audio);
		}

		void LocalNotificationsToggled () {			
			m_settings.m_localNotifications = !m_settings.m_localNotifications;
			UpdateLocalNotificationsCheckbox();
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audio);
		}

		void BackgroundMusicModeChanged(int buttonIndex) {
			// If the touched button is already selected, nothing changes, and the ambient track is
			// not restarted.
			if (buttonIndex == m_backgroundMode.selectedSegmentIndex) return;
			// The button index is used directly as the enum value: 0 comes from the bird button
			// and 1 from the note button in TouchEnded.
			BackgroundMusicMode backgroundMusicMode = (BackgroundMusicMode)buttonIndex;
			m_settings.m_backgroundMusicMode = backgroundMusicMode;
			m_resources.m_ambientSound.PlayTrack(m_settings.m_backgroundMusicMode);
			m_backgroundMode.selectedSegmentIndex = buttonIndex;
			UpdateBackgroundModeButtons();
		}

		void VolumeChanged() {
			// This runs on every drag step, so the volume is heard while dragging.
			// m_settings.m_volume is written only in SlideOut.
			Sound.s_masterVolume = m_volume.value;
			m_audio.volumeFactor = m_volume.value;
			m_resources.m_ambientSound.SetVolume(1.0f);
		}

		void VolumeReleased() {
			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.IconClick], SoundInfo.SoundInfos[(int)SoundId.IconClick].volume, Vec2.Zero, m_audio);
		}
		

		// ITouchHandler

		public void TouchBegan(SingleTouchEvent touchEvent) {
			// Only a touch that starts on the slider's handle rectangle begins a drag. A touch on
			// the rest of the strip does nothing here.
			if (m_volume.HandleRect().Contains(touchEvent.m_pos)) {
				// touchTarget set means capture subsequent TouchMoved and TouchEnded events
				UIView.touchTarget = m_volume;
			}
		}

		public void TouchMoved(SingleTouchEvent touchEvent) {
			if (UIView.touchTarget == m_volume) {
				// DragHandle moves the slider value first, so VolumeChanged reads the updated
				// value.
				m_volume.DragHandle(touchEvent);
				VolumeChanged();
			}
		}

		public void TouchEnded(SingleTouchEvent touchEvent) {
			// This ends a slider drag with a click sound and clears the capture, so later touches
			// are no longer routed to the slider.
			if (UIView.touchTarget == m_volume) {
				VolumeReleased();
				UIView.touchTarget = null;
			}

			// The buttons are subviews of the background, so they are tested before it. Only a
			// touch that misses the whole panel dismisses it; a touch inside the panel that hits
			// no control does nothing.
			if (m_birdButton.HitTest(touchEvent.m_pos) != null) {
				BackgroundMusicModeChanged(0);
				return;
			}
			else if (m_noteButton.HitTest(touchEvent.m_pos) != null) {
				BackgroundMusicModeChanged(1);
				return;
			}
			else if (m_localNotifications.HitTest(touchEvent.m_pos) != null) {
				LocalNotificationsToggled();
				return;
			}
			else if(m_vacationMode.HitTest(touchEvent.m_pos) != null) {
				VacationModeToggled();
				return;
			}
			else if (m_backgroundView.HitTest(touchEvent.m_pos) == null) {
				m_parent.Dismiss();
				return;
			}
		}

		public void TouchCancelled(SingleTouchEvent touchEvent) {}

		public void TwoTouchBegan(TwoTouchEvent touchEvent) {}

		public void TwoTouchMoved(TwoTouchEvent touchEvent) {}

		public void TwoTouchEnded(TwoTouchEvent touchEvent) {}
		
		public void Shake(float timestamp) {}

		public void BackButton() {
			// Dismissal goes through the parent menu, and nothing happens when there is no parent.
			if (m_parent != null) {
				m_parent.Dismiss();
			}
		}

		Settings m_settings;
		AudioSystem m_audio;
		Resources m_resources;
		MenuViewController m_parent;
		RootViewController m_root = null;

		UIButton m_vacationMode;
		UILabel m_vacationModeLabel1;
		UILabel m_vacationModeLabel2;
		UIButton m_localNotifications;
		UILabel m_notificationsLabel1;
		UISlider m_volume;
		UISegmentedControl m_backgroundMode;
		UIImageView m_backgroundView;
		UIButton m_birdButton;
		UIButton m_noteButton;
		UIImageView m_bird;
		UIImageView m_note;
	}
}

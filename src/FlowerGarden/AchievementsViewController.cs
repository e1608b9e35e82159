/*
 * Shows the achievements list as a panel that slides down from above the screen, filled as a table
 * from the shared achievement processor. The constructor builds every view in InitUIKit, syncs
 * with Game Center, and sets the title, header and icons. SlideIn refreshes the header and
 * animates the panel in, and the labels and table fade in once the slide ends. SlideOut reverses
 * this in two steps, fading the content and then sliding the panel up, and finally removes the
 * view. Table rows map to achievements through AchievementsStateUtils, so hidden incomplete
 * entries never appear.
 */
using System;
using LanvaNor;

namespace FlowerGarden
{
	public class AchievementsViewController : UIViewController, ITouchHandler, UITableViewDelegate
	{
		private Resources m_resources;
		private MenuViewController m_parent;
		private AppData m_appData;
		private UIViewController m_root;
		private UIImageView m_backgroundView;
		private UIImageView m_achievementsBackground;
		private UITableView m_tableView;
		private UIView m_headerView;
		private UILabel m_achievementsLabel;
		private UILabel m_headerSubtitleLabel;
		private UIImage m_achievementIcon;
		private UIImage m_achievementIncomplete;
		/// <summary>
		/// The parent receives slide-in completion and Dismiss calls. appData supplies the
		/// achievement processor, game state, Game Center and audio system.
		/// </summary>
		public AchievementsViewController(Resources resources, AppData appData, MenuViewController parent, UIViewController root)
		{
			m_resources = resources;
			m_parent = parent;
			m_appData = appData;
			m_root = root;
			ViewDidLoad ();
		}
		private void ViewDidLoad()
		{
			// InitUIKit must run first, because the lines below set images, text and the header on
			// views it creates.
			InitUIKit();
			
			AchievementProcessorUtils.SyncAchievementsAndScoresWithGameCenter(
				ref m_appData.m_achievementProcessor,
				m_appData.m_gameState,
				m_appData.m_gameCenter );
			
			if ( DeviceParams.IsiPad ) {
			}
			m_achievementsBackground.image = UIImageUtils.CreateUIImageFromFile("white");
			m_achievementsLabel.text = Loc.NSLocalizedString("Achievements", "Achievements");
			
			// The header frame was sized from the "M" placeholder height before the real title
			// replaced it.
			m_tableView.tableHeaderView = m_headerView;
			
			m_achievementIcon = UIImageUtils.CreateUIImageFromFile("AchievementIcon");
			m_achievementIncomplete = UIImageUtils.CreateUIImageFromFile("AchievementIncomplete");
		}
		// Loads all views programmatically (without a xib).
		private void InitUIKit()
		{
			// Layout uses 5% margins. On a 1024 by 768 screen, the table starts at y 38, the side
			// margin is 51, and the white box is 1024 - 102 = 922 wide.
			int ipadScreenWidth = DeviceParams.ScreenWidth;
			int ipadScreenHeight = DeviceParams.ScreenHeight;

			int ipadBackgroundY = (int) (ipadScreenHeight * 0.05);
			int ipadBackgroundHMargin = (int) (ipadScreenWidth * 0.05);
			
			int m_achievementsBackgroundWidth = ipadScreenWidth - ipadBackgroundHMargin * 2;
			
			//
			// Make background view.
			//

			m_backgroundView = new UIImageView(Rect.Zero, "backgroundView");
			// The background covers the screen minus the tab bar, and the controller's view takes
			// the same frame. Every other view is added under the background, so animating its Y
			// moves the whole panel.
			m_backgroundView.frame = Rect.CGRectMake(0,0,ipadScreenWidth,ipadScreenHeight - DeviceParams.UITabHeight);
			
			m_backgroundView.image = UIImageUtils.CreateUIImageFromFile("BouquetTagBackground");
			view.AddSubview(m_backgroundView);
			
			view.frame = m_backgroundView.frame;
			
			//
			// Achievements background is the white box.
			//
			m_achievementsBackground = new UIImageView(Rect.Zero, "achievementsBackground");
			m_achievementsBackground.frame = Rect.CGRectMake(ipadBackgroundHMargin, 0,
					m_achievementsBackgroundWidth, ipadScreenHeight);
			m_backgroundView.AddSubview(m_achievementsBackground);
			
			//
			// Table view holds all the achievements data.
			//
			m_tableView = new UITableView("tableView", this);
			// The table starts below the top margin and ends at the tab bar, so its height is the
			// screen height minus the tab height minus that margin.
			m_tableView.frame = Rect.CGRectMake(ipadBackgroundHMargin , ipadBackgroundY,
					m_achievementsBackgroundWidth, ipadScreenHeight - DeviceParams.UITabHeight - ipadBackgroundY);
			m_tableView.rowHeight = 70;
			m_backgroundView.AddSubview(m_tableView);
			
			//
			// Header view holds data that goes at the top of table view.
			//
			m_headerView = new UIView("headerView");
			
			// The Header title.
			m_achievementsLabel = new UILabel("headerTitleLabel");
			m_achievementsLabel.font = Renderer.Instance.LoadFont("droid20bold");
			m_achievementsLabel.scale = 0.8f;
			m_achievementsLabel.drawShadow = false;
			// Use M to get the height to size the UILabel correctly.
			m_achievementsLabel.text = "M";
			m_achievementsLabel.frame = Rect.CGRectMake(
					0, ipadBackgroundHMargin,
					m_achievementsBackgroundWidth, ipadScreenHeight);
			m_achievementsLabel.alignCenter = true;
			m_headerView.AddSubview(m_achievementsLabel);
			
			// The header subtitle.
			m_headerSubtitleLabel = new UILabel("headerSubtitleLabel");
			m_headerSubtitleLabel.font = Renderer.Instance.LoadFont("droid14");
			m_headerSubtitleLabel.scale = 0.78571427f;
			m_headerSubtitleLabel.drawShadow = false;
			// Use M to get the height to size the UILabel correctly.
			m_headerSubtitleLabel.text = "M";
			m_headerSubtitleLabel.alignCenter = true;
			m_headerSubtitleLabel.textColor = Color.DarkGrey;
			// The subtitle sits one title text height below the top margin. The header frame set
			// next is both text heights plus a margin above and below, measured while both labels
			// hold the placeholder.
			m_headerSubtitleLabel.frame = Rect.CGRectMake(
					0, ipadBackgroundHMargin + m_achievementsLabel.TextHeight(),
					m_achievementsBackgroundWidth, ipadScreenHeight );
			m_headerView.AddSubview(m_headerSubtitleLabel);
			
			//
			// Vertically space all the labels correctly.
			//
			m_headerView.frame = Rect.CGRectMake( 0, 0,
					m_achievementsBackgroundWidth,
					m_headerSubtitleLabel.TextHeight() + m_achievementsLabel.TextHeight() +
						ipadBackgroundHMargin * 2 );
		}
		/// <summary>
		/// Called from Dealloc before the base class runs, and drops the references to every view
		/// and image this controller built.
		/// </summary>
		private void ViewDidUnload()
		{
			m_backgroundView = null;
			m_achievementsBackground = null;
			m_tableView = null;
			m_headerView = null;
			m_achievementsLabel = null;
			m_headerSubtitleLabel = null;
			m_achievementIcon = null;
			m_achievementIncomplete = null;
		}
		public override void Dealloc()
		{
			ViewDidUnload();
			base.Dealloc();
		}
		private void UpdateHeader()
		{
			string desc = Loc.NSLocalizedString("{0} of {1} Achievements ({2} points)",
						"String indicating overall achievement progress.");
			// The placeholders are the completed count, the visible count and the completed
			// points. A completed hidden entry counts as both completed and visible, so the first
			// number never exceeds the second.
			m_headerSubtitleLabel.text = string.Format(desc,
				AchievementsStateUtils.GetCompletedCount(
					m_appData.m_achievementProcessor.m_state, m_appData.m_achievementProcessor.m_table),
				AchievementsStateUtils.GetVisibleCount(
					m_appData.m_achievementProcessor.m_state, m_appData.m_achievementProcessor.m_table),
				AchievementsStateUtils.GetCompletedPointCount(
					m_appData.m_achievementProcessor.m_state, m_appData.m_achievementProcessor.m_table) );
		}
		public void SlideIn()
		{
			UpdateHeader();
			// The content starts transparent, and the panel starts one full height above its
			// resting place at y 0. The fade-in waits for SlideInAnimationEnded.
			SetTableAlpha(0);
			m_backgroundView.y = -m_backgroundView.frame.size.height;
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(FGParams.SlideInOutDuration);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideInAnimationEnded));
			animation.AddParameter(m_backgroundView, AnimatedParam.Y, 0f);
			animation.CommitAnimations();
			// Play a swoosh.
			AudioSystemUtils.Play(
				m_resources.m_sounds[(int) SoundId.Swoosh],
				SoundInfo.SoundInfos[(int) SoundId.Swoosh].volume,
				Vec2.Zero,
				m_appData.m_audioSystem );
			UpdateGameCenterUI();
		}
		private void SlideInAnimationEnded(object context)
		{
			// Runs when the slide-in stops, and notifies the parent before the content fades in.
			m_parent.ViewControllerSlideInAnimationEnded(context);
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.3f);
			animation.AddParameter(m_achievementsLabel, AnimatedParam.Alpha, 1);
			animation.AddParameter(m_headerSubtitleLabel, AnimatedParam.Alpha, 1);
			animation.AddParameter(m_tableView, AnimatedParam.Alpha, 1);
			animation.CommitAnimations();
		}
		private void SetTableAlpha(float alpha)
		{
			m_achievementsLabel.alpha = alpha;
			m_headerSubtitleLabel.alpha = alpha;
			m_tableView.alpha = alpha;
		}
		private void UpdateGameCenterUI()
		{
		}
		public void SlideOut()
		{
			// The fade takes 0.1 seconds. FadeOutAnimationEnded then slides the panel up in 0.2
			// seconds with a swoosh, and SlideOutAnimationEnded removes the view, so the panel
			// stays in the hierarchy until both animations end.
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.1f);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(FadeOutAnimationEnded));
			animation.AddParameter(m_achievementsLabel, AnimatedParam.Alpha, 0);
			animation.AddParameter(m_headerSubtitleLabel, AnimatedParam.Alpha, 0);
			animation.AddParameter(m_tableView, AnimatedParam.Alpha, 0);
			animation.CommitAnimations();
		}
		private void FadeOutAnimationEnded(object context)
		{
			UIAnimation animation = new UIAnimation();
			animation.SetAnimationDuration(0.2f);
			animation.SetAnimationDidStopSelector(new UIAnimation.AnimationDidStopSelector(SlideOutAnimationEnded));
			animation.AddParameter(m_backgroundView, AnimatedParam.Y, -m_backgroundView.frame.size.height);
			animation.CommitAnimations();
			AudioSystemUtils.Play(
				m_resources.m_sounds[(int) SoundId.Swoosh],
				SoundInfo.SoundInfos[(int) SoundId.Swoosh].volume,
				Vec2.Zero,
				m_appData.m_audioSystem );
		}
		public void SlideOutAnimationEnded(object context)
		{
			// This is the last step of the slide-out chain; the view leaves its superview before
			// ViewDidDisappear runs.
			this.view.RemoveFromSuperview();
			ViewDidDisappear(false);
		}
		public void TouchBegan(SingleTouchEvent touchEvent)
		{
			// A touch that starts inside the table makes the table the touch target, so later
			// moves and the end go to it even outside its bounds.
			if ( m_tableView.HitTest(touchEvent.m_pos) != null ) {
				UIView.touchTarget = m_tableView;
				m_tableView.TouchBegan(touchEvent);
			}
		}
		public void TouchMoved(SingleTouchEvent touchEvent)
		{
			if ( UIView.touchTarget == m_tableView )
			{
				m_tableView.TouchMoved(touchEvent);
			}
		}
		public void TouchEnded(SingleTouchEvent touchEvent)
		{
			// A touch that did not start on the table dismisses the parent if it ends outside the
			// panel background.
			if ( UIView.touchTarget == m_tableView )
			{
				m_tableView.TouchEnded(touchEvent);
				UIView.touchTarget = null;
			} else if ( m_backgroundView.HitTest(touchEvent.m_pos) == null ) {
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
		public void  Shake(float timestamp)
		{
		}
		public void BackButton ()
		{
			if ( m_parent != null ) {
				m_parent.Dismiss();
			}
		}
		public int NumberOfSectionsInTableView(UITableView tableView)
		{
			// There is just one section.
			return (1);
		}
		public string TitleForHeaderInSection(UITableView tableView, int section)
		{
			return ( null );
		}
		public int NumberOfRowsInSection(UITableView tableView, int section)
		{
			// The row count must agree with the mapping in CellForRowAtIndexPath; both skip hidden
			// incomplete entries.
			return AchievementsStateUtils.GetVisibleCount(
					m_appData.m_achievementProcessor.m_state,
					m_appData.m_achievementProcessor.m_table );
		}
		public void WillDisplayCell(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
		{
		}
		public void DidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
		{
		}
		public UITableViewCell CellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
		{
			const string achievementCellIdentifier = "AchievementCell";

			// Cells are reused by identifier and created only when none is free, so every field
			// below is set again for each row.
			AchievementCell achievementCell = (AchievementCell) tableView.DequeueReusableCellWithIdentifier(achievementCellIdentifier);
			if ( achievementCell == null ) {
				achievementCell = new AchievementCell(UITableViewCellStyle.UITableViewCellStyleDefault, achievementCellIdentifier);
			}
			AchievementTable table = m_appData.m_achievementProcessor.m_table;
			// Row numbers count only visible entries, so each row is mapped to a table index
			// before the info and completed flag are read.
			int visibleAchIndex = AchievementsStateUtils.GetIndexOfVisibleAchievement(m_appData.m_achievementProcessor.m_state,
					table, indexPath.row);
			AchievementInfo achInfo = table.m_infos[visibleAchIndex];
			bool completed = m_appData.m_achievementProcessor.m_state.m_completed[visibleAchIndex];
			UIImage icon = ( completed ? m_achievementIcon : m_achievementIncomplete );
			// The title and description come from the Achievements localization table, under keys
			// made of gameCenterId plus "_title" or "_desc".
			string title = string.Format("{0}_title", achInfo.gameCenterId);
			string achTitle = Loc.NSLocalizedStringFromTable(
				title, "Achievements", null);
			achievementCell.title = achTitle;
			achievementCell.points = achInfo.points;
			string description = string.Format("{0}_desc", achInfo.gameCenterId);
			string achDescription = Loc.NSLocalizedStringFromTable(
				description,
				"Achievements",
				null );
			achievementCell.description = achDescription;
			achievementCell.completed = completed;
			achievementCell.SetIconImage(icon);
			achievementCell.selectionStyle = UITableViewCellSelectionStyle.UITableViewCellSelectionStyleNone;
			achievementCell.SetNeedsDisplay();
			return (achievementCell);
		}
	}
}

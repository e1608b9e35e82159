/*
 * Records completed achievements and shows their alerts one at a time through a queue and a flag.
 * AchievementCompleted flags the index, saves the state, reports it, and queues it; an alert is
 * shown at once only if none is on screen. AchievementAlertDismissed clears the flag and shows the
 * next queued index. m_alertRootView must be set before the first completion, because the alert
 * view is added to it.
 */
using LanvaNor;

namespace FlowerGarden
{
	public class AchievementProcessor
	{
		public UIView m_alertRootView;
		public bool m_displayingAchievementAlert = false;
		public AchievementTable m_table = new AchievementTable(0);
		public AchievementsState m_state = new AchievementsState(0);
		/// <summary>
		/// Holds the table indices of completed achievements still waiting for an alert, up to
		/// FGParams.MaxAchievementCount.
		/// </summary>
		public QueueStorage<int> m_queuedAchievementAlerts = new QueueStorage<int>(FGParams.MaxAchievementCount);
		public AudioSystem m_audioSystem;
		public Resources m_resources;
	}
	public class AchievementProcessorUtils
	{
		public static void ReportScorePotsGrown(AchievementProcessor achievementProcessor, GameState gameState)
		{
			ReportScore("potsgrown", StatisticsUtils.GetGrownPotCount(gameState.m_stats));
		}
		public static void ReportScoreGreenThumbPoints(AchievementProcessor achievementProcessor, GameState gameState)
		{
			ReportScore("greenthumb", gameState.m_greenThumbPoints);
		}
		public static void ReportScoreBouquetsSent(AchievementProcessor achievementProcessor, GameState gameState)
		{
			ReportScore("bouquetssent", gameState.m_stats.m_bouquetsSentCount);
		}
		private static void ReportScore(string category, long score)
		{
			if ( !GameCenterUtils.IsAvailable() ) {
				return;
			}
		}
		public static void SyncAchievementsAndScoresWithGameCenter(ref AchievementProcessor proc, GameState gameState, GameCenter gameCenter)
		{
			if ( !GameCenterUtils.IsAvailable() ) {
				return;
			}
		}
		public static void ReportAchievement(AchievementTable table, int index)
		{
			if ( !GameCenterUtils.IsAvailable() ) {
				return;
			}
		}
		private static void DisplayNextAchievementAlert(AchievementProcessor achievementProcessor)
		{
			if ( achievementProcessor.m_queuedAchievementAlerts.GetCount() == 0 ) {
				return;
			}
			// The flag is raised before the view is added, so completions that arrive while this
			// alert is up are only queued. With an empty queue the method returns before this
			// line, so after a dismissal the flag stays false.
			achievementProcessor.m_displayingAchievementAlert = true;
			int index = achievementProcessor.m_queuedAchievementAlerts[0];
			achievementProcessor.m_queuedAchievementAlerts.PopFront();
			AchievementInfo info = achievementProcessor.m_table.m_infos[index];
			AchievementAlertViewController achievementAlertVC =
				new AchievementAlertViewController(
					achievementProcessor,
					achievementProcessor.m_audioSystem,
					achievementProcessor.m_resources);
			achievementProcessor.m_alertRootView.AddSubview(achievementAlertVC.view);
			achievementAlertVC.SlideIntoView(info);
		}
		public static void AchievementCompleted(AchievementProcessor achievementProcessor, int index)
		{
			// The check loops test this flag, so setting it first keeps the index from being
			// completed again.
			achievementProcessor.m_state.m_completed[index] = true;
			AchievementsStateUtils.Save(achievementProcessor.m_state);
			ReportAchievement(achievementProcessor.m_table, index);
			achievementProcessor.m_queuedAchievementAlerts.PushBack(index);
			if ( !achievementProcessor.m_displayingAchievementAlert ) {
				DisplayNextAchievementAlert(achievementProcessor);
			}
		}
		public static void AchievementAlertDismissed(AchievementProcessor achievementProcessor)
		{
			achievementProcessor.m_displayingAchievementAlert = false;
			DisplayNextAchievementAlert(achievementProcessor);
		}
	}
}

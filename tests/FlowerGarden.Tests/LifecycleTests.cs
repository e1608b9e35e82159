using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace FlowerGarden.Tests
{
	/// <summary>
	/// Launch, pause/resume/quit, reminders, clock warning, back key, review prompt, messages,
	/// random events and the tutorial. The game's UI timers run on the wall clock, so the tests
	/// run frames for as long as the game waits.
	/// </summary>
	public class LifecycleTests
	{
		/// <summary>Frames for about that long (the host paces frames to the clock).</summary>
		static void Wait(int milliseconds)
		{
			Host.Frames(milliseconds * 60 / 1000 + 2);
		}

		static PlantGroup Pot(int index)
		{
			return GameRun.Data.m_garden.m_plantGroups[index];
		}

		/// <summary>Water the pot to dryLevel + units, as of now.</summary>
		static void SetWater(int pot, float units)
		{
			WaterInfo w = Pot(pot).m_water;
			w.m_current = w.m_lastWateringLevel = w.m_dryLevel + units;
			w.m_lastWateringTime = GameRun.Data.m_gameTime;
			Pot(pot).m_water = w;
		}

		static int PauseAndCountReminders()
		{
			Host.Play("pause");
			return EtceteraAndroid.scheduledNotifications.Count;
		}

		static MessageViewController Messages
		{
			get { return (MessageViewController)GameRun.Field(GameRun.Root, "m_messageViewController"); }
		}

		static string MessageTitle
		{
			get { return ((UILabel)GameRun.Field(Messages, "m_title")).text; }
		}

		[Fact]
		public void LaunchShowsTheSplashThenTheStarterPotAndALaterLaunchRestoresIt()
		{
			GameRun.StartFresh();
			DrawQueue queue = (DrawQueue)GameRun.Field(GameRun.Main, "drawQueue");
			Assert.Equal("Default", ((System.Collections.Generic.List<DrawMeshCall>)GameRun.Field(queue, "lastFrameCalls"))[0].Data.mainTexture.name);
			Assert.Equal(-1, GameRun.Root.GetActiveTab());
			Assert.Equal(Pot(4).m_water.m_dryLevel + 1f, Pot(4).m_water.m_current, 3);
			double created = Pot(4).m_creationTime;

			GameRun.Restart();   // the first session ended without a pause or quit
			Assert.Equal(created, Pot(4).m_creationTime);
			Assert.False(Pot(0).m_active);
			Host.Quit();
		}

		[Fact]
		public void PauseAndQuitSaveAndResumeCatchesUpWaterForTheTimeAway()
		{
			GameRun.StartFresh();
			GameRun.Data.m_gameState.m_stats.m_cutFlowerCount = 7;
			float before = Pot(4).m_water.m_current;
			Host.Play("pause");
			Assert.True(File.Exists(GameRun.SavePath("Settings.bin")));
			Assert.True(File.Exists(GameRun.SavePath("Pot04.bin")));
			try
			{
				// Three hours away: day dries a third of a unit an hour, night a sixth.
				TimeUtils.s_timeOffsetInHours = 3;
				GameObject.Find("Main").SendMessage("OnApplicationPause", false);
				Assert.InRange(before - Pot(4).m_water.m_current, 0.49f, 1.01f);
			}
			finally
			{
				TimeUtils.s_timeOffsetInHours = 0;
			}
			GameRun.Data.m_settings.m_volume = 0.3f;
			Host.Quit();

			GameRun.Restart();
			Assert.Equal(7, GameRun.Data.m_gameState.m_stats.m_cutFlowerCount);
			Assert.Equal(0.3f, GameRun.Data.m_settings.m_volume);
			Host.Quit();
		}

		[Fact]
		public void PauseSchedulesTheDryPotReminderAndResumeCancelsIt()
		{
			GameRun.StartFresh();
			EtceteraAndroid.clearScheduledNotifications();
			float untilDry = PlantGroupUtils.GetSecondsUntilDry(Pot(4), GameRun.Data.m_gameTime, 1f);
			Assert.Equal(1, PauseAndCountReminders());
			Assert.InRange(EtceteraAndroid.scheduledNotifications[0].secondsFromNow, (long)untilDry - 1801, (long)untilDry - 1799);
			Assert.True(File.Exists(GameRun.SavePath("Notifications.bin")));

			Host.Play("resume");
			Assert.Empty(EtceteraAndroid.scheduledNotifications);
			Assert.False(File.Exists(GameRun.SavePath("Notifications.bin")));
			Host.Quit();
		}

		[Fact]
		public void RemindersFollowTheSettingsAndSkipPotsTooCloseInTime()
		{
			GameRun.StartFresh();
			EtceteraAndroid.clearScheduledNotifications();
			PlantGroupUtils.Create(ref GameRun.Data.m_garden.m_plantGroups[5], 6, ref GameRun.Data.m_seeds.m_seeds[0], 50f, GameRun.Data.m_random, GameRun.Data.m_gameTime);

			SetWater(4, 1f);
			SetWater(5, 1f);
			Assert.Equal(1, PauseAndCountReminders());    // same time: one reminder
			Host.Play("resume");

			SetWater(4, 1f);
			SetWater(5, 3f);
			Assert.Equal(2, PauseAndCountReminders());    // hours apart: one each
			Host.Play("resume");

			SetWater(4, 0.05f);
			SetWater(5, 0.05f);
			Assert.Equal(0, PauseAndCountReminders());    // dry in under 30 minutes
			Host.Play("resume");

			GameRun.Data.m_settings.m_localNotifications = false;
			SetWater(4, 1f);
			SetWater(5, 3f);
			Assert.Equal(0, PauseAndCountReminders());
			Host.Play("resume");

			// Vacation mode schedules none (no resume: it would ask about vacation mode).
			GameRun.Data.m_settings.m_localNotifications = true;
			GameRun.Data.m_settings.m_vacationMode = true;
			Assert.Equal(0, PauseAndCountReminders());
			Host.Quit();
		}

		[Fact]
		public void ClockSetBackIsWarnedAboutAndFutureTimesArePulledBack()
		{
			GameRun.StartFresh();
			Host.Quit();
			try
			{
				TimeUtils.s_timeOffsetInHours = -16 * 8766;
				GameRun.Restart();
				Assert.InRange(GameRun.Data.m_gameTime - Pot(4).m_creationTime, 604790.0, 604810.0);
				Wait(1100);
				Assert.True(Messages.IsMessageDisplayed());
				Assert.Equal(Loc.NSLocalizedString("Warning", null), MessageTitle);
				Host.Quit();
			}
			finally
			{
				TimeUtils.s_timeOffsetInHours = 0;
			}
		}

		[Fact]
		public void BackKeyAsksBeforeQuittingAndCancelKeepsTheGameRunning()
		{
			GameRun.StartFresh();
			Host.Play("key Escape");
			Assert.Equal(-1, GameRun.Root.GetActiveTab());   // ignored during the tutorial
			Assert.False(UIAlertView.IsDisplayed());
			GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime = GameRun.Data.m_gameTime;
			Host.Quit();

			GameRun.Restart();
			try
			{
				Host.Play("key Escape");                 // plant care -> garden
				Wait(400);
				Assert.Equal(0, GameRun.Root.GetActiveTab());
				Host.Play("key Escape");
				Assert.True(UIAlertView.IsDisplayed());
				Host.Play("key Escape");                 // back on the alert is Cancel
				Wait(200);
				Assert.False(UIAlertView.IsDisplayed());
				Assert.False(Application.StandInQuitRequested);

				Host.Play("key Escape");
				Host.Play("tap 320 435");                // Quit
				Wait(200);
				Assert.True(Application.StandInQuitRequested);
			}
			finally
			{
				while (UIAlertView.IsDisplayed())
				{
					UIAlertView.TouchHandler().BackButton();
				}
			}
			Host.Quit();
		}

		[Fact]
		public void ReviewIsRequestedAfterLaunchAndARatingIsKept()
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				GameRun.StartFresh();
				Assert.Contains("[EtceteraAndroid] resetAskForReview", log.ToString());
				Wait(5300);
				Assert.Contains("[EtceteraAndroid] askForReview launchesUntilPrompt=12", log.ToString());
			}
			finally
			{
				Console.SetOut(console);
			}
			EtceteraAndroidManager.TestChooseRateInReviewPrompt();
			Host.Quit();

			GameRun.Restart();
			Assert.Equal(VersionUtils.Get(), GameRun.Data.m_settings.m_versionReviewed);
			Assert.False(GameRun.Data.m_reviewRequest.ShouldAskForReviewAtLaunch());
			Host.Quit();
		}

		[Fact]
		public void RandomEventComesAtMostOnceADayWithItsMessageAndItsCheckIsKept()
		{
			GameRun.StartFresh();
			Statistics stats = GameRun.Data.m_gameState.m_stats;
			Assert.Equal(0.0, stats.m_lastRandomEventCheckTime);   // none on the first launch
			double checkedToday = GameRun.Data.m_gameTime;
			GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime = checkedToday;
			Host.Quit();

			GameRun.Restart();
			Assert.Equal(checkedToday, GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime);
			Assert.Null(Messages);

			// A day later, a roll of 0.5 brings overnight rain.
			GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime = GameRun.Data.m_gameTime - 2 * 86400;
			GameRun.Data.m_random.StubPercentages(new float[] { 0.5f }, 1);
			Play.CareView.TabViewControllerDidAppear();
			Assert.Equal(Pot(4).m_water.m_overwaterLevel - 1f, Pot(4).m_water.m_current);
			Wait(1100);
			Assert.True(Messages.IsMessageDisplayed());
			Assert.Equal("Overnight Rain", MessageTitle);
			Wait(500);                                   // the card has scaled in
			Host.Play("tap 240 100");
			Wait(300);
			Assert.False(Messages.IsMessageDisplayed());
			double rolled = GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime;
			Assert.True(rolled > checkedToday);
			Host.Quit();

			GameRun.Restart();
			Assert.Equal(rolled, GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime);

			// Another day, a roll of 0.65 spreads the grown starter pot into its fourth empty
			// neighbour, pot 5, and plant care turns to it.
			Pot(4).m_age = PlantGroupUtils.GetAgeForFullyGrown(Pot(4));
			GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime = GameRun.Data.m_gameTime - 2 * 86400;
			GameRun.Data.m_random.StubPercentages(new float[] { 0.65f, 0f, 0.99f }, 3);
			Play.CareView.TabViewControllerDidAppear();
			Assert.True(Pot(5).m_active);
			Wait(1100);
			Assert.Equal(Loc.NSLocalizedString("random_newflowers_title", null), MessageTitle);
			Assert.Equal(5, Play.CareView.GetCurrentPot());
			Host.Quit();
		}

		[Fact]
		public void TutorialShowsOnFirstStartAdvancesOnTapAndEndsForGood()
		{
			GameRun.StartFresh();
			Host.Frames(1);
			Assert.True(GameRun.Root.IsTutorialDisplayed());
			Assert.Equal(TutorialState.Welcome, GameRun.Data.m_gameState.m_tutorial.state);
			Assert.Equal("Welcome to your garden: tap anywhere to begin.", ((UILabel)GameRun.Field(GameRun.Field(GameRun.Root, "m_tutorialViewController"), "m_messageLabel")).text);
			Host.Play("tap 240 400");
			Assert.Equal(TutorialState.PressWaterButton, GameRun.Data.m_gameState.m_tutorial.state);

			// The last step: the grown plant ends the tutorial, a tap closes it, and plant care's
			// Garden button leads out.
			GameRun.Data.m_gameState.m_tutorial.state = TutorialState.WaitingForFertilizerGrowthToEnd;
			Assert.True(Play.Until(() => GameRun.Data.m_gameState.m_tutorial.state == TutorialState.DoneGrowing, 1));
			Wait(500);
			Host.Play("tap 240 400");
			Assert.Equal(TutorialState.Done, GameRun.Data.m_gameState.m_tutorial.state);
			Wait(500);                                   // the card has faded out
			Assert.True(Play.Button(PlantCareButton.GreenThumb).m_active);
			Play.ToGarden();

			// Coming back from the background ends the tutorial at any step.
			GameRun.Data.m_gameState.m_tutorial.state = TutorialState.PressWaterButton;
			Host.Play("pause");
			Host.Play("resume");
			Host.Frames(1);
			Assert.Equal(TutorialState.Done, GameRun.Data.m_gameState.m_tutorial.state);
			Assert.False(GameRun.Root.IsTutorialDisplayed());
			Host.Quit();

			GameRun.Restart();
			Assert.Equal(TutorialState.Done, GameRun.Data.m_gameState.m_tutorial.state);
			Assert.False(GameRun.Root.IsTutorialDisplayed());
			Host.Quit();
		}
	}
}

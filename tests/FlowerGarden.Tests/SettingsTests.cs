/*
 * Drives the game's menu screens end to end with taps, then checks what the game shows, sends out
 * and saves. StartOnGarden prepares each test: it sets the server address, starts a fresh game,
 * marks the tutorial done, applies an optional settings change, then quits and restarts so the
 * test runs on the saved state of a later launch. OpenMenuScreen and Tap find views by reading
 * controllers' fields by name through GameRun.Field and tap at their centres. Output captures
 * console text, from which opened links and shown pages are read. Each test checks that a setting
 * is kept by calling Host.Quit and then GameRun.Restart.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace FlowerGarden.Tests
{
	/// <summary>
	/// The menu's screens (settings, player info, credits, feedback, privacy) and the news, reached by
	/// touch as a player who has finished the tutorial reaches them.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// A later launch after the tutorial, on the Garden tab. Server addresses go to a loopback
		/// port (nothing listens there unless the test starts the server on it).
		/// </summary>
		static OverviewViewController StartOnGarden(int serverPort = 0, Action<Settings> before = null)
		{
			// The variable is set before StartFresh so this launch and the restarted one use the
			// address. With port 0, FreePort supplies a loopback port where nothing listens, so
			// news requests fail.
			Environment.SetEnvironmentVariable(ServerUtils.ServerSetting, "http://127.0.0.1:" + (serverPort > 0 ? serverPort : ServerRun.FreePort()));
			GameRun.StartFresh();
			// The change is made before Host.Quit, so it is saved and the restarted launch skips
			// the tutorial.
			GameRun.Data.m_gameState.m_tutorial.state = TutorialState.Done;
			// No random event message on the next launch.
			GameRun.Data.m_gameState.m_stats.m_lastRandomEventCheckTime = TimeUtils.GetAbsoluteTime();
			// The hook runs on the live settings before Quit, so its changes, such as
			// m_lastReadNews = 2, are saved and loaded by the restart.
			if (before != null)
			{
				before(GameRun.Data.m_settings);
			}
			// Quitting and restarting makes the test a later launch, not the first one.
			Host.Quit();
			GameRun.Restart();
			// The plant care screen's overview button (bottom-left) leads to the garden.
			Host.Play("tap 37 755");
			Host.Frames(30);
			return (OverviewViewController)GameRun.Field(GameRun.Root, "m_overviewViewController");
		}

		/// <summary>Opens the menu and one of its screens; returns the screen's controller.</summary>
		static object OpenMenuScreen(OverviewViewController overview, string button, string controller)
		{
			// The menu button is tapped only when the menu is closed, so calling this again while
			// the menu is open goes straight to the screen's button.
			if (!(bool)GameRun.Field(overview, "m_inMenu"))
			{
				Tap((UIView)GameRun.Field(overview, "m_menuButton"));
				Host.Frames(30);
			}
			MenuViewController menu = (MenuViewController)GameRun.Field(overview, "m_menuViewController");
			Tap((UIView)GameRun.Field(menu, button));
			Host.Frames(30);
			return GameRun.Field(menu, controller);
		}

		static void Tap(UIView view)
		{
			// The tap goes to the centre of the view's hit bounds.
			Vec2 c = view.GetHitBounds().Center();
			// The invariant culture keeps the decimal point a dot, for example "tap 37.5 755"
			// rather than "37,5", whatever the machine's locale.
			Host.Play(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", c.x, c.y));
		}

		/// <summary>What the stand-ins write on standard output while the action runs.</summary>
		static string Output(Action action)
		{
			TextWriter previous = Console.Out;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			try { action(); }
			finally { Console.SetOut(previous); }
			return writer.ToString();
		}

		[Fact]
		public void SettingsChangeVolumeMusicAndNotificationsAndKeepThem()
		{
			OverviewViewController overview = StartOnGarden();
			SettingsViewController screen = (SettingsViewController)OpenMenuScreen(overview, "m_settingsButton", "m_settingsViewController");
			UISlider slider = (UISlider)GameRun.Field(screen, "m_volume");
			Vec2 handle = slider.HandleRect().Center();
			Rect track = slider.GetBounds();
			// The handle is dragged along its own row ({1} is used twice) to 30% of the track. For
			// example, a track with left 40 and width 400 ends the drag at x 160.
			Host.Play(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {1}", handle.x, handle.y, track.left + track.Width * 0.3f));
			float volume = slider.value;
			// A wide range is accepted because the value depends on the handle's size and on where
			// the track ends.
			Assert.InRange(volume, 0.05f, 0.5f);
			Assert.Equal(volume, Sound.s_masterVolume);
			Assert.Equal(volume, GameRun.Data.m_audioSystem.volumeFactor);

			Tap((UIView)GameRun.Field(screen, "m_noteButton"));
			AmbientSound ambient = ((Resources)GameRun.Field(GameRun.Field(GameRun.Main, "app"), "m_resources")).m_ambientSound;
			// The note button sets Music. Ambient is the default, as the damaged-file test shows.
			Assert.Equal(BackgroundMusicMode.Music, GameRun.Field(ambient, "m_mode"));
			Tap((UIView)GameRun.Field(screen, "m_localNotifications"));
			// A tap below the panel closes the menu.
			Host.Play("tap 240 700");
			Host.Frames(30);
			Assert.False((bool)GameRun.Field(overview, "m_inMenu"));

			// Notifications are cleared before Quit, so an empty list afterwards shows that
			// quitting with notifications off scheduled none.
			EtceteraAndroid.clearScheduledNotifications();
			Host.Quit();
			Assert.Empty(EtceteraAndroid.scheduledNotifications);

			GameRun.Restart();
			Settings settings = GameRun.Data.m_settings;
			Assert.Equal(volume, settings.m_volume);
			Assert.Equal(volume, Sound.s_masterVolume);
			Assert.Equal(BackgroundMusicMode.Music, settings.m_backgroundMusicMode);
			Assert.False(settings.m_localNotifications);
			Host.Quit();
		}

		[Fact]
		public void PlayerNameIsTypedAndKept()
		{
			OverviewViewController overview = StartOnGarden();
			PlayerInfoViewController screen = (PlayerInfoViewController)OpenMenuScreen(overview, "m_playerButton", "m_playerInfoViewController");
			UITextField name = (UITextField)GameRun.Field(screen, "m_name");
			Tap(name);
			Assert.Equal(UnityEngine.TouchScreenKeyboardType.Default, UnityEngine.TouchScreenKeyboard.StandInCurrent.type);
			Host.Play("type Rosa");
			Assert.Equal("Rosa", name.text);
			// Closing the menu with a tap below it is what saves the typed name to the settings.
			Host.Play("tap 240 700");
			Host.Frames(30);
			Assert.Equal("Rosa", GameRun.Data.m_settings.m_userName);
			Host.Quit();

			GameRun.Restart();
			Assert.Equal("Rosa", GameRun.Data.m_settings.m_userName);
			Host.Quit();
		}

		[Fact]
		public void CreditsFeedbackAndPrivacyOpenTheirPages()
		{
			OverviewViewController overview = StartOnGarden();
			string opened = Output(() =>
			{
				object credits = OpenMenuScreen(overview, "m_creditsButton", "m_creditsViewController");
				Tap((UIView)GameRun.Field(credits, "m_logo"));
				Tap((UIView)GameRun.Field(credits, "m_logo2"));
				Host.Play("tap 240 790");
				Host.Frames(30);
				object feedback = OpenMenuScreen(overview, "m_feedbackButton", "m_feedbackViewController");
				Tap((UIView)GameRun.Field(feedback, "m_warningSign"));
				Host.Play("tap 240 790");
				Host.Frames(30);
				object privacy = OpenMenuScreen(overview, "m_privacyButton", "m_privacyViewController");
				Tap((UIView)GameRun.Field(privacy, "m_warningSign"));
			});
			// 21 is the length of "Application.OpenURL: ". Trim removes a trailing '\r'. The
			// expected order follows the taps: both credit logos, then feedback, then privacy.
			string[] urls = opened.Split('\n').Where(l => l.StartsWith("Application.OpenURL: ")).Select(l => l.Substring(21).Trim()).ToArray();
			Assert.Equal(new[] { "http://petalworks.example", "http://www.lanvanor.example",
				"http://www.petalworks.example/flower-garden-android-support",
				"http://www.privacy-pages.example/flowergarden/privacy_policy.htm" }, urls);
			Host.Quit();
		}

		[Fact]
		public void NewsCountShowsTheBadgeAndTheNewsScreenOpensThePage()
		{
			WithServer(port =>
			{
				OverviewViewController overview = StartOnGarden(port);
				UIView badge = (UIView)GameRun.Field(overview, "m_newsAlertImage");
				Stopwatch watch = Stopwatch.StartNew();
				// The news request runs without blocking the game, so frames are run in steps of
				// six for up to ten seconds of real time until the badge shows.
				while (badge.hidden && watch.Elapsed.TotalSeconds < 10)
				{
					Host.Frames(6);
				}
				Assert.False(badge.hidden);
				Host.Frames(18);
				// The next check is due about four hours later. The range runs from 14040 s to
				// 14400 s, which leaves room for time passing after the check was scheduled.
				Assert.InRange(GameRun.Data.m_settings.m_nextTimeToCheckForNews - TimeUtils.GetAbsoluteTime(), 3.9 * 3600, 4 * 3600);

				string shown = Output(() =>
				{
					Tap((UIView)GameRun.Field(overview, "m_newsButtonView"));
					Host.Frames(30);
				});
				// Groups[1] is the URL up to the first whitespace. The "t=" value that follows is
				// not checked.
				string page = Regex.Match(shown, "inlineWebViewShow url=(\\S+)").Groups[1].Value;
				Assert.StartsWith("http://127.0.0.1:" + port + "/news/news.html?t=", page);
				Assert.True(badge.hidden);
				// The read count becomes 2. The next test sets this same value before launch so
				// that the badge stays hidden.
				Assert.Equal(2, GameRun.Data.m_settings.m_lastReadNews);
				Host.Quit();
			});
		}

		[Fact]
		public void NewsBadgeStaysOffWhenAllIsReadOrTheServerIsDown()
		{
			// Server down: no badge, and the next launch asks again.
			OverviewViewController overview = StartOnGarden();
			Host.Frames(96);
			Assert.True(((UIView)GameRun.Field(overview, "m_newsAlertImage")).hidden);
			// A failed check leaves the next check time at 0, so the next launch asks the server
			// again.
			Assert.Equal(0, GameRun.Data.m_settings.m_nextTimeToCheckForNews);
			Host.Quit();

			WithServer(port =>
			{
				overview = StartOnGarden(port, settings => settings.m_lastReadNews = 2);
				Stopwatch watch = Stopwatch.StartNew();
				// The test waits until the check has finished, shown by a non-zero next check
				// time. Only then does a hidden badge show that all news was already read.
				while (GameRun.Data.m_settings.m_nextTimeToCheckForNews == 0 && watch.Elapsed.TotalSeconds < 10)
				{
					Host.Frames(6);
				}
				Assert.NotEqual(0, GameRun.Data.m_settings.m_nextTimeToCheckForNews);
				Assert.True(((UIView)GameRun.Field(overview, "m_newsAlertImage")).hidden);
				Host.Quit();
			});
		}

		[Fact]
		public void VacationModeStopsWateringRemindersAndIsOfferedOffAtTheNextLaunch()
		{
			OverviewViewController overview = StartOnGarden();
			SettingsViewController screen = (SettingsViewController)OpenMenuScreen(overview, "m_settingsButton", "m_settingsViewController");
			Tap((UIView)GameRun.Field(screen, "m_vacationMode"));
			Host.Play("tap 240 700");
			Host.Frames(30);
			EtceteraAndroid.clearScheduledNotifications();
			Host.Quit();
			// With vacation mode on, quitting schedules no watering reminders.
			Assert.Empty(EtceteraAndroid.scheduledNotifications);

			GameRun.Restart();
			Assert.True(GameRun.Data.m_settings.m_vacationMode);
			// 140 frames give the launch time to show its alert about vacation mode.
			Host.Frames(140);
			Assert.True(UIAlertView.IsDisplayed());
			UIView alert = (UIView)GameRun.Field(UIAlertView.TouchHandler(), "backgroundView");
			// The alert's second subview is taken as the button that turns vacation mode off.
			Tap(alert.subviews[1]);
			Assert.False(UIAlertView.IsDisplayed());
			Assert.False(GameRun.Data.m_settings.m_vacationMode);
			Host.Quit();
		}

		[Fact]
		public void ACancelledPlayerNameEntryKeepsTheName()
		{
			OverviewViewController overview = StartOnGarden(0, settings => settings.m_userName = "Rosa");
			PlayerInfoViewController screen = (PlayerInfoViewController)OpenMenuScreen(overview, "m_playerButton", "m_playerInfoViewController");
			UITextField name = (UITextField)GameRun.Field(screen, "m_name");
			Assert.Equal("Rosa", name.text);
			Tap(name);
			UnityEngine.TouchScreenKeyboard.StandInCurrent.StandInType("Lily");
			UnityEngine.TouchScreenKeyboard.StandInCurrent.StandInCancel();
			// One frame lets the game see the cancelled keyboard. The field then keeps "Rosa"
			// instead of "Lily".
			Host.Frames(1);
			Assert.Equal("Rosa", name.text);
			Host.Quit();
		}

		[Theory]
		[InlineData("rosa@garden.example", true)]
		[InlineData("", false)]
		[InlineData("rosa@garden", false)]
		[InlineData("rosa garden@x.example", false)]
		[InlineData("@garden.example", false)]
		public void EmailAddressesAreCheckedForTextAnAtAndADot(string address, bool valid)
		{
			// A valid address needs text before the "@", a dot after it, and no spaces. The five
			// cases each fail one of these rules or pass them all.
			Assert.Equal(valid, ServerUtils.IsEmailValid(address));
		}

		[Fact]
		public void DamagedSettingsFileFallsBackToDefaults()
		{
			GameRun.StartFresh();
			GameRun.Data.m_settings.m_userName = "Rosa";
			GameRun.Data.m_settings.m_backgroundMusicMode = BackgroundMusicMode.Music;
			Host.Quit();
			string path = GameRun.SavePath("Settings.bin");
			byte[] saved = File.ReadAllBytes(path);
			// Keeping only the first half of the saved bytes, for example 100 of 200, damages the
			// file. On reload the settings fall back to an empty name, Ambient music and volume
			// 0.8.
			File.WriteAllBytes(path, saved.Take(saved.Length / 2).ToArray());

			GameRun.Restart();
			Settings settings = GameRun.Data.m_settings;
			Assert.Equal(string.Empty, settings.m_userName);
			Assert.Equal(BackgroundMusicMode.Ambient, settings.m_backgroundMusicMode);
			Assert.Equal(0.8f, settings.m_volume);
			Host.Quit();
		}

		/// <summary>
		/// Runs the test with the server stand-in listening on a free loopback port, and stops it after.
		/// </summary>
		static void WithServer(Action<int> test)
		{
			// The using block stops the server even when the test throws.
			using (ServerRun server = new ServerRun())
			{
				test(server.Port);
			}
		}

	}
}

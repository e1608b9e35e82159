/*
 * Drives the running game with simulated touches to test the garden, plant care and seeds screens
 * end to end. Play.Launch starts on a fresh save, marks the tutorial done and the random-event
 * check as just made, and applies any extra setup. It then quits and restarts, so the state set
 * there is what the next launch finds. Touch helpers take top-left points and flip y for Input,
 * Host.Frames advances the game frame by frame, and Until polls for up to seconds*60 frames. Every
 * test that launches ends with Host.Quit; the last test drives WateringController and
 * PlantGroupUtils directly, without a launch.
 */
using System;
using UnityEngine;
using Xunit;

namespace FlowerGarden.Tests
{
	/// <summary>Plays the garden: points of the 480x800 screen, origin top-left; 60 frames a
	/// second of the clock the game's animations follow.</summary>
	static class Play
	{
		/// <summary>A player past the tutorial (and today's random event) launches the game: it
		/// opens in plant care on the starter pot 4.</summary>
		public static AppData Launch(Action<AppData> setup = null)
		{
			// A new save folder and cleared in-process state, then a first start.
			GameRun.StartFresh();
			AppData data = GameRun.Data;
			data.m_gameState.m_tutorial.state = TutorialState.Done;
			// Recording now as the last random-event check keeps today's event from appearing over
			// the screens the tests tap.
			data.m_gameState.m_stats.m_lastRandomEventCheckTime = TimeUtils.GetAbsoluteTime();
			(setup ?? (d => { }))(data);
			// Quitting and restarting brings the game up from this state, opening in plant care on
			// pot 4 instead of the first-start flow.
			Host.Quit();
			GameRun.Restart();
			return GameRun.Data;
		}

		public static bool Until(Func<bool> condition, double seconds)
		{
			// Runs at most seconds*60 frames and stops early once the condition holds; the last
			// check is returned, so false means time ran out. E.g. 1.5 s allows 90 frames.
			for (int frames = (int)(seconds * 60); !condition() && frames > 0; --frames)
			{
				Host.Frames(1);
			}
			return condition();
		}

		public static void Finger(TouchPhase phase, float x, float y)
		{
			// Input counts y up from the bottom of the 800-point screen, so y is flipped: a point
			// 100 from the top becomes 700.
			Input.StandInSetTouches(new Touch { fingerId = 0, phase = phase, position = new Vector2(x, 800 - y) });
			// One frame per touch change, so the game sees every phase.
			Host.Frames(1);
		}

		public static void Tap(float x, float y, double wait = 0)
		{
			Finger(TouchPhase.Began, x, y);
			Finger(TouchPhase.Ended, x, y);
			// Extra frames after the release, for animations the tap starts.
			Host.Frames((int)(wait * 60));
		}

		public static void Tap(Vec2 p, double wait = 0)
		{
			Tap(p.x, p.y, wait);
		}

		public static void Tap(UIView view, double wait = 0)
		{
			Tap(view.GetBounds().Center(), wait);
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			Finger(TouchPhase.Began, x1, y1);
			// Eight equal steps of one frame each; e.g. from 420 to 80 each step moves 42.5
			// points.
			for (int i = 1; i <= 8; ++i)
			{
				Finger(TouchPhase.Moved, x1 + (x2 - x1) * i / 8, y1 + (y2 - y1) * i / 8);
			}
			Finger(TouchPhase.Ended, x2, y2);
		}

		/// <summary>Centre of a plant care button (they lie in y-up points).</summary>
		public static Vec2 At(Button b)
		{
			// Button positions count up from the bottom-left, so the centre's y is flipped into
			// top-left points.
			return new Vec2(b.m_pos.x + b.m_width / 2f, 800 - (b.m_pos.y + b.m_height / 2f));
		}

		public static Vec2 At(PlantCareButton id)
		{
			return At(Button(id));
		}

		public static Button Button(PlantCareButton id)
		{
			// Indexed by the PlantCareButton value, so the enum's order must match the order of
			// m_buttons.
			return ((CountedArrayStorage<Button>)F(Care, "m_buttons"))[(int)id];
		}

		/// <summary>Slot 0-11 of the garden shown: 3 columns of 160, 4 rows of 174 under the
		/// title bar.</summary>
		public static Vec2 Pot(int slot)
		{
			// Slot 4 is column 1, row 1, at (240, 301); slot 0 is at (80, 127).
			return new Vec2(80 + 160 * (slot % 3), 127 + 174 * (slot / 3));
		}

		public static void ToGarden()
		{
			UIView tabs = ((UIViewController)F(GameRun.Root, "m_tabBarController")).view;
			Tap(At(PlantCareButton.Overview));
			// The tab bar view slides in; x reaching 0 means the garden is in place.
			Assert.True(Until(() => tabs.x == 0, 1));
		}

		public static void OpenPot(int slot)
		{
			Tap(Pot(slot));
			// Waits for the root's current tab to read -1, the value these tests use for plant
			// care being shown.
			Assert.True(Until(() => (int)F(GameRun.Root, "m_currentTab") == -1, 1));
		}

		/// <summary>Opens the fertilizer popup and taps one of its buttons.</summary>
		public static void Fertilizer(string button)
		{
			Tap(At(PlantCareButton.Fertilizer));
			// Waits for the popup and for touches to be enabled again, or the tap on its button
			// would be ignored while it animates.
			Assert.True(Until(() => CareView.IsFertilizerDisplayed() && CareView.view.userInteractionEnabled, 1));
			Tap((UIView)F(F(CareView, "m_fertilizerViewController"), button));
			// Not asserted, so a button that leaves the popup open does not fail here; this only
			// waits up to a second for it to close.
			Until(() => !CareView.IsFertilizerDisplayed(), 1);
		}

		public static object F(object o, string name)
		{
			return GameRun.Field(o, name);
		}

		public static PlantCareViewController CareView
		{
			get { return (PlantCareViewController)F(GameRun.Root, "m_plantCareViewController"); }
		}

		/// <summary>The plant care screen (internal to the game).</summary>
		public static object Care
		{
			get { return F(CareView, "m_plantCare"); }
		}

		/// <summary>Where a world point of plant care is on the screen.</summary>
		public static Vec2 Project(Vec4 ws)
		{
			object renderer = F(Care, "m_renderer");
			Mat4 viewProj;
			// World-to-camera first, then the projection, the same order in which Mat4Mul applies
			// its operands.
			Mat4.Mat4Mul(out viewProj, ((PlantCareCameraState)F(Care, "m_cameraState")).m_worldToCameraTransform,
				(Mat4)renderer.GetType().GetMethod("GetProjectionMatrix").Invoke(renderer, null));
			Vec4 c = Mat4.Transform(ws, viewProj);
			Rect v = ((GraphicsDevice)F(Care, "m_graphicsDevice")).GetViewport();
			// The same mapping to points as the camera test, over the game's real viewport and
			// flipped against 800.
			return new Vec2(v.left + (c.x / c.w + 1) * 0.5f * v.Width, 800 - (c.y / c.w + 1) * 0.5f * v.Height);
		}

		/// <summary>The flower head of the n-th growing plant of the pot shown.</summary>
		public static Vec2 Flower(PlantGroup pot, int n)
		{
			int i = 0;
			// Skips inactive plants and counts n down only on active ones: with plants 0 and 2
			// active and n = 1, i stops at 2.
			while (!pot.m_plantInfos[i].m_active || n-- > 0)
			{
				++i;
			}
			PlantGroupInstance instance = GameRun.Data.m_garden.m_groupInstance;
			FlowerVolume volume = new FlowerVolume(0);
			PlantSimulation.ComputeFlowerCollisionVolume(ref volume, pot.m_plantInfos[i], instance.m_states[i]);
			// v3 of the flower volume's transform, taken through the pot instance's transform into
			// world space and then projected.
			return Project(Mat4.Transform(volume.m_transform.v3, instance.m_transform));
		}

		public static bool MessageShown()
		{
			MessageViewController m = (MessageViewController)F(GameRun.Root, "m_messageViewController");
			// The message controller may not exist yet, so null counts as no message shown.
			return m != null && m.IsMessageDisplayed();
		}

		/// <summary>Waits for a message and taps it away once it has scaled in.</summary>
		public static void DismissMessage()
		{
			Assert.True(Until(MessageShown, 1.5));
			// Half a second for the scale-in, then a tap at the screen centre dismisses the
			// message.
			Host.Frames(30);
			Tap(240, 400);
			Assert.True(Until(() => !MessageShown(), 1));
		}

		/// <summary>Taps button i of the alert on top (0 cancel, 1 the other).</summary>
		public static void AnswerAlert(int i)
		{
			// The alert's buttons are the first subviews of its background view and are tapped at
			// their centres.
			Tap(((UIView)F(UIAlertView.TouchHandler(), "backgroundView")).subviews[i]);
		}
	}

	/// <summary>The garden, plant care and seeds screens.</summary>
	public class GardenTests
	{
		[Fact]
		public void BrowseGardensOpenPotsAndArrangeThem()
		{
			AppData data = Play.Launch(d =>
			{
				// Buying extra pots and the outdoor garden, and marking both gardens as displayed,
				// gives the swipe and the move below somewhere to go.
				PurchaseUtils.SetPurchase(ref d.m_gameState, ref d.m_seeds, d.m_garden, ProductId.ExtraPots, 0);
				PurchaseUtils.SetPurchase(ref d.m_gameState, ref d.m_seeds, d.m_garden, ProductId.GardenOutdoor, 0);
				StatisticsUtils.SetGardenDisplayedFlag(ref d.m_gameState.m_stats, GardenId.Initial, true);
				StatisticsUtils.SetGardenDisplayedFlag(ref d.m_gameState.m_stats, GardenId.Outdoor, true);
			});
			Play.ToGarden();
			// A left swipe moves to the outdoor garden; the swipe back returns to the starter
			// garden for the edit below.
			Play.Drag(420, 400, 80, 400);
			Assert.True(Play.Until(() => data.m_settings.m_currentGarden == GardenId.Outdoor, 1));
			Play.Drag(80, 400, 420, 400);

			// Edit mode: pick the starter pot up, carry it to the first slot, close edit mode.
			Play.Tap(172, 20, 0.3);
			Play.Finger(TouchPhase.Began, Play.Pot(4).x, Play.Pot(4).y);
			// A 12-frame hold before the moves picks the pot up.
			Host.Frames(12);
			for (int i = 1; i <= 8; ++i)
			{
				// Eight moves from slot 4's centre (240, 301) toward slot 0 (80, 127), 20 and
				// 21.75 points per step.
				Play.Finger(TouchPhase.Moved, 240 - 20 * i, 301 - 21.75f * i);
			}
			Host.Frames(30);
			Play.Finger(TouchPhase.Ended, Play.Pot(0).x, Play.Pot(0).y);
			Host.Frames(15);
			Play.Tap(36, 20, 0.3);
			Assert.True(data.m_garden.m_plantGroups[0].m_active);
			Assert.False(data.m_garden.m_plantGroups[4].m_active);

			// The moved pot opens from slot 0, and the restart shows that the new arrangement was
			// saved.
			Play.OpenPot(0);
			Assert.Equal(0, Play.CareView.GetCurrentPot());
			Host.Quit();
			GameRun.Restart();
			Assert.True(GameRun.Data.m_garden.m_plantGroups[0].m_active);
			Assert.False(GameRun.Data.m_garden.m_plantGroups[4].m_active);
			Host.Quit();
		}

		[Fact]
		public void WateringRaisesTheWaterAndGrowsThePlantAndAnUnwateredPotDries()
		{
			AppData data = Play.Launch();
			// The watering controller advances the drops, 150 a second: a 0.1 s frame pours 15.
			WaterEffectImpl drops = (WaterEffectImpl)Play.F(Play.Care, "m_waterEffect");
			drops.Start();
			// DoFrame is called directly with a 0.1 s step, so the drop count does not depend on
			// frame timing.
			Play.Care.GetType().GetMethod("DoFrame").Invoke(Play.Care, new object[] { 0.1f, TimeUtils.GetAbsoluteTime(), 0f });
			Assert.Equal(15, drops.m_dropCount);
			// Stops the drops at once so they do not carry over into the watering below.
			drops.Stop(true);

			PlantGroup pot = data.m_garden.m_plantGroups[4];
			float water = pot.m_water.m_current;
			float age = pot.m_age;
			Vec2 can = Play.At(PlantCareButton.Water);
			Play.Finger(TouchPhase.Began, can.x, can.y);
			// 72 frames, 1.2 s, of holding the can.
			Host.Frames(72);
			Assert.True(Play.CareView.IsWatering());
			Play.Finger(TouchPhase.Ended, can.x, can.y);
			// Releasing ends the pour and starts growth at once.
			Assert.True(Play.CareView.IsPlantGrowing());
			Host.Frames(30);
			Assert.True(pot.m_water.m_current > water + 0.1f);
			Play.ToGarden();   // leaving the pot finishes its growth at once
			Assert.True(pot.m_age > age + 0.5f);
			Assert.False(PlantGroupUtils.IsDry(pot));
			Host.Quit();

			// A day away: the next launch brings the water up to date.
			TimeUtils.s_timeOffsetInHours = 24;
			try
			{
				GameRun.Restart();
				pot = GameRun.Data.m_garden.m_plantGroups[4];
				Assert.True(PlantGroupUtils.IsDry(pot));
				// A dry pot carries a negative water state.
				Assert.True(pot.m_water.m_waterState < 0.0f);
				Host.Quit();
			}
			finally
			{
				TimeUtils.s_timeOffsetInHours = 0;
			}
		}

		[Fact]
		public void FertilizerGrowsThePotAndColorDustRecoloursIt()
		{
			AppData data = Play.Launch();
			PlantGroup pot = data.m_garden.m_plantGroups[4];
			int fertilizer = data.m_gameState.m_fertilizerCount;
			int dust = data.m_gameState.m_colorDustCount;
			float age = pot.m_age;
			// Using the fertilizer spends one.
			Play.Fertilizer("m_fertilizeButton");
			Assert.Equal(fertilizer - 1, data.m_gameState.m_fertilizerCount);
			Play.ToGarden();
			// Fertilizer adds 24 to the age, capped at fully grown: e.g. age 10 with full growth
			// at 20 ends at 20, not 34.
			Assert.Equal(Math.Min(age + 24.0f, PlantGroupUtils.GetAgeForFullyGrown(pot)), pot.m_age, 3);

			// Now fully grown: the fertilizer is refused, the Color Dust taken.
			Play.OpenPot(4);
			float red = pot.m_growthInfos[0].m_petal.m_colorInnerR.b;
			// The 0.4 s wait lets the popup open before its buttons are tapped.
			Play.Tap(Play.At(PlantCareButton.Fertilizer), 0.4);
			object popup = Play.F(Play.CareView, "m_fertilizerViewController");
			Play.Tap((UIView)Play.F(popup, "m_fertilizeButton"));
			Play.Tap((UIView)Play.F(popup, "m_colorDustButton"));
			// The fertilizer count is unchanged since the first use, so the fertilize on the grown
			// pot was refused.
			Assert.Equal(fertilizer - 1, data.m_gameState.m_fertilizerCount);
			Assert.Equal(dust - 1, data.m_gameState.m_colorDustCount);
			Assert.Equal(1, pot.m_colorDustCount);
			Play.Until(() => !Play.CareView.IsFertilizerDisplayed(), 1);
			Play.ToGarden();
			Assert.NotEqual(red, pot.m_growthInfos[0].m_petal.m_colorInnerR.b);   // one new colour for all
			Assert.Equal(pot.m_growthInfos[0].m_petal.m_colorInnerR.b, pot.m_growthInfos[pot.m_count - 1].m_petal.m_colorInnerR.b);

			// An empty bottle offers the Flower Shop.
			GameStateUtils.ChangeFertilizerTotal(ref data.m_gameState, -data.m_gameState.m_fertilizerCount);
			Play.OpenPot(4);
			Play.Fertilizer("m_shopButton");
			Assert.Equal((int)TabName.Shop, GameRun.Root.GetActiveTab());
			Host.Quit();
		}

		[Fact]
		public void CutAFlowerTrashAPlantAndTrashThePot()
		{
			AppData data = Play.Launch();
			PlantGroup pot = data.m_garden.m_plantGroups[4];
			FlowerActionController actions = (FlowerActionController)Play.F(Play.CareView, "m_flowerActionController");
			int plants = PlantGroupUtils.GetPlantCount(pot);
			// Panel buttons: 1 scissors, 2 trash the flower, 3 trash the pot.
			Action<int, int> act = (plant, button) =>
			{
				Play.Tap(Play.Flower(pot, plant));
				Assert.True(Play.Until(() => actions.GetState() == FlowerActionControllerState.Active, 1));
				Play.Tap(Play.At(actions.m_buttons[button]), 0.1);
			};
			Func<bool> done = () => actions.GetState() == FlowerActionControllerState.Inactive;

			data.m_bouquet.m_flowerCount = 16;   // full: "Bouquet Is Full"
			act(0, 1);
			Assert.True(Play.Until(UIAlertView.IsDisplayed, 1));
			// Cancelling the full-bouquet alert leaves every plant in place.
			Play.AnswerAlert(0);
			Assert.Equal(plants, PlantGroupUtils.GetPlantCount(pot));
			data.m_bouquet.m_flowerCount = 0;

			act(0, 1);
			Assert.True(Play.Until(done, 2));
			Assert.False(actions.m_buttons[1].m_active);
			Assert.Equal(1, data.m_bouquet.m_flowerCount);
			Assert.Equal(plants - 1, PlantGroupUtils.GetPlantCount(pot));
			// Trashing a flower removes the plant but adds nothing to the bouquet.
			act(1, 2);
			Assert.True(Play.Until(done, 2));
			Assert.Equal(plants - 2, PlantGroupUtils.GetPlantCount(pot));
			Assert.Equal(1, data.m_bouquet.m_flowerCount);
			// Trashing the pot asks first; button 1 confirms, which empties the pot and makes it
			// inactive.
			act(2, 3);
			Play.AnswerAlert(1);
			Assert.True(Play.Until(done, 2));
			Assert.Equal(0, PlantGroupUtils.GetPlantCount(pot));
			Assert.False(pot.m_active);
			Host.Quit();
		}

		[Fact]
		public void PlantTagIsPickedUpFlippedAndPutBack()
		{
			AppData data = Play.Launch();
			PlantTag tag = data.m_garden.m_groupInstance.m_tag;
			Vec4 tagWS;
			PlantTagUtils.GetTagCenterWS(out tagWS, tag, data.m_garden.m_groupInstance.m_transform);
			// Tapping the tag's projected centre selects it; a tap at the screen centre flips it
			// to 1, and a tap near the top puts it back, unselected and unflipped.
			Play.Tap(Play.Project(tagWS), 0.4);
			Assert.True(tag.m_selected);
			Play.Tap(240, 400, 0.5);
			Assert.Equal(1.0f, tag.m_flip.m_current);
			Play.Tap(240, 100, 0.5);
			Assert.False(tag.m_selected);
			Assert.Equal(0.0f, tag.m_flip.m_current);
			Host.Quit();
		}

		[Fact]
		public void RotateThePotMoveTheCameraAndTouchALadybug()
		{
			AppData data = Play.Launch();
			// A point near the front of the pot, projected, so the drag starts on the pot; a
			// 100-point drag to the right must turn it by more than 0.3.
			Vec2 front = Play.Project(new Vec4(0, -0.1f, -0.12f, 1));
			Play.Drag(front.x, front.y, front.x + 100, front.y);
			Assert.True(data.m_garden.m_plantGroups[4].m_yRotation > 0.3f);

			float dist = data.m_settings.m_cameraDist;
			// A pinch from two touches to two farther apart; a smaller camera distance means the
			// camera moved in.
			Host.Play("pinch 190 400 290 400 110 400 370 400");   // two fingers move apart
			Host.Frames(1);
			Assert.True(data.m_settings.m_cameraDist < dist);

			// The game's random stream, stubbed: a ladybug comes when the pot opens (roll 0), a
			// rare one (0.99), on the rim (0.4); touching it pays one credit, once.
			Play.ToGarden();
			data.m_random.StubPercentages(new float[] { 0f, 0.99f, 0.4f, 0.5f, 0f }, 5);
			Play.OpenPot(4);
			Ladybug ladybug = (Ladybug)Play.F(Play.Care, "m_ladybug");
			Assert.True(ladybug.active);
			Vec2 at = Play.Project(LadybugUtils.GetLadybugCenterWS(ladybug, data.m_garden.m_groupInstance.m_transform));
			Play.Tap(at);
			Assert.Equal(1, data.m_gameState.m_credits);
			Play.DismissMessage();
			Play.Tap(at, 0.2);
			Assert.Equal(1, data.m_gameState.m_credits);
			Host.Quit();
		}

		[Fact]
		public void PlantASeedInAnEmptyPotAndGrowItToUnlockASeed()
		{
			AppData data = Play.Launch();
			const int daisy = 2, marigold = 11;   // Marigold unlocks once a pot of Daisy has grown
			Play.ToGarden();
			// Without the extra pots the starter garden's pots stay where they are.
			Play.Tap(172, 20, 0.3);
			Play.Finger(TouchPhase.Began, Play.Pot(4).x, Play.Pot(4).y);
			Host.Frames(12);
			Play.Finger(TouchPhase.Ended, Play.Pot(4).x, Play.Pot(4).y);
			Play.DismissMessage();   // "Can't move this pot"
			Play.Tap(36, 20);
			Assert.False((bool)Play.F(Play.F(GameRun.Root, "m_overviewViewController"), "m_editModeOn"));
			Assert.True(data.m_garden.m_plantGroups[4].m_active);
			Play.Tap(Play.Pot(0), 0.3);   // a slot of the extra pots, not bought: nothing opens
			Assert.Equal(TabName.Garden, (TabName)Play.F(GameRun.Root, "m_currentTab"));

			Play.Tap(Play.Pot(3));
			SeedsViewController seeds = (SeedsViewController)Play.F(GameRun.Root, "m_seedsViewController");
			// Waits for the seeds screen to finish loading: no activity indicator and touches
			// enabled.
			Assert.True(Play.Until(() => Play.F(seeds, "m_activityIndicator") == null && seeds.view.userInteractionEnabled, 2));
			Assert.Equal(3, seeds.m_potToPlant);
			// Looks up which packet shows Daisy instead of relying on its position.
			int packet = Array.IndexOf((int[])Play.F(seeds, "m_seedForPacket"), daisy);
			Play.Tap(((SeedPacketButton[])Play.F(seeds, "m_packets"))[packet]);
			Assert.True(Play.Until(() => seeds.IsSeedDisplayed() && seeds.view.userInteractionEnabled, 2));
			Play.Tap(((SeedPacketInfo)Play.F(seeds, "m_infoView")).m_plantSeedButton);
			Assert.True(Play.Until(() => (int)Play.F(GameRun.Root, "m_currentTab") == -1, 1));
			PlantGroup pot = data.m_garden.m_plantGroups[3];
			Assert.Equal(daisy, pot.m_plantInfos[0].m_seedIndex);
			Assert.Equal(3, Play.CareView.GetCurrentPot());
			// Planting opens plant care on the new pot and counts toward the statistics.
			Assert.Equal(1, data.m_gameState.m_stats.m_potsPlantedCount);

			Assert.False(data.m_gameState.m_packets[marigold].m_unlocked);
			// Fertilizes and leaves the pot each round, because leaving finishes growth, until it
			// is grown or the fertilizer runs out.
			while (!pot.m_fullyGrown && data.m_gameState.m_fertilizerCount > 0)
			{
				Play.Fertilizer("m_fertilizeButton");
				Play.ToGarden();
				Play.OpenPot(3);
			}
			Assert.Equal(1, data.m_gameState.m_stats.m_potsGrownCount[daisy]);
			Play.ToGarden();
			// The unlock shows on leaving the grown pot; it is also stored in the keychain's seed
			// bit mask as bit 11.
			Assert.True(data.m_gameState.m_packets[marigold].m_unlocked);
			Assert.True(data.m_gameState.m_packets[marigold].m_new);
			Assert.NotEqual(0u, GameStateUtils.GetUnlockedSeedsFromKeychain(0) & (1u << marigold));
			// The seeds tab badge counts the one new packet.
			Assert.Equal("1", seeds.tabBarItem.badgeValue);
			Host.Quit();
		}

		[Fact]
		public void GreenThumbPanelShowsThePlayersProgress()
		{
			// 125 points on top of a new player's 50 gives the 175 shown.
			AppData data = Play.Launch(d => GameStateUtils.AwardGreenThumbPoints(ref d.m_gameState, 125));
			Play.Tap(Play.At(PlantCareButton.GreenThumb), 0.5);
			Assert.True(Play.CareView.IsGreenThumbDisplayed());
			object panel = Play.F(Play.CareView, "m_greenThumbViewController");
			Assert.Equal("175 points", ((UILabel)Play.F(panel, "m_pointsLabel")).text);   // 50 to start with
			Assert.Equal("75 more points for a Flower Shop credit", ((UILabel)Play.F(panel, "m_nextCreditLabel")).text);
			Assert.Equal("1 credit", ((UILabel)Play.F(panel, "m_creditsLabel")).text);
			// The filled part of the progress bar must be half of its full width.
			Assert.Equal(0.5f * (float)Play.F(panel, "m_progressWidth"), ((UIView)Play.F(panel, "m_progressOnView")).width, 3);
			// A tap near the top closes the panel.
			Play.Tap(240, 100, 0.4);
			Assert.False(Play.CareView.IsGreenThumbDisplayed());
			Host.Quit();
		}

		/// <summary>
		/// A water effect that does nothing, so WateringController runs here without graphics.
		/// </summary>
		class Effect : WaterEffect
		{
			public override void Start() { }
			public override void Stop(bool immediately) { }
			public override void Update(float dt) { }
		}

		[Fact]
		public void WaterIsJudgedWhenPouringStopsAndDriesByTheClock()
		{
			CubicInterpolator age = new CubicInterpolator(0);
			WaterInfo water = new WaterInfo(0);   // dry below 1, overwatered above 9
			water.m_current = 8.5f;
			WateringController can = new WateringController(new Effect(), age);
			// Water starts at 8.5, just under the overwatered limit of 9, so the pour pushes it
			// over.
			can.Start(ref water, 4, 10f, 40f);
			Assert.False(can.Fertilize(ref water, 10f, 40f, 24f));   // one action at a time
			// 42 steps of 0.1 s: 3 s of pouring, then the stop and 1.2 s more, in which the
			// controller judges the water.
			for (int i = 0; i < 42; ++i)
			{
				if (i == 30)
				{
					can.Stop(ref water);
				}
				can.Update(ref water, 0.1f, 100.0, ref age);
			}
			Assert.Equal(WateringState.ChangingWaterState, can.GetState());
			Assert.Equal(SoundId.Overwatered, can.PopSoundToPlay());
			Assert.False(age.m_active);   // drowned: no growth

			// Drying counts from the last watering: a clock gone back dries nothing, a month away
			// empties the pot and no further.
			PlantGroup pot = new PlantGroup { m_active = true, m_water = water };
			// Last watered at 1e6 s; an update at 9e5, an earlier time, dries nothing.
			pot.m_water.m_lastWateringTime = 1e6;
			PlantGroupUtils.UpdateWater(pot, 9e5, 1f);
			Assert.Equal(water.m_current, pot.m_water.m_current);
			// 9e5 plus 30 days is 3,492,000 s, about 28.8 days after the last watering; the water
			// stops at 0 and the state at -1.
			PlantGroupUtils.UpdateWater(pot, 9e5 + 30 * 86400.0, 1f);
			Assert.Equal(0f, pot.m_water.m_current);
			Assert.Equal(-1f, pot.m_water.m_waterState);
		}
	}
}

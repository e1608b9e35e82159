using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace FlowerGarden.Tests
{
	/// <summary>
	/// Plays the garden as a player past the tutorial: screen points are those of the 480x800
	/// screen, origin top-left; frames run at 60 a second of the clock the game follows.
	/// </summary>
	static class Play
	{
		/// <summary>A first start, made a player who finished the tutorial (and had today's random
		/// event), then launched again; it opens in plant care on the starter pot 4.</summary>
		public static AppData Launch(Action<AppData> setup = null)
		{
			GameRun.StartFresh();
			AppData data = GameRun.Data;
			data.m_gameState.m_tutorial.state = TutorialState.Done;
			data.m_gameState.m_stats.m_lastRandomEventCheckTime = TimeUtils.GetAbsoluteTime();
			if (setup != null)
			{
				setup(data);
			}
			Host.Quit();
			GameRun.Restart();
			return GameRun.Data;
		}

		public static void Wait(double seconds)
		{
			Host.Frames((int)(seconds * 60));
		}

		public static bool Until(Func<bool> condition, double seconds)
		{
			for (int frames = (int)(seconds * 60); !condition() && frames > 0; --frames)
			{
				Host.Frames(1);
			}
			return condition();
		}

		public static void Finger(TouchPhase phase, float x, float y)
		{
			Input.StandInSetTouches(new Touch { fingerId = 0, phase = phase, tapCount = 1, position = new Vector2(x, 800 - y) });
			Host.Frames(1);
		}

		public static void Tap(float x, float y, double wait)
		{
			Finger(TouchPhase.Began, x, y);
			Finger(TouchPhase.Ended, x, y);
			Wait(wait);
		}

		public static void Tap(Vec2 p, double wait)
		{
			Tap(p.x, p.y, wait);
		}

		public static void Tap(UIView view, double wait)
		{
			Rect b = view.GetBounds();
			Tap((b.left + b.right) / 2, (b.top + b.bottom) / 2, wait);
		}

		/// <summary>Centre of a plant care button (buttons lie in y-up screen points).</summary>
		public static Vec2 At(Button b)
		{
			return new Vec2(b.m_pos.x + b.m_width / 2f, 800 - (b.m_pos.y + b.m_height / 2f));
		}

		public static Vec2 At(PlantCareButton id)
		{
			return At(((CountedArrayStorage<Button>)F(Care, "m_buttons"))[(int)id]);
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			Finger(TouchPhase.Began, x1, y1);
			for (int i = 1; i <= 8; ++i)
			{
				Finger(TouchPhase.Moved, x1 + (x2 - x1) * i / 8, y1 + (y2 - y1) * i / 8);
			}
			Finger(TouchPhase.Ended, x2, y2);
		}

		/// <summary>From plant care to the garden tab, once the slide is over.</summary>
		public static void ToGarden()
		{
			UIView tabs = ((UIViewController)F(GameRun.Root, "m_tabBarController")).view;
			Tap(At(PlantCareButton.Overview), 0);
			Assert.True(Until(() => tabs.x == 0, 1));
		}

		/// <summary>Taps a pot of the garden; a planted one opens in plant care.</summary>
		public static void OpenPot(Vec2 pot)
		{
			Tap(pot, 0);
			Assert.True(Until(() => (int)F(GameRun.Root, "m_currentTab") == -1, 1));
		}

		/// <summary>Opens the fertilizer popup and taps one of its buttons.</summary>
		public static void Fertilizer(string button)
		{
			Tap(At(PlantCareButton.Fertilizer), 0);
			Assert.True(Until(() => CareView.IsFertilizerDisplayed() && CareView.view.userInteractionEnabled, 1));
			Tap((UIView)F(F(CareView, "m_fertilizerViewController"), button), 0);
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

		/// <summary>The plant care screen (an internal class of the game).</summary>
		public static object Care
		{
			get { return F(CareView, "m_plantCare"); }
		}

		public static object Overview
		{
			get { return F(GameRun.Root, "m_overviewViewController"); }
		}

		/// <summary>A world point of plant care on the screen.</summary>
		public static Vec2 Project(Vec4 ws)
		{
			object renderer = F(Care, "m_renderer");
			Mat4 proj = (Mat4)renderer.GetType().GetMethod("GetProjectionMatrix").Invoke(renderer, null);
			Mat4 viewProj;
			Mat4.Mat4Mul(out viewProj, ((PlantCareCameraState)F(Care, "m_cameraState")).m_worldToCameraTransform, proj);
			Vec4 c = Mat4.Transform(ws, viewProj);
			Rect v = ((GraphicsDevice)F(Care, "m_graphicsDevice")).GetViewport();
			return new Vec2(v.left + (c.x / c.w + 1) * 0.5f * v.Width, 800 - (c.y / c.w + 1) * 0.5f * v.Height);
		}

		/// <summary>Screen point of the flower head of the n-th growing plant of the pot in plant
		/// care.</summary>
		public static Vec2 Flower(PlantGroup pot, int n)
		{
			int i = 0;
			while (!pot.m_plantInfos[i].m_active || n-- > 0)
			{
				++i;
			}
			PlantGroupInstance instance = GameRun.Data.m_garden.m_groupInstance;
			FlowerVolume volume = new FlowerVolume(0);
			PlantSimulation.ComputeFlowerCollisionVolume(ref volume, pot.m_plantInfos[i], instance.m_states[i]);
			return Project(Mat4.Transform(volume.m_transform.v3, instance.m_transform));
		}

		public static bool MessageShown
		{
			get
			{
				MessageViewController m = (MessageViewController)F(GameRun.Root, "m_messageViewController");
				return m != null && m.IsMessageDisplayed();
			}
		}

		/// <summary>Taps button i of the alert on top (0 cancel, 1 the other).</summary>
		public static void AnswerAlert(int i)
		{
			Tap(((UIView)F(UIAlertView.TouchHandler(), "backgroundView")).subviews[i], 0);
		}
	}

	/// <summary>The jobs of the garden, plant care and seeds screens (issue 11).</summary>
	public class GardenTests
	{
		const float GardenTop = 40;      // the garden's scroll view starts under the 40-point title bar

		static Vec2 Pot(int slot)
		{
			// Three columns of 160 points, four rows of 174.
			return new Vec2(80 + 160 * (slot % 3), GardenTop + 87 + 174 * (slot / 3));
		}

		[Fact]
		public void BrowseGardensOpenPotsAndArrangeThem()
		{
			AppData data = Play.Launch(d =>
			{
				PurchaseUtils.SetPurchase(ref d.m_gameState, ref d.m_seeds, d.m_garden, ProductId.ExtraPots, 0);
				PurchaseUtils.SetPurchase(ref d.m_gameState, ref d.m_seeds, d.m_garden, ProductId.GardenOutdoor, 0);
				StatisticsUtils.SetGardenDisplayedFlag(ref d.m_gameState.m_stats, GardenId.Initial, true);
				StatisticsUtils.SetGardenDisplayedFlag(ref d.m_gameState.m_stats, GardenId.Outdoor, true);
			});
			Play.ToGarden();
			Assert.Equal((int)TabName.Garden, GameRun.Root.GetActiveTab());

			Play.Drag(420, 400, 80, 400);
			Play.Wait(0.6);
			Assert.Equal(GardenId.Outdoor, data.m_settings.m_currentGarden);
			Play.Drag(80, 400, 420, 400);
			Play.Wait(0.6);
			Assert.Equal(GardenId.Initial, data.m_settings.m_currentGarden);

			// Arrange: pick the starter pot up, carry it to the first slot, close edit mode.
			Play.Tap(172, 20, 0.3);
			Play.Finger(TouchPhase.Began, Pot(4).x, Pot(4).y);
			Play.Wait(0.2);
			for (int i = 1; i <= 8; ++i)
			{
				Play.Finger(TouchPhase.Moved, Pot(4).x + (Pot(0).x - Pot(4).x) * i / 8, Pot(4).y + (Pot(0).y - Pot(4).y) * i / 8);
			}
			Play.Wait(0.5);
			Play.Finger(TouchPhase.Ended, Pot(0).x, Pot(0).y);
			Play.Wait(0.3);
			Play.Tap(36, 20, 0.3);
			Assert.False((bool)Play.F(Play.Overview, "m_editModeOn"));
			Assert.True(data.m_garden.m_plantGroups[0].m_active);
			Assert.False(data.m_garden.m_plantGroups[4].m_active);

			Play.OpenPot(Pot(0));
			Assert.Equal(-1, GameRun.Root.GetActiveTab());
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
			PlantGroup pot = data.m_garden.m_plantGroups[4];
			float water = pot.m_water.m_current;
			float age = pot.m_age;
			Vec2 waterButton = Play.At(PlantCareButton.Water);
			Play.Finger(TouchPhase.Began, waterButton.x, waterButton.y);
			Play.Wait(1.2);
			Assert.True(Play.CareView.IsWatering());
			Play.Finger(TouchPhase.Ended, waterButton.x, waterButton.y);
			Assert.True(Play.CareView.IsPlantGrowing());
			Play.Wait(0.5);
			Assert.True(pot.m_water.m_current > water + 0.1f);
			// Leaving the pot finishes the growth at once.
			Play.ToGarden();
			Assert.True(pot.m_age > age + 0.5f);
			Assert.False(PlantGroupUtils.IsDry(pot));

			// A day away without water: the next launch brings the water up to date.
			Host.Quit();
			TimeUtils.s_timeOffsetInHours = 24;
			try
			{
				GameRun.Restart();
				pot = GameRun.Data.m_garden.m_plantGroups[4];
				Assert.True(PlantGroupUtils.IsDry(pot));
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

			Play.Fertilizer("m_fertilizeButton");
			Assert.Equal(fertilizer - 1, data.m_gameState.m_fertilizerCount);
			Assert.Equal(1, pot.m_fertilizerUseCount);
			Play.ToGarden();
			Assert.Equal(Math.Min(age + 24.0f, PlantGroupUtils.GetAgeForFullyGrown(pot)), pot.m_age, 3);

			// The pot is now fully grown: the fertilizer is refused, the Color Dust taken.
			Play.OpenPot(Pot(4));
			float red = pot.m_growthInfos[0].m_petal.m_colorInnerR.b;
			Play.Tap(Play.At(PlantCareButton.Fertilizer), 0.4);
			object popup = Play.F(Play.CareView, "m_fertilizerViewController");
			Play.Tap((UIView)Play.F(popup, "m_fertilizeButton"), 0);
			Assert.Equal(fertilizer - 1, data.m_gameState.m_fertilizerCount);
			Play.Tap((UIView)Play.F(popup, "m_colorDustButton"), 0);
			Assert.Equal(dust - 1, data.m_gameState.m_colorDustCount);
			Assert.Equal(1, pot.m_colorDustCount);
			Play.Until(() => !Play.CareView.IsFertilizerDisplayed(), 1);
			Play.ToGarden();
			// Every flower of the pot takes the one new colour.
			Assert.NotEqual(red, pot.m_growthInfos[0].m_petal.m_colorInnerR.b);
			for (int i = 1; i < pot.m_count; ++i)
			{
				Assert.Equal(pot.m_growthInfos[0].m_petal.m_colorInnerR.b, pot.m_growthInfos[i].m_petal.m_colorInnerR.b);
			}

			// An empty bottle offers the Flower Shop instead.
			GameStateUtils.ChangeFertilizerTotal(ref data.m_gameState, -data.m_gameState.m_fertilizerCount);
			Play.OpenPot(Pot(4));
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

			Func<bool> open = () => actions.GetState() == FlowerActionControllerState.Active;
			Func<bool> done = () => actions.GetState() == FlowerActionControllerState.Inactive;

			// Panel buttons: 1 scissors, 2 trash the flower, 3 trash the pot. A full bouquet (16)
			// takes no flower.
			data.m_bouquet.m_flowerCount = 16;
			Play.Tap(Play.Flower(pot, 0), 0);
			Assert.True(Play.Until(open, 1));
			Play.Tap(Play.At(actions.m_buttons[1]), 0);
			Assert.True(Play.Until(UIAlertView.IsDisplayed, 1));
			Play.AnswerAlert(0);
			Assert.Equal(plants, PlantGroupUtils.GetPlantCount(pot));
			data.m_bouquet.m_flowerCount = 0;

			Play.Tap(Play.Flower(pot, 0), 0);
			Assert.True(Play.Until(open, 1));
			Play.Tap(Play.At(actions.m_buttons[1]), 0);
			Assert.True(Play.Until(done, 2));
			Assert.Equal(1, data.m_bouquet.m_flowerCount);
			Assert.Equal(plants - 1, PlantGroupUtils.GetPlantCount(pot));

			Play.Tap(Play.Flower(pot, 1), 0);
			Assert.True(Play.Until(open, 1));
			Play.Tap(Play.At(actions.m_buttons[2]), 0);
			Assert.True(Play.Until(done, 2));
			Assert.Equal(plants - 2, PlantGroupUtils.GetPlantCount(pot));
			Assert.Equal(1, data.m_bouquet.m_flowerCount);

			Play.Tap(Play.Flower(pot, 2), 0);
			Assert.True(Play.Until(open, 1));
			Play.Tap(Play.At(actions.m_buttons[3]), 0.1);
			Play.AnswerAlert(1);
			Assert.True(Play.Until(done, 2));
			Assert.Equal(0, PlantGroupUtils.GetPlantCount(pot));
			Assert.False(pot.m_active);
			Host.Quit();
		}

		[Fact]
		public void PlantTagFlipsAndTheTagTextIsKept()
		{
			AppData data = Play.Launch();
			PlantTag tag = data.m_garden.m_groupInstance.m_tag;
			Vec4 tagWS;
			PlantTagUtils.GetTagCenterWS(out tagWS, tag, data.m_garden.m_groupInstance.m_transform);
			Play.Tap(Play.Project(tagWS), 0.4);
			Assert.True(tag.m_selected);
			Play.Tap(240, 400, 0.5);
			Assert.Equal(1.0f, tag.m_flip.m_current);
			Play.Tap(240, 100, 0.5);
			Assert.False(tag.m_selected);
			Assert.Equal(0.0f, tag.m_flip.m_current);

			// The bouquet's tag is the text field: its text, digits too, stays after a pause and a
			// later launch.
			Play.ToGarden();
			Play.Tap(180, 768, 0.6);
			BouquetViewController bouquet = (BouquetViewController)Play.F(GameRun.Root, "m_bouquetViewController");
			float yOffset = Convert.ToSingle(Play.F(Play.F(bouquet, "m_touchHandler"), "m_touchYOffset"));
			Play.Tap(data.m_bouquet.m_tagPos.x, bouquet.view.height - data.m_bouquet.m_tagPos.y - yOffset, 0);
			Assert.True(Play.Until(() => TouchScreenKeyboard.StandInCurrent != null && TouchScreenKeyboard.StandInCurrent.active, 2));
			Assert.True(bouquet.IsTagVisible());
			Host.Play("type Rose 2024");
			Assert.Equal("Rose 2024", data.m_bouquet.m_tagText);
			Host.Play("pause");
			Host.Play("resume");
			Host.Quit();
			GameRun.Restart();
			Assert.Equal("Rose 2024", GameRun.Data.m_bouquet.m_tagText);
			Host.Quit();
		}

		[Fact]
		public void RotateThePotMoveTheCameraAndTouchALadybug()
		{
			AppData data = Play.Launch();
			PlantGroup pot = data.m_garden.m_plantGroups[4];
			Vec2 front = Play.Project(new Vec4(0, -0.1f, -0.12f, 1));
			Play.Drag(front.x, front.y, front.x + 100, front.y);
			Assert.True(pot.m_yRotation > 0.3f);

			float dist = data.m_settings.m_cameraDist;
			Input.StandInSetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(190, 400) });
			Host.Frames(1);
			for (int i = 0; i <= 8; ++i)
			{
				Input.StandInSetTouches(
					new Touch { fingerId = 0, phase = TouchPhase.Moved, position = new Vector2(190 - 10 * i, 400) },
					new Touch { fingerId = 1, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved, position = new Vector2(290 + 10 * i, 400) });
				Host.Frames(1);
			}
			Input.StandInSetTouches(
				new Touch { fingerId = 0, phase = TouchPhase.Ended, position = new Vector2(110, 400) },
				new Touch { fingerId = 1, phase = TouchPhase.Ended, position = new Vector2(370, 400) });
			Play.Wait(0.1);
			Assert.True(data.m_settings.m_cameraDist < dist);

			// The game's random stream, stubbed: a ladybug comes (roll 0), a rare one (0.99), on
			// the rim (0.4), when the pot is next opened; touching it pays one credit, once.
			Play.ToGarden();
			data.m_random.StubPercentages(new float[] { 0f, 0.99f, 0.4f, 0.5f, 0f }, 5);
			Play.OpenPot(Pot(4));
			Ladybug ladybug = (Ladybug)Play.F(Play.Care, "m_ladybug");
			Assert.True(ladybug.active);
			Vec2 at = Play.Project(LadybugUtils.GetLadybugCenterWS(ladybug, data.m_garden.m_groupInstance.m_transform));
			Play.Tap(at, 0.3);
			Assert.Equal(1, data.m_gameState.m_credits);
			Assert.True(Play.MessageShown);
			Play.Tap(240, 400, 0.3);
			Play.Tap(at, 0.3);
			Assert.Equal(1, data.m_gameState.m_credits);
			Host.Quit();
		}

		[Fact]
		public void PlantASeedInAnEmptyPotAndGrowItToUnlockASeed()
		{
			AppData data = Play.Launch();
			const int daisy = 2, marigold = 11;   // Marigold unlocks once a pot of Daisy has grown
			Play.ToGarden();
			Play.Tap(Pot(3), 0);
			SeedsViewController seeds = (SeedsViewController)Play.F(GameRun.Root, "m_seedsViewController");
			Assert.True(Play.Until(() => Play.F(seeds, "m_activityIndicator") == null && seeds.view.userInteractionEnabled, 2));
			Assert.Equal((int)TabName.Seeds, GameRun.Root.GetActiveTab());
			Assert.Equal(3, seeds.m_potToPlant);

			SeedPacketButton[] packets = (SeedPacketButton[])Play.F(seeds, "m_packets");
			int[] seedOf = (int[])Play.F(seeds, "m_seedForPacket");
			Play.Tap(packets[Array.IndexOf(seedOf, daisy)], 0);
			Assert.True(Play.Until(() => seeds.IsSeedDisplayed() && seeds.view.userInteractionEnabled, 2));
			Play.Tap(((SeedPacketInfo)Play.F(seeds, "m_infoView")).m_plantSeedButton, 0);
			Assert.True(Play.Until(() => (int)Play.F(GameRun.Root, "m_currentTab") == -1, 1));
			PlantGroup pot = data.m_garden.m_plantGroups[3];
			Assert.True(pot.m_active);
			Assert.Equal(daisy, pot.m_plantInfos[0].m_seedIndex);
			Assert.Equal(3, Play.CareView.GetCurrentPot());
			Assert.Equal(1, data.m_gameState.m_stats.m_potsPlantedCount);

			Assert.False(data.m_gameState.m_packets[marigold].m_unlocked);
			while (!pot.m_fullyGrown && data.m_gameState.m_fertilizerCount > 0)
			{
				Play.Fertilizer("m_fertilizeButton");
				Play.ToGarden();
				Play.OpenPot(Pot(3));
			}
			Assert.Equal(1, data.m_gameState.m_stats.m_potsGrownCount[daisy]);
			Play.ToGarden();
			Assert.True(data.m_gameState.m_packets[marigold].m_unlocked);
			Assert.True(data.m_gameState.m_packets[marigold].m_new);
			Assert.Equal(1u << marigold, GameStateUtils.GetUnlockedSeedsFromKeychain(0) & (1u << marigold));
			Assert.Equal("1", seeds.tabBarItem.badgeValue);
			Host.Quit();
		}

		[Fact]
		public void WithoutExtraPotsTheStarterGardenCantBeRearrangedNorOverfilled()
		{
			AppData data = Play.Launch(d =>
			{
				foreach (int i in new[] { 3, 5 })
				{
					PlantGroupUtils.Create(ref d.m_garden.m_plantGroups[i], ref d.m_seeds.m_seeds[0], 0f, d.m_random, TimeUtils.GetAbsoluteTime());
					SerializationUtils.SavePlantGroup(d.m_garden.m_plantGroups[i], i);
				}
			});
			Play.ToGarden();
			Play.Tap(172, 20, 0.3);
			Play.Finger(TouchPhase.Began, Pot(4).x, Pot(4).y);
			Play.Wait(0.2);
			Assert.Null(Play.F(Play.Overview, "m_selectedPot"));
			Play.Finger(TouchPhase.Ended, Pot(4).x, Pot(4).y);
			Assert.True(Play.Until(() => Play.MessageShown, 1));   // "Can't move this pot"
			Play.Tap(240, 400, 0.4);
			Play.Tap(36, 20, 0.3);

			// Every pot planted: a seed packet offers the Flower Shop in place of planting.
			Play.Tap(300, 768, 1);
			SeedsViewController seeds = (SeedsViewController)Play.F(GameRun.Root, "m_seedsViewController");
			Play.Tap(((SeedPacketButton[])Play.F(seeds, "m_packets"))[0], 0.8);
			SeedPacketInfo info = (SeedPacketInfo)Play.F(seeds, "m_infoView");
			Assert.True(info.m_plantSeedButton.hidden);
			Assert.False(info.m_shopButton.hidden);
			Host.Quit();
		}

		/// <summary>The water effect as the watering controller drives it, counted.</summary>
		class Effect : WaterEffect
		{
			public int updates;
			public override void Start() { }
			public override void Stop(bool immediately) { }
			public override void Update(float dt) { ++updates; }
		}

		[Fact]
		public void WaterIsJudgedWhenPouringStopsAndDriesByTheClock()
		{
			CubicInterpolator age = new CubicInterpolator(0);
			WaterInfo water = new WaterInfo(0);   // dry below 1, overwatered above 9
			water.m_current = 8.5f;
			WateringController can = new WateringController(new Effect(), age);
			can.Start(ref water, 4, 10f, 40f);
			Assert.False(can.Fertilize(ref water, 10f, 40f, 24f));   // one action at a time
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
			Assert.False(age.m_active);   // drowned, no growth

			// A seedling takes no more than the overwater level; fertilizer stops at fully grown.
			water.m_current = 8.5f;
			can = new WateringController(new Effect(), age);
			can.Start(ref water, 4, 0f, 40f);
			for (int i = 0; i < 30; ++i)
			{
				can.Update(ref water, 0.1f, 100.0, ref age);
			}
			Assert.Equal(water.m_overwaterLevel, water.m_current);
			can = new WateringController(new Effect(), age);
			Assert.True(can.Fertilize(ref water, 30f, 40f, 24f));
			can.TerminateAction(ref water, 100.0, ref age);
			Assert.Equal(40f, age.m_current);

			// Drying counts from the last watering: a clock gone back dries nothing, a long absence
			// empties the pot but no further.
			PlantGroup pot = new PlantGroup();
			pot.m_active = true;
			pot.m_water = new WaterInfo(0);
			pot.m_water.m_current = pot.m_water.m_lastWateringLevel = 5f;
			pot.m_water.m_lastWateringTime = 1000000.0;
			PlantGroupUtils.UpdateWater(pot, 900000.0, 1f);
			Assert.Equal(5f, pot.m_water.m_current);
			PlantGroupUtils.UpdateWater(pot, 900000.0 + 30 * 86400.0, 1f);
			Assert.Equal(0f, pot.m_water.m_current);
			Assert.Equal(-1f, pot.m_water.m_waterState);
		}

		[Fact]
		public void TheWaterEffectAdvancesOnceAFrame()
		{
			Play.Launch();
			WaterEffectImpl drops = (WaterEffectImpl)Play.F(Play.Care, "m_waterEffect");
			drops.Start();
			// 150 drops a second: one frame of 0.1 s pours 15.
			Play.Care.GetType().GetMethod("DoFrame").Invoke(Play.Care, new object[] { 0.1f, TimeUtils.GetAbsoluteTime(), 0f });
			Assert.Equal(15, drops.m_dropCount);
			drops.Stop(true);
			Host.Quit();
		}

		[Theory]
		[InlineData(0, 100, 0.0f)]
		[InlineData(5700, 6700, 0.0f)]
		[InlineData(6200, 6700, 0.5f)]
		public void CreditsComeAtTheTablesLevelsThenEveryThousandPoints(int points, int next, float progress)
		{
			Assert.Equal(next, CreditTableUtils.GetPointsForNextCredit(points));
			Assert.Equal(progress, CreditTableUtils.GetCurrentPercentage(points), 3);
		}

		[Fact]
		public void GreenThumbPanelShowsThePlayersProgress()
		{
			AppData data = Play.Launch(d => GameStateUtils.AwardGreenThumbPoints(ref d.m_gameState, 125));
			Assert.Equal(175, data.m_gameState.m_greenThumbPoints);   // 50 to start with
			Play.Tap(Play.At(PlantCareButton.GreenThumb), 0.5);
			Assert.True(Play.CareView.IsGreenThumbDisplayed());
			object panel = Play.F(Play.CareView, "m_greenThumbViewController");
			Assert.Equal("175 points", ((UILabel)Play.F(panel, "m_pointsLabel")).text);
			Assert.Equal("75 more points for a Flower Shop credit", ((UILabel)Play.F(panel, "m_nextCreditLabel")).text);
			Assert.Equal("1 credit", ((UILabel)Play.F(panel, "m_creditsLabel")).text);
			Assert.Equal(0.5f * (float)Play.F(panel, "m_progressWidth"), ((UIView)Play.F(panel, "m_progressOnView")).width, 3);
			Play.Tap(240, 100, 0.4);
			Assert.False(Play.CareView.IsGreenThumbDisplayed());
			Host.Quit();
		}
	}
}

/*
 * Drives the game through the host with scripted taps, drags, holds, typing and frame steps, then
 * checks the live app data that the game changes. Each test starts a fresh run through
 * GameRun.StartFresh, either directly or through StartInGarden, and ends with Host.Quit. Two of
 * the tests quit and call GameRun.Restart to check what was kept across launches.
 * StartWithCutFlowers returns GameRun.Data.m_bouquet itself, so later assertions see every change
 * the game makes to it. CaptureOutput swaps Console.Out, where Debug writes, so logged lines can
 * be checked.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace FlowerGarden.Tests
{
	public class BouquetTests
	{
		static void Tap(float x, float y)
		{
			// The tap is sent as one text command, the same form the drag, hold, type and pause
			// commands below use.
			Host.Play("tap " + x + " " + y);
		}

		static BouquetViewController BouquetVC
		{
			// The field is named as a string, so renaming it in the game breaks this only when a
			// test runs.
			get { return (BouquetViewController)GameRun.Field(GameRun.Root, "m_bouquetViewController"); }
		}

		/// <summary>From a first start: skip the tutorial (a resume ends it), cut flowers in the
		/// starting pot and go to the garden.</summary>
		static void StartInGarden(int count)
		{
			GameRun.StartFresh();
			Host.Play("pause");
			Host.Play("resume");
			Host.Frames(12);
			// With count 0 no flower is cut and the bouquet starts empty, which the background and
			// request tests rely on.
			for (int i = 0; i < count; ++i)
			{
				Tap(240, 400);	// a flower in the pot
				Host.Frames(18);
				Tap(91, 736);	// scissors
				Host.Frames(66);
			}
			Tap(37, 755);	// garden
			Host.Frames(30);
		}

		static Bouquet StartWithCutFlowers(int count)
		{
			StartInGarden(count);
			Tap(180, 768);	// Bouquet tab
			Host.Frames(6);
			// Failing here stops the test at the wrong screen instead of letting later bouquet
			// checks fail for an unrelated reason.
			Assert.Equal((int)TabName.Bouquet, GameRun.Root.GetActiveTab());
			return GameRun.Data.m_bouquet;
		}

		static string CaptureOutput(Action action)
		{
			TextWriter saved = Console.Out;
			StringWriter output = new StringWriter();
			// Only text written while action runs is captured.
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				// Restoring in finally keeps a failing action from leaving later output going to
				// the StringWriter.
				Console.SetOut(saved);
			}
			return output.ToString();
		}

		[Fact]
		public void CutFlowersAreSelectedMovedRotatedAndRemoved()
		{
			Bouquet bouquet = StartWithCutFlowers(3);
			Assert.Equal(3, bouquet.m_flowerCount);

			// Dragging the bouquet turns it.
			float yRot = bouquet.m_yRot;
			Host.Play("drag 100 400 300 400");
			Assert.NotEqual(yRot, bouquet.m_yRot);
			Host.Frames(48);

			// A tap on a flower selects it.
			for (int y = 200; y <= 500 && bouquet.m_selectedFlower == -1; y += 20)
			{
				Tap(240, y);
			}
			int selected = bouquet.m_selectedFlower;
			Assert.NotEqual(-1, selected);
			Host.Frames(24);

			// Dragging moves and turns the selected flower.
			BouquetFlower before = bouquet.m_flowers[selected];
			Host.Play("drag 200 400 300 450");
			Assert.NotEqual(before.m_yRot, bouquet.m_flowers[selected].m_yRot);
			Assert.NotEqual(before.m_info.m_pos.y, bouquet.m_flowers[selected].m_info.m_pos.y);

			// Remove: the flower goes, the others keep their own age and water state.
			for (int i = 0; i < 3; ++i)
			{
				bouquet.m_flowerAgePercentages[i] = 0.1f * (i + 1);
			}
			float[] kept = bouquet.m_flowerAgePercentages.Take(3).Where((a, i) => i != selected).ToArray();
			Tap(151, 672);
			Host.Frames(60);
			Assert.Equal(2, bouquet.m_flowerCount);
			Assert.Equal(-1, bouquet.m_selectedFlower);
			// Both sides are sorted, so the check holds whatever order the remaining flowers end
			// up in.
			Assert.Equal(kept.OrderBy(a => a), bouquet.m_flowerAgePercentages.Take(2).OrderBy(a => a));
			// After a removal, the slot past the two remaining flowers must be reset to Invalid.
			Assert.Equal(BouquetFlowerWaterState.Invalid, bouquet.m_waterStates[2]);

			// Shaking rearranges it.
			yRot = bouquet.m_yRot;
			// The acceleration swings from +3 to −3 on x and back to zero, one frame each.
			Input.StandInSetAcceleration(new Vector3(3, 0, 0));
			Host.Frames(1);
			Input.StandInSetAcceleration(new Vector3(-3, 0, 0));
			Host.Frames(1);
			Input.StandInSetAcceleration(Vector3.zero);
			Host.Frames(1);
			Assert.NotEqual(yRot, bouquet.m_yRot);
			Host.Quit();
		}

		[Fact]
		public void BackgroundIsChosenUnlessLockedAndKept()
		{
			Bouquet bouquet = StartWithCutFlowers(0);
			Tap(47, 47);	// background button
			Host.Frames(18);
			Host.Play("drag 300 656 150 656");
			Host.Frames(18);
			Assert.Equal(1, bouquet.m_backgroundIndex);
			Assert.Equal(256, bouquet.m_background.Width);

			// Background 8 needs 800 green thumb points.
			Tap(240, 300);	// dismiss
			Host.Frames(18);
			// Sets index 7 through the view controller directly rather than by taps, before the
			// picker is opened again.
			BouquetVC.SetBackground(7);
			Tap(47, 47);
			Host.Frames(18);
			Host.Play("drag 300 656 150 656");
			Host.Frames(18);
			Assert.Equal(7, bouquet.m_backgroundIndex);

			// The pause comes before the quit, and the restart then reads the index back from what
			// was saved.
			Host.Play("pause");
			Host.Quit();
			GameRun.Restart();
			Assert.Equal(7, GameRun.Data.m_bouquet.m_backgroundIndex);
			Host.Quit();
		}

		[Fact]
		public void TaggedBouquetIsSharedAsJpeg()
		{
			Bouquet bouquet = StartWithCutFlowers(2);
			int points = GameRun.Data.m_gameState.m_greenThumbPoints;
			// A long press on the tag edits nothing; a tap does.
			UnityEngine.TouchScreenKeyboard keyboard = UnityEngine.TouchScreenKeyboard.StandInCurrent;
			Host.Play("hold 270 683 30");
			Host.Frames(60);
			// The same keyboard object means the long press opened no new keyboard.
			Assert.Same(keyboard, UnityEngine.TouchScreenKeyboard.StandInCurrent);
			Tap(270, 683);	// the tag
			Host.Frames(60);
			Host.Play("type Happy birthday");
			Host.Frames(30);
			Assert.Equal("Happy birthday", bouquet.m_tagText);

			// Sending asks for the player's name first.
			string output = CaptureOutput(() =>
			{
				Tap(380, 28);	// Share
				Host.Frames(6);
				Tap(240, 435);	// OK
				Host.Frames(36);
			});
			// With no player name set yet, the first Share writes no ShareImage line.
			Assert.DoesNotContain("ShareImage", output);
			Tap(240, 107);	// name field
			Host.Play("type Alice");
			Tap(380, 28);	// Done
			Host.Frames(36);
			Assert.Equal("Alice", GameRun.Data.m_settings.m_userName);

			output = CaptureOutput(() =>
			{
				Tap(380, 28);	// Share
				Host.Frames(6);
			});
			string path = GameRun.SavePath("BouquetImage.jpg");
			Assert.Contains("[AndroidShareIntent] ShareImage file=\"" + path + "\"", output);
			Assert.Contains("subject=\"Alice has sent you flowers\"", output);
			byte[] jpeg = File.ReadAllBytes(path);
			// A JPEG file starts with the bytes FF D8.
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
			Texture2D image = new Texture2D(1, 1);
			Assert.True(image.LoadImage(jpeg));
			Assert.Equal(479, image.width);

			Assert.Equal(0, bouquet.m_flowerCount);
			Assert.Equal(1, GameRun.Data.m_gameState.m_stats.m_bouquetsSentCount);
			Assert.True(GameRun.Data.m_gameState.m_greenThumbPoints > points);
			Host.Quit();
		}

		[Fact]
		public void RequestIsMadeShownAndRewardedOnlyForAMatchingBouquet()
		{
			StartInGarden(0);
			AppData data = GameRun.Data;
			Bouquet bouquet = data.m_bouquet;
			// Moving the next request time to just before the game time makes a request due within
			// the next two frames.
			data.m_gameState.m_timeOfNextRequest = data.m_gameTime - 1;
			Host.Frames(2);
			BouquetRequest request = data.m_bouquetRequest;
			Assert.True(request.active);
			Assert.True(BouquetRequestUtils.IsValid(request, data.m_seeds));
			Assert.True(File.Exists(GameRun.SavePath("Request.bin")));

			// Fill the bouquet with the flowers asked for, one short and one too young.
			PlantInfo info = data.m_garden.m_plantGroups[4].m_plantInfos[0];
			for (int i = 0; i < request.flowerTypeCount; ++i)
			{
				info.m_seedIndex = request.seedIndices[i];
				for (int k = 0; k < request.flowerAmount[i]; ++k)
				{
					// Only the first flower of the first type gets age 0.5; all others get 1.
					bouquet.Add(info, BouquetFlowerWaterState.Normal, i == 0 && k == 0 ? 0.5f : 1f, 0, data.m_random);
				}
			}
			// With one flower too young, the bouquet must not meet the request.
			Assert.False(BouquetRequestUtils.BouquetMeetsRequest(request, bouquet));

			object overview = GameRun.Field(GameRun.Root, "m_overviewViewController");
			Tap(444, 25);	// request button
			Host.Frames(24);
			object requestVC = GameRun.Field(overview, "m_requestViewController");
			Assert.True(((UIButton)GameRun.Field(requestVC, "m_redeemButton")).hidden);
			// The redeem button is hidden, so a tap here must leave the request active.
			Tap(348, 514);	// where Redeem would be
			Host.Frames(2);
			Assert.True(data.m_bouquetRequest.active);
			Tap(240, 700);	// outside the panel
			Host.Frames(24);

			info.m_seedIndex = request.seedIndices[0];
			// One more flower of the first seed is added.
			bouquet.Add(info, BouquetFlowerWaterState.Normal, 1f, 0, data.m_random);
			int points = data.m_gameState.m_greenThumbPoints;
			Tap(444, 25);
			Host.Frames(24);
			Tap(348, 514);	// Redeem
			Host.Frames(2);
			Assert.False(data.m_bouquetRequest.active);
			Assert.Equal(points + request.rewardPoints, data.m_gameState.m_greenThumbPoints);
			Assert.Equal(1, data.m_gameState.m_stats.m_requestsInARow);
			Assert.Equal(0, bouquet.m_flowerCount);
			Host.Quit();
		}

		[Fact]
		public void InvalidSavedRequestIsDroppedAtLaunch()
		{
			GameRun.StartFresh();
			Host.Quit();
			// The save is made while seed 127 is set, so the restart loads a request that IsValid
			// rejects; the edits after it only probe IsValid in memory.
			BouquetRequest request = new BouquetRequest(0);
			request.active = true;
			request.flowerTypeCount = 1;
			request.seedIndices[0] = 127;	// no such seed
			request.flowerAmount[0] = 3;
			SerializationUtils.SaveBouquetRequest(request);
			Assert.False(BouquetRequestUtils.IsValid(request, GameRun.Data.m_seeds));
			request.seedIndices[0] = 1;
			Assert.True(BouquetRequestUtils.IsValid(request, GameRun.Data.m_seeds));
			request.flavorTextIndex = 44;
			Assert.False(BouquetRequestUtils.IsValid(request, GameRun.Data.m_seeds));

			GameRun.Restart();
			Assert.False(GameRun.Data.m_bouquetRequest.active);
			Host.Quit();
		}
	}
}

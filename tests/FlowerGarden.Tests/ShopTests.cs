using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace FlowerGarden.Tests
{
	/// <summary>
	/// The flower shop (prices, purchases, credits, restore, promo codes) and achievements, played
	/// by touch from the game's start.
	/// </summary>
	public class ShopTests
	{
		[Fact]
		public void ShopListsStorePricesRefusesUnpaidPurchaseAndSellsForCredits()
		{
			Start();
			Play("tap 420 770");
			Assert.Equal(new[] { 8, 6, 4 }, (int[])GameRun.Field(Shop, "m_productCountInSection"));
			UITableView table = (UITableView)GameRun.Field(Shop, "m_tableView");
			ShopCell row = (ShopCell)((UITableViewSection[])GameRun.Field(table, "sections"))[0].cells[0];
			Assert.Equal(GoogleIAB.PlaceholderPrice, row.price);
			Assert.Equal("Small Color Dust Pack", row.name);
			WaitForIdle();

			// Row 0 of Plant Care, the smallest Color Dust, is drawn from y 90 to 210 (below the
			// table's header and the section's); the store takes no payment.
			Play("tap 240 200");
			Assert.Equal(ProductId.ColorDust1, ((ShopProduct)GameRun.Field(Product, "m_product")).m_id);
			UIButton buy = (UIButton)GameRun.Field(Product, "m_buyButton");
			Assert.Equal("Buy: $0.99", buy.title);
			int dust = GameRun.Data.m_gameState.m_colorDustCount;
			Play(TapAt(buy));
			Assert.Equal("Purchase failed | Please, try again later.", AlertText());
			Assert.Equal(dust, GameRun.Data.m_gameState.m_colorDustCount);
			Host.Play(TapAt(AlertButton(0)));
			Assert.Null(AlertText());

			// With a credit earned (as a rare ladybug gives one) the same item is bought with it.
			GameStateUtils.ChangeCreditTotal(ref GameRun.Data.m_gameState, 1);
			Play("key Escape");
			Play("tap 240 150");
			Assert.Equal("Buy: 1 credit", buy.title);
			Play(TapAt(buy));
			Assert.Equal("Would you like to use 1 credit to get this item for free? | ", AlertText());
			Play(TapAt(AlertButton(1)));
			Assert.Equal(dust + 20, GameRun.Data.m_gameState.m_colorDustCount);
			Assert.Equal(0, GameRun.Data.m_gameState.m_credits);
			Host.Quit();
		}

		[Fact]
		public void RestoreAsksTheStoreAndRestoresOnlyWhatItOwns()
		{
			Start();
			ShopSettingsViewController settings = OpenShopSettings();
			UIView restore = (UIView)GameRun.Field(settings, "m_restorePurchasesButton");
			int fertilizer = GameRun.Data.m_gameState.m_fertilizerCount;
			Play(TapAt(restore));
			Assert.Equal("Nothing to restore", GameRun.Field(GameRun.Field(settings, "m_progressViewController"), "m_text"));
			Assert.Equal(0u, GameRun.Data.m_gameState.m_purchases.m_products);
			WaitForIdle();

			// Bought before on another device: a seed pack, and fertilizer not yet consumed.
			GoogleIAB.TestRecordOwned("flowergarden.lite.winterseeds");
			GoogleIAB.TestRecordOwned("flowergarden.lite.fertilizer");
			Play(TapAt(restore));
			Assert.Equal("Success | Purchases restored.", AlertText());
			Assert.True(PurchaseUtils.WasPurchased(ProductId.SeedsWinter, GameRun.Data.m_gameState));
			Assert.True(GameRun.Data.m_seeds.m_groups[2].m_available);
			Assert.Equal(1u << (int)ProductId.SeedsWinter | 1u << (int)ProductId.Fertilizer, GameRun.Data.m_gameState.m_purchases.m_products);
			Assert.Equal(fertilizer + 20, GameRun.Data.m_gameState.m_fertilizerCount);
			Assert.Equal(new[] { "flowergarden.lite.winterseeds" }, GoogleIAB.TestOwnedSkus());
			Host.Quit();
		}

		[Fact]
		public void PromoCodeTheServerAcceptsGrantsItsProductOthersShowTheFailure()
		{
			// The code is the test's own: the shipped server data grants nothing.
			using (new ServerRun("{ \"promoCodes\": [ { \"code\": \"FERTILIZE5\", \"productId\": 3, \"amount\": 5 } ] }"))
			{
				Start();
				ShopSettingsViewController settings = OpenShopSettings();
				UIView field = (UIView)GameRun.Field(settings, "m_promoCodeField");
				UIView redeem = (UIView)GameRun.Field(settings, "m_redeemPromoCodeButton");
				int fertilizer = GameRun.Data.m_gameState.m_fertilizerCount;
				foreach (string code in new[] { "", "NOSUCHCODE", "FERTILIZE5" })
				{
					Play(TapAt(field));
					Play("type " + code);
					Play(TapAt(redeem));
					WaitFor(() => AlertText() != null || GameRun.Data.m_gameState.m_fertilizerCount != fertilizer);
					if (code != "FERTILIZE5")
					{
						Assert.Equal("Promo code failed | Invalid promo code", AlertText());
						Play(TapAt(AlertButton(0)));
						WaitForIdle();
					}
				}
				Assert.Null(AlertText());
				Assert.Equal(fertilizer + 5, GameRun.Data.m_gameState.m_fertilizerCount);
				Host.Quit();
			}
		}

		[Fact]
		public void AchievementIsCountedAnnouncedListedAndKept()
		{
			Start();
			AchievementProcessor proc = GameRun.Data.m_achievementProcessor;
			int addict = Array.FindIndex(proc.m_table.m_infos, i => i.gameCenterId == "addict");
			// Ten launches within a day earn the hidden "addict" achievement.
			for (int i = 0; i < 9; ++i)
			{
				Assert.False(GameRun.Data.m_achievementProcessor.m_state.m_completed[addict]);
				Host.Quit();
				GameRun.Restart();
			}
			Host.Frames(1);
			Assert.True(GameRun.Data.m_achievementProcessor.m_state.m_completed[addict]);
			Assert.True(HasLabel(GameRun.Root.view, "Achievement Unlocked"));

			object overview = GameRun.Field(GameRun.Root, "m_overviewViewController");
			Play(TapAt((UIView)GameRun.Field(overview, "m_menuButton")));
			object menu = GameRun.Field(overview, "m_menuViewController");
			Play(TapAt((UIView)GameRun.Field(menu, "m_achievementsButton")));
			object list = GameRun.Field(menu, "m_achievementsViewController");
			Assert.Equal("1 of 21 Achievements (10 points)", ((UILabel)GameRun.Field(list, "m_headerSubtitleLabel")).text);
			UITableViewCell[] cells = ((UITableViewSection[])GameRun.Field(GameRun.Field(list, "m_tableView"), "sections"))[0].cells;
			Assert.Equal(21, cells.Length);
			Assert.Single(cells, c => ((AchievementCell)c).completed);

			Host.Quit();
			GameRun.Restart();
			Assert.True(GameRun.Data.m_achievementProcessor.m_state.m_completed[addict]);
			Host.Quit();
		}

		//
		//      Helpers
		//

		/// <summary>
		/// A first start with the tutorial ended (leaving the game and coming back ends it) and the
		/// garden shown.
		/// </summary>
		void Start()
		{
			GameRun.StartFresh();
			Host.Play("pause");
			Host.Play("resume");
			Play("key Escape");
		}

		/// <summary>
		/// The shop's panels take touches only while no animation or timer runs (the launch's
		/// review prompt timer runs 5 s).
		/// </summary>
		static void WaitForIdle()
		{
			WaitFor(() => !UIAnimationPlayer.Instance.HasAnimations());
		}

		/// <summary>Runs frames until the condition holds (at most 10 s; the UI runs on the wall clock).</summary>
		static void WaitFor(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < 10000)
			{
				Thread.Sleep(50);
				Host.Frames(1);
			}
		}

		/// <summary>Lets a screen's slide (at most 0.4 s) end; timers (animations with no tracks) go on.</summary>
		static void Settle()
		{
			Stopwatch watch = Stopwatch.StartNew();
			do
			{
				Host.Frames(1);
			} while (((IList)GameRun.Field(UIAnimationPlayer.Instance, "animations")).Cast<UIAnimation>().Any(a => a.TrackCount > 0) && watch.ElapsedMilliseconds < 1000);
		}

		static void Play(string line)
		{
			Host.Play(line);
			Settle();
		}

		static string TapAt(UIView view)
		{
			Rect r = view.GetHitBounds();
			return "tap " + (r.left + r.right) / 2 + " " + (r.top + r.bottom) / 2;
		}

		static ShopViewController Shop
		{
			get { return (ShopViewController)GameRun.Field(GameRun.Root, "m_shopViewController"); }
		}

		static ShopProductViewController Product
		{
			get { return (ShopProductViewController)GameRun.Field(Shop, "m_productViewController"); }
		}

		static ShopSettingsViewController OpenShopSettings()
		{
			Play("tap 420 770");
			WaitForIdle();
			Play(TapAt((UIView)GameRun.Field(Shop, "m_settingsButton")));
			return (ShopSettingsViewController)GameRun.Field(Shop, "m_settingsViewController");
		}

		static bool HasLabel(UIView view, string text)
		{
			return (view is UILabel && ((UILabel)view).text == text) || view.subviews.Exists(v => HasLabel(v, text));
		}

		/// <summary>"title | message" of the alert on top, or null.</summary>
		static string AlertText()
		{
			object alert = UIAlertView.TouchHandler();
			return alert == null ? null : GameRun.Field(alert, "title") + " | " + GameRun.Field(alert, "message");
		}

		static UIView AlertButton(int index)
		{
			return ((UIView)GameRun.Field(UIAlertView.TouchHandler(), "backgroundView")).subviews[index];
		}
	}
}

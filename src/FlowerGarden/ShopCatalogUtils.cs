/*
 * Holds the fixed shop catalog data and the bookkeeping for which products count as new.
 * Initialize fills each product's slot with its name, section, icon and quantities.
 * GetNewProductCount, UpdateSeenProductState and GetSeenProductFlags treat each ProductId value as
 * a bit position in a flag word: GetSeenProductFlags produces the word from the m_new states, and
 * UpdateSeenProductState turns a word back into them. GetProductIdFromAppStoreId maps a store SKU
 * back to a ProductId by its last dot-separated part, and the price downloader relies on that
 * mapping.
 */
using System;

namespace FlowerGarden {
	public class ShopCatalogUtils {
		public ShopCatalogUtils() {}

		/// <summary>
		/// Each block reads the product's slot, sets its fields, and assigns the product back to
		/// the same slot. Any field a block does not set keeps the value it got from new
		/// ShopProduct(0) in the ShopCatalog constructor.
		/// </summary>
		public static void Initialize(ref ShopCatalog catalog) {
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsCommon];
				product.m_id = ProductId.SeedsCommon;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "commonseeds";
				product.m_icon = "SeedsCommonIcon";
				product.m_screenshotPrefix = "SeedsCommon";
				// m_seedPackIndex and the two-digit folder prefix under Seeds/ match for every
				// seed pack: 0 with 00_Common through 5 with 05_Joy.
				product.m_seedPackIndex = 0;
				product.m_dir = "Seeds/" + "00_Common";
				product.m_credits = 1;
				product.m_alreadyIncluded = false;
				catalog.m_products[(int)ProductId.SeedsCommon] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsBonus];
				product.m_id = ProductId.SeedsBonus;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "bonusseeds";
				product.m_icon = "SeedsBonusIcon";
				product.m_screenshotPrefix = "SeedsBonus";
				product.m_seedPackIndex = 1;
				product.m_dir = "Seeds/" + "01_Bonus";
				product.m_credits = 1;
				product.m_alreadyIncluded = false;
				product.m_freeInFullVersion = false;
				catalog.m_products[(int)ProductId.SeedsBonus] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.ExtraPots];
				product.m_id = ProductId.ExtraPots;
				product.m_section = (int)ShopSection.GardenOutside;
				product.m_productName = "extrapots";
				product.m_icon = "ExtraPotsIcon";
				product.m_screenshotPrefix = "ExtraPots";
				product.m_credits = 1;
				product.m_alreadyIncluded = false;
				catalog.m_products[(int)ProductId.ExtraPots] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer];
				product.m_id = ProductId.Fertilizer;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "fertilizer";
				product.m_consumable = true;
				product.m_icon = "Fertilizer1Icon";
				product.m_screenshotPrefix = "Fertilizer1";
				// The fertilizer tiers run 20, 80, 200 and 1000 doses for 1, 3, 6 and 15 credits.
				// The gift and ColorDust entries repeat the same pairs.
				product.m_fertilizerDoses = 20;
				product.m_credits = 1;
				product.m_giftable = true;
				// Fertilizer, Fertilizer2 and Fertilizer3 each point to a hidden gift product with
				// the same doses and credits. Fertilizer4 sets neither m_giftable nor m_giftId.
				product.m_giftId = ProductId.Fertilizer1Gift;
				catalog.m_products[(int)ProductId.Fertilizer] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.GardenOutdoor];
				product.m_id = ProductId.GardenOutdoor;
				product.m_section = (int)ShopSection.GardenOutside;
				product.m_productName = "gardenoutdoor";
				product.m_icon = "OutdoorGardenIcon";
				product.m_screenshotPrefix = "OutdoorGarden";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.GardenOutdoor] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsWinter];
				product.m_id = ProductId.SeedsWinter;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "winterseeds";
				product.m_icon = "SeedsWinterIcon";
				product.m_screenshotPrefix = "SeedsWinter";
				product.m_seedPackIndex = 2;
				product.m_dir = "Seeds/" + "02_Winter";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.SeedsWinter] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Greenhouse];
				product.m_id = ProductId.Greenhouse;
				product.m_section = (int)ShopSection.GardenOutside;
				product.m_productName = "greenhouse";
				product.m_icon = "GreenhouseIcon";
				product.m_screenshotPrefix = "Greenhouse";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.Greenhouse] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsLove];
				product.m_id = ProductId.SeedsLove;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "loveseeds";
				product.m_icon = "SeedsLoveIcon";
				product.m_screenshotPrefix = "SeedsLove";
				product.m_seedPackIndex = 3;
				product.m_dir = "Seeds/" + "03_Love";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.SeedsLove] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer2];
				product.m_id = ProductId.Fertilizer2;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "fertilizer2";
				product.m_consumable = true;
				product.m_icon = "Fertilizer2Icon";
				product.m_screenshotPrefix = "Fertilizer2";
				product.m_fertilizerDoses = 80;
				product.m_credits = 3;
				product.m_giftable = true;
				product.m_giftId = ProductId.Fertilizer2Gift;
				catalog.m_products[(int)ProductId.Fertilizer2] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer3];
				product.m_id = ProductId.Fertilizer3;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "fertilizer3";
				product.m_consumable = true;
				product.m_icon = "Fertilizer3Icon";
				product.m_screenshotPrefix = "Fertilizer3";
				product.m_fertilizerDoses = 200;
				product.m_credits = 6;
				product.m_giftable = true;
				product.m_giftId = ProductId.Fertilizer3Gift;
				catalog.m_products[(int)ProductId.Fertilizer3] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsGratitude];
				product.m_id = ProductId.SeedsGratitude;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "gratitudeseeds";
				product.m_icon = "SeedsGratitudeIcon";
				product.m_screenshotPrefix = "SeedsGratitude";
				product.m_seedPackIndex = 4;
				product.m_dir = "Seeds/" + "04_Gratitude";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.SeedsGratitude] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer1Gift];
				product.m_id = ProductId.Fertilizer1Gift;
				// Each gift product is hidden and has m_getPriceFromStore set to false, so
				// GetShopProductIds requests no price for it. Its m_giftId points to itself.
				product.m_productName = "fertilizer1_gift";
				product.m_consumable = true;
				product.m_hidden = true;
				product.m_fertilizerDoses = 20;
				product.m_credits = 1;
				product.m_giftId = ProductId.Fertilizer1Gift;
				product.m_getPriceFromStore = false;
				catalog.m_products[(int)ProductId.Fertilizer1Gift] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer2Gift];
				product.m_id = ProductId.Fertilizer2Gift;
				product.m_productName = "fertilizer2_gift";
				product.m_consumable = true;
				product.m_hidden = true;
				product.m_fertilizerDoses = 80;
				product.m_credits = 3;
				product.m_giftId = ProductId.Fertilizer2Gift;
				product.m_getPriceFromStore = false;
				catalog.m_products[(int)ProductId.Fertilizer2Gift] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer3Gift];
				product.m_id = ProductId.Fertilizer3Gift;
				product.m_productName = "fertilizer3_gift";
				product.m_consumable = true;
				product.m_hidden = true;
				product.m_fertilizerDoses = 200;
				product.m_credits = 6;
				product.m_giftId = ProductId.Fertilizer3Gift;
				product.m_getPriceFromStore = false;
				catalog.m_products[(int)ProductId.Fertilizer3Gift] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Fertilizer4];
				product.m_id = ProductId.Fertilizer4;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "fertilizer4";
				product.m_consumable = true;
				product.m_icon = "Fertilizer4Icon";
				product.m_screenshotPrefix = "Fertilizer4";
				product.m_fertilizerDoses = 1000;
				product.m_credits = 15;
				catalog.m_products[(int)ProductId.Fertilizer4] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.SeedsJoy];
				product.m_id = ProductId.SeedsJoy;
				product.m_section = (int)ShopSection.Seeds;
				product.m_productName = "joyseeds";
				product.m_icon = "SeedsJoyIcon";
				product.m_screenshotPrefix = "SeedsJoy";
				product.m_seedPackIndex = 5;
				product.m_dir = "Seeds/" + "05_Joy";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.SeedsJoy] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.GreenThumbPoints];
				// This entry has no section, icon or credits. Being hidden, it is excluded from
				// GetNewProductCount and skipped by UpdateSeenProductState.
				product.m_id = ProductId.GreenThumbPoints;
				product.m_productName = "greenthumbpoints";
				product.m_hidden = true;
				product.m_consumable = true;
				catalog.m_products[(int)ProductId.GreenThumbPoints] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.GardenSecret];
				product.m_id = ProductId.GardenSecret;
				product.m_section = (int)ShopSection.GardenOutside;
				product.m_productName = "gardensecret";
				product.m_icon = "GardenSecretIcon";
				product.m_screenshotPrefix = "GardenSecret";
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.GardenSecret] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.Credit];
				// Credit's ProductId value is the boundary in UpdateSeenProductState: no product
				// whose id is at or below it is ever marked new.
				product.m_id = ProductId.Credit;
				product.m_productName = "credit";
				product.m_hidden = true;
				product.m_consumable = true;
				product.m_getPriceFromStore = false;
				catalog.m_products[(int)ProductId.Credit] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.ColorDust1];
				product.m_id = ProductId.ColorDust1;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "colordust1";
				product.m_consumable = true;
				product.m_icon = "ColorDust1Icon";
				product.m_screenshotPrefix = "ColorDust";
				// The ColorDust products store their quantity in m_fertilizerDoses, and all four
				// share the ColorDust screenshot prefix.
				product.m_fertilizerDoses = 20;
				product.m_credits = 1;
				catalog.m_products[(int)ProductId.ColorDust1] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.ColorDust2];
				product.m_id = ProductId.ColorDust2;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "colordust2";
				product.m_consumable = true;
				product.m_icon = "ColorDust2Icon";
				product.m_screenshotPrefix = "ColorDust";
				product.m_fertilizerDoses = 80;
				product.m_credits = 3;
				catalog.m_products[(int)ProductId.ColorDust2] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.ColorDust3];
				product.m_id = ProductId.ColorDust3;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "colordust3";
				product.m_consumable = true;
				product.m_icon = "ColorDust3Icon";
				product.m_screenshotPrefix = "ColorDust";
				product.m_fertilizerDoses = 200;
				product.m_credits = 6;
				catalog.m_products[(int)ProductId.ColorDust3] = product;
			}
			{
				ShopProduct product = catalog.m_products[(int)ProductId.ColorDust4];
				product.m_id = ProductId.ColorDust4;
				product.m_section = (int)ShopSection.Consumables;
				product.m_productName = "colordust4";
				product.m_consumable = true;
				product.m_icon = "ColorDust4Icon";
				product.m_screenshotPrefix = "ColorDust";
				product.m_fertilizerDoses = 1000;
				product.m_credits = 15;
				catalog.m_products[(int)ProductId.ColorDust4] = product;
			}
		}

		// "New" means it is visible to the user, and they haven't seen it yet.
		public static int GetNewProductCount(ShopCatalog catalog) {
			// This counts products that are both new and not hidden. Slots whose m_id is Invalid
			// are skipped.
			int count = 0;
			for (int i = 0; i < (int)ProductId.Count; i++) {
				ShopProduct product = catalog.m_products[i];
				if (product.m_id == ProductId.Invalid) continue;
				if (product.m_new && !product.m_hidden) {
					count++;
				}
			}
			return count;
		}

		public static void UpdateSeenProductState(ref ShopCatalog catalog, uint seenFlags) {
			// Hidden and already-included products are skipped, so their m_new keeps whatever
			// value it had. Each updated product is written back into the array.
			for (int i = 0; i < (int)ProductId.Count; i++) {
				ShopProduct product = catalog.m_products[i];
				if (product.m_id == ProductId.Invalid) continue;
				if (product.m_hidden) continue;
				if (product.m_alreadyIncluded) continue;

				// Bit n of seenFlags stands for ProductId n. For example, an id above Credit with
				// its bit clear gets m_new = true, while an id at or below Credit always counts as
				// seen, whatever its bit.
				bool seen = (seenFlags & (1 << (int)product.m_id)) != 0 
								|| ((int)product.m_id <= (int)ProductId.Credit);	// only products after Credit can be new

				product.m_new = !seen;
				catalog.m_products[i] = product;
			}
		}

		public static int GetSeenProductFlags(ShopCatalog catalog) {
			// Unlike UpdateSeenProductState, this does not skip hidden products: every valid
			// product with m_new false sets its bit.
			int seenFlags = 0;
			for (int i = 0; i < (int)ProductId.Count; i++) {
				ShopProduct product = catalog.m_products[i];
				if (product.m_id == ProductId.Invalid) continue;
				if (!product.m_new) {
					// C# uses only the low five bits of an int shift count, so the explicit & 31
					// gives the same bit as the unmasked shift in UpdateSeenProductState; an id of
					// 33 maps to bit 1 in both. Bit 31 makes the returned int negative.
					seenFlags |= 1 << ((int)product.m_id & 31);
				}
			}
			return seenFlags;
		}

		public static ProductId GetProductIdFromAppStoreId(ShopCatalog catalog, string appStoreId) {
			// A null SKU maps to Invalid.
			if (appStoreId == null) return ProductId.Invalid;
			int lastDot = appStoreId.LastIndexOf('.');
			// Only the text after the last dot is compared: x.y.greenthumbpoints becomes
			// greenthumbpoints, and a SKU with no dot is used whole. A SKU ending in a dot leaves
			// an empty string, which returns Invalid on the next line.
			string unprefixedId = (lastDot >= 0) ? appStoreId.Substring(lastDot + 1) : appStoreId;
			if (String.IsNullOrEmpty(unprefixedId)) return ProductId.Invalid;

			for (int i = 0; i < (int)ProductId.Count; i++) {
				ShopProduct product = catalog.m_products[i];
				if (product.m_id == ProductId.Invalid) continue;
				// This is a linear search over all slots, and the first product whose name equals
				// the unprefixed id wins.
				if (product.m_productName == unprefixedId) return product.m_id;
			}
			return ProductId.Invalid;
		}
	}
}

/*
 * Tracks purchased products as a 32-bit mask with one bit per ProductId value, kept both in game
 * state and in a keychain entry. SetPurchase sets a product's bit and applies its effect to seeds
 * or to game-state totals. EnablePurchases replays the unlocks for listed products whose bits are
 * already set. UpdateKeychain merges bits into the keychain and never removes any.
 */
namespace FlowerGarden
{
using System.IO;

public struct Purchases
{
	/// <summary>
	/// Bit n set means ProductId n was bought, so product ids must be below 32.
	/// </summary>
	public uint m_products;

    /// <summary>
    /// The int argument is unused; it only gives the struct an explicit constructor that zeroes the
    /// mask.
    /// </summary>
    public Purchases(int parameterless)
    {
        m_products = 0x00000000;
    }

	public void Write(BinaryWriter writer)
    {
		writer.Write( m_products );
    }

	public void Read(BinaryReader reader)
    {
		m_products = reader.ReadUInt32();
    }

}

public class PurchaseUtils
{
    public static bool WasPurchased(ProductId productId, GameState state)
    {
        // For example, product 3 gives the mask 0b1000.
        int shifted = 1 << (int) productId;
        bool result = (state.m_purchases.m_products & shifted) != 0;
        return result;
    }

    public static void UpdateKeychain(Purchases purchases)
    {
        uint oldvalue   = GetPurchasedItemsFromKeychain();
        // The OR keeps bits already stored in the keychain, so they are never cleared here.
        uint newvalue   = oldvalue | purchases.m_products;

        string strvalue = newvalue.ToString();

        KeychainUtils.SetKey(strvalue, "fgpurchases");
    }

    public static uint GetPurchasedItemsFromKeychain()
    {
        string  string1 = KeychainUtils.GetKey("fgpurchases");

        uint v1 = 0;
        // A missing or unparseable value leaves 0, meaning nothing purchased.
        uint.TryParse(string1, out v1);

        return v1;
    }

    public static void EnablePurchases(AppData appData)
    {
        // Only unlock-type products are replayed; consumables such as fertilizer, colour dust,
        // points and credit are left out, and doses is passed as 0.
        ProductId[] ids =
            {
                ProductId.SeedsCommon,
                ProductId.SeedsBonus,
                ProductId.SeedsWinter,
                ProductId.SeedsLove,
                ProductId.SeedsGratitude,
                ProductId.SeedsJoy,

                ProductId.ExtraPots,
                ProductId.GardenOutdoor,
                ProductId.Greenhouse,
                ProductId.GardenSecret 
            };

        foreach(ProductId id in ids)
        {
            if (WasPurchased(id, appData.m_gameState))
            {
                SetPurchase(ref appData.m_gameState, ref appData.m_seeds, appData.m_garden, id, 0);
                appData.m_shopCatalog.m_products[(int) id].m_new = false;
            }
        }
    }
    
	public static void SetPurchase(ref GameState state, ref Seeds seeds, FlowerGarden garden, ProductId productId, int doses)
    {
		// The bit is set for every product, consumables included.
		state.m_purchases.m_products |= (1U << ((int) productId));
		
		// Checked on every call, so the Common unlocks are reapplied whenever that bit is set,
		// whatever product is being recorded.
		if(PurchaseUtils.WasPurchased(ProductId.SeedsCommon, state))
		{
			SeedGroup group = seeds.m_groups[0 /*Common*/];
			for(int i = 0; i < group.m_count; i++)
            {
				int index = group.m_seedIndices[i];
				seeds.m_seeds[index].m_available = true;
			}
			
			// Owning the Common pack lowers the unlock requirements of these seeds.
			seeds.m_seeds[ (int) SeedType.Dahlia ].m_unlock.m_flowersGrownSeedIndex = 0;
			seeds.m_seeds[ (int) SeedType.Carnation ].m_unlock.m_flowersGrownSeedIndex = 3;
			
			seeds.m_seeds[ (int) SeedType.Clover ].m_unlock.m_flowersGrownSeedIndex = 0;
			seeds.m_seeds[ (int) SeedType.Clover ].m_unlock.m_minPotsGrown = 0;
			seeds.m_seeds[ (int) SeedType.Clover ].m_unlock.m_minBouquetsSent = 2;
		}
		
		switch(productId)
		{
			case ProductId.SeedsBonus:
				seeds.m_groups[1 /*Bonus*/].m_available = true;
				break;
			case ProductId.SeedsWinter:
				seeds.m_groups[2 /*Winter*/].m_available = true;
				break;
			case ProductId.SeedsLove:
				seeds.m_groups[3 /*Love*/].m_available = true;
				break;
			case ProductId.SeedsGratitude:
				seeds.m_groups[4 /*Gratitude*/].m_available = true;
				break;
			case ProductId.SeedsJoy:
				seeds.m_groups[5 /*Get well*/].m_available = true;
				break;
			// ExtraPots only records its bit.
			case ProductId.ExtraPots:
				break;
			case ProductId.Fertilizer:
			case ProductId.Fertilizer2:
			case ProductId.Fertilizer3:
			case ProductId.Fertilizer4:
				// For consumables, doses is the amount added to the total.
				GameStateUtils.ChangeFertilizerTotal( ref state, doses );
				break;
			case ProductId.ColorDust1:
			case ProductId.ColorDust2:
			case ProductId.ColorDust3:
			case ProductId.ColorDust4:
				GameStateUtils.ChangeColorDustTotal( ref state, doses );
				break;
			case ProductId.GreenThumbPoints:
				GameStateUtils.AwardGreenThumbPoints( ref state, doses );
				break;
			case ProductId.Credit:
				GameStateUtils.ChangeCreditTotal( ref state, doses );
				break;
			default:
				break;
		}
	}
}

} //namespace FlowerGarden

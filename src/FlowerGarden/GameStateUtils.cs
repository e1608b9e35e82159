/*
 * Static helpers that read and change a GameState's seed packet unlocks and consumable counts, and
 * mirror those values into keychain entries so they can be restored. Unlock checks walk the packet
 * array in step with the seed table by index, test each seed's UnlockCondition against Statistics,
 * then mark packets and save the game state. Counters (credits, fertilizer, color dust, green
 * thumb points) are written to the keychain as decimal strings on every change. The
 * Update...FromKeychain methods take the larger of the stored and in-memory values, so a restore
 * can raise them but never lower them. Unlock flags are kept in the keychain as 32-seed bitmasks,
 * one per key.
 */
using System;

namespace FlowerGarden
{
	public class GameStateUtils
	{
		public GameStateUtils ()
		{
		}

		/// <summary>
		/// Counts packets that are both unlocked and still flagged new, looking only at seeds
		/// listed in groups marked available; seeds in unavailable groups are skipped.
		/// </summary>
		public static int GetNewSeedCount(GameState gameState, Seeds seeds)
		{
			int count = 0;
			for(int i=0; i<Seeds.MAX_GROUP_COUNT; ++i)
			{
				SeedGroup seedGroup = seeds.m_groups[i];
				if(!seedGroup.m_available)
					continue;
				
				for(int j=0; j<seedGroup.m_count; ++j)
				{
					// go through seeds, check packet - unlocked && new
					int index = seedGroup.m_seedIndices[j];
					if(gameState.m_packets[index].m_unlocked && gameState.m_packets[index].m_new)
						count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Builds a hint for the first unlock requirement that applies, checking bouquets, then
		/// pots planted, then pots grown of a gate seed; if none applies, txt stays empty. For
		/// example, m_minPotsGrown of 3 picks the two-argument grow message, filled with 3 and the
		/// gate seed's name.
		/// </summary>
		public static void GetUnlockString(out string txt, int seedIndex, Seeds seeds, GameState gameState)
		{
			txt = string.Empty;
			UnlockCondition unlock = seeds.m_seeds[seedIndex].m_unlock;
			if(unlock.m_minBouquetsSent > 0)
			{
				string toLoc = Loc.NSLocalizedString("Send at least {0} bouquets to unlock it.", null);
				txt = string.Format(toLoc, unlock.m_minBouquetsSent);
			}
			else if(unlock.m_minPotsPlanted > 0)
			{
				string toLoc = Loc.NSLocalizedString("Plant at least {0} pots to unlock it.", null);
				txt = string.Format(toLoc, unlock.m_minPotsPlanted);
			}
			else if(unlock.m_minPotsGrown > 0 && unlock.m_flowersGrownSeedIndex >= 0)
			{
				// The gate seed is named only once its own packet is unlocked; otherwise a generic
				// message is shown.
				if(gameState.m_packets[unlock.m_flowersGrownSeedIndex].m_unlocked)
				{
					Seed gateSeed = seeds.m_seeds[unlock.m_flowersGrownSeedIndex];
					if(unlock.m_minPotsGrown == 1)
					{
						string toLoc = Loc.NSLocalizedString("Grow one pot of {0} to unlock it.", null);
						txt = string.Format(toLoc, gateSeed.m_name);
					}
					else
					{
						string toLoc = Loc.NSLocalizedString("Grow {0} pots of {1} to unlock it.", null);
						txt = string.Format(toLoc, unlock.m_minPotsGrown, gateSeed.m_name);
					}
				}
				else
				{
					txt = Loc.NSLocalizedString("You need to unlock other seeds first.", null);
				}
			}
		}

		public static void ChangeCreditTotal(ref GameState state, int creditDelta)
		{
			// Clamped at zero, so a debit larger than the balance leaves 0 rather than a negative
			// count; the new total is then stored under the credits key.
			state.m_credits = Math.Max(0, state.m_credits + creditDelta);
			string creditStr = state.m_credits.ToString();
			KeychainUtils.SetKey(creditStr, "credits");
		}

		/// <summary>
		/// Sets new as well as unlocked, so the packet is counted by GetNewSeedCount.
		/// </summary>
		public static void UnlockPacket(ref PacketState state)
		{
			state.m_unlocked = true;
			state.m_new = true;
		}

		public static bool IsUnlockedByDefault(Seed seed)
		{
			// A seed with id -1 is never treated as unlocked by default.
			if(seed.m_id == -1)
				return false;
			
			UnlockCondition cond = seed.m_unlock;
			// Default unlock requires every condition field to be zero, including the gate seed
			// index.
			return (cond.m_minPotsGrown == 0
					&& cond.m_flowersGrownSeedIndex == 0
					&& cond.m_minPotsPlanted == 0
					&& cond.m_minBouquetsSent == 0
					&& cond.m_minPerfectGrowth == 0);
		}

    public static bool CanBeUnlocked(Seed seed, Statistics stats)
    {
      if(seed.m_id == -1 || !seed.m_available)
        return false;
        
      UnlockCondition unlockCond = seed.m_unlock;
      // A minimum of -1 pots planted makes the seed unreachable through statistics, whatever the
      // other counts are.
      if(unlockCond.m_minPotsPlanted == -1)
        return false;
        
      if(stats.m_potsPlantedCount < unlockCond.m_minPotsPlanted)
        return false;
        
      // The grown-pots check applies only when a positive minimum is set; it then indexes the
      // per-seed grown counts by the gate seed index.
      if(unlockCond.m_minPotsGrown > 0 && stats.m_potsGrownCount[unlockCond.m_flowersGrownSeedIndex] < unlockCond.m_minPotsGrown)
        return false;
        
      if(stats.m_bouquetsSentCount < unlockCond.m_minBouquetsSent)
        return false;
        
      if(stats.m_perfectPotsCount < unlockCond.m_minPerfectGrowth)
        return false;
        
      return true;
    }

    public static void CheckForUnlockedSeedsByDefault(ref GameState gameState, Seeds seeds)
    {
      // Sets only unlocked, not new, and does not touch the keychain; the game state is saved even
      // when nothing changed.
      for(int i=0; i<Packets.MaxPacketCount; ++i)
      {
        PacketState packetState = gameState.m_packets[i];
        if(packetState.m_unlocked)
          continue;
          
        Seed seed = seeds.m_seeds[i];
        if(IsUnlockedByDefault(seed))
        {
          gameState.m_packets[i].m_unlocked = true;
        }
      }
      
      SerializationUtils.SaveGameState(gameState);
    }

    /// <summary>
    /// Unlocks each still-locked packet whose seed passes CanBeUnlocked, marks it new, records it
    /// in the keychain bitmask, and saves the game state once at the end, only if at least one
    /// packet changed.
    /// </summary>
    public static void CheckForUnlockedSeeds(ref GameState gameState, Seeds seeds, Statistics stats)
    {
      bool somethingUnlocked = false;
      
      for(int i=0; i<Packets.MaxPacketCount; ++i)
      {
        // Check if the packet is already unlocked
        PacketState packetState = gameState.m_packets[i];
        
        if(packetState.m_unlocked)
          continue;
          
        Seed seed = seeds.m_seeds[i];
        if(CanBeUnlocked(seed, stats))
        {
          UnlockPacket(ref packetState);
          somethingUnlocked = true;
          // The updated local is stored back at the same index, so the array holds the new
          // unlocked and new flags.
          gameState.m_packets[i] = packetState;
          UnlockSeedInKeychain(i);
        }
      }
      
      if(somethingUnlocked)
      {
        SerializationUtils.SaveGameState(gameState);
      }
    }

    public static int GetUnlockedSeedCount(GameState gameState, Seeds seeds)
    {
      int count = 0;
      for(int i=0; i<Packets.MaxPacketCount; ++i)
      {
        // A packet counts only if its seed is also available, so unlocked but unavailable seeds
        // are excluded.
        if(gameState.m_packets[i].m_unlocked && seeds.m_seeds[i].m_available)
          count++;
      }
      
      return count;
    }

    public static void UnlockAllSeeds(ref GameState gameState)
    {
       // Sets only unlocked; nothing is saved or written to the keychain here.
       for(int i=0; i<Packets.MaxPacketCount; ++i)
       {
         gameState.m_packets[i].m_unlocked = true;
       }
    }

    public static void UnlockSeedInKeychain(int seedNumber)
    {
      // Each seed number maps to a keychain key and a bit: seed 37 gives group 1, bit 5, so bit 5
      // of the value under unlocked1 is set. Reading the stored value first keeps the bits already
      // set for other seeds.
      int group = seedNumber / 32;
      int bit = seedNumber % 32;
      uint flags = GetUnlockedSeedsFromKeychain(group);
      uint newFlags = flags | (uint)(1 << bit);
      string newFlagsStr = newFlags.ToString();
      string key = "unlocked" + group;
      KeychainUtils.SetKey(newFlagsStr, key);
    }

    public static uint GetUnlockedSeedsFromKeychain(int flagsGroup)
    {
      string key = "unlocked" + flagsGroup;
      string value = KeychainUtils.GetKey(key);
      uint flags = 0;
      // A missing or unparseable value leaves flags at 0, which reads as no seeds unlocked in that
      // group.
      uint.TryParse(value, out flags);
      return flags;
    }

    public static void UpdateUnlockedSeedsFromKeychain(ref GameState state)
    {
      // Four groups of 32 bits cover packet indices 0 to 127; each set bit unlocks packet
      // group*32+bit, and keychain bits never clear an unlock already held in state.
      uint flagsGroupCount = 4;
      for(int group=0; group<flagsGroupCount; ++group)
      {
        uint flags = GetUnlockedSeedsFromKeychain(group);
        if(flags != 0)
        {
          for(int bit=0; bit<32; ++bit)
          {
            if((flags & (1u << bit)) != 0)
            {
              state.m_packets[group * 32 + bit].m_unlocked = true;
            }
          }
        }
      }
    }

    public static void AwardGreenThumbPoints(ref GameState state, int points)
    {
      int prevPoints = state.m_greenThumbPoints;
      state.m_greenThumbPoints += points;
      string str = state.m_greenThumbPoints.ToString();
      KeychainUtils.SetKey(str, "greenthumb");
      // The threshold comes from the points held before this award, so crossing it grants a
      // credit; even a large award yields at most one credit per call.
      int pointsForNextCredit = CreditTableUtils.GetPointsForNextCredit(prevPoints);
      if(pointsForNextCredit <= state.m_greenThumbPoints)
      {
        ChangeCreditTotal(ref state, 1);
      }
    }

    public static int GetGreenThumbPointsFromKeychain()
    {
      return KeychainUtils.GetKeyInt("greenthumb");
    }

    public static bool CheckAllSeedsInGroupUnlocked(int groupIndex, GameState state, Seeds seeds)
    {
      var seedGroup = seeds.m_groups[groupIndex];
      // Returns false for an unavailable group, or for any member seed that is unavailable or
      // locked; an available group with a count of 0 returns true.
      if(!seedGroup.m_available)
        return false;
      for(int i=0; i<seedGroup.m_count; ++i)
      {
        int seedIndex = seedGroup.m_seedIndices[i];
        if(!seeds.m_seeds[seedIndex].m_available)
          return false;
        if(!state.m_packets[seedIndex].m_unlocked)
          return false;
      }
      return true;
    }

    public static int GetCreditsFromKeychain()
    {
      return KeychainUtils.GetKeyInt("credits");
    }

    public static void ChangeFertilizerTotal(ref GameState state, int fertilizerDelta)
    {
      state.m_fertilizerCount = Math.Max(0, state.m_fertilizerCount + fertilizerDelta);
      string str = state.m_fertilizerCount.ToString();
      KeychainUtils.SetKey(str, "fertilizer");
    }

    public static int GetFertilizerFromKeychain()
    {
      return KeychainUtils.GetKeyInt("fertilizer");
    }

    public static void ChangeColorDustTotal(ref GameState state, int delta)
    {
      state.m_colorDustCount = Math.Max(0, state.m_colorDustCount + delta);
      string str = state.m_colorDustCount.ToString();
      KeychainUtils.SetKey(str, "colordust");
    }

    public static int GetColorDustFromKeychain()
    {
      return KeychainUtils.GetKeyInt("colordust");
    }

    public static void UpdateFromUbiquitousState(ref GameState state, UbiquitousState ubiqState)
    {
      for(int i=0; i<Packets.MaxPacketCount; ++i)
      {
        // Merges by OR: the ubiquitous state can unlock packets and add purchase bits but never
        // clears either.
        if(ubiqState.packetUnlocked[i])
          state.m_packets[i].m_unlocked = true;
      }
      
      state.m_purchases.m_products |= ubiqState.purchasedItems;
    }

    public static void GetUbiquitousState(ref UbiquitousState ubiqState, GameState state)
    {
      for(int i=0; i<Packets.MaxPacketCount; ++i)
      {
        // Overwrites every flag, copying locked as well as unlocked states, then replaces the
        // whole purchase mask.
        ubiqState.packetUnlocked[i] = state.m_packets[i].m_unlocked;
      }
      
      ubiqState.purchasedItems = state.m_purchases.m_products;
    }

    public static void UpdateConsumablesFromKeychain(ref GameState state)
    {
      // Each counter takes the larger of the in-memory value and the keychain value, so this can
      // only raise it.
      state.m_fertilizerCount = Math.Max(state.m_fertilizerCount, GetFertilizerFromKeychain());

      state.m_credits = Math.Max(state.m_credits, GetCreditsFromKeychain());

      state.m_colorDustCount = Math.Max(state.m_colorDustCount, GetColorDustFromKeychain());

    }

    public static void UpdateGreenThumbPointsFromKeychain(ref GameState state)
    {
      state.m_greenThumbPoints = Math.Max(state.m_greenThumbPoints, GetGreenThumbPointsFromKeychain());
    }

    public static int RestorePurchasesFromKeychain(ref AppData appData) 
    {
      int productsRestored = 0;
      uint keychainPurchases = PurchaseUtils.GetPurchasedItemsFromKeychain();
      // Bit i of the keychain purchase mask corresponds to ProductId i. Consumables are skipped,
      // and a product is restored only if its bit is set and the game state does not already
      // record it as purchased.
      for(int i=0; i < (int)ProductId.Count; ++i) {
        ShopProduct product = appData.m_shopCatalog.m_products[i];
        if(product.m_consumable)
          continue;
        if(((keychainPurchases & (1u << i)) != 0) 
          && !PurchaseUtils.WasPurchased((ProductId)i, appData.m_gameState)) {
          // do purchase flag set
          PurchaseUtils.SetPurchase(ref appData.m_gameState, ref appData.m_seeds,
            appData.m_garden, product.m_id, product.m_fertilizerDoses);
          product.m_new = false;
          productsRestored += 1;
        }
      }
      
      // The keychain is rewritten only when something was restored; the return value is the number
      // of products restored.
      if(productsRestored > 0) {
        PurchaseUtils.UpdateKeychain(appData.m_gameState.m_purchases);
      }
      return productsRestored;
    }
	}
}

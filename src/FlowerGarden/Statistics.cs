/*
 * Holds the player's lifetime counters and one-off flags, and saves and loads them as a flat
 * binary record. Write and Read walk the fields in one fixed order with no tags or lengths, so the
 * two methods must match field for field and type for type. Both arrays must be allocated before
 * Read, which the int constructor does. The record is 102 bytes plus 4 per seed: each float, int
 * and the uint take 4 bytes, the double takes 8 and each bool takes 1.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
    public struct Statistics : IReadFromStream, IWriteToStream
    {
        public float m_timeSpent;
        public float m_timeSpentInPlantCare;
        public int m_potsPlantedCount;
        public int m_bouquetsSentCount;
        public int m_perfectPotsCount;
        public int m_overwaterCount;
        public int m_dryCount;
        public int m_cutFlowerCount;
        public bool m_wateredPlant;
        public bool m_garden0Displayed;
        public bool m_garden1Displayed;
        public bool m_garden2Displayed;
        /// <summary>
        /// One count per seed slot, sized Seeds.MAX_SEED_COUNT; changing that constant changes the
        /// record length, so data written with a different count no longer lines up.
        /// </summary>
        public int[] m_potsGrownCount;
        public int m_fertilizerAwarded;
        public bool m_valentinesDayAwarded;
        public bool m_valentinesDayDisplayed;
        public bool m_checkedForCredit;
        public bool m_giftedOneItem;
        public double m_lastRandomEventCheckTime;
        /// <summary>
        /// Ten launch times with the newest at index 0, as StatisticsUtils.LogAppLaunch fills it;
        /// -1 marks a slot not yet used.
        /// </summary>
        public float[] m_appLaunchLog;
        public bool m_christmasEventHappened;
        public bool m_garden3Displayed;
        public int m_requestsInARow;
        public uint m_seenBouquetBackgroundFlags;

        /// <summary>
        /// Sets every counter and flag to zero or false, allocates both arrays and fills the launch
        /// log with -1. A default-constructed Statistics has null arrays, so Read or Write on it
        /// throws NullReferenceException.
        /// </summary>
        public Statistics(int parameterless)
        {
            m_timeSpent = 0.0f;
            m_timeSpentInPlantCare = 0.0f;
            m_potsPlantedCount = 0;
            m_bouquetsSentCount = 0;
            m_perfectPotsCount = 0;
            m_overwaterCount = 0;
            m_dryCount = 0;
            m_cutFlowerCount = 0;
            m_wateredPlant = false;
            m_garden0Displayed = false;
            m_garden1Displayed = false;
            m_garden2Displayed = false;
            m_potsGrownCount = new int[Seeds.MAX_SEED_COUNT];
            for (int i = 0; i < Seeds.MAX_SEED_COUNT; ++i)
            {
                m_potsGrownCount[i] = 0;
            }
            m_fertilizerAwarded = 0;
            m_valentinesDayAwarded = false;
            m_valentinesDayDisplayed = false;
            m_checkedForCredit = false;
            m_giftedOneItem = false;
            m_lastRandomEventCheckTime = 0.0;
            m_appLaunchLog = new float[10];
            for (int i = 0; i < 10; ++i)
            {
                m_appLaunchLog[i] = -1.0f;
            }
            m_christmasEventHappened = false;
            m_garden3Displayed = false;
            m_requestsInARow = 0;
            m_seenBouquetBackgroundFlags = 0;
        }

        /// <summary>
        /// Writes a fixed number of array entries rather than each array's Length, so an array
        /// shorter than Seeds.MAX_SEED_COUNT or 10 throws IndexOutOfRangeException.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(m_timeSpent);
            writer.Write(m_timeSpentInPlantCare);
            writer.Write(m_potsPlantedCount);
            writer.Write(m_bouquetsSentCount);
            writer.Write(m_perfectPotsCount);
            writer.Write(m_overwaterCount);
            writer.Write(m_dryCount);
            writer.Write(m_cutFlowerCount);
            writer.Write(m_wateredPlant);
            writer.Write(m_garden0Displayed);
            writer.Write(m_garden1Displayed);
            writer.Write(m_garden2Displayed);
            for (int i = 0; i < Seeds.MAX_SEED_COUNT; ++i)
            {
                writer.Write(m_potsGrownCount[i]);
            }
            writer.Write(m_fertilizerAwarded);
            writer.Write(m_valentinesDayAwarded);
            writer.Write(m_valentinesDayDisplayed);
            writer.Write(m_checkedForCredit);
            writer.Write(m_giftedOneItem);
            writer.Write(m_lastRandomEventCheckTime);
            for (int i = 0; i < 10; ++i)
            {
                writer.Write(m_appLaunchLog[i]);
            }
            writer.Write(m_christmasEventHappened);
            writer.Write(m_garden3Displayed);
            writer.Write(m_requestsInARow);
            writer.Write(m_seenBouquetBackgroundFlags);
        }

        /// <summary>
        /// Reads into the existing arrays in place, so they must already have full size. A stream
        /// that ends early throws EndOfStreamException partway through, and the fields read before
        /// that point are already overwritten.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            m_timeSpent = reader.ReadSingle();
            m_timeSpentInPlantCare = reader.ReadSingle();
            m_potsPlantedCount = reader.ReadInt32();
            m_bouquetsSentCount = reader.ReadInt32();
            m_perfectPotsCount = reader.ReadInt32();
            m_overwaterCount = reader.ReadInt32();
            m_dryCount = reader.ReadInt32();
            m_cutFlowerCount = reader.ReadInt32();
            m_wateredPlant = reader.ReadBoolean();
            m_garden0Displayed = reader.ReadBoolean();
            m_garden1Displayed = reader.ReadBoolean();
            m_garden2Displayed = reader.ReadBoolean();
            for (int i = 0; i < Seeds.MAX_SEED_COUNT; ++i)
            {
                m_potsGrownCount[i] = reader.ReadInt32();
            }
            m_fertilizerAwarded = reader.ReadInt32();
            m_valentinesDayAwarded = reader.ReadBoolean();
            m_valentinesDayDisplayed = reader.ReadBoolean();
            m_checkedForCredit = reader.ReadBoolean();
            m_giftedOneItem = reader.ReadBoolean();
            m_lastRandomEventCheckTime = reader.ReadDouble();
            for (int i = 0; i < 10; ++i)
            {
                m_appLaunchLog[i] = reader.ReadSingle();
            }
            m_christmasEventHappened = reader.ReadBoolean();
            m_garden3Displayed = reader.ReadBoolean();
            m_requestsInARow = reader.ReadInt32();
            m_seenBouquetBackgroundFlags = reader.ReadUInt32();
        }
    }
}

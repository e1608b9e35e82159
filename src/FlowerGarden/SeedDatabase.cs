/*
 * Holds the per-seed records loaded from binary seed data and the groups that list them. Seed.Read
 * consumes one record field by field and delegates the nested plant info, growth info and unlock
 * condition to their own Read methods, so the read order is the file layout. The int-taking
 * constructors exist because these are structs: they set the non-zero defaults, such as -1 in the
 * id and unlock fields, that new or default would leave at zero.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace FlowerGarden
{
    public struct UnlockCondition
    {
        public int m_minPotsPlanted;
        public int m_minPotsGrown;
        public int m_flowersGrownSeedIndex;
        public int m_minBouquetsSent;
        public int m_minPerfectGrowth;

        /// <summary>
        /// The argument is ignored. It only selects this constructor, which sets every field to -1
        /// where new UnlockCondition() would give zeros.
        /// </summary>
        public UnlockCondition(int parameterless)
        {
            m_minPotsPlanted = -1;
            m_minPotsGrown = -1;
            m_flowersGrownSeedIndex = -1;
            m_minBouquetsSent = -1;
            m_minPerfectGrowth = -1;
        }


        /// <summary>
        /// Reads five 32-bit integers in declaration order. The record occupies 20 bytes of the
        /// stream.
        /// </summary>
        public void Read(BinaryReader source)
        {
            m_minPotsPlanted = source.ReadInt32();
            m_minPotsGrown = source.ReadInt32();
            m_flowersGrownSeedIndex = source.ReadInt32();
            m_minBouquetsSent = source.ReadInt32();
            m_minPerfectGrowth = source.ReadInt32();
        }
    }

    public struct Seed
    {
        /// <summary>
        /// Neither SeedVersion nor SeedDataType is checked by Read; they only describe the seed
        /// data format.
        /// </summary>
        public const UInt32 SeedVersion = 2;
        public static UInt32 SeedDataType = MakeFourCc.Do('f','g','s','d');

        public int m_id;  // Commerce item id
        public string m_name;
        public int m_care;    // --watering level
        public int m_amountFromSeed;   // how much a pot produces, hidden pots produce more than this
        public int m_packetTemplate;
        public PlantInfo m_info;
        public PlantGrowthInfo m_growth;
        public UnlockCondition m_unlock;
        public int m_group;
        public bool m_available;
        public int m_indexInGroup;
        public bool m_constantBlooms;

        /// <summary>
        /// The argument is ignored. It selects this constructor so the struct gets these defaults
        /// instead of all zeros.
        /// </summary>
        public Seed(int parameterless)
        {
            m_id = -1;
            m_care = 1;
            m_amountFromSeed = 3;
            m_packetTemplate = -1;
            m_available = true;
            m_indexInGroup = -1;
            m_constantBlooms = false;
            m_name = null;
            m_info = new PlantInfo(0);
            m_growth = new PlantGrowthInfo(0);
            m_unlock = new UnlockCondition(0);
            m_group = 0;
        }

        public void Read(BinaryReader source)
        {
            m_id = source.ReadInt32();
            // A one-element char array holds '\0', so TrimEnd strips the padding that fills the
            // fixed name field.
            char[] trimChars = new char[1];
            // ReadChars counts characters, not bytes. The name takes 128 bytes only when each
            // character is one byte in the reader's encoding.
            m_name = new string(source.ReadChars(128)).TrimEnd(trimChars);
            m_care = source.ReadInt32();
            m_amountFromSeed = source.ReadInt32();
            m_packetTemplate = source.ReadInt32();
            // These reads are called on the fields themselves, so the data is read into this
            // record in stream order.
            m_info.Read(source);
            m_growth.Read(source);
            m_unlock.Read(source);
            m_group = source.ReadInt32();
            m_available = (source.ReadInt32() != 0); // 4 bytes for bool for a better alignment
            m_indexInGroup = source.ReadInt32();
            // The record ends with one byte for this flag, so records are not padded to a multiple
            // of 4 bytes.
            m_constantBlooms = (source.ReadByte() != 0); // 1 byte for bool for space efficiency		
        }
    }

    public struct SeedGroup
    {

        public bool m_available;

        public string m_name;
        public string m_dir;

        public int m_count;
        /// <summary>
        /// Allocated at the full per-group capacity while m_count starts at 0, so only the first
        /// m_count entries are meaningful.
        /// </summary>
        public int[] m_seedIndices;


        /// <summary>
        /// The argument is ignored. It selects this constructor so the index array exists, which
        /// default(SeedGroup) would leave null.
        /// </summary>
        public SeedGroup(int parameterless)
        {
            m_available = false;
            m_name = null;
            m_dir = null;
            m_count = 0;
            m_seedIndices = new int[PlantParams.MaxSeedPacketsPerGroup];
        }
    }
}

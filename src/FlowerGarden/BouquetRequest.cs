/*
 * Holds one bouquet request — up to three seed indices with a flower amount each, a reward and a
 * flavor text index — in a fixed binary layout. Write and Read use the same field order. They
 * always cover all MaxFlowerTypeCount slots of both arrays, whatever flowerTypeCount is, so each
 * record is 2 one-byte bools plus 9 four-byte ints, or 38 bytes.
 */
using System.IO;
using LanvaNor;
using StorageUtils;

namespace FlowerGarden
{
    public class BouquetRequestParams
    {
        /// <summary>
        /// Length of seedIndices and flowerAmount, and the upper bound that IsValid checks
        /// flowerTypeCount against.
        /// </summary>
        public static readonly int MaxFlowerTypeCount = 3;

        /// <summary>
        /// Growth fraction a flower must reach before BouquetMeetsRequest counts it toward the
        /// request.
        /// </summary>
        public static readonly float MinAgePercentage = 0.7f;
    }

    public struct BouquetRequest : IReadFromStream, IWriteToStream
    {
        public const uint BouquetRequestVersion = 1;

        public bool active;
        public bool seen;

        public int flowerTypeCount;

        /// <summary>
        /// Only the first flowerTypeCount entries are meaningful; the rest are still written and
        /// read.
        /// </summary>
        public int[] seedIndices;
        public int[] flowerAmount;

        public int rewardPoints;
        public int flavorTextIndex;

        /// <summary>
        /// The int argument is ignored and exists only so this constructor can allocate the arrays.
        /// A default(BouquetRequest) has null arrays, and Read would then throw.
        /// </summary>
        public BouquetRequest(int parameterless)
        {
            active = false;
            seen = false;

            flowerTypeCount = 0;

            rewardPoints = 0;
            
            flavorTextIndex = 0;

            seedIndices = new int[BouquetRequestParams.MaxFlowerTypeCount];
            flowerAmount = new int[BouquetRequestParams.MaxFlowerTypeCount];
        }

        /// <summary>
        /// Type tag built from four characters by MakeFourCc.Do.
        /// </summary>
        public static uint BouquetRequestDataType = MakeFourCc.Do('f', 'g', 'b', 'r');

        public void Write(BinaryWriter writer)
        {
            writer.Write(active);
            writer.Write(seen);

            writer.Write(flowerTypeCount);
            for (int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++)
            {
                writer.Write(seedIndices[i]);
            }
            for (int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++)
            {
                writer.Write(flowerAmount[i]);
            }

            writer.Write(rewardPoints);

            writer.Write(flavorTextIndex);
        }

        /// <summary>
        /// Needs arrays allocated by the int constructor. Values are read without range checks;
        /// IsValid does that checking.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            active = reader.ReadBoolean();
            seen = reader.ReadBoolean();

            flowerTypeCount = reader.ReadInt32();
            for (int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++)
            {
                seedIndices[i] = reader.ReadInt32();
            }
            for (int i = 0; i < BouquetRequestParams.MaxFlowerTypeCount; i++)
            {
                flowerAmount[i] = reader.ReadInt32();
            }

            rewardPoints = reader.ReadInt32();

            flavorTextIndex = reader.ReadInt32();
        }
    }
}

/*
 * Models a bouquet built from garden plants: up to PlantParams.MaxBouquetFlowerCount flowers, each
 * holding its own PlantInfo, spread evenly around a vertical axis. It also keeps a gift tag, a
 * background choice, camera angles and recipient details. Each flower's water state, color dust
 * count and age live in arrays indexed in step with the flower array. Reset and RemoveAllFlowers
 * clear state, and Add inserts a flower at a random position. Write and Read handle every field in
 * one fixed order, so the two must always be changed together.
 */
using System;
using System.IO;

namespace FlowerGarden
{
public class TransportName
{
    public static string[] Names = {"invalid", "email", "fb", "sms", "twitter"};
}

/// <summary>
/// An image name plus the green thumb points the player needs before this background can be chosen.
/// </summary>
public struct BouquetBackgroundInfo
{
    public readonly string name;
    public readonly int pointsToUnlock;

    public BouquetBackgroundInfo(string n, int points)
    {
        name = n;
        pointsToUnlock = points;
    }
}

public class BouquetParams
{
    public static int TagWidth = 256;
    public static int TagHeight = 128;
    public const float CameraXRot = 0.6f;
    public const int TagFontSize = 12;
    public const int MaxTagTextCharCount = 256;
    public const int MaxRecipientCharCount = 64;
    public const int MaxRecipientUrlCharCount = 256;
    /// <summary>
    /// The index order here is the page order in the background picker, which passes that index to
    /// SetBackground. BackgroundTextureCount must match the number of entries, 13.
    /// </summary>
    public static BouquetBackgroundInfo[] BackgroundInfos = {
        new BouquetBackgroundInfo("FrameGreen", 0),
        new BouquetBackgroundInfo("FramePink", 0),
        new BouquetBackgroundInfo("FrameBlue", 0),
        new BouquetBackgroundInfo("FrameOrange", 0),
        new BouquetBackgroundInfo("FrameGrey", 0),
        new BouquetBackgroundInfo("FrameBlack", 0),
        new BouquetBackgroundInfo("Hearts1", 0),
        new BouquetBackgroundInfo("Hearts2", 0),
        new BouquetBackgroundInfo("TornPaper", 800),
        new BouquetBackgroundInfo("CrumpledRed", 1200),
        new BouquetBackgroundInfo("Denim", 2200),
        new BouquetBackgroundInfo("Sparkles", 3500),
        new BouquetBackgroundInfo("CurvedRedAndGold", 5000),
    };
    public const int BackgroundTextureCount = 13;
    /// <summary>
    /// In the picker, only backgrounds at this index or later get a bit in the seen-background
    /// flags, numbered from index minus 6.
    /// </summary>
    public const int UnlockedBackgroundCountByDefault = 6;
    public const float FovY = 0.1f;
    public const float MaxDist = 5.0f;
    public const float MinDist = 2.0f;
}

/// <summary>
/// One flower of a bouquet: its turn around the bouquet axis, its plant data and a transform.
/// </summary>
public struct BouquetFlower
{
    public float m_yRot;
    public PlantInfo m_info;
    public Mat4 m_transform;

    /// <summary>
    /// The int argument is ignored; it only gives the struct a constructor that sets every field.
    /// </summary>
    public BouquetFlower(int parameterless)
    {
        m_yRot = 0.0f;
        m_transform = Mat4.Identity;
        m_info = new PlantInfo(0);
    }

    public BouquetFlower(PlantInfo info)
    {
        m_yRot = 0.0f;
        m_transform = Mat4.Identity;
        m_info = new PlantInfo(0);
        m_info.Copy(info);
    }

    /// <summary>
    /// Values are copied field by field, but m_info is filled through PlantInfo.Copy instead of
    /// being assigned.
    /// </summary>
    public void Copy(BouquetFlower source)
    {
        m_yRot = source.m_yRot;
        m_transform = source.m_transform;
        m_info.Copy(source.m_info);
    }

    public void Write(BinaryWriter writer)
    {
        writer.Write(m_yRot);
        m_info.Write(writer);
        m_transform.Write(writer);
    }
    /// <summary>
    /// Fields are read in the same order Write emits them: rotation, plant info, then transform.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        m_yRot = reader.ReadSingle();
        m_info.Read(reader);
        m_transform.Read(reader);
    }
}

public class Bouquet : IReadFromStream, IWriteToStream
{
    public const uint BouquetVersion = 4;

    public string m_tagText = String.Empty;
    public Vec2 m_tagPos;
    public float m_yRot;
    public float m_xRot;			// xRot looking down slightly
    public float m_yPos;				
    public float m_dist;				
    public int m_backgroundIndex;
    public int m_tagTextLength;	
    public int m_flowerCount;
    public BouquetFlower[] m_flowers;
    public TransportMode m_transport;
    public ulong m_fromFbUid;
    public string m_recipientEmail = String.Empty;
    public string m_recipientFbName = String.Empty;
    public int m_recipientFbNameLength;
    public ulong m_recipientFbUid;
    public string m_recipientPictureUrl = String.Empty;
    public string m_recipientPhoneNumber = String.Empty;

    public bool m_movingWithMomentum;
    public float m_yRotSpeed;	
    public float m_yPosSpeed;	
    /// <summary>
    /// -1 means no flower is selected; both the constructor and RemoveAllFlowers set it.
    /// </summary>
    public int m_selectedFlower;
    public Texture m_background;

    public bool m_tagSelected;
    public Vec2 m_tagTransitionPos;
    public float m_dimValue;

    public BouquetFlowerWaterState[] m_waterStates; // across all m_flowers
    public int[] m_colorDustInFlowers;	// across all m_flowers
    public float[] m_flowerAgePercentages;              // 0-1, across all m_flowers

    public Bouquet()
    {
        // The tag position is given for a 320 by 480 layout and scaled to the device, so a 640 by
        // 960 screen gives (360, 140).
        m_tagPos = new Vec2(180 * DeviceParams.ScreenWidth / 320.0f, 70 * DeviceParams.ScreenHeight / 480.0f);
        m_backgroundIndex = 0;
        m_tagTextLength = 0;
        m_transport = TransportMode.Email;
        m_background = null;
        m_selectedFlower = -1;

        // Every slot is allocated and filled with a default flower up front, so Reset, Add and
        // Read can write into any slot.
        m_flowers = new BouquetFlower[PlantParams.MaxBouquetFlowerCount];
        m_waterStates = new BouquetFlowerWaterState[PlantParams.MaxBouquetFlowerCount];
        m_colorDustInFlowers = new int[PlantParams.MaxBouquetFlowerCount];
        m_flowerAgePercentages = new float[PlantParams.MaxBouquetFlowerCount];
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_flowers[i] = new BouquetFlower(0);
        }

        // Reset must run after the arrays exist because it clears them.
        Reset();

        m_tagSelected = false;
        m_tagTransitionPos = m_tagPos;
        m_dimValue = 0.0f;
    }

    /// <summary>
    /// Restores the starting camera (yRot 2.5, xRot CameraXRot, distance 3.4), clears the tag text
    /// and recipient fields, and empties the flower list. The background index, transport mode, tag
    /// position and m_recipientFbName text stay as they were.
    /// </summary>
    public void Reset()
    {
        RemoveAllFlowers();

        m_movingWithMomentum = false;
        m_yRot = 2.5f;
        m_xRot = BouquetParams.CameraXRot;
        m_yRotSpeed = 0.0f;
        m_yPos = 0.04f;
        m_yPosSpeed = 0.0f;
        m_dist = 3.4f;
        m_tagTextLength = 0;
        m_tagText = String.Empty;
        m_recipientEmail = String.Empty;
        m_fromFbUid = 0UL;
        m_recipientFbUid = 0UL;
        m_recipientFbNameLength = 0;
        m_recipientPictureUrl = String.Empty;
        m_recipientPhoneNumber = String.Empty;
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_waterStates[i] = BouquetFlowerWaterState.Invalid;
            m_colorDustInFlowers[i] = 0;
            m_flowerAgePercentages[i] = 0;
        }
    }

    /// <summary>
    /// Only the count, the selection and the per-flower arrays are cleared. The flower structs keep
    /// their old data, and Write still writes every slot.
    /// </summary>
    public void RemoveAllFlowers()
    {
        m_flowerCount = 0;
        m_selectedFlower = -1;
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_waterStates[i] = BouquetFlowerWaterState.Invalid;
            m_colorDustInFlowers[i] = 0;
            m_flowerAgePercentages[i] = 0;
        }
        m_movingWithMomentum = false;
    }

    /// <summary>
    /// Inserts at a random position: the flower at the chosen index moves to the end slot with its
    /// water, dust and age values, and the new flower takes its place. This requires m_flowerCount
    /// to be below MaxBouquetFlowerCount.
    /// </summary>
    public void Add(PlantInfo info, BouquetFlowerWaterState waterState, float agePercent, int colorDustCount, Random random)
    {
        // When the bouquet is empty the range is 0 to 0, so the first flower goes into slot 0.
        int index = random.GetInt(0, m_flowerCount);
        if (m_flowerCount > 0)
        {
            // For example, with 3 flowers and index 1, slot 1 is copied to slot 3, and slot 1 is
            // then overwritten with the new flower.
            m_flowers[m_flowerCount].Copy(m_flowers[index]);
            m_waterStates[m_flowerCount] = m_waterStates[index];
            m_colorDustInFlowers[m_flowerCount] = m_colorDustInFlowers[index];
            m_flowerAgePercentages[m_flowerCount] = m_flowerAgePercentages[index];
        }

        m_flowers[index] = new BouquetFlower(info);
        ++m_flowerCount;

        // The head gets a random vertical offset between 0.02 and 1.7.
        m_flowers[index].m_info.m_stemInfo.m_headOffset = new Vec2(0, random.GetFloat(0.02f, 1.7f));
        // The stem base is set to minus three quarters of the stem length on y, so length 2 gives
        // y of -1.5.
        m_flowers[index].m_info.m_pos = new Vec4(0, -m_flowers[index].m_info.m_stemInfo.m_length * 0.75f, 0, 1.0f);
        m_flowers[index].m_info.m_yRotation = 0.0f;

        m_waterStates[index] = waterState;
        m_colorDustInFlowers[index] = colorDustCount;
        m_flowerAgePercentages[index] = agePercent;

        // Re-spreads every flower evenly around a full turn of 6.283184 radians; with 4 flowers
        // the turns are 0, 1.5708, 3.1416 and 4.7124.
        float dr = 6.283184f / m_flowerCount;
        float r = 0;
        for (int i = 0; i < m_flowerCount; ++i)
        {
            m_flowers[i].m_yRot = r;
            r += dr;
        }
    }

    /// <summary>
    /// Writes a fixed layout in which every flower slot and array entry is written, whatever
    /// m_flowerCount is. String fields use BinaryWriter's length-prefixed format, and BinaryWriter
    /// throws on a null string. m_background is not written.
    /// </summary>
    public void Write(BinaryWriter writer)
    {
        m_tagPos.Write(writer);
        writer.Write(m_yRot);
        writer.Write(m_xRot);
        writer.Write(m_yPos);
        writer.Write(m_dist);
        writer.Write(m_backgroundIndex);
        writer.Write(m_tagTextLength);
        writer.Write(m_tagText);
        writer.Write(m_flowerCount);
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_flowers[i].Write(writer);
        }
        writer.Write((int)m_transport);
        writer.Write(m_fromFbUid);
        writer.Write(m_recipientEmail);
        writer.Write(m_recipientFbNameLength);
        writer.Write(m_recipientFbName);
        writer.Write(m_recipientFbUid);
        writer.Write(m_recipientPictureUrl);
        writer.Write(m_movingWithMomentum);

        writer.Write(m_yRotSpeed);
        writer.Write(m_yPosSpeed);
        writer.Write(m_selectedFlower);
        writer.Write(m_tagSelected);
        m_tagTransitionPos.Write(writer);
        writer.Write(m_dimValue);

        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            // Water states are stored as 32-bit ints, and Read casts them back to the enum.
            writer.Write((Int32)m_waterStates[i]);
        }
        writer.Write(m_recipientPhoneNumber);
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            writer.Write(m_colorDustInFlowers[i]);
        }
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            writer.Write(m_flowerAgePercentages[i]);
        }
    }

    /// <summary>
    /// Must mirror Write exactly, reading each field in the same order and with the same type. The
    /// flower slots and arrays must already exist, which the constructor ensures. m_background is
    /// left untouched.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        // The tag position and the tag transition position are each read back as two
        // single-precision values.
        m_tagPos = new Vec2(reader.ReadSingle(), reader.ReadSingle());
        m_yRot = reader.ReadSingle();
        m_xRot = reader.ReadSingle();
        m_yPos = reader.ReadSingle();
        m_dist = reader.ReadSingle();
        m_backgroundIndex = reader.ReadInt32();
        m_tagTextLength = reader.ReadInt32();
        m_tagText = reader.ReadString();
        m_flowerCount = reader.ReadInt32();
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_flowers[i].Read(reader);
        }
        m_transport = (TransportMode)(reader.ReadInt32());
        m_fromFbUid = reader.ReadUInt64();
        m_recipientEmail = reader.ReadString();
        m_recipientFbNameLength = reader.ReadInt32();
        m_recipientFbName = reader.ReadString();
        m_recipientFbUid = reader.ReadUInt64();
        m_recipientPictureUrl = reader.ReadString();
        m_movingWithMomentum = reader.ReadBoolean();
        m_yRotSpeed = reader.ReadSingle();
        m_yPosSpeed = reader.ReadSingle();
        m_selectedFlower = reader.ReadInt32();
        m_tagSelected = reader.ReadBoolean();
        m_tagTransitionPos = new Vec2(reader.ReadSingle(), reader.ReadSingle());
        m_dimValue = reader.ReadSingle();
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_waterStates[i] = (BouquetFlowerWaterState)(reader.ReadInt32());
        }
        m_recipientPhoneNumber = reader.ReadString();
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_colorDustInFlowers[i] = reader.ReadInt32();
        }
        for (int i = 0; i < PlantParams.MaxBouquetFlowerCount; ++i)
        {
            m_flowerAgePercentages[i] = reader.ReadSingle();
        }
    }

    /// <summary>
    /// Type code built by MakeFourCc.Do from the characters f, g, b, q.
    /// </summary>
    public static uint BouquetDataType = MakeFourCc.Do('f', 'g', 'b', 'q');
}

} // end namespace FlowerGarden

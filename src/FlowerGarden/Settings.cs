/*
 * Holds per-device preferences and UI state and serializes them in a fixed field order: Write
 * emits each persisted field in sequence and Read consumes them in the same sequence, so the two
 * must stay in step. SerializationUtils adds the header built from SettingsDataType and
 * SettingsVersion and stores the result in Settings.bin. The constructor fills defaults for a
 * fresh object, and SetName keeps both strings non-null so Write can always emit them.
 */
using System;
using System.IO;

namespace FlowerGarden
{
    /// <summary>
    /// Persistent per device information.
    /// 
    /// This object is serialized to the device's local app data directory.
    /// </summary>
    public class Settings : IReadFromStream, IWriteToStream
    {
        /// <summary>
        /// Written into the header on save; LoadSettings refuses any file whose header version is
        /// above this value.
        /// </summary>
        public const UInt32 SettingsVersion = 1;
        public static UInt32 SettingsDataType = MakeFourCc.Do('f', 'g', 's', 'e');
        /// <summary>
        /// Key name constants; the Write and Read methods here do not use them.
        /// </summary>
        public const string SelectedGroupIndexKey = "SelectedGroupIndexKey";
        public const string SelectedGardenIndexKey = "SelectedGardenIndexKey";
        public const string ActiveTabKey = "ActiveTabKey";
        public const string UserNameKey = "UserNameKey";
        public const string EmailKey = "EmailKey";
        public const string VolumeKey = "VolumeKey";
        public const string MusicKey = "MusicKey";
        public const string VacationModeKey = "VacationModeKey";
        public const string LocalNotificationsKey = "LocalNotificationsKey";
        public const string GameCenterKey = "GameCenterKey";
        public const string BCCKey = "BCCKey";
        public const string CameraDistKey = "CameraDistKey";
        public const string CameraXRotKey = "CameraXRotKey";
        public const string LastReadNewsKey = "LastReadNews";
        public const string SeenShopProductsKey = "SeenShopProducts";

        /// <summary>
        /// Not part of Write or Read, so it is neither saved nor changed by a load.
        /// </summary>
        public bool m_cracked;
        public int m_activeTab;
        public int m_currentPot;
        public GardenId m_currentGarden;
        public string m_userName;
        public string m_email;
        public float m_volume;
        public BackgroundMusicMode m_backgroundMusicMode;
        public bool m_vacationMode;
        public bool m_localNotifications;
        public bool m_autoLoginGameCenter;
        public bool m_bcc;
        public Single m_cameraDist;
        public Single m_cameraXRot;
        public int m_lastReadNews;
        public UInt32 m_seenShopProducts;
        public string m_versionReviewed;
        public string m_versionToBeReviewed;
        public double m_nextTimeToCheckForNews;

        public Settings(int parameterless)
        {
            m_cracked = false;
            m_activeTab = 0;
            // -1 here for a freshly constructed object; SettingsUtils.Restore sets 0 instead when
            // no settings file can be loaded.
            m_currentPot = -1;
            m_currentGarden = GardenId.Initial;
            m_userName = string.Empty;
            m_email = string.Empty;
            m_volume = 0.8f;
            m_backgroundMusicMode = BackgroundMusicMode.Ambient;
            m_vacationMode = false;
            m_localNotifications = true;
            m_autoLoginGameCenter = false;
            m_bcc = false;
            m_cameraDist = 0.62f;
            m_cameraXRot = 0.6f;
            m_lastReadNews = 0;
            m_seenShopProducts = 0;
            m_versionReviewed = string.Empty;
            m_versionToBeReviewed = string.Empty;
            m_nextTimeToCheckForNews = 0d;
        }

        public void SetName( string name, string email )
        {
            // Nulls become empty strings because BinaryWriter.Write(string) throws on null, which
            // would make Write fail partway.
            m_userName = name != null ? name : string.Empty;
            m_email = email != null ? email : string.Empty;
        }

        /// <summary>
        /// Field order here is the file format: moving, adding or removing a write must be mirrored
        /// in Read.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(m_activeTab);
            writer.Write(m_currentPot);
            // Enums are stored as Int32 and cast back in Read; any integer is accepted on the way
            // back, even one the enum does not name.
            writer.Write((int)m_currentGarden);
            // Strings are written with a length prefix; a null here would throw inside
            // WriteToFile, which only logs the exception.
            writer.Write(m_userName);
            writer.Write(m_email);
            writer.Write(m_volume);
            writer.Write((int)m_backgroundMusicMode);
            writer.Write(m_vacationMode);
            writer.Write(m_localNotifications);
            writer.Write(m_autoLoginGameCenter);
            writer.Write(m_bcc);
            writer.Write(m_cameraDist);
            writer.Write(m_cameraXRot);
            writer.Write(m_lastReadNews);
            writer.Write(m_seenShopProducts);
            writer.Write(m_versionReviewed);
            writer.Write(m_versionToBeReviewed);
            writer.Write(m_nextTimeToCheckForNews);
        }

        /// <summary>
        /// Consumes fields in exactly the order Write produced them; a file that ends early throws
        /// EndOfStreamException, which LoadSettings turns into false, leaving the fields already
        /// read in place.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            m_activeTab = reader.ReadInt32();
            m_currentPot = reader.ReadInt32();
            m_currentGarden = (GardenId)reader.ReadInt32();
            m_userName = reader.ReadString();
            m_email = reader.ReadString();
            m_volume = reader.ReadSingle();
            m_backgroundMusicMode = (BackgroundMusicMode)reader.ReadInt32();
            m_vacationMode = reader.ReadBoolean();
            m_localNotifications = reader.ReadBoolean();
            m_autoLoginGameCenter = reader.ReadBoolean();
            m_bcc = reader.ReadBoolean();
            m_cameraDist = reader.ReadSingle();
            m_cameraXRot = reader.ReadSingle();
            m_lastReadNews = reader.ReadInt32();
            m_seenShopProducts = reader.ReadUInt32();
            m_versionReviewed = reader.ReadString();
            m_versionToBeReviewed = reader.ReadString();
            // The last field of the format, so a shorter file from older code would fail here
            // rather than earlier.
            m_nextTimeToCheckForNews = reader.ReadDouble();
        }
    }
}

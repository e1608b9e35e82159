/*
 * Stores and restores the game's persistent objects as binary files. Each save writes an
 * eight-byte header, a data-type tag then a version number, followed by the object's own Write
 * output. Each load reads that header, rejects a wrong tag or a version newer than the code
 * supports, then hands the reader to the object's Read. Files sit in a FlowerGarden folder under
 * Unity's persistent data path, or under Android internal storage for the keychain, with paths
 * built by AllocPathFromAppDir on top of AppDir. Header saves go through WriteToFile, which writes
 * a temporary file and copies it over the target, and loads report failure through their return
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
    /// <summary>
    /// Helper routines for storing data in the application's persistent data directory.
    /// </summary>
    public class SerializationUtils
    {
        /// <summary>
        /// Folder name joined onto the base storage path; every file this class writes, and every
        /// file it reads except seeds, sits inside it.
        /// </summary>
        private const string directory = "FlowerGarden";

        /// <summary>
        /// Load seed information from an indexed seed file under the given path.
        /// </summary>
        public static bool LoadSeed(ref Seed seed, int index, string path, bool lookInDocs)
        {
            // The index is zero-padded to two digits, so index 3 with path "Data" gives
            // "Data/Seed03bin"; indexes of 100 or more simply get three digits.
            string seedFilename = string.Format("{0}/Seed{1:00}bin", path, index);
            
            return LoadSeed(ref seed, seedFilename);
        }

        public static bool LoadSeed(ref Seed seed, string seedFilename)
        {
            try
            {
                // Unlike the other loaders, the seed file is opened through TitleContainer and the
                // name is not joined to AppDir.
                using (Stream seedStream = TitleContainer.OpenStream(seedFilename))
                {
                    using (BinaryReader reader = new BinaryReader(seedStream))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        // A seed is accepted only if its tag matches and its version is at most
                        // Seed.SeedVersion; older versions are read by the same Read call and then
                        // patched below.
                        if (header.m_dataType != Seed.SeedDataType || header.m_version > Seed.SeedVersion)
                        {
                            return false;
                        }
                        seed.Read (reader);

                        // previous version of the data file
                        if (header.m_version == 1)
                        {
                            // Files of version 1 get the constant-blooms flag forced off after
                            // Read, whatever Read left in it.
                            seed.m_constantBlooms = false;
                        }
                    }
                }
            }
            catch
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }
            // Reached only when the header was accepted and Read returned without throwing.
            return true;
        }

        /// <summary>
        /// Save currently selected bouquet arrangement.
        /// </summary>
        public static void SaveBouquet(Bouquet bouquet)
        {
            // Each save wrapper follows this shape: fill the header with the type's tag and
            // current version, then pass a fixed file name to WriteToFile, which the matching load
            // method reads back.
            SerializedHeader header;
            header.m_dataType = Bouquet.BouquetDataType;
            header.m_version = Bouquet.BouquetVersion;
            WriteToFile("Bouquet.bin", bouquet, header, false);
        }
        
        /// <summary>
        /// Save current game state object.
        /// </summary>
        public static void SaveGameState(GameState state)
        {
            SerializedHeader header;
            header.m_dataType = GameState.GameStateDataType;
            header.m_version = GameState.GameStateVersion;
            // State.bin is the same file LoadGameState reads and DeleteGameState removes.
            WriteToFile("State.bin", state, header, false);
        }

        /// <summary>
        /// Save a PlantGroup to indexed file.
        /// </summary>
        public static void SavePlantGroup(PlantGroup group, int index)
        {
            SerializedHeader header;
            header.m_dataType = PlantGroup.PlantGroupDataType;
            header.m_version = PlantGroup.PlantGroupVersion;
            // Index 7 gives Pot07.bin and index 12 gives Pot12.bin; LoadPlantGroup builds the name
            // with the same format, so the two must stay identical.
            string fileName = string.Format("Pot{0:00}.bin", index );
            WriteToFile( fileName, group, header, false );
        }

        /// <summary>
        /// Save Keychain to file.
        /// </summary>
        public static void SaveKeychain(Keychain keychain)
        {
            SerializedHeader header;
            header.m_dataType = Keychain.KeychainDataType;
            // The keychain's version is the literal 2 rather than a class constant, and
            // LoadKeychain rejects anything above 2, so both numbers must change together.
            header.m_version = 2;
            // Passing true puts Keychain.bin under the Android internal storage path instead of
            // persistent data; LoadKeychain also passes true.
            WriteToFile( "Keychain.bin", keychain, header, true);
        }

        /// <summary>
        /// Save settings to file.
        /// </summary>
        public static void SaveSettings(Settings settings)
        {
            SerializedHeader header;
            header.m_dataType = Settings.SettingsDataType;
            header.m_version = Settings.SettingsVersion;
            WriteToFile("Settings.bin", settings, header, false);
        }

        /// <summary>
        /// Save Achievements to file.
        /// </summary>
        public static void SaveAchievements(AchievementsState state)
        {
            SerializedHeader header;
            header.m_dataType = AchievementsState.AchievementsDataType;
            header.m_version = AchievementsState.AchievementsVersion;
            WriteToFile("Achievements.bin", state, header, false);
        }

        /// <summary>
        /// Save Bouquet Request to file.
        /// </summary>
        public static void SaveBouquetRequest(BouquetRequest request)
        {
            SerializedHeader header;
            header.m_dataType = BouquetRequest.BouquetRequestDataType;
            header.m_version = BouquetRequest.BouquetRequestVersion;
            WriteToFile("Request.bin", request, header, false);
        }

        /// <summary>
        /// Write a header and data object to the named file in the app directory.
        /// </summary>
        public static void WriteToFile(string name, IWriteToStream data, SerializedHeader header, bool internalStorage)
        {
            // step records the last stage reached so the logged message shows where a failure
            // happened; 10 marks the removal of a leftover temp file.
            int step = 0;
            try
            {
                string dirName = AppDir(internalStorage);
                // AppDir honours internalStorage here, so the keychain's folder is created on
                // internal storage when missing.
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }
                step = 1;
                string path = AllocPathFromAppDir(name, internalStorage);
                // Data goes to a sibling file with a .tmp extension, e.g. .../State.bin becomes
                // .../State.tmp, so a failure mid-write leaves the previous real file untouched.
                string tempPath = Path.ChangeExtension(path, "tmp");
                // A temp file left by an earlier attempt is removed first; its attributes are
                // reset because a read-only file cannot be deleted.
                if (File.Exists(tempPath))
                {
                    step = 10;
                    // you can't delete a readonly file
                    File.SetAttributes(tempPath, FileAttributes.Normal);
                    File.Delete(tempPath);
                }
                step = 2;
                // FileMode.Create truncates any existing file, so the temp file always starts
                // empty.
                using (FileStream fs = File.Open(tempPath, FileMode.Create))
                {
                    step = 3;
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        step = 4;
                        // encode type & version header
                        writer.Write(header.m_dataType);
                        writer.Write(header.m_version);
                        step = 5;
                        // encode data
                        data.Write(writer);
                    }
                }
                step = 6;
                // The copy runs only after both writers are disposed and flushed; overwrite is on
                // so an existing file is replaced, and the target's attributes are cleared
                // afterwards.
                File.Copy(tempPath, path, true);
                File.SetAttributes(path, FileAttributes.Normal);
                step = 7;
                // you can't delete a readonly file
                File.SetAttributes(tempPath, FileAttributes.Normal);
                // Removing the temp file comes last; if it throws, the real file is already in
                // place and only the log records step 7.
                File.Delete(tempPath);
            }
            catch (Exception e)
            {
                // A failure while copying, for example, logs "exception #6 in
                // SerializationUtils.WriteToFile: " followed by the exception message.
                string msg = "exception #" + step.ToString() + " in SerializationUtils.WriteToFile: " + e.Message;
                AnalyticsUtils.Error(msg, e.StackTrace, e.StackTrace);

                // Only an exception whose message contains "Disk full" shows an alert to the
                // player; every other failure is only logged, and since WriteToFile returns
                // nothing the caller is never told.
                if ((e != null) && (e.Message != null) && e.Message.IndexOf("Disk full") >= 0)
                {
                    string title = Loc.NSLocalizedString("Error saving progress");
                    string message = Loc.NSLocalizedString("Please make sure there is enough free storage space on your device");
                    string cancelButtonTitle = Loc.NSLocalizedString("OK");
                    // Alert with a localised title, explanation and single OK button.
                    UIAlertView alert = new UIAlertView(title, message, null, cancelButtonTitle, null);
                    alert.Show();
                }
            }
        }

        /// <summary>
        /// Save a bouquet image to a file. Returns full path to file on success or null otherwise.
        /// </summary>
        public static string SaveBouquetImage(byte[] texBytes, string extension)
        {
            // The path is built before the try so it can be returned; the caller supplies the
            // extension, e.g. ".png" gives BouquetImage.png in the persistent-data folder.
            string path = AllocPathFromAppDir("BouquetImage" + extension, false);
            try
            {
                // The same folder AppDir(false) returns, created if missing before the write.
                string dirName = Path.Combine(Application.persistentDataPath, directory);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                // write file
                File.WriteAllBytes(path, texBytes);
            }
            catch (Exception e)
            {
                AnalyticsUtils.Error( "exception in SerializationUtils.SaveBouquetImage: " + e.Message, e.StackTrace, e.StackTrace );
                // null tells the caller the save failed; on success the full path built above is
                // returned.
                path = null;
            }
            return path;
        }

        /// <summary>
        /// Save a set of active notifications, replacing what's there.
        /// </summary>
        public static void SaveNotifications(List<int> notifIds)
        {
            // Notifications.bin has no type or version header: just an Int32 count followed by
            // that many Int32 ids, the layout LoadNotifications expects.
            string path = AllocPathFromAppDir("Notifications.bin", false);
            try
            {
                string dirName = Path.Combine(Application.persistentDataPath, directory);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                // now create a new file
                using (FileStream fs = File.Open(path, FileMode.Create))
                {
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        // save out count
                        writer.Write(notifIds.Count);
                        // save out each index
                        for (int i = 0; i < notifIds.Count; ++i)
                        {
                            writer.Write(notifIds[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the method returns nothing either way.
                AnalyticsUtils.Error( "exception in SerializationUtils.SaveNotifications: " + e.Message, e.StackTrace, e.StackTrace );
            }
        }

        /// <summary>
        /// Build a file path for the given name inside the app directory.
        /// </summary>
        private static string AllocPathFromAppDir(string name, bool internalStorage)
        {
            string pathname = AppDir(internalStorage);

            // Path.Combine inserts the platform separator, so "Settings.bin" becomes
            // <persistentDataPath>/FlowerGarden/Settings.bin when internalStorage is false.
            return Path.Combine(pathname, name);
        }

        // the app directory inside persistent data or internal storage
        private static string AppDir(bool internalStorage)
        {
            // false selects Unity's persistent data path, used by every file here except the
            // keychain; true uses the path AndroidStorage reports for internal storage.
            if (!internalStorage)
            {
                return Path.Combine(Application.persistentDataPath, directory);
            }
            else
            {
                return Path.Combine(AndroidStorage.GetInternalStoragePath(), directory);
            }
        }

        /// <summary>
        /// Read game state from file, return false if it fails.
        /// </summary>
        public static bool LoadGameState(ref GameState state)
        {
            try
            {
                string path = AllocPathFromAppDir("State.bin", false);
                // A missing file returns false without touching state, so the caller's object
                // keeps whatever it already held.
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != GameState.GameStateDataType)
                        {
                            return false;
                        }

                        // Type and version are checked separately; a version newer than
                        // GameStateVersion is refused, an equal or older one is read by the
                        // current Read.
                        if (header.m_version > GameState.GameStateVersion )
                        {
                            return false;
                        }

                        // If Read throws partway, the object keeps the fields already read and the
                        // method still returns false.
                        state.Read (reader);
                        // Every successful load marks the tutorial as done, whatever the file
                        // stored.
                        state.m_tutorial.state = TutorialState.Done;
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delete current game state, if there is one.
        /// </summary>
        public static void DeleteGameState()
        {
            try
            {
                string path = AllocPathFromAppDir("State.bin", false);
                if (!File.Exists(path))
                {
                    return;
                }

                // Deletion errors are swallowed below, so callers cannot tell whether State.bin is
                // really gone.
                File.Delete(path);
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Ignore it in all cases.
            }
        }

        /// <summary>
        /// Read request from file, return false if it fails.
        /// </summary>
        public static bool LoadBouquetRequest(ref BouquetRequest request)
        {
            try
            {
                string path = AllocPathFromAppDir("Request.bin", false);
                if (!File.Exists(path))
                {
                    return false;
                }

                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != BouquetRequest.BouquetRequestDataType)
                        {
                            return false;
                        }
                        // Same rule as the other loaders: the file's version may be older or
                        // equal, never newer than the code's constant.
                        if (header.m_version > BouquetRequest.BouquetRequestVersion)
                        {
                            return false;
                        }
                        request.Read (reader);
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read Bouquet from file, return false if it fails.
        /// </summary>
        public static bool LoadBouquet(ref Bouquet bouquet)
        {
            try
            {
                string path = AllocPathFromAppDir("Bouquet.bin", false);
                if (!File.Exists(path))
                {
                    return false;
                }

                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != Bouquet.BouquetDataType)
                        {
                            return false;
                        }
                        if (header.m_version > Bouquet.BouquetVersion)
                        {
                            return false;
                        }
                        bouquet.Read (reader);
                        // Background and tag selection are reset after reading, so a loaded
                        // bouquet never comes back with a background set or its tag selected.
                        bouquet.m_background = null;
                        bouquet.m_tagSelected = false;
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Load a PlantGroup from indexed file.
        /// </summary>
        public static int LoadPlantGroup(ref PlantGroup group, int index)
        {
            // Returns the file's version number on success and 0 on any failure, so a caller can
            // see which format version the group was stored in.
            int version = 0;
            string fileName = string.Format("Pot{0:00}.bin", index);
            try
            {
                string path = AllocPathFromAppDir(fileName, false);
                if (!File.Exists(path))
                {
                    return 0;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != PlantGroup.PlantGroupDataType )
                        {
                            return 0;
                        }
                        if (header.m_version > PlantGroup.PlantGroupVersion)
                        {
                            return 0;
                        }

                        version = (int)header.m_version;
                        group.Read (reader);
                        // PlantGroupUtils adjusts the group's times after every read, before the
                        // version is returned.
                        PlantGroupUtils.FixUpTimes(ref group);
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return 0 in all cases.
                return 0;
            }
            return version;
        }

        /// <summary>
        /// Load Keychain from file.
        /// </summary>
        public static bool LoadKeychain(ref Keychain keychain)
        {
            try
            {
                // Looks on internal storage, matching where SaveKeychain writes.
                string path = AllocPathFromAppDir("Keychain.bin", true);
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != Keychain.KeychainDataType)
                        {
                            return false;
                        }
                        // The literal 2 matches the version SaveKeychain writes into the header.
                        if (header.m_version > 2)
                        {
                            return false;
                        }
                        keychain.Read (reader);
                    }
                }
            }
            catch
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load settings from file.
        /// </summary>
        public static bool LoadSettings(ref Settings settings)
        {
            try
            {
                string path = AllocPathFromAppDir("Settings.bin", false);
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != Settings.SettingsDataType)
                        {
                            return false;
                        }
                        if (header.m_version > Settings.SettingsVersion)
                        {
                            return false;
                        }
                        settings.Read (reader);
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load Achievements from file.
        /// </summary>
        public static bool LoadAchievements(ref AchievementsState state)
        {
            try
            {
                string path = AllocPathFromAppDir("Achievements.bin", false);
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        SerializedHeader header;
                        header.m_dataType = reader.ReadUInt32();
                        header.m_version = reader.ReadUInt32();
                        if (header.m_dataType != AchievementsState.AchievementsDataType)
                        {
                            return false;
                        }

                        if (header.m_version > AchievementsState.AchievementsVersion)
                        {
                            return false;
                        }
                        state.Read (reader);
                    }
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Just return false in all cases.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load a set of active notifications (if present).
        /// </summary>
        public static List<int> LoadNotifications(bool deleteFile)
        {
            // The list is created up front so every path, including a missing file or a read
            // error, returns a list rather than null.
            List<int> notifIds = new List<int>();
            try
            {
                string path = AllocPathFromAppDir("Notifications.bin", false);
                if (!File.Exists(path))
                {
                    return notifIds;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        // The count comes from the file; a truncated file throws at the first
                        // missing id, and the ids read so far are still returned.
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; ++i)
                        {
                            notifIds.Add(reader.ReadInt32());
                        }
                    }
                }
                // The file is deleted only after a full read; if reading throws, the delete is
                // skipped and the file stays on disk.
                if (deleteFile)
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                // This can fail for a number of reasons. Return what was read in all cases.
            }

            return notifIds;
        }
    }
}
